// Stand-in for the framework's books (eBook): registry, templates, table creation, row writes and attachments, on SqlHelper.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using LORVAVEX.EVRERA;
using LORVAVEX.EVRERA.DataAccess;
using LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using Mono.Data.Sqlite;

namespace LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer
{
    public class ModEnums
    {
        /// <summary>Four kinds of value; each file spells them its own way.</summary>
        public enum FieldType
        {
            String = 0, Text = String, text = String, typeString = String, Alfanumerico = String, alfanumeric = String,
            Integer = 1, Number = Integer, Numeric = Integer, Entero = Integer, ft_Numeric = Integer,
            Decimal = 2,
            DateTime = 3, Datetime = DateTime, Fecha = DateTime, typeDateTime = DateTime, ft_Time = DateTime
        }
    }

    /// <summary>Physical table names of a book: header "EB&lt;id&gt;E" and detail "EB&lt;id&gt;D" (the digits are the block code).</summary>
    public class CLS_MAESTRA
    {
        public string ConnectionString { get; set; } = GLOBAL.CONFIG?.SystemConnectionString;

        public string GetHeaderTableName(string bookName) => BookStore.Find(ConnectionString, bookName)?["HeaderTable"].ToString() ?? "";

        public string GetDetailTableName(string bookName) => BookStore.Find(ConnectionString, bookName)?["DetailTable"].ToString() ?? "";
    }

    public static class Functions
    {
        /// <summary>Writes a new row with the book's next folio as NUM_DOC (details get CVE_ENC = folio) and returns the folio.</summary>
        public static int InsertinBook(string bookName, List<CLS_FieldValues> header, List<List<CLS_FieldValues>> details = null, string connectionString = null)
        {
            connectionString = connectionString ?? GLOBAL.CONFIG.SystemConnectionString;
            DataRow book = BookStore.Find(connectionString, bookName) ?? throw new Exception($"No existe el book [{bookName}].");
            int folio = Math.Max(1, Convert.ToInt32(book["ActualFolio"]));
            BookStore.Insert(connectionString, book["HeaderTable"].ToString(), header, new Hashtable { { "NUM_DOC", folio } });
            SqlHelper.ExecuteNonQuery("UPDATE dbBooks SET ActualFolio = @next WHERE Id = @id", new Hashtable { { "@next", folio + 1 }, { "@id", book["Id"] } }, connectionString);
            BookStore.InsertDetails(connectionString, book, folio, details);
            return folio;
        }

        /// <summary>Updates row idBook; details, when given, replace the row's details. Returns the folio, 0 when no row has it.</summary>
        public static int UpdateinBook(string bookName, List<CLS_FieldValues> header, List<List<CLS_FieldValues>> details = null, int idBook = 0, string connectionString = null)
        {
            connectionString = connectionString ?? GLOBAL.CONFIG.SystemConnectionString;
            DataRow book = BookStore.Find(connectionString, bookName) ?? throw new Exception($"No existe el book [{bookName}].");
            string table = book["HeaderTable"].ToString();
            var parameters = new Hashtable { { "@NUM_DOC", idBook }, { "@FHA_CAMBIO", DateTime.Now } };
            var sets = new List<string> { "FHA_CAMBIO = @FHA_CAMBIO" };
            Dictionary<string, string> types = BookStore.ColumnTypes(connectionString, table);
            foreach (CLS_FieldValues field in header ?? new List<CLS_FieldValues>())
            {
                parameters["@p" + sets.Count] = BookStore.ToColumnValue(field, types, table);
                sets.Add($"[{field.FieldName}] = @p{sets.Count}");
            }
            int rows = SqlHelper.ExecuteNonQuery($"UPDATE [{table}] SET {string.Join(", ", sets)} WHERE NUM_DOC = @NUM_DOC", parameters, connectionString);
            if (details != null)
            {
                SqlHelper.ExecuteNonQuery($"DELETE FROM [{book["DetailTable"]}] WHERE CVE_ENC = @id", new Hashtable { { "@id", idBook } }, connectionString);
                BookStore.InsertDetails(connectionString, book, idBook, details);
            }
            return rows > 0 ? idBook : 0;
        }
    }

