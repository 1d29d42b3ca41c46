/*
 * Manages the notifications book and the PDFs attached to each notification. The constructor
 * builds the DAL and looks up the book record once; that cached bookInfo supplies the BookId every
 * attachment call needs, and file methods throw when the book was not found at construction.
 * Record methods pass straight to the DAL. Document methods store PDFs as attachments, copy them
 * into a Temp folder under the current directory, and then either start them with Process.Start or
 * read their text to pull out the reference number, e.firma and digital seal. Most methods rethrow
 * failures as new exceptions prefixed with their own name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using BuzonTributarioCore.DataLayer;
using BuzonTributarioCore.EntityObjects;
using DevExpress.Pdf;
using LORVAVEX.EVRERA.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;

namespace BuzonTributarioCore.BusinessLayer
{
    public class CLS_Notificacion_BAL
    {
        private CLS_Notificacion_DAL notificacionDAL;
        public string ConnectionString { get; set; }
        public const string TemplateVersion = "1.0.0.0";
        public const string BookName = CLS_Notificacion_DAL.BookName;
        private CLS_Book bookBAL;
        /// <summary>
        /// Read once by the constructor. It is null when the book did not exist at that moment, and
        /// then SaveFile and every download throw until a new instance is created after the book
        /// exists.
        /// </summary>
        private CLS_BookInfo bookInfo;

        /// <summary>
        /// The data the SAT's notification check asks for, read from the notification's acknowledgement (acuse).
        /// </summary>
        public class ValidationData
        {
            /// <summary>
            /// Each of the three values is an empty string, never null, when its label is missing,
            /// because a failed Match yields an empty group value.
            /// </summary>
            public string NoReferencia { get; set; }
            public string EFirma { get; set; }
            public string SelloDigital { get; set; }
        }

        public CLS_Notificacion_BAL() : this(LORVAVEX.EVRERA.GLOBAL.CONFIG.SystemConnectionString)
        {
        }

        public CLS_Notificacion_BAL(string connectionString)
        {
            ConnectionString = connectionString;
            notificacionDAL = new CLS_Notificacion_DAL(connectionString);
            // The book lookup runs here, so creating an instance already calls GetBook, and a
            // failure there leaves the constructor without the method-name prefix the other
            // methods add.
            bookBAL = new CLS_Book { ConnectionString = connectionString };
            bookInfo = bookBAL.GetBook(BookName);
        }

        #region book

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            try
            {
                var book = new CLS_BookInfo
                {
                    Name = BookName,
                    Description = "Almacena la información de las notificaciones del buzón tributario.",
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
        /// The three *File fields hold the attached PDFs; their columns keep the file names.
        /// </summary>
        public CLS_Template_Field_Collection GetTemplateFields()
        {
            var fields = new CLS_Template_Field_Collection();
            // The position is taken from fields.Count before the field is added, so call n
            // (counting from 0) lands at Coord_Y 26 + 20n and TabIndex 4 + 4n; Valido, the
            // thirteenth call, gets Y 266 and TabIndex 52.
            void Add(string fieldType, string fieldName, string description, int length = 0) => fields.Add(new CLS_Template_Fields
            {
                SectionType = 'E', FieldType = fieldType, FieldName = fieldName, Description = description, Length = length,
                Coord_X = 5, Coord_Y = 26 + 20 * fields.Count, Width = 112, TabIndex = 4 + 4 * fields.Count, ActualizaChecka = true
            });

            Add("FECHA", CLS_Notificacion_Info.FieldNames.FechaRecuperacion, "Fecha de recuperación");
            Add("TEXTO", CLS_Notificacion_Info.FieldNames.FolioAdministrativo, "Folio administrativo", 150);
            Add("TEXTO", CLS_Notificacion_Info.FieldNames.AutoridadEmisora, "Autoridad emisora", 1000);
            Add("TEXTO", CLS_Notificacion_Info.FieldNames.ActoAdministrativo, "Acto administrativo", 1000);
            Add("FECHA", CLS_Notificacion_Info.FieldNames.FechaNotificacion, "Fecha de notificación");
            Add("NUMERO", CLS_Notificacion_Info.FieldNames.Prioridad, "Prioridad");
            Add("TEXTO", CLS_Notificacion_Info.FieldNames.RFCEmpresa, "RFC de la empresa", 20);
            // These three field names are the keys SaveFile and DownloadFile use to address the
            // attachments, so renaming them here breaks the link to stored files.
            Add("ARCHIVO", CLS_Notificacion_Info.FieldNames.AvisoNotificacionFile, "Aviso de notificación");
            Add("ARCHIVO", CLS_Notificacion_Info.FieldNames.ActoAdministrativoFile, "Acto administrativo (documento)");
            Add("ARCHIVO", CLS_Notificacion_Info.FieldNames.AcuseNotificacionFile, "Acuse de notificación");
            Add("NUMERO", CLS_Notificacion_Info.FieldNames.Leido, "Leído");
            Add("FECHA", CLS_Notificacion_Info.FieldNames.FechaDeteccionLectura, "Fecha de detección de lectura");
            Add("NUMERO", CLS_Notificacion_Info.FieldNames.Valido, "Válido");
            return fields;
        }

        #endregion

        #region metodos

        public int Save(CLS_Notificacion_Info notificacionInfo)
        {
            try
            {
                // A null argument is refused before any DAL call. Id 0 inserts and returns the new
                // Id; any other Id updates and returns that same Id, without reading it back.
                if (notificacionInfo == null)
                    throw new Exception("No recibí el parámetro correcto para guardar los datos.");

                if (notificacionInfo.Id == 0)
                    return notificacionDAL.Insert(notificacionInfo);

                notificacionDAL.Update(notificacionInfo);
                return notificacionInfo.Id;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Save: {0}", ex.Message));
            }
        }

        public CLS_Notificacion_Info GetEntityObject(int id)
        {
            try
            {
                return notificacionDAL.GetEntityObject(id);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetEntityObject: {0}", ex.Message));
            }
        }

        public CLS_Notificacion_Info GetEntityObjectByFolioAdministrativo(string folioAdministrativo)
        {
            try
            {
                return notificacionDAL.GetEntityObjectByFolioAdministrativo(folioAdministrativo);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetEntityObjectByFolioAdministrativo: {0}", ex.Message));
            }
        }

        public List<CLS_Notificacion_Info> GetEntityObjects()
        {
            try
            {
                return notificacionDAL.GetEntityObjects();
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetEntityObjects: {0}", ex.Message));
            }
        }

        public List<CLS_Notificacion_Info> GetEntityObjectsByDateRange(DateTime StartDate, DateTime EndDate)
        {
            try
            {
                return notificacionDAL.GetEntityObjectsByDateRange(StartDate, EndDate);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetEntityObjectsByDateRange: {0}", ex.Message));
            }
        }

        public List<CLS_Notificacion_Info> GetPriorityEntityObjects()
        {
            try
            {
                return notificacionDAL.GetPriorityEntityObjects();
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetPriorityEntityObjects: {0}", ex.Message));
            }
        }

        public int GetLastId()
        {
            try
            {
                return notificacionDAL.GetLastId();
            }
            catch (Exception ex)
            {
                throw new Exception("GetLastId: " + ex.Message);
            }
        }

        public void FixAttachments()
        {
            try
            {
                notificacionDAL.FixAttachments();
            }
            catch (Exception ex)
            {
                throw new Exception("FixAttachments: " + ex.Message);
            }
        }

        #endregion

        #region documentos

        /// <summary>
        /// Stores the PDF in the attachment field of the notification as "&lt;FileName&gt;.pdf", the
        /// name the caller then writes into that field's column.
        /// </summary>
        public void SaveFile(int Id, string FileName, string FieldName, byte[] FileData)
        {
            try
            {
                // Attachments are keyed by the cached BookId, section "E", the field name and the
                // row Id, the same key DownloadFile reads with.
                if (bookInfo == null)
                    throw new Exception($"No se encontró el book [{BookName}]");

                // The ".pdf" suffix and content type are fixed whatever the bytes are. A null
                // FileData fails on its Length, and that failure comes back wrapped as SaveFile.
                // UserInitials becomes null when no global user is set, because of the
                // null-conditional access.
                var fileInfo = new CLS_FileFieldAttachInfo
                {
                    FileName = FileName + ".pdf",
                    FileSize = FileData.Length,
                    FileData = FileData,
                    ContentType = ".pdf",
                    BookId = bookInfo.Id,
                    SectionType = "E",
                    FieldName = FieldName,
                    RowId = Id,
                    UserInitials = LORVAVEX.EVRERA.GLOBAL.gUsuario?.Iniciales,
                    UploadDate = DateTime.Now
                };

                new CLS_FileFieldAttachmentBAL { ConnectionString = ConnectionString }.Save(fileInfo);
            }
            catch (Exception ex)
            {
                throw new Exception("SaveFile: " + ex.Message);
            }
        }

        public string DownloadLocalActoAdministrativo(CLS_Notificacion_Info notificacionInfo)
        {
            try
            {
                // Returns the local path, or null when there is no act document; unlike
                // OpenDocument it does not throw for a missing attachment.
                return DownloadFile(notificacionInfo.Id, CLS_Notificacion_Info.FieldNames.ActoAdministrativoFile);
            }
            catch (Exception ex)
            {
                throw new Exception("DownloadLocalActoAdministrativo: " + ex.Message);
            }
        }

        public void OpenAvisoNotificacionDocument(CLS_Notificacion_Info notificacionInfo)
        {
            OpenDocument(notificacionInfo, CLS_Notificacion_Info.FieldNames.AvisoNotificacionFile, "el aviso de notificación");
        }

        public void OpenActoAdministrativoDocument(CLS_Notificacion_Info notificacionInfo)
        {
            OpenDocument(notificacionInfo, CLS_Notificacion_Info.FieldNames.ActoAdministrativoFile, "el acto administrativo");
        }

        public void OpenAcuseNotificationDocument(CLS_Notificacion_Info notificacionInfo)
        {
            OpenDocument(notificacionInfo, CLS_Notificacion_Info.FieldNames.AcuseNotificacionFile, "el acuse de notificación");
        }

        /// <summary>
        /// Shared by the three Open methods: it copies the attachment into Temp and hands the
        /// resulting path to Process.Start.
        /// </summary>
        private void OpenDocument(CLS_Notificacion_Info notificacionInfo, string fieldName, string documentName)
        {
            try
            {
                var path = DownloadFile(notificacionInfo.Id, fieldName);
                // A missing attachment gives a message that names the notification's folio and the
                // document it lacks.
                if (string.IsNullOrEmpty(path))
                    throw new Exception($"La notificación {notificacionInfo.FolioAdministrativo} no tiene {documentName}.");

                Process.Start(path);
            }
            catch (Exception ex)
            {
                throw new Exception("OpenDocument: " + ex.Message);
            }
        }

        /// <summary>
        /// Reads the reference number, the e.firma and the digital seal from the text of the
        /// notification's acknowledgement PDF (field AcuseNotificacionFile). A label not found gives "".
        /// </summary>
        public ValidationData ExtractValidationData(CLS_Notificacion_Info notificacionInfo)
        {
            try
            {
                var path = DownloadFile(notificacionInfo.Id, CLS_Notificacion_Info.FieldNames.AcuseNotificacionFile);
                if (string.IsNullOrEmpty(path))
                    throw new Exception($"La notificación {notificacionInfo.FolioAdministrativo} no tiene el acuse de notificación.");

                string text;
                // The using block releases the loaded PDF before the regexes run, so only the
                // extracted text is kept.
                using (var documentProcessor = new PdfDocumentProcessor())
                {
                    documentProcessor.LoadDocument(path);
                    text = documentProcessor.Text;
                }

                // NoReferencia accepts "No. de referencia", "No de referencia" or "Número"/"Numero
                // de referencia", with or without a colon, ignoring case, and keeps one run of
                // word characters, hyphens or slashes: "Número de referencia: ABC-12/3" gives
                // "ABC-12/3". The e.firma label can be "Firma electrónica", "Firma electronica" or
                // "e.firma".
                return new ValidationData
                {
                    NoReferencia = Regex.Match(text, @"(?:No\.?|N[úu]mero)\s*de\s*referencia\s*:?\s*([\w\-/]+)", RegexOptions.IgnoreCase).Groups[1].Value,
                    EFirma = ExtractLabelValue(text, @"(?:Firma\s+electr[óo]nica|e\.firma)"),
                    SelloDigital = ExtractLabelValue(text, @"Sello\s+digital")
                };
            }
            catch (Exception ex)
            {
                throw new Exception("ExtractValidationData: " + ex.Message);
            }
        }

        /// <summary>
        /// The value after "label:" (one more word may sit between label and colon): a base64 string
        /// that may go on over the following lines, joined without the line breaks.
        /// </summary>
        private static string ExtractLabelValue(string text, string label)
        {
            // The value starts after the colon and must end at a line break or at the end of the
            // text. Following lines are appended only while they consist solely of base64
            // characters. Example: "Sello digital: AB+c\nD/e=\nFin del acuse" captures
            // "AB+c\nD/e=", because the spaces in the third line stop the capture.
            var match = Regex.Match(text, label + @"(?:\s+\w+)?\s*:\s*([A-Za-z0-9+/=]+(?:\r?\n[A-Za-z0-9+/=]+)*)(?=\r?\n|$)", RegexOptions.IgnoreCase);
            // Removes the line breaks kept by the multi-line capture, so the example gives
            // "AB+cD/e="; when the label is not found the result is "".
            return Regex.Replace(match.Groups[1].Value, @"\s", "");
        }

        /// <summary>
        /// Writes the attachment to the Temp folder under the current directory with its stored name
        /// and returns the path; null when the notification has no such attachment.
        /// </summary>
        private string DownloadFile(int Id, string FieldName)
        {
            // The same cached-book check as SaveFile, so downloads need the book to have existed
            // when this instance was created.
            if (bookInfo == null)
                throw new Exception($"No se encontró el book [{BookName}]");

            var attachmentBAL = new CLS_FileFieldAttachmentBAL { ConnectionString = ConnectionString };
            // An empty or null stored name means the field has no attachment, and the caller then
            // gets null instead of a path.
            var fileName = attachmentBAL.GetFileName(bookInfo.Id, "E", Id, FieldName);
            if (string.IsNullOrEmpty(fileName))
                return null;

            // Temp is resolved against Environment.CurrentDirectory, the process's working
            // directory at the time of the call, so changing the working directory changes where
            // the files are written.
            var path = Path.Combine(Environment.CurrentDirectory, "Temp", fileName);
            CLS_FileAccess.WriteFile(path, attachmentBAL.GetFileData(bookInfo.Id, "E", Id, FieldName));
            return path;
        }

        #endregion
    }
}
