/*
 * Writes and reads the rows of the BTInformacionComplementaria book, each an additional attribute
 * with a start date and an optional end date. Insert and Update pass the list from GetFieldValues
 * to the book functions by book name. Both lookups go through Select, which runs one query on the
 * header table resolved in the constructor and maps each row with GetEntityObject. Select returns
 * null rather than an empty list when nothing matches, and both lookups pass that null on to their
 * callers.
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
using Fields = BuzonTributarioCore.EntityObjects.CLS_InformacionComplementaria_Info.FieldNames;

namespace BuzonTributarioCore.DataLayer
{
    /// <summary>
    /// Data access for the BTInformacionComplementaria book. Deleted rows keep a negated NUM_DOC and are never read.
    /// </summary>
    public class CLS_InformacionComplementaria_DAL
    {
        public const string BookName = "BTInformacionComplementaria";
        /// <summary>
        /// Null when the connection string is empty. Select then throws the book-not-found message,
        /// which reaches callers prefixed with the public method's name.
        /// </summary>
        private readonly string headerTableName;
        public string ConnectionString { get; set; }

        public CLS_InformacionComplementaria_DAL() : this(CONFIG.SystemConnectionString)
        {
        }

        public CLS_InformacionComplementaria_DAL(string connectionString)
        {
            if (!string.IsNullOrEmpty(connectionString))
            {
                ConnectionString = connectionString;
                headerTableName = new CLS_MAESTRA { ConnectionString = connectionString }.GetHeaderTableName(BookName);
            }
        }

        public int Insert(CLS_InformacionComplementaria_Info info)
        {
            try
            {
                if (info == null) throw new Exception("No se recibió parámetro para agregar.");
                return Functions.InsertinBook(BookName, GetFieldValues(info), null, ConnectionString);
            }
            catch (Exception ex)
            {
                throw new Exception("Insert: " + ex.Message);
            }
        }

        public int Update(CLS_InformacionComplementaria_Info info)
        {
            try
            {
                if (info == null) throw new Exception("No se recibió parámetro para actualizar.");
                // The row is found by info.Id. A FechaBaja of DateTime.MinValue is sent as an
                // empty value, so no date text goes out for it.
                return Functions.UpdateinBook(BookName, GetFieldValues(info), null, info.Id, ConnectionString);
            }
            catch (Exception ex)
            {
                throw new Exception("Update: " + ex.Message);
            }
        }

        /// <summary>
        /// The first live row with that AtributoAdicional and FechaAlta, or null.
        /// </summary>
        public CLS_InformacionComplementaria_Info GetEntityObjectByAdditionalAttributeAndEntryDate(string atributoAdicional, DateTime fechaAlta)
        {
            try
            {
                // Both values are bound as parameters, and a null attribute becomes empty.
                // FechaAlta must equal the stored value as SQL compares them.
                var parameters = new Hashtable { { "@atributoAdicional", atributoAdicional ?? string.Empty }, { "@fechaAlta", fechaAlta } };
                // ?[0] gives null when Select found nothing. With several matches, it returns the
                // first by FechaAlta, then NUM_DOC.
                return Select($"{Fields.AtributoAdicional} = @atributoAdicional AND {Fields.FechaAlta} = @fechaAlta", parameters)?[0];
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObjectByAdditionalAttributeAndEntryDate: " + ex.Message);
            }
        }

        /// <summary>
        /// Every live row by FechaAlta; null when there is none.
        /// </summary>
        public List<CLS_InformacionComplementaria_Info> GetEntityObjects()
        {
            try
            {
                // "1 = 1" fills the required condition slot without filtering and needs no
                // parameters, so only NUM_DOC > 0 limits the rows.
                return Select("1 = 1", null);
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObjects: " + ex.Message);
            }
        }

        private List<CLS_InformacionComplementaria_Info> Select(string condition, Hashtable parameters)
        {
            if (string.IsNullOrEmpty(headerTableName)) throw new Exception($"No se encontró el book [{BookName}]");
            // condition is pasted into the SQL text, so only fixed clauses from this class go
            // here, with values bound through parameters. NUM_DOC > 0 leaves out deleted rows, and
            // NUM_DOC breaks ties between rows with the same FechaAlta.
            DataTable dt = SqlHelper.ExecuteDatatable($"SELECT * FROM {headerTableName} WHERE NUM_DOC > 0 AND {condition} ORDER BY {Fields.FechaAlta}, NUM_DOC;", parameters, ConnectionString, 0);
            // An empty result gives null, not an empty list, and a null table is treated the same
            // way.
            if (dt == null || dt.Rows.Count == 0) return null;
            var list = new List<CLS_InformacionComplementaria_Info>();
            foreach (DataRow row in dt.Rows) list.Add(GetEntityObject(row));
            return list;
        }

        /// <summary>
        /// NULL dates become DateTime.MinValue. That is the same marker GetFieldValues turns back
        /// into an empty FechaBaja, so an absent end date is written back as empty.
        /// </summary>
        private static CLS_InformacionComplementaria_Info GetEntityObject(DataRow row) => new CLS_InformacionComplementaria_Info
        {
            Id = Convert.ToInt32(row[Fields.Id]),
            AtributoAdicional = row[Fields.AtributoAdicional] == DBNull.Value ? null : row[Fields.AtributoAdicional].ToString(),
            FechaAlta = row[Fields.FechaAlta] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(row[Fields.FechaAlta]),
            FechaBaja = row[Fields.FechaBaja] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(row[Fields.FechaBaja])
        };

        /// <summary>
        /// A FechaBaja of DateTime.MinValue is sent as "", while FechaAlta is always sent as its
        /// DateTime.ToString() text. A null AtributoAdicional is passed as null.
        /// </summary>
        private static List<CLS_FieldValues> GetFieldValues(CLS_InformacionComplementaria_Info info) => new List<CLS_FieldValues>
        {
            new CLS_FieldValues(Fields.AtributoAdicional, info.AtributoAdicional, ModEnums.FieldType.String),
            new CLS_FieldValues(Fields.FechaAlta, info.FechaAlta.ToString(), ModEnums.FieldType.DateTime),
            new CLS_FieldValues(Fields.FechaBaja, info.FechaBaja == DateTime.MinValue ? "" : info.FechaBaja.ToString(), ModEnums.FieldType.DateTime)
        };
    }
}
