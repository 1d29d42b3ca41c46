using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using BuzonTributarioCore.DataLayer;
using BuzonTributarioCore.EntityObjects;
using DevExpress.Pdf;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;

namespace BuzonTributarioCore.BusinessLayer
{
    /// <summary>
    /// The company's contact channels registered in the SAT mailbox (e-mails and phones) and their
    /// validation by the system users.
    /// </summary>
    public class CLS_Contacto_BAL
    {
        private CLS_Contacto_DAL contactoDAL;
        public string ConnectionString { get; set; }
        public const string TemplateVersion = "1.0.0.0";
        public const string BookName = CLS_Contacto_DAL.ContactosBookName;

        public CLS_Contacto_BAL() : this(LORVAVEX.EVRERA.GLOBAL.CONFIG.SystemConnectionString)
        {
        }

        public CLS_Contacto_BAL(string connectionString)
        {
            ConnectionString = connectionString;
            contactoDAL = new CLS_Contacto_DAL(connectionString);
        }

        #region book

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            try
            {
                var book = new CLS_BookInfo
                {
                    Name = BookName,
                    Description = "Almacena los medios de contacto de la empresa registrados en el buzón tributario.",
                    Status = CLS_BookInfo.eStatus.Activo
                };

                var template = new CLS_Template
                {
                    Version = TemplateVersion,
                    Description = BookName,
                    Fields = GetTemplateFields()
                };

                return new CLS_BookStructure(AssemblyName, book, "Book", template);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetBookStructure: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Header fields stacked in one column: Coord_Y grows by 20 from 26 and TabIndex by 4 from 4.
        /// </summary>
        public CLS_Template_Field_Collection GetTemplateFields()
        {
            var fields = new CLS_Template_Field_Collection();
            void Add(string fieldType, string fieldName, string description, int length = 0) => fields.Add(new CLS_Template_Fields
            {
                SectionType = 'E', FieldType = fieldType, FieldName = fieldName, Description = description, Length = length,
                Coord_X = 5, Coord_Y = 26 + 20 * fields.Count, Width = 112, TabIndex = 4 + 4 * fields.Count, ActualizaChecka = true
            });

            Add("NUMERO", CLS_Contacto_Info.FieldNames.TypeContact, "Tipo de Contacto (0 correo, 1 teléfono)", 10);
            Add("TEXTO", CLS_Contacto_Info.FieldNames.Contact, "Contacto", 200);
            Add("FECHA", CLS_Contacto_Info.FieldNames.UpdateDate, "Fecha de actualización");
            Add("TEXTO", CLS_Contacto_Info.FieldNames.UserValidate, "Usuario valida", 50);
            Add("FECHA", CLS_Contacto_Info.FieldNames.ValidationDate, "Fecha de validación");
            return fields;
        }

        #endregion

        #region metodos

        /// <summary>
        /// The contacts by user with their validation state; a validation expires after the contact
        /// validation period of the general configuration (none configured: validating once is enough).
        /// </summary>
        public List<CLS_ContactoReport_Info> GetEntityObjectsForReport()
        {
            try
            {
                var configuracion = new CLS_Configuracion_BAL(ConnectionString).GetDefaultObject();
                return contactoDAL.GetEntityObjectsForReport(configuracion?.PeriodoValidacionContactos ?? CLS_Configuracion_Info.TimePeriod.NoUpdate);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetEntityObjectsForReport: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Stamps the logged-in user and the current time on the row's e-mail and phone contacts.
        /// </summary>
        public bool UpdateValidation(CLS_ContactoReport_Info contactInfo)
        {
            try
            {
                return contactoDAL.ValidateContact(contactInfo) > 0;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("UpdateValidation: {0}", ex.Message));
            }
        }

        /// <summary>
        /// The contacts whose value is the e-mail of no system user.
        /// </summary>
        public List<string> ContactsDontFound()
        {
            try
            {
                return contactoDAL.ContactsDontFound();
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("ContactsDontFound: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Soft-deletes every stored contact that is not in the list (the contacts now registered in the SAT).
        /// </summary>
        public int DeleteOldContacts(List<CLS_Contacto_Info> contacts)
        {
            try
            {
                return contactoDAL.DeleteOldContacts(contacts);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("DeleteOldContacts: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Inserts the contact unless a live one has the same value; returns the Id of the stored contact.
        /// </summary>
        public int InsertIfNotExists(CLS_Contacto_Info contactInfo)
        {
            try
            {
                int id = contactoDAL.GetIdByEmailOrNumber(contactInfo.Contact);
                return id > 0 ? id : contactoDAL.Insert(contactInfo);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("InsertIfNotExists: {0}", ex.Message));
            }
        }

        public int SetUpdateDate(string contact, DateTime updateDate)
        {
            try
            {
                return contactoDAL.SetUpdateDate(contact, updateDate);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("SetUpdateDate: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Reads the acknowledgement PDF of an "actualización de medios de contacto" communiqué: the contact
        /// is the e-mail in its text, else a 10-digit phone number; the update date is the first date in it
        /// (dd/MM/yyyy with an optional time, or "d de mes de yyyy"). What is not found stays empty.
        /// </summary>
        public CLS_Contacto_Info ExtractContactUpdateDateByAcuse(string acusePath)
        {
            try
            {
                string text;
                using (var documentProcessor = new PdfDocumentProcessor())
                {
                    documentProcessor.LoadDocument(acusePath);
                    text = documentProcessor.Text;
                }

                var contactInfo = new CLS_Contacto_Info();
                var email = Regex.Match(text, @"[\w\.\-+]+@[\w\-]+(?:\.[\w\-]+)+");
                var phone = Regex.Match(text, @"(?<!\d)\d{10}(?!\d)");
                if (email.Success)
                {
                    contactInfo.TypeContact = CLS_Contacto_Info.ContactMedium.Email;
                    contactInfo.Contact = email.Value;
                }
                else if (phone.Success)
                {
                    contactInfo.TypeContact = CLS_Contacto_Info.ContactMedium.SMS;
                    contactInfo.Contact = phone.Value;
                }

                var culture = new CultureInfo("es-MX");
                var date = Regex.Match(text, @"\b(\d{1,2}/\d{1,2}/\d{4})(?:\s+(?:a\s+las\s+)?(\d{1,2}:\d{2}(?::\d{2})?))?|\b(\d{1,2}\s+de\s+[a-záéíóú]+\s+de\s+\d{4})", RegexOptions.IgnoreCase);
                if (date.Success && date.Groups[1].Success)
                    contactInfo.UpdateDate = DateTime.ParseExact((date.Groups[1].Value + " " + date.Groups[2].Value).Trim(),
                        new[] { "d/M/yyyy", "d/M/yyyy H:mm", "d/M/yyyy H:mm:ss" }, culture, DateTimeStyles.None);
                else if (date.Success)
                    contactInfo.UpdateDate = DateTime.ParseExact(Regex.Replace(date.Groups[3].Value.ToLower(), @"\s+", " "), "d 'de' MMMM 'de' yyyy", culture, DateTimeStyles.None);

                return contactInfo;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("ExtractContactUpdateDateByAcuse: {0}", ex.Message));
            }
        }

        #endregion
    }
}
