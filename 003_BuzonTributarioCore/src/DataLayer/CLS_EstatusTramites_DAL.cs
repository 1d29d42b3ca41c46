/*
 * Writes and looks up status entries in the BTEstatusTramites book, each a Clave with a Nombre.
 * The constructor resolves the header table once through CLS_MAESTRA. GetEntityObjectByName and
 * GetNextClave query that table directly with SqlHelper, while Insert goes through
 * Functions.InsertinBook by book name. GetNextClave derives a two-digit key from the row count,
 * and Insert stores whatever Clave it is given.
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
using Fields = BuzonTributarioCore.EntityObjects.CLS_EstatusTramites_Info.FieldNames;

namespace BuzonTributarioCore.DataLayer
{
    /// <summary>
    /// Data access for the BTEstatusTramites catalog (Clave, Nombre). Deleted rows keep a negated NUM_DOC.
    /// </summary>
    public class CLS_EstatusTramites_DAL
    {
        public const string BookName = "BTEstatusTramites";
        /// <summary>
        /// Stays null when the connection string is empty; both read methods then throw "No se
        /// encontró el book".
        /// </summary>
        private readonly string headerTableName;
        public string ConnectionString { get; set; }

        public CLS_EstatusTramites_DAL() : this(CONFIG.SystemConnectionString)
        {
        }

        public CLS_EstatusTramites_DAL(string connectionString)
        {
            if (!string.IsNullOrEmpty(connectionString))
            {
                ConnectionString = connectionString;
                headerTableName = new CLS_MAESTRA { ConnectionString = connectionString }.GetHeaderTableName(BookName);
            }
        }

        public int Insert(CLS_EstatusTramites_Info info)
        {
            try
            {
                // The null check throws inside the try, so callers see "Insert: No se recibió
                // parámetro para agregar.".
                if (info == null) throw new Exception("No se recibió parámetro para agregar.");
                var fieldValues = new List<CLS_FieldValues>
                {
                    new CLS_FieldValues(Fields.Clave, info.Clave, ModEnums.FieldType.String),
                    new CLS_FieldValues(Fields.Nombre, info.Nombre, ModEnums.FieldType.String)
                };
                return Functions.InsertinBook(BookName, fieldValues, null, ConnectionString);
            }
            catch (Exception ex)
            {
                throw new Exception("Insert: " + ex.Message);
            }
        }

        /// <summary>
        /// The live status with that name (compared as the database collation does), or null.
        /// </summary>
        public CLS_EstatusTramites_Info GetEntityObjectByName(string nombre)
        {
            try
            {
                if (string.IsNullOrEmpty(headerTableName)) throw new Exception($"No se encontró el book [{BookName}]");
                // The name is sent as a parameter, and a null name becomes an empty string, so it
                // matches rows whose Nombre is empty, not NULL ones. When several live rows share
                // the name, ordering by NUM_DOC returns the oldest.
                DataTable dt = SqlHelper.ExecuteDatatable($"SELECT * FROM {headerTableName} WHERE NUM_DOC > 0 AND {Fields.Nombre} = @nombre ORDER BY NUM_DOC;",
                    new Hashtable { { "@nombre", nombre ?? string.Empty } }, ConnectionString, 0);
                if (dt == null || dt.Rows.Count == 0) return null;
                DataRow row = dt.Rows[0];
                // Id is converted without a DBNull check, so a NULL Id column throws and is
                // reported as a GetEntityObjectByName error. NULL Clave and Nombre become null.
                return new CLS_EstatusTramites_Info
                {
                    Id = Convert.ToInt32(row[Fields.Id]),
                    Clave = row[Fields.Clave] == DBNull.Value ? null : row[Fields.Clave].ToString(),
                    Nombre = row[Fields.Nombre] == DBNull.Value ? null : row[Fields.Nombre].ToString()
                };
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObjectByName: " + ex.Message);
            }
        }

        /// <summary>
        /// The next free key: the number of rows ever written plus one, as two digits ("01", "02", …).
        /// </summary>
        public string GetNextClave()
        {
            try
            {
                if (string.IsNullOrEmpty(headerTableName)) throw new Exception($"No se encontró el book [{BookName}]");
                // COUNT(*) has no NUM_DOC filter, so deleted rows with negated folios still count
                // and a key is not handed out again after a delete. With 4 rows stored, live or
                // not, it returns "05". The "00" format only pads, so 99 rows give "100".
                return Convert.ToInt32(SqlHelper.ExecuteScalar($"SELECT COUNT(*) + 1 FROM {headerTableName};", ConnectionString)).ToString("00");
            }
            catch (Exception ex)
            {
                throw new Exception("GetNextClave: " + ex.Message);
            }
        }
    }
}