    /// <summary>The book registry (dbBooks), the templates (dbBookFields), the attachments (dbFilesUploaded) and the rows.</summary>
    internal static class BookStore
    {
        private const string Registry =
            "CREATE TABLE IF NOT EXISTS dbBooks (Id INTEGER PRIMARY KEY, Name NVARCHAR(200) COLLATE NOCASE UNIQUE, Description NVARCHAR(500), Status INTEGER, " +
            "AssemblyName NVARCHAR(200), Kind NVARCHAR(50), HeaderTable NVARCHAR(50), DetailTable NVARCHAR(50), ActualFolio INTEGER, TemplateVersion NVARCHAR(50)); " +
            "CREATE TABLE IF NOT EXISTS dbBookFields (BookId INTEGER, SectionType NVARCHAR(1), FieldName NVARCHAR(200) COLLATE NOCASE, FieldType NVARCHAR(20), " +
            "Description NVARCHAR(500), Coord_X INTEGER, Coord_Y INTEGER, Width INTEGER, TabIndex INTEGER, Length INTEGER, MultiLine INTEGER, " +
            "PRIMARY KEY (BookId, SectionType, FieldName)); " +
            "CREATE TABLE IF NOT EXISTS dbFilesUploaded (Id INTEGER PRIMARY KEY, Cve_Bloq INTEGER, Seccion NVARCHAR(1), Enc_Det INTEGER, Campo NVARCHAR(200) COLLATE NOCASE, " +
            "FileName NVARCHAR(500), FileSize INTEGER, ContentType NVARCHAR(100), FileData BLOB, UserInitials NVARCHAR(10), UploadDate DATETIME)";

        private static readonly string[] Months = { "Enero", "Febrero", "Marzo", "Abril", "Mayo", "Junio", "Julio", "Agosto", "Septiembre", "Octubre", "Noviembre", "Diciembre" };

        /// <summary>Creates the registry when first needed, with the framework's month catalog book "Meses".</summary>
        public static void EnsureRegistry(string connectionString)
        {
            SqlHelper.ExecuteNonQuery(Registry, connectionString);
            if (Convert.ToInt32(SqlHelper.ExecuteScalar("SELECT COUNT(*) FROM dbBooks WHERE Name = 'Meses'", connectionString)) > 0) return;
            var template = new CLS_Template_Field_Collection
            {
                new CLS_Template_Fields { SectionType = 'E', FieldName = "NOMBREMES", FieldType = "TEXTO", Length = 50, Description = "Mes" },
                new CLS_Template_Fields { SectionType = 'E', FieldName = "NUMEROMES", FieldType = "NUMERO", Description = "Número de mes" }
            };
            CreateOrUpdate(connectionString, new CLS_BookStructure("Framework", new CLS_BookInfo { Name = "Meses", Description = "Meses del año" }, "Book",
                new CLS_Template { Version = "1.0.0.0", Description = "Meses", Fields = template }));
            for (int i = 0; i < Months.Length; i++)
                Functions.InsertinBook("Meses", new List<CLS_FieldValues> { new CLS_FieldValues("NOMBREMES", Months[i]), new CLS_FieldValues("NUMEROMES", (i + 1).ToString()) }, null, connectionString);
        }

        public static DataRow Find(string connectionString, string bookName)
        {
            if (string.IsNullOrEmpty(connectionString)) return null;
            EnsureRegistry(connectionString);
            DataTable table = SqlHelper.ExecuteDatatable("SELECT * FROM dbBooks WHERE Name = @name", new Hashtable { { "@name", bookName } }, connectionString, 0);
            return table.Rows.Count > 0 ? table.Rows[0] : null;
        }

