/*
 * Keeps the obligations of filed declarations through a DAL and stores the PDF of each obligation
 * row through the eBook attachment service. The constructor creates the DAL and looks up this
 * book's record by BookName. That record's Id ties saved and downloaded attachments to this book,
 * so SaveFileDeclaration and DownloadFile throw when it was not found. A PDF is saved against a
 * row Id returned by Save and a field name. OpenDocument reverses this: DownloadFile writes the
 * stored bytes under Temp in the current directory, and the path is passed to Process.Start.
 * Public methods rethrow failures as an Exception prefixed with the method name.
 */
using System;
using System.Diagnostics;
using System.IO;
using BuzonTributarioCore.DataLayer;
using BuzonTributarioCore.EntityObjects;
using LORVAVEX.EVRERA.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;
using static LORVAVEX.EVRERA.GLOBAL;

namespace BuzonTributarioCore.BusinessLayer
{
    /// <summary>
    /// Obligations (one per tax concept) of a filed declaration, keyed by operation number and concept, with the
    /// obligation's PDF in the attachment field "Archivo".
    /// </summary>
    public class CLS_DeclaracionObligacion_BAL
    {
        private readonly CLS_DeclaracionObligacion_DAL obligacionDAL;
        /// <summary>
        /// Looked up once at construction and checked against null before every attachment
        /// operation.
        /// </summary>
        private readonly CLS_BookInfo bookInfo;
        public const string TemplateVersion = "1.0.0.0";
        public const string BookName = CLS_DeclaracionObligacion_DAL.BookName;
        /// <summary>
        /// Attachment calls read this property at call time, while obligationDAL and bookInfo keep
        /// the string the constructor received.
        /// </summary>
        public string ConnectionString { get; set; }

        public CLS_DeclaracionObligacion_BAL() : this(CONFIG.SystemConnectionString)
        {
        }

        public CLS_DeclaracionObligacion_BAL(string connectionString)
        {
            ConnectionString = connectionString;
            obligacionDAL = new CLS_DeclaracionObligacion_DAL(connectionString);
            // The lookup runs at construction, so creating this object queries the database, and a
            // book registered afterwards is not seen by this instance.
            bookInfo = new CLS_Book { ConnectionString = connectionString }.GetBook(BookName);
        }

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            try
            {
                var book = new CLS_BookInfo
                {
                    Name = BookName,
                    Description = "Almacena las obligaciones (conceptos de impuesto) de cada declaración.",
                    Status = CLS_BookInfo.eStatus.Active
                };
                var template = new CLS_Template { Version = TemplateVersion, Description = BookName, Fields = GetTemplateFields() };
                return new CLS_BookStructure(AssemblyName, book, "Book", template);
            }
            catch (Exception ex)
            {
                throw new Exception("GetBookStructure: " + ex.Message);
            }
        }

        /// <summary>
        /// Header fields stacked from Coord_Y 26 in steps of 20, TabIndex from 4 in steps of 4.
        /// </summary>
        private CLS_Template_Field_Collection GetTemplateFields()
        {
            // Archivo uses the ARCHIVO type, so its content lives in the attachment store keyed by
            // this field name rather than in the row.
            var columns = new (string Name, string Type, string Description, int Length)[]
            {
                (CLS_DeclaracionObligacion_Info.FieldNames.NoOperacion, "NUMERO", "Numero de operacion", 0),
                (CLS_DeclaracionObligacion_Info.FieldNames.Concepto, "TEXTO", "Concepto", 500),
                (CLS_DeclaracionObligacion_Info.FieldNames.Archivo, "ARCHIVO", "Archivo de la obligacion", 0),
                (CLS_DeclaracionObligacion_Info.FieldNames.SaldoFavor, "NUMERO", "Saldo a Favor", 0),
                (CLS_DeclaracionObligacion_Info.FieldNames.SaldoCargo, "NUMERO", "Saldo a Cargo", 0)
            };
            var fields = new CLS_Template_Field_Collection();
            // For index i, Coord_Y is 26+20i and TabIndex is 4(i+1); the fifth field, SaldoCargo,
            // gets Coord_Y 106 and TabIndex 20.
            for (int i = 0; i < columns.Length; i++)
                fields.Add(new CLS_Template_Fields
                {
                    SectionType = 'E',
                    FieldType = columns[i].Type,
                    FieldName = columns[i].Name,
                    Description = columns[i].Description,
                    Coord_X = 5,
                    Coord_Y = 26 + 20 * i,
                    Width = 112,
                    TabIndex = 4 * (i + 1),
                    Length = columns[i].Length,
                    ActualizaChecka = true
                });
            return fields;
        }

