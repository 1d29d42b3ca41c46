/*
 * Stores certificate rows with RFC, serial number, state, type and validity dates in a book chosen
 * at construction, adding company columns when the entity is a CLS_CertificadoMultiempresa_Info.
 * Writes go through the shared book functions with the list from GetFieldValues; reads, the
 * logical delete and the truncate run SQL directly on the header table resolved in the
 * constructor. Deleted rows stay in the table with a negated NUM_DOC, so the lists and the serial
 * lookup filter NUM_DOC > 0. The two report methods only build SQL text for the caller to run and
 * execute nothing.
 */
using BuzonTributarioCore.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using static LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.ModEnums;
using LORVAVEX.EVRERA.DataAccess;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace BuzonTributarioCore.DataLayer
{
    /// <summary>
    /// Certificates (e.firma and seals) of every company in [BTCertificadosMultiempresa]. The book name
    /// comes from the constructor, so the single-company certificates (CLS_Certificado_BAL) run this same
    /// code on their own book; the company columns are written only for a CLS_CertificadoMultiempresa_Info.
    /// </summary>
    public class CLS_CertificadoMultiempresa_DAL
    {
        /// <summary>
        /// Used only in the constructor to resolve the header table.
        /// </summary>
        CLS_MAESTRA maestraDal;
        public readonly string BookName;
        private readonly string headerTableName;
        public string ConnectionString { get; set; }

        /// <summary>
        /// Takes CONFIG's system connection, which CLS_Function.NewConnectionString points at the
        /// current project, and the multi-company book.
        /// </summary>
        public CLS_CertificadoMultiempresa_DAL() : this(LORVAVEX.EVRERA.GLOBAL.CONFIG.SystemConnectionString, "BTCertificadosMultiempresa")
        {
        }
        /// <summary>
        /// The table name is only resolved when a connection string is given. Otherwise it stays
        /// null, and the methods then throw a "book not found" error.
        /// </summary>
        public CLS_CertificadoMultiempresa_DAL(string connectionString, string bookName)
        {
            // BookName is set even without a connection, so the errors still name the book and
            // Insert and Update still have a book to write to.
            BookName = bookName;
            if (!string.IsNullOrEmpty(connectionString))
            {
                ConnectionString = connectionString;
                maestraDal = new CLS_MAESTRA() { ConnectionString = ConnectionString };
                headerTableName = maestraDal.GetHeaderTableName(BookName);
            }
        }
        /// <summary>
        /// Matches NUM_DOC exactly, without the live filter; a deleted row holds -Id, so a positive
        /// Id never finds it. Only the first row is mapped.
        /// </summary>
        public CLS_CertificadoMultiempresa_Info GetEntityObject(int Id)
        {
            try
            {
                if (string.IsNullOrEmpty(headerTableName))
                    throw new Exception(string.Format("No se encontró el book [{0}]", BookName));
                DataTable dt = SqlHelper.ExecuteDatatable(String.Format("Select * FROM {0} WHERE NUM_DOC = @Id;", headerTableName), new Hashtable { { "@Id", Id } }, ConnectionString, 0);
                return dt != null && dt.Rows.Count > 0 ? GetEntityObject(dt.Rows[0]) : null;
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObject: " + ex.Message);
            }
        }
        /// <summary>
        /// Null columns leave the property at its default; a book without the company columns gives
        /// only the certificate data.
        /// </summary>
        public CLS_CertificadoMultiempresa_Info GetEntityObject(DataRow row)
        {
            try
            {
                if (row == null)
                    throw new ArgumentNullException("El Valor del registro especificado está vació.");
                CLS_CertificadoMultiempresa_Info Certificado = new CLS_CertificadoMultiempresa_Info();
                if (row["NUM_DOC"] != DBNull.Value)
                    Certificado.Id = Convert.ToInt32(row["NUM_DOC"]);
                if (row["RFC"] != DBNull.Value)
                    Certificado.RFC = row["RFC"].ToString();
                if (row["NumeroSerie"] != DBNull.Value)
                    Certificado.NumeroSerie = row["NumeroSerie"].ToString();
                if (row["Estado"] != DBNull.Value)
                    Certificado.Estado = row["Estado"].ToString();
                if (row["Tipo"] != DBNull.Value)
                    Certificado.Tipo = row["Tipo"].ToString();
                if (row["FechaInicial"] != DBNull.Value)
                    Certificado.FechaInicial = Convert.ToDateTime(row["FechaInicial"]);
                if (row["FechaFinal"] != DBNull.Value)
                    Certificado.FechaFinal = Convert.ToDateTime(row["FechaFinal"]);
                // Only IdProject is tested, so a book that has it is expected to have Project,
                // RazonSocial and Observaciones too; a missing one throws and is wrapped below.
                if (!row.Table.Columns.Contains("IdProject"))
                    return Certificado;
                if (row["IdProject"] != DBNull.Value)
                    Certificado.IdProject = Convert.ToInt32(row["IdProject"]);
                if (row["Project"] != DBNull.Value)
                    Certificado.Project = row["Project"].ToString();
                if (row["RazonSocial"] != DBNull.Value)
                    Certificado.RazonSocial = row["RazonSocial"].ToString();
                if (row["Observaciones"] != DBNull.Value)
                    Certificado.Observaciones = row["Observaciones"].ToString();
                return Certificado;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetEntityObject: {0}", ex.Message));
            }
        }
        /// <summary>
        /// The live rows, or null when there are none.
        /// </summary>
        public List<CLS_CertificadoMultiempresa_Info> GetEntityObjects()
        {
            try
            {
                if (string.IsNullOrEmpty(headerTableName))
                    throw new Exception(String.Format("No encontré la tabla de encabezado del book [{0}] ", BookName));
                DataTable dt = SqlHelper.ExecuteDatatable(String.Format("Select * FROM {0} WHERE NUM_DOC > 0;", headerTableName), ConnectionString);
                // Stays null rather than empty when nothing is live, so callers must test for
                // null.
                List<CLS_CertificadoMultiempresa_Info> Docs = null;
                if (dt != null && dt.Rows.Count > 0)
                {
                    Docs = new List<CLS_CertificadoMultiempresa_Info>();
                    foreach (DataRow o in dt.Rows)
                        Docs.Add(GetEntityObject(o));
                }
                return Docs;
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObjects: " + ex.Message);
            }
        }
        /// <summary>
        /// The Id of the live certificate with that serial number, or 0.
        /// </summary>
        public int GetId(string numeroSerie)
        {
            try
            {
                if (string.IsNullOrEmpty(headerTableName))
                    throw new Exception(string.Format("No se encontró el book [{0}]", BookName));
                // A null serial is compared as an empty string.
                var Result = SqlHelper.ExecuteScalar(String.Format("Select NUM_DOC FROM {0} WHERE NUM_DOC > 0 AND NumeroSerie = @NumeroSerie;", headerTableName),
                    new Hashtable { { "@NumeroSerie", numeroSerie ?? "" } }, ConnectionString);
                // Result ?? 0 turns a missing row into 0; a live Id is always positive, so 0
                // cannot be mistaken for one.
                return Convert.ToInt32(Result ?? 0);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetId: {0}", ex.Message));
            }
        }
        /// <summary>
        /// Takes the base type so one method serves both books; the company fields are added only
        /// by the type test in GetFieldValues.
        /// </summary>
        public int Insert(CLS_Certificado_Info certificadoInfo)
        {
            try
            {
                if (certificadoInfo == null)
                    throw new Exception("No se recibió parámetro para agregar.");
                return Functions.InsertinBook(BookName, GetFieldValues(certificadoInfo), null, ConnectionString);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Insert:{0}", ex.Message));
            }
        }
        public int Update(CLS_Certificado_Info certificadoInfo)
        {
            try
            {
                if (certificadoInfo == null)
                    throw new Exception("No se recibió parámetro para actualizar.");
                // certificadoInfo.Id picks the row to update.
                return Functions.UpdateinBook(BookName, GetFieldValues(certificadoInfo), null, certificadoInfo.Id, ConnectionString);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Update: {0}", ex.Message));
            }
        }
        /// <summary>
        /// Dates still at MinValue (a company without certificate) are left out.
        /// </summary>
        private static List<CLS_FieldValues> GetFieldValues(CLS_Certificado_Info certificadoInfo)
        {
            // The four text fields are always sent, null values included.
            List<CLS_FieldValues> lFieldValues = new List<CLS_FieldValues>
            {
                new CLS_FieldValues("RFC", certificadoInfo.RFC, FieldType.alfanumeric),
                new CLS_FieldValues("NumeroSerie", certificadoInfo.NumeroSerie, FieldType.alfanumeric),
                new CLS_FieldValues("Estado", certificadoInfo.Estado, FieldType.alfanumeric),
                new CLS_FieldValues("Tipo", certificadoInfo.Tipo, FieldType.alfanumeric)
            };
            if (certificadoInfo.FechaInicial != DateTime.MinValue)
                lFieldValues.Add(new CLS_FieldValues("FechaInicial", certificadoInfo.FechaInicial.ToString(), FieldType.Datetime));
            if (certificadoInfo.FechaFinal != DateTime.MinValue)
                lFieldValues.Add(new CLS_FieldValues("FechaFinal", certificadoInfo.FechaFinal.ToString(), FieldType.Datetime));
            // IdProject is sent as text with the Integer field type, so project 12 goes as "12".
            if (certificadoInfo is CLS_CertificadoMultiempresa_Info company)
            {
                lFieldValues.Add(new CLS_FieldValues("RazonSocial", company.RazonSocial, FieldType.alfanumeric));
                lFieldValues.Add(new CLS_FieldValues("IdProject", company.IdProject.ToString(), FieldType.Integer));
                lFieldValues.Add(new CLS_FieldValues("Project", company.Project, FieldType.alfanumeric));
                lFieldValues.Add(new CLS_FieldValues("Observaciones", company.Observaciones, FieldType.alfanumeric));
            }
            return lFieldValues;
        }
        /// <summary>
        /// Id 15 becomes -15, so a repeated call with 15 matches nothing and returns 0.
        /// </summary>
        public int DeleteLogic(int Id)
        {
            try
            {
                // Logical delete: NUM_DOC is negated, so every read filtering NUM_DOC > 0 stops seeing
                // the row. Returns the rows changed, 0 when no row has that Id.
                return Convert.ToInt32(SqlHelper.ExecuteScalar(String.Format("UPDATE {0} SET NUM_DOC = (NUM_DOC * -1) WHERE NUM_DOC = @Id; SELECT @@RowCount", headerTableName), new Hashtable { { "@Id", Id } }, ConnectionString));
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("DeleteLogic: {0}", ex.Message));
            }
        }
        /// <summary>
        /// Removes every row, live and deleted alike, unlike DeleteLogic.
        /// </summary>
        public void TruncateTable()
        {
            try
            {
                if (string.IsNullOrEmpty(headerTableName))
                    throw new Exception(String.Format("No encontré la tabla de encabezado del book [{0}] ", BookName));
                SqlHelper.ExecuteNonQuery("Truncate table " + headerTableName + ";", ConnectionString);
            }
            catch (Exception ex)
            {
                throw new Exception("TruncateTable: " + ex.Message);
            }
        }
        /// <summary>
        /// The seal certificates (Tipo containing "SELLO") of every company, plus the companies stored
        /// without any certificate so their observations show.
        /// </summary>
        public string GetSellosMultiempresaReportScript()
        {
            try
            {
                return GetReportScript("Tipo LIKE '%SELLO%'");
            }
            catch (Exception ex)
            {
                throw new Exception("GetSellosMultiempresaReportScript: " + ex.Message);
            }
        }
        /// <summary>
        /// The e.firma certificates (Tipo containing "FIEL") of every company, plus the companies stored
        /// without any certificate so their observations show.
        /// </summary>
        public string GetFielsMultiempresaReportScript()
        {
            try
            {
                return GetReportScript("Tipo LIKE '%FIEL%'");
            }
            catch (Exception ex)
            {
                throw new Exception("GetFielsMultiempresaReportScript: " + ex.Message);
            }
        }
        /// <summary>
        /// A stored report runs as plain text, with no parameters: each report writes its type condition into the statement.
        /// </summary>
        private string GetReportScript(string tipoCondition)
        {
            if (string.IsNullOrEmpty(headerTableName))
                throw new Exception(string.Format("No se encontró el book [{0}]", BookName));
            StringBuilder QueryText = new StringBuilder();
            // IdProject is cast to text so the first report column is a string; the company
            // columns named here exist only in a book that has them, as BTCertificadosMultiempresa
            // does.
            QueryText.AppendFormat("SELECT CAST(IdProject AS NVARCHAR(50)) [ID PROYECTO], Project [PROYECTO], RFC, RazonSocial [RAZON SOCIAL], \n");
            QueryText.AppendFormat("NumeroSerie [NUMERO DE SERIE], Tipo [TIPO], Estado [ESTADO], FechaInicial [FECHA INICIAL], FechaFinal [FECHA FINAL], Observaciones [OBSERVACIONES] \n");
            QueryText.AppendFormat("FROM {0} \n", headerTableName);
            // The parentheses keep NUM_DOC > 0 over both alternatives; without them AND binds
            // first and deleted rows with an empty Tipo would appear. A NULL or empty Tipo marks a
            // company stored without certificate.
            QueryText.AppendFormat("WHERE NUM_DOC > 0 AND ({0} OR ISNULL(Tipo, '') = '') \n", tipoCondition);
            // Groups rows by project with the latest expiry first; SQL Server sorts NULL as
            // lowest, so rows without FechaFinal come last within each project.
            QueryText.AppendFormat("ORDER BY Project, FechaFinal DESC;");
            return QueryText.ToString();
        }
    }
}