        public static CLS_BookInfo ToInfo(DataRow row) => row == null ? null : new CLS_BookInfo
        {
            Id = Convert.ToInt32(row["Id"]),
            Name = row["Name"].ToString(),
            Description = row["Description"].ToString(),
            Status = (CLS_BookInfo.eStatus)Convert.ToInt32(row["Status"]),
            ActualFolio = Convert.ToInt32(row["ActualFolio"])
        };

        public static List<CLS_Template_Fields> Fields(string connectionString, int bookId)
        {
            DataTable table = SqlHelper.ExecuteDatatable("SELECT * FROM dbBookFields WHERE BookId = @id ORDER BY SectionType DESC, TabIndex, Coord_Y", new Hashtable { { "@id", bookId } }, connectionString, 0);
            return table.Rows.Cast<DataRow>().Select(r => new CLS_Template_Fields
            {
                SectionType = r["SectionType"].ToString()[0],
                FieldName = r["FieldName"].ToString(),
                FieldType = r["FieldType"].ToString(),
                Description = r["Description"].ToString(),
                Coord_X = Convert.ToInt32(r["Coord_X"]),
                Coord_Y = Convert.ToInt32(r["Coord_Y"]),
                Width = Convert.ToInt32(r["Width"]),
                TabIndex = Convert.ToInt32(r["TabIndex"]),
                Length = Convert.ToInt32(r["Length"]),
                MultiLine = Convert.ToInt32(r["MultiLine"]) != 0
            }).ToList();
        }

        /// <summary>Registers the book and creates or widens its tables from the template. Returns what was done.</summary>
        public static string CreateOrUpdate(string connectionString, CLS_BookStructure structure)
        {
            SqlHelper.ExecuteNonQuery(Registry, connectionString);
            CLS_BookInfo info = structure.Book;
            List<CLS_Template_Fields> fields = structure.Template?.Fields ?? new List<CLS_Template_Fields>();
            DataTable found = SqlHelper.ExecuteDatatable("SELECT * FROM dbBooks WHERE Name = @name", new Hashtable { { "@name", info.Name } }, connectionString, 0);
            bool hasDetail = fields.Any(f => char.ToUpperInvariant(f.SectionType) == 'D');
            string status;
            int id;
            if (found.Rows.Count == 0)
            {
                id = Convert.ToInt32(SqlHelper.ExecuteScalar("SELECT IFNULL(MAX(Id), 0) + 1 FROM dbBooks", connectionString));
                SqlHelper.ExecuteNonQuery("INSERT INTO dbBooks (Id, Name, Description, Status, AssemblyName, Kind, HeaderTable, DetailTable, ActualFolio, TemplateVersion) " +
                                          "VALUES (@id, @name, @description, @status, @assembly, @kind, @header, @detail, 1, @version)",
                    new Hashtable
                    {
                        { "@id", id }, { "@name", info.Name }, { "@description", info.Description }, { "@status", (int)info.Status }, { "@assembly", structure.AssemblyName },
                        { "@kind", structure.Kind }, { "@header", $"EB{id:0000}E" }, { "@detail", hasDetail ? $"EB{id:0000}D" : "" }, { "@version", structure.Template?.Version }
                    }, connectionString);
                status = "Creado";
            }
            else
            {
                id = Convert.ToInt32(found.Rows[0]["Id"]);
                status = Convert.ToString(found.Rows[0]["TemplateVersion"]) == structure.Template?.Version ? "Sin cambios" : "Actualizado";
                if (hasDetail && string.IsNullOrEmpty(found.Rows[0]["DetailTable"].ToString()))
                    SqlHelper.ExecuteNonQuery("UPDATE dbBooks SET DetailTable = @detail WHERE Id = @id", new Hashtable { { "@detail", $"EB{id:0000}D" }, { "@id", id } }, connectionString);
                SqlHelper.ExecuteNonQuery("UPDATE dbBooks SET TemplateVersion = @version WHERE Id = @id", new Hashtable { { "@version", structure.Template?.Version }, { "@id", id } }, connectionString);
            }
            foreach (CLS_Template_Fields f in fields)
                SqlHelper.ExecuteNonQuery("INSERT OR REPLACE INTO dbBookFields VALUES (@book, @section, @name, @type, @description, @x, @y, @width, @tab, @length, @multi)",
                    new Hashtable
                    {
                        { "@book", id }, { "@section", char.ToUpperInvariant(f.SectionType).ToString() }, { "@name", f.FieldName }, { "@type", f.FieldType }, { "@description", f.Description },
                        { "@x", f.Coord_X }, { "@y", f.Coord_Y }, { "@width", f.Width }, { "@tab", f.TabIndex }, { "@length", f.Length }, { "@multi", f.MultiLine }
                    }, connectionString);
            EnsureTable(connectionString, $"EB{id:0000}E", "NUM_DOC INTEGER PRIMARY KEY, FHA_CAMBIO DATETIME", fields.Where(f => char.ToUpperInvariant(f.SectionType) != 'D'));
            if (hasDetail)
                EnsureTable(connectionString, $"EB{id:0000}D", "NUM_DOC INTEGER PRIMARY KEY, CVE_ENC INTEGER, FHA_CAMBIO DATETIME", fields.Where(f => char.ToUpperInvariant(f.SectionType) == 'D'));
            return status;
        }

