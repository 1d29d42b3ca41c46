/*
 * Reads and writes tax-regime rows of the BTRegimenes book, in the same way as the obligation data
 * access. Writes hand GetFieldValues' three columns to InsertinBook or UpdateinBook. Reads run SQL
 * against the header table whose name CLS_MAESTRA resolves once in the constructor. Both readers
 * share Select, which filters live rows, orders by FechaAlta then NUM_DOC, and maps rows through
 * GetEntityObject. Public methods rewrap any exception with their own name as the message prefix.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using BuzonTributarioCore.EntityObjects;
using LORVAVEX.EVRERA.DataAccess;
using LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using static LORVAVEX.EVRERA.GLOBAL;
using Fields = BuzonTributarioCore.EntityObjects.CLS_Regimen_Info.FieldNames;

namespace BuzonTributarioCore.DataLayer
{
    /// <summary>
    /// Data access for the BTRegimenes book. Deleted rows keep a negated NUM_DOC and are never read.
    /// </summary>
    public class CLS_Regimen_DAL
    {
        public const string BookName = "BTRegimenes";
        private readonly string headerTableName;
        public string ConnectionString { get; set; }

        public CLS_Regimen_DAL() : this(CONFIG.SystemConnectionString)
        {
        }

        public CLS_Regimen_DAL(string connectionString)
        {
            // An empty or null string leaves headerTableName null for good, since it is readonly,
            // so every later read throws the book-not-found message.
            if (!string.IsNullOrEmpty(connectionString))
            {
                ConnectionString = connectionString;
                headerTableName = new CLS_MAESTRA { ConnectionString = connectionString }.GetHeaderTableName(BookName);
            }
        }

        public int Insert(CLS_Regimen_Info info)
        {
            try
            {
                if (info == null) throw new Exception("No se recibió parámetro para agregar.");
                // Only Regimen, FechaAlta and FechaBaja are written; info.Id is ignored here.
                return Functions.InsertinBook(BookName, GetFieldValues(info), null, ConnectionString);
            }
            catch (Exception ex)
            {
                throw new Exception("Insert: " + ex.Message);
            }
        }

        public int Update(CLS_Regimen_Info info)
        {
            try
            {
                if (info == null) throw new Exception("No se recibió parámetro para actualizar.");
                // info.Id selects the row, and all three fields are sent, even empty ones.
                return Functions.UpdateinBook(BookName, GetFieldValues(info), null, info.Id, ConnectionString);
            }
            catch (Exception ex)
            {
                throw new Exception("Update: " + ex.Message);
            }
        }

        /// <summary>
        /// The first live row with that Regimen and FechaAlta, or null.
        /// </summary>
        public CLS_Regimen_Info GetEntityObjectByRegimenAndEntryDate(string regimen, DateTime fechaAlta)
        {
            try
            {
                // A null regimen is searched as an empty string, which never matches a NULL column
                // under SQL =. fechaAlta must equal the stored value to the exact time.
                var parameters = new Hashtable { { "@regimen", regimen ?? string.Empty }, { "@fechaAlta", fechaAlta } };
                // Null from Select means no match, and ?[0] passes that null on. Among ties, the
                // lowest NUM_DOC wins, because of Select's ordering.
                return Select($"{Fields.Regimen} = @regimen AND {Fields.FechaAlta} = @fechaAlta", parameters)?[0];
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObjectByRegimenAndEntryDate: " + ex.Message);
            }
        }

        /// <summary>
        /// Every live row by FechaAlta; null when there is none.
        /// </summary>
        public List<CLS_Regimen_Info> GetEntityObjects()
        {
            try
            {
                // 1 = 1 keeps the shared WHERE clause valid with no extra filter.
                return Select("1 = 1", null);
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObjects: " + ex.Message);
            }
        }

        private List<CLS_Regimen_Info> Select(string condition, Hashtable parameters)
        {
            // Thrown when the constructor got no connection string or CLS_MAESTRA found no table
            // for the book.
            if (string.IsNullOrEmpty(headerTableName)) throw new Exception($"No se encontró el book [{BookName}]");
            // Only values go as parameters; the table name and condition become part of the SQL
            // text.
            DataTable dt = SqlHelper.ExecuteDatatable($"SELECT * FROM {headerTableName} WHERE NUM_DOC > 0 AND {condition} ORDER BY {Fields.FechaAlta}, NUM_DOC;", parameters, ConnectionString, 0);
            // An empty result gives null, not an empty list, so callers must check for null before
            // iterating.
            if (dt == null || dt.Rows.Count == 0) return null;
            var list = new List<CLS_Regimen_Info>();
            foreach (DataRow row in dt.Rows) list.Add(GetEntityObject(row));
            return list;
        }

        /// <summary>
        /// A NULL NUM_DOC is not guarded and fails in Convert.ToInt32. NULL dates map to
        /// DateTime.MinValue, which GetFieldValues writes back as an empty FechaBaja.
        /// </summary>
        private static CLS_Regimen_Info GetEntityObject(DataRow row) => new CLS_Regimen_Info
        {
            Id = Convert.ToInt32(row[Fields.Id]),
            Regimen = row[Fields.Regimen] == DBNull.Value ? null : row[Fields.Regimen].ToString(),
            FechaAlta = row[Fields.FechaAlta] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(row[Fields.FechaAlta]),
            FechaBaja = row[Fields.FechaBaja] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(row[Fields.FechaBaja])
        };

        /// <summary>
        /// A regime still in force has FechaBaja = DateTime.MinValue and is saved with an empty end
        /// date. FechaAlta is always formatted with the current culture.
        /// </summary>
        private static List<CLS_FieldValues> GetFieldValues(CLS_Regimen_Info info) => new List<CLS_FieldValues>
        {
            new CLS_FieldValues(Fields.Regimen, info.Regimen, ModEnums.FieldType.String),
            new CLS_FieldValues(Fields.FechaAlta, info.FechaAlta.ToString(), ModEnums.FieldType.DateTime),
            new CLS_FieldValues(Fields.FechaBaja, info.FechaBaja == DateTime.MinValue ? "" : info.FechaBaja.ToString(), ModEnums.FieldType.DateTime)
        };
    }
}
