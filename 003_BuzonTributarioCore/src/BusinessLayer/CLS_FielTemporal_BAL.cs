using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using BuzonTributarioCore.DataLayer;
using BuzonTributarioCore.EntityObjects;
using LORVAVEX.EVRERA.BusinessLayer;
using LORVAVEX.EVRERA.DataAccess;
using LORVAVEX.MINETRA.CoreFoundation.Chk_Net.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.CHK_NET.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;

namespace BuzonTributarioCore.BusinessLayer
{
    /// <summary>
    /// The company's e.firma (FIEL): certificate (.cer) and key (.key) attached to the single record of
    /// the book, with RFC, key password and expiry date.
    /// </summary>
    public class CLS_FielTemporal_BAL
    {
        private CLS_FielTemporal_DAL fielTemporalDAL;
        public string ConnectionString { get; set; }
        public const string TemplateVersion = "1.0.0.0";
        public const string BookName = CLS_FielTemporal_DAL.BookName;

        public CLS_FielTemporal_BAL() : this(LORVAVEX.EVRERA.GLOBAL.CONFIG.SystemConnectionString)
        {
        }

        public CLS_FielTemporal_BAL(string connectionString)
        {
            ConnectionString = connectionString;
            fielTemporalDAL = new CLS_FielTemporal_DAL(connectionString);
        }

        #region book

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            try
            {
                var book = new CLS_BookInfo
                {
                    Name = BookName,
                    Description = "Almacena la Fiel de la empresa: certificado, clave privada y su contraseña.",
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
        /// RutaCertificado and RutaKey are attachment fields (the .cer and the .key).
        /// </summary>
        public CLS_Template_Field_Collection GetTemplateFields()
        {
            var fields = new CLS_Template_Field_Collection();
            void Add(string fieldType, string fieldName, string description, int length = 0) => fields.Add(new CLS_Template_Fields
            {
                SectionType = 'E', FieldType = fieldType, FieldName = fieldName, Description = description, Length = length,
                Coord_X = 5, Coord_Y = 26 + 20 * fields.Count, Width = 112, TabIndex = 4 + 4 * fields.Count, ActualizaChecka = true
            });

            Add("ARCHIVO", CLS_FielTemporalInfo.FieldNames.RutaCertificado, "Certificado (.cer)");
            Add("ARCHIVO", CLS_FielTemporalInfo.FieldNames.RutaKey, "Clave privada (.key)");
            Add("TEXTO", CLS_FielTemporalInfo.FieldNames.RFC, "RFC", 13);
            Add("TEXTO", CLS_FielTemporalInfo.FieldNames.ClavePrivada, "Contraseña de la clave privada", 200);
            Add("FECHA", CLS_FielTemporalInfo.FieldNames.FechaVencimiento, "Fecha de vencimiento");
            return fields;
        }

        #endregion

        #region metodos

        /// <summary>
        /// The configured FIEL record, or null when none was captured.
        /// </summary>
        public CLS_FielTemporalInfo GetFielInfo()
        {
            try
            {
                return fielTemporalDAL.GetFielInfo();
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetFielInfo: {0}", ex.Message));
            }
        }

        /// <summary>
        /// The certificate's expiry (NotAfter, local time). With downloadCertificate the .cer is taken from the
        /// record's attachment (written to Temp); otherwise RutaCertificado must already be the path of a .cer file.
        /// </summary>
        public DateTime GetExpirationDate(CLS_FielTemporalInfo fielInfo, bool downloadCertificate)
        {
            try
            {
                if (fielInfo == null)
                    throw new Exception("No se tiene configurado la fiel");

                var path = downloadCertificate ? DownloadCertificate(fielInfo) : fielInfo.RutaCertificado;
                if (string.IsNullOrEmpty(path) || !File.Exists(path))
                    throw new Exception("No se encontró el certificado de la fiel.");

                return new X509Certificate2(File.ReadAllBytes(path)).NotAfter;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetExpirationDate: {0}", ex.Message));
            }
        }

        /// <summary>
        /// For every project of project.sys: reads the expiry of its FIEL certificate and stores it in the
        /// record's FechaVencimiento. Projects without a captured FIEL are skipped; the projects that could not
        /// be checked are reported together in one exception at the end.
        /// </summary>
        public void VerifyExpirationDateFiels()
        {
            try
            {
                var projectBAL = new CLS_Project();
                List<CLS_ProjectInfo> projects = projectBAL.DeserializeProjects();
                if (projects == null || projects.Count == 0)
                    throw new Exception("No se encuentra el project.sys o este esta vació.");

                var errors = new List<string>();
                foreach (CLS_ProjectInfo project in projects)
                {
                    try
                    {
                        string connectionString = projectBAL.GetConnectionStringsObject(project)?.SystemConnectionString ?? "";
                        if (string.IsNullOrEmpty(connectionString) || !SqlHelper.VerifyDatabaseConnection(connectionString))
                            throw new Exception("No se pudo establecer conexión con la Base de datos.");

                        if (!new CLS_Book { ConnectionString = connectionString }.ChkifBookExists(BookName))
                            continue;

                        var fielBAL = new CLS_FielTemporal_BAL(connectionString);
                        CLS_FielTemporalInfo fielInfo = fielBAL.GetFielInfo();
                        if (fielInfo == null)
                            continue;

                        fielBAL.fielTemporalDAL.SetExpirationDate(fielInfo.Id, fielBAL.GetExpirationDate(fielInfo, true));
                    }
                    catch (Exception ex)
                    {
                        errors.Add($"{project.ConfigurationName}: {ex.Message}");
                    }
                }

                if (errors.Count > 0)
                    throw new Exception("No se pudo validar la Fiel de: " + string.Join("; ", errors));
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("VerifyExpirationDateFiels: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Writes the record's .cer attachment to the Temp folder under the current directory and returns the path,
        /// or null when no certificate is attached.
        /// </summary>
        private string DownloadCertificate(CLS_FielTemporalInfo fielInfo)
        {
            CLS_BookInfo bookInfo = new CLS_Book { ConnectionString = ConnectionString }.GetBook(BookName);
            if (bookInfo == null)
                throw new Exception($"No se encontró el book [{BookName}]");

            var attachmentBAL = new CLS_FileFieldAttachmentBAL { ConnectionString = ConnectionString };
            var fileName = attachmentBAL.GetFileName(bookInfo.Id, "E", fielInfo.Id, CLS_FielTemporalInfo.FieldNames.RutaCertificado);
            if (string.IsNullOrEmpty(fileName))
                return null;

            var path = Path.Combine(Environment.CurrentDirectory, "Temp", Path.GetFileName(fileName));
            CLS_FileAccess.WriteFile(path, attachmentBAL.GetFileData(bookInfo.Id, "E", fielInfo.Id, CLS_FielTemporalInfo.FieldNames.RutaCertificado));
            return path;
        }

        #endregion
    }
}