        private static void EnsureTable(string connectionString, string table, string keyColumns, IEnumerable<CLS_Template_Fields> fields)
        {
            SqlHelper.ExecuteNonQuery($"CREATE TABLE IF NOT EXISTS [{table}] ({keyColumns})", connectionString);
            Dictionary<string, string> existing = ColumnTypes(connectionString, table);
            foreach (CLS_Template_Fields f in fields.Where(f => !existing.ContainsKey(f.FieldName)))
            {
                SqlHelper.ExecuteNonQuery($"ALTER TABLE [{table}] ADD COLUMN [{f.FieldName}] {ColumnType(f)}", connectionString);
                existing[f.FieldName] = ColumnType(f);
            }
        }

        private static string ColumnType(CLS_Template_Fields field)
        {
            switch ((field.FieldType ?? "").ToUpperInvariant())
            {
                case "NUMERO": return "FLOAT";
                case "FECHA": return "DATETIME";
                case "CLAVE": return "INTEGER";
                case "ARCHIVO": return "NVARCHAR(500) COLLATE NOCASE";
                default: return $"NVARCHAR({(field.Length > 4000 ? "MAX" : (field.Length > 0 ? field.Length : 4000).ToString())}) COLLATE NOCASE";
            }
        }

        public static Dictionary<string, string> ColumnTypes(string connectionString, string table)
        {
            DataTable columns = SqlHelper.ExecuteDatatable("SELECT name, type FROM pragma_table_info(@table)", new Hashtable { { "@table", table } }, connectionString, 0);
            return columns.Rows.Cast<DataRow>().ToDictionary(r => r["name"].ToString(), r => r["type"].ToString(), StringComparer.OrdinalIgnoreCase);
        }

        public static void Insert(string connectionString, string table, IEnumerable<CLS_FieldValues> fields, Hashtable keys)
        {
            Dictionary<string, string> types = ColumnTypes(connectionString, table);
            var parameters = new Hashtable { { "@p0", DateTime.Now } };
            var names = new List<string> { "FHA_CAMBIO" };
            foreach (DictionaryEntry key in keys)
            {
                parameters["@p" + names.Count] = key.Value;
                names.Add(key.Key.ToString());
            }
            foreach (CLS_FieldValues field in fields ?? new List<CLS_FieldValues>())
            {
                parameters["@p" + names.Count] = ToColumnValue(field, types, table);
                names.Add(field.FieldName);
            }
            SqlHelper.ExecuteNonQuery($"INSERT INTO [{table}] ({string.Join(", ", names.Select(n => $"[{n}]"))}) VALUES ({string.Join(", ", names.Select((n, i) => "@p" + i))})",
                parameters, connectionString);
        }