        /// <summary>
        /// The live obligation with that operation number and concept, or null.
        /// </summary>
        public CLS_DeclaracionObligacion_Info GetEntityObject(long noOperacion, string concepto)
        {
            try
            {
                // Operation number and concept together identify one obligation, so a declaration
                // with several concepts has several rows.
                return obligacionDAL.GetEntityObject(noOperacion, concepto);
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObject: " + ex.Message);
            }
        }

        /// <summary>
        /// Inserts (Id 0) or updates the obligation; returns its Id.
        /// </summary>
        public int Save(CLS_DeclaracionObligacion_Info obligacionInfo)
        {
            try
            {
                // Id 0 means a new obligation; the DAL's insert result becomes the returned Id.
                if (obligacionInfo.Id == 0)
                    return obligacionDAL.Insert(obligacionInfo);

                obligacionDAL.Update(obligacionInfo);
                return obligacionInfo.Id;
            }
            catch (Exception ex)
            {
                throw new Exception("Save: " + ex.Message);
            }
        }

        /// <summary>
        /// Id is the obligation row Id, such as the one Save returns, and FieldName names the
        /// attachment field, for example Archivo.
        /// </summary>
        public void SaveFileDeclaration(int Id, string FileName, byte[] FileData, string FieldName)
        {
            try
            {
                if (bookInfo == null)
                    throw new Exception($"No se encontró el book [{BookName}]");

                // SectionType "E" matches the header section of the template fields. ContentType
                // is fixed to ".pdf" whatever FileName says, and UserInitials is null when no user
                // is logged in.
                var fileInfo = new CLS_FileFieldAttachInfo
                {
                    FileName = FileName,
                    FileSize = FileData.Length,
                    FileData = FileData,
                    ContentType = ".pdf",
                    BookId = bookInfo.Id,
                    SectionType = "E",
                    FieldName = FieldName,
                    RowId = Id,
                    UserInitials = gUsuario?.Iniciales,
                    UploadDate = DateTime.Now
                };
                // A new attachment service is built per call with the current ConnectionString.
                new CLS_FileFieldAttachmentBAL { ConnectionString = ConnectionString }.Save(fileInfo);
            }
            catch (Exception ex)
            {
                throw new Exception("SaveFileDeclaration: " + ex.Message);
            }
        }

        public void OpenDocument(int id, string documentFieldName)
        {
            try
            {
                // A null or empty path means no attachment is stored, and nothing is opened.
                var filePath = DownloadFile(id, documentFieldName);
                if (!string.IsNullOrEmpty(filePath))
                    Process.Start(filePath);
            }
            catch (Exception ex)
            {
                throw new Exception("OpenDocument: " + ex.Message);
            }
        }

        /// <summary>
        /// Writes the attachment to the Temp folder of the current directory; null when there is none.
        /// </summary>
        private string DownloadFile(int Id, string FieldName)
        {
            // DownloadFile has no try block of its own, so this error reaches callers through
            // OpenDocument's wrapper.
            if (bookInfo == null)
                throw new Exception($"No se encontró el book [{BookName}]");

            var attachmentBAL = new CLS_FileFieldAttachmentBAL { ConnectionString = ConnectionString };
            // The attachment is found by book Id, section "E", row Id and field name; the file
            // data below is read with the same four keys.
            var fileName = attachmentBAL.GetFileName(bookInfo.Id, "E", Id, FieldName);
            if (string.IsNullOrEmpty(fileName))
                return null;

            // The stored file name is used as given, under a Temp folder of the process's current
            // directory.
            var tempPath = Path.Combine(Environment.CurrentDirectory, "Temp", fileName);
            CLS_FileAccess.WriteFile(tempPath, attachmentBAL.GetFileData(bookInfo.Id, "E", Id, FieldName));
            return tempPath;
        }
    }
}
