/*
 * Business layer for the compliance opinions book. Besides describing the book and saving rows
 * through CLS_OpinionCumplimiento_DAL, it stores and opens each opinion's PDF as a file attachment
 * and provides a subset with processes over the book. The constructor resolves the book record
 * once into bookInfo, and both attachment methods need it for BookId, so the book must already
 * exist when the instance is built. An opinion should be saved before its file, because SaveFile
 * keys the attachment on the opinion's Id. Errors are rethrown as new Exceptions whose message
 * begins with the method name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using BuzonTributarioCore.DataLayer;
using BuzonTributarioCore.EntityObjects;
using LORVAVEX.EVRERA.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;

namespace BuzonTributarioCore.BusinessLayer
{
    /// <summary>
    /// The compliance opinions (opinión de cumplimiento) requested from the SAT, each with its PDF.
    /// </summary>
    public class CLS_OpinionCumplimiento_BAL
    {
        private CLS_OpinionCumplimiento_DAL opinionDAL;
        public string ConnectionString { get; set; }
        public const string TemplateVersion = "1.0.0.0";
        public const string BookName = CLS_OpinionCumplimiento_DAL.BookName;
        /// <summary>
        /// Used both to look the subset up and to name the one created on a miss.
        /// </summary>
        private const string _subsetName = "SubSet_OpinionesCumplimiento";
        /// <summary>
        /// Looked up once in the constructor and never refreshed. If the book did not exist then,
        /// this stays null, and SaveFile and OpenDocument throw even after the book is created.
        /// </summary>
        private CLS_BookInfo bookInfo;

        public CLS_OpinionCumplimiento_BAL() : this(LORVAVEX.EVRERA.GLOBAL.CONFIG.SystemConnectionString)
        {
        }

        public CLS_OpinionCumplimiento_BAL(string connectionString)
        {
            ConnectionString = connectionString;
            opinionDAL = new CLS_OpinionCumplimiento_DAL(connectionString);
            // The book lookup uses the same connection string as the DAL. SaveFile and
            // OpenDocument read ConnectionString at call time instead, so changing it later
            // affects only those attachment calls.
            bookInfo = new CLS_Book { ConnectionString = connectionString }.GetBook(BookName);
        }

        #region book

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            try
            {
                var book = new CLS_BookInfo
                {
                    Name = BookName,
                    Description = "Almacena las opiniones de cumplimiento obtenidas del SAT.",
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
        /// DocumentoAdjunto is the attachment field of the PDF.
        /// </summary>
        public CLS_Template_Field_Collection GetTemplateFields()
        {
            var fields = new CLS_Template_Field_Collection();
            // The object initializer reads fields.Count before fields.Add runs, so each field's
            // position comes from how many were added before it. RFC lands at Y 26 / TabIndex 4,
            // FechaRecuperacion at 46 / 8 and DocumentoAdjunto at 66 / 12, so the order of the Add
            // calls below is the layout.
            void Add(string fieldType, string fieldName, string description, int length = 0) => fields.Add(new CLS_Template_Fields
            {
                SectionType = 'E', FieldType = fieldType, FieldName = fieldName, Description = description, Length = length,
                Coord_X = 5, Coord_Y = 26 + 20 * fields.Count, Width = 112, TabIndex = 4 + 4 * fields.Count, ActualizaChecka = true
            });

            Add("TEXTO", CLS_OpinionCumplimiento_Info.FieldNames.RFC, "RFC", 20);
            Add("FECHA", CLS_OpinionCumplimiento_Info.FieldNames.FechaRecuperacion, "Fecha de recuperación");
            // ARCHIVO makes this an attachment field. SaveFile and OpenDocument reach it by this
            // same field name, section "E" and the row Id.
            Add("ARCHIVO", CLS_OpinionCumplimiento_Info.FieldNames.DocumentoAdjunto, "Opinión de cumplimiento (PDF)");
            return fields;
        }

        #endregion

        #region metodos

        public int Save(CLS_OpinionCumplimiento_Info opinionInfo)
        {
            try
            {
                // A null opinion is rejected with a message, which the catch below turns into
                // "Save: No recibí ...".
                if (opinionInfo == null)
                    throw new Exception("No recibí el parámetro correcto para guardar los datos.");

                if (opinionInfo.Id == 0)
                    return opinionDAL.Insert(opinionInfo);

                opinionDAL.Update(opinionInfo);
                return opinionInfo.Id;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Save: {0}", ex.Message));
            }
        }

        public CLS_OpinionCumplimiento_Info GetEntityObject(int id)
        {
            try
            {
                return opinionDAL.GetEntityObject(id);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetEntityObject: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Stores the PDF in the opinion's DocumentoAdjunto field under the name the opinion carries.
        /// </summary>
        public void SaveFile(CLS_OpinionCumplimiento_Info opinionInfo, byte[] fileData)
        {
            try
            {
                if (bookInfo == null)
                    throw new Exception($"No se encontró el book [{BookName}]");

                // RowId is the opinion's Id, so the opinion must be saved first; with Id 0 the
                // file is recorded against row 0. FileSize is read from the array, so a null
                // fileData throws and surfaces as "SaveFile: ...". UserInitials is null when no
                // global user is set.
                var fileInfo = new CLS_FileFieldAttachInfo
                {
                    FileName = opinionInfo.DocumentoAdjunto,
                    FileSize = fileData.Length,
                    FileData = fileData,
                    ContentType = ".pdf",
                    BookId = bookInfo.Id,
                    SectionType = "E",
                    FieldName = CLS_OpinionCumplimiento_Info.FieldNames.DocumentoAdjunto,
                    RowId = opinionInfo.Id,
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

        /// <summary>
        /// Writes the opinion's PDF to the Temp folder under the current directory and opens it.
        /// </summary>
        public void OpenDocument(CLS_OpinionCumplimiento_Info opinionInfo)
        {
            try
            {
                if (bookInfo == null)
                    throw new Exception($"No se encontró el book [{BookName}]");

                var attachmentBAL = new CLS_FileFieldAttachmentBAL { ConnectionString = ConnectionString };
                // The name and the bytes are fetched in two separate calls with the same key of
                // book Id, section "E", row Id and field name. A null or empty name stops the
                // method before any file is written.
                var fileName = attachmentBAL.GetFileName(bookInfo.Id, "E", opinionInfo.Id, CLS_OpinionCumplimiento_Info.FieldNames.DocumentoAdjunto);
                if (string.IsNullOrEmpty(fileName))
                    throw new Exception($"La opinión {opinionInfo.Id} no tiene documento adjunto.");

                // The copy goes to a Temp folder under the process's current working directory,
                // not the system temp folder, so its location depends on where the process runs.
                var path = Path.Combine(Environment.CurrentDirectory, "Temp", fileName);
                CLS_FileAccess.WriteFile(path, attachmentBAL.GetFileData(bookInfo.Id, "E", opinionInfo.Id, CLS_OpinionCumplimiento_Info.FieldNames.DocumentoAdjunto));
                Process.Start(path);
            }
            catch (Exception ex)
            {
                throw new Exception("OpenDocument: " + ex.Message);
            }
        }

        /// <summary>
        /// The subset over the opinions book, created on first use. From it a new opinion can be requested
        /// (option BTAD) and the PDF of the selected one opened (option VER_OPINION, with its Id).
        /// </summary>
        public CLS_SubsetInfo GetOrCreateDefaultSubset()
        {
            try
            {
                var subSetBAL = new CLS_SubSet();
                var subsetInfo = subSetBAL.GetEntityObject(subSetBAL.GetId(_subsetName));

                // On a miss the subset is created with an empty Condition and the two processes,
                // and the Id returned by Save is written back so the caller receives a record with
                // its stored Id.
                if (subsetInfo == null)
                {
                    subsetInfo = new CLS_SubsetInfo
                    {
                        Name = _subsetName,
                        Description = "Opiniones de cumplimiento",
                        BookName = BookName,
                        Condition = "",
                        Processes = new List<string> { "BTAD", "VER_OPINION" }
                    };
                    subsetInfo.Id = subSetBAL.Save(subsetInfo);
                }

                return subsetInfo;
            }
            catch (Exception ex)
            {
                throw new Exception("GetOrCreateDefaultSubset: " + ex.Message);
            }
        }

        #endregion
    }
}