        public static void InsertDetails(string connectionString, DataRow book, int folio, List<List<CLS_FieldValues>> details)
        {
            foreach (List<CLS_FieldValues> detail in details ?? new List<List<CLS_FieldValues>>())
                Insert(connectionString, book["DetailTable"].ToString(), detail, new Hashtable { { "CVE_ENC", folio } });
        }

        /// <summary>Values come as text: dates and numbers are read in the current culture (then the invariant one) and stored plainly.</summary>
        public static object ToColumnValue(CLS_FieldValues field, Dictionary<string, string> types, string table)
        {
            if (!types.TryGetValue(field.FieldName ?? "", out string type)) throw new Exception($"Invalid column name '{field.FieldName}' in [{table}].");
            string value = field.Value;
            if (value == null) return DBNull.Value;
            type = type.ToUpperInvariant();
            if (type.StartsWith("NVARCHAR")) return value;
            if (value.Trim().Length == 0) return DBNull.Value;
            if (type == "DATETIME")
            {
                if (DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime date) || DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                    return date.ToString("yyyy-MM-dd HH:mm:ss");
                throw new Exception($"Conversion failed when converting date and/or time from character string '{value}' ({field.FieldName}).");
            }
            if (bool.TryParse(value, out bool flag)) return flag ? 1 : 0;
            if (decimal.TryParse(value, NumberStyles.Any, CultureInfo.CurrentCulture, out decimal number) || decimal.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out number))
                return number == decimal.Truncate(number) && Math.Abs(number) < long.MaxValue ? (object)(long)number : (double)number;
            throw new Exception($"Error converting data type nvarchar to numeric '{value}' ({field.FieldName}).");
        }
    }
}

namespace LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer
{
    public class CLS_FieldValues
    {
        public CLS_FieldValues(string fieldName, string value, LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType type = default)
        {
            FieldName = fieldName;
            Value = value;
            Type = type;
        }

        public string FieldName { get; set; }
        public string Value { get; set; }
        public LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType Type { get; set; }
    }
}

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects
{
    public class CLS_BookInfo
    {
        public enum eStatus { Activo = 0, Active = Activo, Normal = Activo, Inactivo = 1 }

        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public eStatus Status { get; set; }
        /// <summary>The folio the next new row gets.</summary>
        public int ActualFolio { get; set; }
    }

    public class CLS_Template
    {
        public string Version { get; set; }
        public string Description { get; set; }
        public CLS_Template_Field_Collection Fields { get; set; }
    }

    public class CLS_Template_Field_Collection : List<CLS_Template_Fields>
    {
    }

    /// <summary>One field of a book template: SectionType 'E' header or 'D' detail; FieldType TEXTO, NUMERO, FECHA, ARCHIVO or CLAVE.</summary>
    public class CLS_Template_Fields
    {
        public char SectionType { get; set; }
        public string FieldType { get; set; }
        public string FieldName { get; set; }
        public string Description { get; set; }
        public int Coord_X { get; set; }
        public int Coord_Y { get; set; }
        public int Width { get; set; }
        public int TabIndex { get; set; }
        public int Length { get; set; }
        public bool MultiLine { get; set; }
        public bool ActualizaChecka { get; set; }
    }

    public class CLS_FileFieldAttachInfo
    {
        public string FileName { get; set; }
        public long FileSize { get; set; }
        public byte[] FileData { get; set; }
        public string ContentType { get; set; }
        public int BookId { get; set; }
        public string SectionType { get; set; }
        public string FieldName { get; set; }
        public int RowId { get; set; }
        public string UserInitials { get; set; }
        public DateTime UploadDate { get; set; }
    }
}

namespace LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer
{
    public class CLS_Book
    {
        public string ConnectionString { get; set; } = GLOBAL.CONFIG?.SystemConnectionString;

        /// <summary>The registered book, or null.</summary>
        public CLS_BookInfo GetBook(string name) => LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.BookStore.ToInfo(LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.BookStore.Find(ConnectionString, name));

        public bool ChkifBookExists(string name) => LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.BookStore.Find(ConnectionString, name) != null;

