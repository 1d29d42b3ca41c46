using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using BuzonTributarioCore.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.EVRERA.DataAccess;
using static LORVAVEX.EVRERA.GLOBAL;
using static LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.ModEnums;

namespace BuzonTributarioCore.DataLayer
{
    /// <summary>
    /// Clase de acceso a datos para el libro [BTContactos], los medios de contacto de la empresa en el buzón.
    /// The book has the contact columns of CLS_ContactoMultiempresa_DAL without the company ones, so the
    /// validation, lookup, clean-up and update-date code of that class runs here on this book.
    /// </summary>
    public class CLS_Contacto_DAL : CLS_ContactoMultiempresa_DAL
    {
        public const string ContactosBookName = "BTContactos";

        public CLS_Contacto_DAL() : base(CONFIG.SystemConnectionString, ContactosBookName)
        {
        }

        public CLS_Contacto_DAL(string connectionString) : base(connectionString, ContactosBookName)
        {
        }

        public int Insert(CLS_Contacto_Info contactInfo)
        {
            try
            {
                if (contactInfo == null)
                    throw new Exception("No se recibió parámetro para agregar.");

                List<CLS_FieldValues> lFieldValues = new List<CLS_FieldValues>
                {
                    new CLS_FieldValues(CLS_Contacto_Info.FieldNames.TypeContact, ((int)contactInfo.TypeContact).ToString(), FieldType.Integer),
                    new CLS_FieldValues(CLS_Contacto_Info.FieldNames.Contact, contactInfo.Contact, FieldType.alfanumeric)
                };
                // As in the company contacts, a MinValue UpdateDate leaves the column empty.
                if (contactInfo.UpdateDate != DateTime.MinValue)
                    lFieldValues.Add(new CLS_FieldValues(CLS_Contacto_Info.FieldNames.UpdateDate, contactInfo.UpdateDate.ToString(), FieldType.Datetime));
                return Functions.InsertinBook(BookName, lFieldValues, null, ConnectionString);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Insert:{0}", ex.Message));
            }
        }

        /// <summary>
        /// One row per pair of contacts: the SAT page lists up to five slots, each with an e-mail and a phone,
        /// and they are stored in that order, so the n-th live e-mail goes with the n-th live phone. The row's
        /// user is the system user (dbtabpass of the Pass database) whose Email is the row's e-mail; the phone
        /// belongs to that same user. Valid, UserValidate and ValidationDate come from CheckForValidateContact.
        /// </summary>
        public List<CLS_ContactoReport_Info> GetEntityObjectsForReport(CLS_Configuracion_Info.TimePeriod UpdatePeriod)
        {
            try
            {
                if (string.IsNullOrEmpty(headerTableName))
                    throw new Exception(string.Format("No se encontró el book [{0}]", BookName));

                StringBuilder Query = new StringBuilder();
                Query.AppendFormat("SELECT B.*, P.NombrePW FROM {0} AS B", headerTableName);
                Query.AppendFormat(" LEFT JOIN [{0}].dbo.dbtabpass as P ", CONFIG.DbPass);
                Query.AppendFormat(" On B.{0} COLLATE DATABASE_DEFAULT=P.Email COLLATE DATABASE_DEFAULT WHERE B.NUM_DOC > 0 ORDER BY B.NUM_DOC", CLS_Contacto_Info.FieldNames.Contact);
                DataTable dt = SqlHelper.ExecuteDatatable(Query.ToString(), ConnectionString);

                var contacts = new List<CLS_ContactoMultiempresa_Info>();
                foreach (DataRow r in dt.Rows)
                {
                    // A contact shared by two users is listed once.
                    if (contacts.Any(c => c.Id == Convert.ToInt32(r["NUM_DOC"]))) continue;
                    CLS_ContactoMultiempresa_Info contact = GetEntityObject(r);
                    contact.User = r["NombrePW"] == DBNull.Value ? null : r["NombrePW"].ToString();
                    contacts.Add(contact);
                }
                var emails = contacts.Where(c => c.TypeContact == CLS_Contacto_Info.ContactMedium.Email).ToList();
                var phones = contacts.Where(c => c.TypeContact == CLS_Contacto_Info.ContactMedium.SMS).ToList();

                var report = new List<CLS_ContactoReport_Info>();
                for (int i = 0; i < Math.Max(emails.Count, phones.Count); i++)
                {
                    var email = i < emails.Count ? emails[i] : null;
                    var phone = i < phones.Count ? phones[i] : null;
                    if (phone != null)
                        phone.User = email?.User;

                    var row = new CLS_ContactoReport_Info
                    {
                        User = email?.User,
                        Email = email?.Contact,
                        Phone = phone?.Contact,
                        UpdateDateEmail = email?.UpdateDate ?? DateTime.MinValue,
                        UpdateDatePhone = phone?.UpdateDate ?? DateTime.MinValue
                    };
                    CheckForValidateContact(row, email, phone, UpdatePeriod);
                    report.Add(row);
                }
                return report;
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObjectsForReport: " + ex.Message);
            }
        }
    }
}
