/*
 * Provides data access for one contacts book: the constructor resolves the book's header table
 * from its name, and every other method uses that table name in SQL run on the instance's
 * connection. Reads map rows to CLS_ContactoMultiempresa_Info through GetEntityObject(DataRow),
 * and writes go through Functions.InsertinBook and UpdateinBook with a list of CLS_FieldValues.
 * Rows are deleted logically by negating NUM_DOC, so the reads and lookups that filter on NUM_DOC
 * > 0 skip them. GetContactsReportScript and GetContactsOnSystemScript return SQL text without
 * running it. Each method catches any exception and throws a new plain Exception whose message is
 * prefixed with a method name.
 */
using BuzonTributarioCore.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using static LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.ModEnums;
using LORVAVEX.EVRERA.DataAccess;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace BuzonTributarioCore.DataLayer
{
    /// <summary>
    /// Derived classes can reuse it for another book through the protected constructor, and they
    /// can read headerTableName.
    /// </summary>
    public class CLS_ContactoMultiempresa_DAL
    {
        /// <summary>
        /// Set only when a connection string is given to the constructor, and used there only to
        /// look up the table names.
        /// </summary>
        CLS_MAESTRA maestraDal;
        public readonly string BookName;
        /// <summary>
        /// Stays null when no connection string was given. Methods that check it throw a "book not
        /// found" style error instead of building SQL with an empty table name.
        /// </summary>
        protected readonly string headerTableName;
        private readonly string detailTableName;
        /// <summary>
        /// Public and settable, so changing it after construction redirects queries without
        /// resolving the table names again.
        /// </summary>
        public string ConnectionString { get; set; }
        /// <summary>
        /// Uses the system connection from the global configuration and the fixed book name
        /// "BTContactosMultiempresa".
        /// </summary>
        public CLS_ContactoMultiempresa_DAL() : this(LORVAVEX.EVRERA.GLOBAL.CONFIG.SystemConnectionString, "BTContactosMultiempresa")
        {
        }
        /// <summary>
        /// The table names are only resolved when a connection string is given. Otherwise they
        /// stay null, and most methods then throw a "book not found" error. The book name comes
        /// from the caller, so the single-company contacts (CLS_Contacto_DAL) run this same code
        /// on their own book.
        /// </summary>
        protected CLS_ContactoMultiempresa_DAL(string connectionString, string bookName)
        {
            BookName = bookName;
            if (!string.IsNullOrEmpty(connectionString))
            {
                ConnectionString = connectionString;
                maestraDal = new CLS_MAESTRA() { ConnectionString = ConnectionString };
                headerTableName = maestraDal.GetHeaderTableName(BookName);
                detailTableName = maestraDal.GetDetailTableName(BookName);
            }
        }
        /// <summary>
        /// Returns null when no row has this NUM_DOC. Because it wraps the DataRow overload, a
        /// mapping error reaches the caller with the prefix twice, as "GetEntityObject:
        /// GetEntityObject: ...".
        /// </summary>
        public CLS_ContactoMultiempresa_Info GetEntityObject(int Id)
        {
            try
            {
                if (!string.IsNullOrEmpty(headerTableName))
                {
                    // The match is exact on NUM_DOC, so a logically deleted row can only be read
                    // by passing its negated number, and the mapped Id then comes back negative.
                    DataTable dt = SqlHelper.ExecuteDatatable(String.Format("Select * FROM {0} WHERE NUM_DOC = {1};", headerTableName, Id), ConnectionString);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        return GetEntityObject(dt.Rows[0]);
                    }
                    else
                        return null;
                }
                else
                    throw new Exception(string.Format("No se encontró el book [{0}]", BookName));
            }
            catch (Exception ex)
            {
                // Only the message is kept. The original exception type and stack are not passed
                // on, and this also applies to the "book not found" exception thrown just above.
                throw new Exception("GetEntityObject: " + ex.Message);
            }
        }
        /// <summary>
        /// Each column is read only when it is not DBNull, so null columns leave the property at
        /// its default, for example Id 0 or DateTime.MinValue. The columns read before the
        /// IdProject check must exist in the table, because indexing a missing column throws.
        /// </summary>
        public CLS_ContactoMultiempresa_Info GetEntityObject(DataRow row)
        {
            try
            {
                if (row != null)
                {
                    CLS_ContactoMultiempresa_Info Contact = new CLS_ContactoMultiempresa_Info();
                    if (row["NUM_DOC"] != DBNull.Value)
                        Contact.Id = Convert.ToInt32(row["NUM_DOC"]);
                    // The stored integer is cast straight to the ContactMedium enum.
                    // GetContactsReportScript treats 0 as email and 1 as SMS.
                    if (row["TypeContact"] != DBNull.Value)
                        Contact.TypeContact = (CLS_Contacto_Info.ContactMedium)Convert.ToInt32(row["TypeContact"]);
                    if (row["Contact"] != DBNull.Value)
                        Contact.Contact = row["Contact"].ToString();
                    if (row["UpdateDate"] != DBNull.Value)
                        Contact.UpdateDate = Convert.ToDateTime(row["UpdateDate"]);
                    if (row["UserValidate"] != DBNull.Value)
                        Contact.UserValidate = row["UserValidate"].ToString();
                    if (row["ValidationDate"] != DBNull.Value)
                        Contact.ValidationDate = Convert.ToDateTime(row["ValidationDate"]);
                    // A book without the company columns (the single-company contacts) ends here.
                    if (!row.Table.Columns.Contains("IdProject"))
                        return Contact;
                    if (row["IdProject"] != DBNull.Value)
                        Contact.IdProject = Convert.ToInt32(row["IdProject"]);
                    if (row["Project"] != DBNull.Value)
                        Contact.Project = row["Project"].ToString();
                    if (row["Rfc"] != DBNull.Value)
                        Contact.Rfc = row["Rfc"].ToString();
                    if (row["RazonSocial"] != DBNull.Value)
                        Contact.RazonSocial = row["RazonSocial"].ToString();
                    if (row["Observaciones"] != DBNull.Value)
                        Contact.Observaciones = row["Observaciones"].ToString();
                    return Contact;
                }
                else
                    throw new ArgumentNullException("El Valor del registro especificado está vació.");
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetEntityObject: {0}", ex.Message));
            }
        }
        /// <summary>
        /// Returns null, not an empty list, when the table has no active rows, so callers must
        /// check for null before iterating.
        /// </summary>
        public List<CLS_ContactoMultiempresa_Info> GetEntityObjects()
        {
            try
            {
                if (!string.IsNullOrEmpty(headerTableName))
                {
                    // NUM_DOC > 0 leaves out rows removed by DeleteLogic or DeleteOldContacts,
                    // whose NUM_DOC was made negative.
                    DataTable dt = SqlHelper.ExecuteDatatable(String.Format("Select * FROM {0} WHERE NUM_DOC > 0;", headerTableName), ConnectionString);
                    List<CLS_ContactoMultiempresa_Info> Docs = null;
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        Docs = new List<CLS_ContactoMultiempresa_Info>();
                        foreach (DataRow o in dt.Rows)
                        {
                            Docs.Add(GetEntityObject(o));
                        }
                    }
                    return Docs;
                }
                else
                    throw new Exception(String.Format("No encontré la tabla de encabezado del book [{0}] ", BookName));
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObjects: " + ex.Message);
            }
        }
        /// <summary>
        /// Same as the overload above, but limited to one company, and it also returns null when
        /// nothing matches.
        /// </summary>
        public List<CLS_ContactoMultiempresa_Info> GetEntityObjects(int companyId)
        {
            try
            {
                if (!string.IsNullOrEmpty(headerTableName))
                {
                    // This filters on an IdCompany column, while the mapping reads IdProject. The
                    // book's table must therefore have an IdCompany column, or the query fails and
                    // the error is rewrapped.
                    DataTable dt = SqlHelper.ExecuteDatatable(String.Format("Select * FROM {0} WHERE NUM_DOC > 0 AND IdCompany = {1};",
                        headerTableName, companyId), ConnectionString);
                    List<CLS_ContactoMultiempresa_Info> Docs = null;
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        Docs = new List<CLS_ContactoMultiempresa_Info>();
                        foreach (DataRow o in dt.Rows)
                        {
                            Docs.Add(GetEntityObject(o));
                        }
                    }
                    return Docs;
                }
                else
                    throw new Exception(String.Format("No encontré la tabla de encabezado del book [{0}] ", BookName));
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObjects: " + ex.Message);
            }
        }
        /// <summary>
        /// Fills in the report's validity text, validating user and validation date from the email
        /// contact, the phone contact, or both. A missing contact counts as valid, so with only an
        /// email, the result depends on the email alone.
        /// </summary>
        protected void CheckForValidateContact(CLS_ContactoReport_Info ContactoReport, CLS_ContactoMultiempresa_Info ContactoEmail, CLS_ContactoMultiempresa_Info ContactoPhone, CLS_Configuracion_Info.TimePeriod UpdatePeriod)
        {
            try
            {
                bool EmailValid = true;
                bool PhoneValid = true;
                if (ContactoEmail != null)
                {
                    // Validity checks the User property here, while the report copies UserValidate
                    // below.
                    var UserValid = !string.IsNullOrEmpty(ContactoEmail.User);
                    // With NoUpdate, a contact is valid once it has any validation date. Otherwise
                    // the enum's number is used as a count of months: with 6, a contact validated
                    // seven months ago gives a date one month in the past, which is not later than
                    // now, so it is invalid.
                    var DateValid = UpdatePeriod == CLS_Configuracion_Info.TimePeriod.NoUpdate ?
                        ContactoEmail.ValidationDate != DateTime.MinValue : ContactoEmail.ValidationDate.AddMonths((int)UpdatePeriod) > DateTime.Now;
                    EmailValid = UserValid && DateValid;
                }
                if (ContactoPhone != null)
                {
                    var UserValid = !string.IsNullOrEmpty(ContactoPhone.User);
                    var DateValid = UpdatePeriod == CLS_Configuracion_Info.TimePeriod.NoUpdate ?
                        ContactoPhone.ValidationDate != DateTime.MinValue : ContactoPhone.ValidationDate.AddMonths((int)UpdatePeriod) > DateTime.Now;
                    PhoneValid = UserValid && DateValid;
                }
                ContactoReport.Valid = EmailValid && PhoneValid ? "Válido" : "No válido";
                // With both contacts present, this takes the one with the earlier ValidationDate.
                // When the dates are equal, Compare returns 0, so the phone contact is chosen.
                ContactoReport.UserValidate = ContactoEmail != null && ContactoPhone != null ? (DateTime.Compare(ContactoEmail.ValidationDate, ContactoPhone.ValidationDate) < 0 ? ContactoEmail.UserValidate : ContactoPhone.UserValidate) : ContactoEmail != null ? ContactoEmail.UserValidate : ContactoPhone.UserValidate;
                // The same choice as the line above, so the reported date and user always come
                // from the same contact.
                ContactoReport.ValidationDate = ContactoEmail != null && ContactoPhone != null ? (DateTime.Compare(ContactoEmail.ValidationDate, ContactoPhone.ValidationDate) < 0 ? ContactoEmail.ValidationDate : ContactoPhone.ValidationDate) : ContactoEmail != null ? ContactoEmail.ValidationDate : ContactoPhone.ValidationDate;
            }
            catch (Exception ex)
            {
                throw new Exception("CheckForValidateContact: " + ex.Message);
            }
        }
        /// <summary>
        /// Returns 0 when no active row matches, because a null scalar becomes "0". Single quotes
        /// in the value are doubled, so a value like O'Neil still forms a valid string literal.
        /// </summary>
        public int GetIdByEmailOrNumber(string contact)
        {
            try
            {
                if (string.IsNullOrEmpty(headerTableName))
                    throw new Exception(string.Format("No se encontró el book [{0}]", BookName));
                // The column is named by CLS_ContactoMultiempresa_Info.CampoDeContacto, while
                // SetUpdateDate and GetContactUpdateDate write the column as Contact.
                var Result = SqlHelper.ExecuteScalar(
                    String.Format("Select NUM_DOC FROM {0} WHERE NUM_DOC > 0 AND [{1}] = '{2}';",
                    headerTableName, CLS_ContactoMultiempresa_Info.CampoDeContacto, contact?.Replace("'", "''")), ConnectionString);
                return Convert.ToInt32(Result?.ToString() ?? "0");
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetIdByEmailOrNumber: {0}", ex.Message));
            }
        }
        /// <summary>
        /// Sends all company fields, so this fits the multi-company book layout. The int returned
        /// is whatever Functions.InsertinBook reports.
        /// </summary>
        public int Insert(CLS_ContactoMultiempresa_Info contactInfo)
        {
            try
            {
                if (contactInfo != null)
                {
                    List<CLS_FieldValues> lFieldValues = new List<CLS_FieldValues>();
                    lFieldValues.Add(new CLS_FieldValues("TypeContact", ((int)contactInfo.TypeContact).ToString(), FieldType.Integer));
                    lFieldValues.Add(new CLS_FieldValues("Contact", contactInfo.Contact, FieldType.alfanumeric));
                    lFieldValues.Add(new CLS_FieldValues("IdProject", contactInfo.IdProject.ToString(), FieldType.Integer));
                    lFieldValues.Add(new CLS_FieldValues("Project", contactInfo.Project, FieldType.alfanumeric));
                    lFieldValues.Add(new CLS_FieldValues("Rfc", contactInfo.Rfc, FieldType.alfanumeric));
                    lFieldValues.Add(new CLS_FieldValues("RazonSocial", contactInfo.RazonSocial, FieldType.alfanumeric));
                    lFieldValues.Add(new CLS_FieldValues("Observaciones", contactInfo.Observaciones, FieldType.alfanumeric));
                    // A default UpdateDate is left out, so the column keeps its database default
                    // instead of receiving DateTime.MinValue. The date is sent as text formatted
                    // by the current culture.
                    if (contactInfo.UpdateDate != DateTime.MinValue)
                        lFieldValues.Add(new CLS_FieldValues("UpdateDate", contactInfo.UpdateDate.ToString(), FieldType.Datetime));
                    return Functions.InsertinBook(BookName, lFieldValues, null, ConnectionString);
                }
                else
                    throw new Exception("No se recibió parámetro para agregar.");
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Insert:{0}", ex.Message));
            }
        }
        /// <summary>
        /// Builds, but does not run, a script that lists each company that lacks an email or an SMS
        /// contact. The header table name is checked first, so a missing book throws before any
        /// text is built.
        /// </summary>
        public string GetContactsReportScript()
        {
            try
            {
                if (string.IsNullOrEmpty(headerTableName))
                    throw new Exception(string.Format("No se encontró el book [{0}]", BookName));
                StringBuilder QueryText = new StringBuilder();
                QueryText.AppendFormat("SELECT IDPROJECT,PROJECT, RFC, RAZONSOCIAL, \n");
                // Per group, OK counts rows with a contact, EMAIL counts those of type 0, and SMS
                // counts rows of type 1. A company with one email and no phone gets OK 1, EMAIL 1,
                // SMS 0.
                QueryText.AppendFormat("SUM(IIF({0} is not null, 1, 0)) AS OK, SUM(IIF({0} is not null and {1}=0, 1, 0)) AS EMAIL, SUM(IIF({1}=1, 1, 0)) AS SMS, \n", CLS_ContactoMultiempresa_Info.CampoDeContacto, CLS_ContactoMultiempresa_Info.CampoDeTipoContacto);
                // Keeps the text after the last colon. For "Alta: pendiente", the reversed string
                // with ':' appended has its colon at position 11, so the right 10 characters are
                // kept, trimmed and uppercased to "PENDIENTE". Without a colon, the appended ':'
                // makes it keep the whole string.
                QueryText.AppendFormat("UPPER(trim(right(Observaciones, charindex(':', reverse(Observaciones) + ':') - 1))) as Observaciones \n");
                QueryText.AppendFormat("INTO #CONTACTSTEMP \n");
                QueryText.AppendFormat("FROM {0} \n", headerTableName);
                // Grouping also uses the raw Observaciones, so rows of one company with different
                // observations produce separate report lines.
                QueryText.AppendFormat("GROUP BY IDPROJECT, PROJECT, RFC, RAZONSOCIAL, OBSERVACIONES \n");
                QueryText.AppendFormat("SELECT \n");
                QueryText.AppendFormat("CAST(IDPROJECT AS NVARCHAR(50)) [ID PROYECTO], PROJECT [PROYECTO], RFC, RAZONSOCIAL [RAZON SOCIAL], \n");
                QueryText.AppendFormat("IIF(OK = 0, 'NO', 'SI') HASCONFIG, \n");
                QueryText.AppendFormat("IIF(EMAIL = 0, 'NO', 'SI') HASMAIL, \n");
                QueryText.AppendFormat("IIF(SMS = 0, 'NO', 'SI') HASTEL, \n");
                // With no contact at all, the trimmed observation is shown. Otherwise it reports
                // the email as missing when EMAIL is 0, and the phone as missing in any other
                // case.
                QueryText.AppendFormat("IIF(OK = 0, OBSERVACIONES, IIF(EMAIL = 0, 'CORREO ELECTRONICO NO CONFIGURADO', 'TELEFONO NO CONFIGURADO')) OBSERVACIONES \n");
                QueryText.AppendFormat("FROM #CONTACTSTEMP WHERE EMAIL=0 OR SMS=0 \n");
                QueryText.AppendFormat("ORDER BY PROJECT; \n");
                QueryText.AppendFormat("DROP TABLE #CONTACTSTEMP;");
                // The whole script is uppercased, including the table name and the quoted
                // messages, so it depends on case-insensitive names in the database.
                return QueryText.ToString().ToUpper();
            }
            catch (Exception ex)
            {
                throw new Exception("GetContactsReportScript: " + ex.Message);
            }
        }
        /// <summary>
        /// Writes the same field set as Insert to the row numbered contactInfo.Id, and returns
        /// whatever Functions.UpdateinBook reports.
        /// </summary>
        public int Update(CLS_ContactoMultiempresa_Info contactInfo)
        {
            try
            {
                if (contactInfo != null)
                {
                    List<CLS_FieldValues> lFieldValues = new List<CLS_FieldValues>();
                    lFieldValues.Add(new CLS_FieldValues("TypeContact", ((int)contactInfo.TypeContact).ToString(), FieldType.Integer));
                    lFieldValues.Add(new CLS_FieldValues("Contact", contactInfo.Contact, FieldType.alfanumeric));
                    lFieldValues.Add(new CLS_FieldValues("IdProject", contactInfo.IdProject.ToString(), FieldType.Integer));
                    lFieldValues.Add(new CLS_FieldValues("Project", contactInfo.Project, FieldType.alfanumeric));
                    lFieldValues.Add(new CLS_FieldValues("Rfc", contactInfo.Rfc, FieldType.alfanumeric));
                    lFieldValues.Add(new CLS_FieldValues("RazonSocial", contactInfo.RazonSocial, FieldType.alfanumeric));
                    lFieldValues.Add(new CLS_FieldValues("Observaciones", contactInfo.Observaciones, FieldType.alfanumeric));
                    if (contactInfo.UpdateDate != DateTime.MinValue)
                        lFieldValues.Add(new CLS_FieldValues("UpdateDate", contactInfo.UpdateDate.ToString(), FieldType.Datetime));
                    return Functions.UpdateinBook(BookName, lFieldValues, null, contactInfo.Id, ConnectionString);
                }
                else
                    throw new Exception("No se recibió parámetro para agregar.");
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Update: {0}", ex.Message));
            }
        }
        public int DeleteLogic(int Id)
        {
            try
            {
                // This does not check headerTableName first, so without a resolved table the SQL
                // is built with an empty name.
                return Convert.ToInt32(SqlHelper.ExecuteScalar(String.Format("UPDATE {0} SET NUM_DOC = (NUM_DOC * -1) WHERE NUM_DOC = {1}; SELECT @@RowCount", headerTableName, Id), ConnectionString));
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("DeleteLogic: {0}", ex.Message));
            }
        }
        /// <summary>
        /// Logically deletes every active contact that is not in the given list. With active rows
        /// a, b and c and a list of [a], rows b and c are negated and 2 is returned.
        /// </summary>
        public int DeleteOldContacts(List<CLS_Contacto_Info> Contacts)
        {
            try
            {
                // An empty list returns 0 and deletes nothing. Without this early return, the NOT
                // IN clause would be empty.
                if (Contacts == null || Contacts.Count == 0)
                    return 0;
                else if (string.IsNullOrEmpty(headerTableName))
                    throw new Exception(String.Format("No encontré la tabla de encabezado del book [{0}] ", BookName));
                // Each contact is quoted with its single quotes doubled. A null Contact becomes ''
                // and so matches only an empty contact.
                var Cts = Contacts.Select(x => "'" + x.Contact?.Replace("'", "''") + "'").ToArray();
                return Convert.ToInt32(SqlHelper.ExecuteScalar("UPDATE " + headerTableName + " SET NUM_DOC = (NUM_DOC * -1) WHERE Contact NOT IN (" + String.Join(",", Cts) + ") AND NUM_DOC > 0; SELECT @@RowCount;", ConnectionString));
            }
            catch (Exception ex)
            {
                throw new Exception("DeleteOldContacts: " + ex.Message);
            }
        }
        /// <summary>
        /// Stamps the current user's initials and one shared timestamp on the email row and on the
        /// phone row, each found by GetIdByEmailOrNumber. Contacts that are not found are skipped,
        /// yet the method still returns 1.
        /// </summary>
        public int ValidateContact(CLS_ContactoReport_Info contactInfo)
        {
            try
            {
                // The time is taken once, so both rows get the same ValidationDate.
                var Date = DateTime.Now;
                List<CLS_FieldValues> lFieldValues;
                if (!string.IsNullOrEmpty(contactInfo.Email))
                {
                    var Result = GetIdByEmailOrNumber(contactInfo.Email);
                    if (Result > 0)
                    {
                        lFieldValues = new List<CLS_FieldValues>
                        {
                            new CLS_FieldValues("UserValidate", LORVAVEX.EVRERA.GLOBAL.gUsuario.Iniciales, FieldType.alfanumeric),
                            new CLS_FieldValues("ValidationDate", Date.ToString(), FieldType.Datetime)
                        };
                        Functions.UpdateinBook(BookName, lFieldValues, null, Result, ConnectionString);
                    }
                }

                if (!string.IsNullOrEmpty(contactInfo.Phone))
                {
                    var Result = GetIdByEmailOrNumber(contactInfo.Phone);
                    if (Result > 0)
                    {
                        lFieldValues = new List<CLS_FieldValues>
                        {
                            new CLS_FieldValues("UserValidate", LORVAVEX.EVRERA.GLOBAL.gUsuario.Iniciales, FieldType.alfanumeric),
                            new CLS_FieldValues("ValidationDate", Date.ToString(), FieldType.Datetime)
                        };
                        Functions.UpdateinBook(BookName, lFieldValues, null, Result, ConnectionString);
                    }
                }
                return 1;
            }
            catch (Exception ex)
            {
                throw new Exception("ValidateContact: " + ex.Message);
            }
        }
        /// <summary>
        /// Lists active contacts that have no matching Email in the dbtabpass table of the database
        /// named by the configured DbPass. Each value is trimmed.
        /// </summary>
        public List<string> ContactsDontFound()
        {
            try
            {
                StringBuilder Query = new StringBuilder();
                Query.AppendLine("SELECT ");
                Query.AppendFormat("[{0}], P.NombrePW ", CLS_ContactoMultiempresa_Info.CampoDeContacto);
                Query.AppendFormat(" FROM {0} AS B", headerTableName);
                Query.AppendFormat(" LEFT JOIN [{0}].dbo.dbtabpass as P ", LORVAVEX.EVRERA.GLOBAL.CONFIG.DbPass);
                // COLLATE DATABASE_DEFAULT on both sides lets the two databases' columns be
                // compared even when their collations differ. The {0} argument is not used by this
                // format string.
                Query.AppendFormat(" On B.{1} COLLATE DATABASE_DEFAULT=P.Email COLLATE DATABASE_DEFAULT WHERE NUM_DOC > 0 ", headerTableName, CLS_ContactoMultiempresa_Info.CampoDeContacto);
                DataTable dt = SqlHelper.ExecuteDatatable(Query.ToString(), ConnectionString);
                if (dt != null)
                {
                    List<string> Contacts = new List<string>();
                    foreach (DataRow r in dt.Rows)
                    {
                        // A contact is reported only when it is non-null and the join found no
                        // NombrePW, meaning no user record carries that email.
                        if (r[CLS_ContactoMultiempresa_Info.CampoDeContacto] != DBNull.Value && r["NombrePW"] == DBNull.Value)
                            Contacts.Add(r[CLS_ContactoMultiempresa_Info.CampoDeContacto]?.ToString()?.Trim());
                    }
                    return Contacts;
                }
                else
                    throw new Exception("No se encontraron contactos registrados.");
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("ContactsDontFound: {0}", ex.Message));
            }
        }
        /// <summary>
        /// Looks up the table name with its own CLS_MAESTRA on the system connection. It returns an
        /// empty string when the book's table is not found.
        /// </summary>
        public string GetContactsOnSystemScript()
        {
            try
            {
                var QueryText = new StringBuilder();
                // The shared system connection is used here, not the instance's ConnectionString,
                // so the table name may differ from the headerTableName field.
                CLS_MAESTRA maestraDal = new CLS_MAESTRA() { ConnectionString = LORVAVEX.EVRERA.GLOBAL.CONFIG.SystemConnectionString };
                var headerTableName = maestraDal.GetHeaderTableName(BookName);
                if (!string.IsNullOrEmpty(headerTableName))
                {
                    QueryText.AppendLine("SELECT NUM_DOC AS Folio, ");
                    // A null or 0 type is labelled as email, and any other value is labelled as a
                    // phone number. Contacts with no user match are named 'USUARIO NO ENCONTRADO'.
                    QueryText.AppendFormat("CASE WHEN ISNULL({0},0)=0 Then 'Correo Electrónico' ELSE 'Numero Teléfonico' END As TipoContacto,", CLS_ContactoMultiempresa_Info.CampoDeTipoContacto);
                    QueryText.AppendFormat("[{0}] as Contacto, ISNULL(P.NombrePW,'USUARIO NO ENCONTRADO') AS Nombre, {1} as [Fecha de Actualizacion] ", CLS_ContactoMultiempresa_Info.CampoDeContacto, CLS_ContactoMultiempresa_Info.CampoUltimaActualizacion);
                    QueryText.AppendFormat(" FROM {0} AS B", headerTableName);
                    QueryText.AppendFormat(" LEFT JOIN [{0}].dbo.dbtabpass as P ", LORVAVEX.EVRERA.GLOBAL.CONFIG.DbPass);
                    QueryText.AppendFormat(" On B.{1} COLLATE DATABASE_DEFAULT=P.Email COLLATE DATABASE_DEFAULT WHERE NUM_DOC > 0 ", headerTableName, CLS_ContactoMultiempresa_Info.CampoDeContacto);
                }
                return QueryText.ToString();
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetQueryContact: {0}", ex.Message));
            }
        }
        /// <summary>
        /// Removes every row, including logically deleted ones with negative NUM_DOC, which
        /// DeleteLogic and DeleteOldContacts keep.
        /// </summary>
        public void TruncateTable()
        {
            try
            {
                if (!string.IsNullOrEmpty(headerTableName))
                    SqlHelper.ExecuteNonQuery("Truncate table " + headerTableName + ";", ConnectionString);
                else
                    throw new Exception(String.Format("No encontré la tabla de encabezado del book [{0}] ", BookName));
            }
            catch (Exception ex)
            {
                throw new Exception("TruncateTable: " + ex.Message);
            }
        }
        /// <summary>
        /// Sets UpdateDate on the active row whose Contact column equals the value, and returns 0
        /// without writing when there is none. Otherwise it returns what Functions.UpdateinBook
        /// reports.
        /// </summary>
        public int SetUpdateDate(string Contact, DateTime UpdateDate)
        {
            try
            {
                // A null scalar falls back to "0", so a missing contact gives Id 0 instead of a
                // conversion error.
                int Id = Convert.ToInt32(SqlHelper.ExecuteScalar("SELECT NUM_DOC FROM " + headerTableName + " WHERE Contact = '" + Contact?.Replace("'", "''") + "' AND NUM_DOC > 0;", ConnectionString) ?? "0");
                if (Id > 0)
                {
                    List<CLS_FieldValues> lFieldValues = new List<CLS_FieldValues>
                    {
                         new CLS_FieldValues("UpdateDate", UpdateDate.ToString(), FieldType.Datetime)
                    };
                    return Functions.UpdateinBook(BookName, lFieldValues, null, Id, ConnectionString);
                }
                else
                    return 0;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Update: {0}", ex.Message));
            }
        }
        /// <summary>
        /// The ConnectionString parameter hides the property, so the query runs on the given
        /// connection while the table name still comes from this instance.
        /// </summary>
        public DateTime GetContactUpdateDate(string Contact, string ConnectionString)
        {
            try
            {
                // The scalar is parsed with the current culture. No row, a null date or an
                // unparseable value all give DateTime.MinValue.
                if (DateTime.TryParse(SqlHelper.ExecuteScalar("SELECT UpdateDate FROM " + headerTableName + " WHERE Contact = '" + Contact?.Replace("'", "''") + "' AND NUM_DOC > 0;", ConnectionString)?.ToString(), out DateTime date))
                    return date;
                return DateTime.MinValue;
            }
            catch (Exception ex)
            {
                throw new Exception("GetContactUpdateDate: " + ex.Message);
            }
        }
    }
}