        /// <summary>The book's template fields (header first).</summary>
        public List<CLS_Template_Fields> GetTemplateFields(int bookId) => LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.BookStore.Fields(ConnectionString, bookId);

        /// <summary>The book's header table name, for the windows that edit its rows.</summary>
        public string GetHeaderTableName(int bookId) => Convert.ToString(SqlHelper.ExecuteScalar("SELECT HeaderTable FROM dbBooks WHERE Id = @id", new Hashtable { { "@id", bookId } }, ConnectionString));

        public string GetBookName(int bookId) => Convert.ToString(SqlHelper.ExecuteScalar("SELECT Name FROM dbBooks WHERE Id = @id", new Hashtable { { "@id", bookId } }, ConnectionString));
    }
}

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer
{
    public class CLS_BookStructure
    {
        public CLS_BookStructure(string assemblyName, CLS_BookInfo book, string kind, CLS_Template template)
        {
            AssemblyName = assemblyName;
            Book = book;
            Kind = kind;
            Template = template;
        }

        public string AssemblyName { get; }
        public CLS_BookInfo Book { get; }
        public string Kind { get; }
        public CLS_Template Template { get; }
    }

    /// <summary>A module's setup: creates or updates every book its GetDefaultBookStruct lists, reporting progress.</summary>
    public abstract class CLS_AssemblyStructure
    {
        public delegate void ProgressPercentEventHandler(int Percent);

        public event ProgressPercentEventHandler ProgressPercent;

        public DataTable ProgressTable { get; } = new DataTable("Progress");

        protected CLS_AssemblyStructure()
        {
            ProgressTable.Columns.Add("Libro", typeof(string));
            ProgressTable.Columns.Add("Descripcion", typeof(string));
            ProgressTable.Columns.Add("Estado", typeof(string));
        }

        public abstract string GetAssemblyName();
        public abstract string GetAssemblyDescription();
        public abstract Image GetAssemblyIcon();
        public abstract string GetAssemblyUrl();
        public abstract List<CLS_BookStructure> GetDefaultBookStruct();

        /// <summary>Returns the number of books checked.</summary>
        public virtual int ExecuteAssemblyBookStructure()
        {
            List<CLS_BookStructure> books = GetDefaultBookStruct() ?? new List<CLS_BookStructure>();
            string connectionString = GLOBAL.CONFIG.SystemConnectionString;
            for (int i = 0; i < books.Count; i++)
            {
                DataRow row = ProgressTable.Rows.Add(books[i].Book.Name, books[i].Book.Description, "Verificando");
                row["Estado"] = LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.BookStore.CreateOrUpdate(connectionString, books[i]);
                ProgressPercent?.Invoke((i + 1) * 100 / books.Count);
            }
            return books.Count;
        }

        protected void ReportProgress(string name, string description, string status) => ProgressTable.Rows.Add(name, description, status);
    }

    /// <summary>Attachments of book fields, kept in dbFilesUploaded (Cve_Bloq = book id, Enc_Det = row, Campo = field).</summary>
    public class CLS_FileFieldAttachmentBAL
    {
        private string connectionString;

        /// <summary>Null names the system database, as for a BAL built without a connection string.</summary>
        public string ConnectionString { get => connectionString ?? GLOBAL.CONFIG?.SystemConnectionString; set => connectionString = value; }

        /// <summary>Stores the file; a file already kept for the same field of the same row is replaced.</summary>
        public void Save(CLS_FileFieldAttachInfo info)
        {
            Hashtable key = Key(info.BookId, info.SectionType, info.RowId, info.FieldName);
            LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.BookStore.EnsureRegistry(ConnectionString);
            SqlHelper.ExecuteNonQuery("DELETE FROM dbFilesUploaded WHERE Cve_Bloq = @book AND Seccion = @section AND Enc_Det = @row AND Campo = @field", key, ConnectionString);
            key["@name"] = info.FileName;
            key["@size"] = info.FileSize > 0 ? info.FileSize : info.FileData?.LongLength ?? 0;
            key["@type"] = info.ContentType;
            key["@data"] = info.FileData;
            key["@user"] = info.UserInitials;
            key["@date"] = info.UploadDate == default ? DateTime.Now : info.UploadDate;
            SqlHelper.ExecuteNonQuery("INSERT INTO dbFilesUploaded (Cve_Bloq, Seccion, Enc_Det, Campo, FileName, FileSize, ContentType, FileData, UserInitials, UploadDate) " +
                                      "VALUES (@book, @section, @row, @field, @name, @size, @type, @data, @user, @date)", key, ConnectionString);
        }

        public byte[] GetFileData(int bookId, string sectionType, int rowId, string fieldName) => Get("FileData", bookId, sectionType, rowId, fieldName) as byte[];

        public string GetFileName(int bookId, string sectionType, int rowId, string fieldName) => Get("FileName", bookId, sectionType, rowId, fieldName) as string;

        private object Get(string column, int bookId, string sectionType, int rowId, string fieldName)
        {
            LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.BookStore.EnsureRegistry(ConnectionString);
            return SqlHelper.ExecuteScalar($"SELECT {column} FROM dbFilesUploaded WHERE Cve_Bloq = @book AND Seccion = @section AND Enc_Det = @row AND Campo = @field",
                Key(bookId, sectionType, rowId, fieldName), ConnectionString);
        }

        private static Hashtable Key(int bookId, string sectionType, int rowId, string fieldName)
            => new Hashtable { { "@book", bookId }, { "@section", string.IsNullOrEmpty(sectionType) ? "E" : sectionType }, { "@row", rowId }, { "@field", fieldName } };
    }
}

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.DataAccess
{
    /// <summary>One connection and transaction per database of the configuration, shared through SqlHelper.CHKConnections.</summary>
    public class CLS_CHKConnections
    {
        private readonly Dictionary<string, SqliteTransaction> transactions = new Dictionary<string, SqliteTransaction>(StringComparer.OrdinalIgnoreCase);

        public SqliteConnection SystemConnection { get; private set; }
        public SqliteTransaction SystemTransaction { get; private set; }
        public SqliteConnection PassConnection { get; private set; }
        public SqliteTransaction PassTransaction { get; private set; }
        public SqliteConnection EstuderConnection { get; private set; }
        public SqliteTransaction EstuderTransaction { get; private set; }

        public void StartConnectionsAndTransactions()
        {
            SqliteTransaction Begin(string connectionString)
            {
                string file = SqlHelper.DatabaseFile(SqlHelper.DatabaseName(connectionString) ?? "");
                if (!transactions.TryGetValue(file, out SqliteTransaction transaction))
                    transactions[file] = transaction = SqlHelper.Open(connectionString).BeginTransaction();
                return transaction;
            }
            SystemTransaction = Begin(GLOBAL.CONFIG.SystemConnectionString);
            SystemConnection = SystemTransaction.Connection;
            PassTransaction = Begin(GLOBAL.CONFIG.PassConnectionString);
            PassConnection = PassTransaction.Connection;
            EstuderTransaction = Begin(GLOBAL.CONFIG.EstuderConnectionString);
            EstuderConnection = EstuderTransaction.Connection;
        }

        /// <summary>The open transaction on the given database file, or null.</summary>
        public SqliteTransaction TransactionFor(string file)
            => transactions.TryGetValue(file, out SqliteTransaction transaction) && transaction.Connection != null ? transaction : null;

        public void CloseWithCommit() => Close(t => t.Commit());

        public void CloseWithRollBack() => Close(t => t.Rollback());

        private void Close(Action<SqliteTransaction> end)
        {
            foreach (SqliteTransaction transaction in transactions.Values.Where(t => t.Connection != null))
            {
                SqliteConnection connection = transaction.Connection;
                end(transaction);
                connection.Dispose();
            }
            transactions.Clear();
            if (SqlHelper.CHKConnections == this) SqlHelper.CHKConnections = null;
        }
    }
}
