/*
 * Reads and writes obligation rows of the BTObligaciones book. Writes pass the list from
 * GetFieldValues to the eBOOK InsertinBook and UpdateinBook functions. Reads query the book's
 * header table directly; CLS_MAESTRA resolves that table's name once, in the constructor. Both
 * public readers go through Select, which adds the live-row filter and the FechaAlta, NUM_DOC
 * order and maps each row with GetEntityObject. Each public method wraps any exception in a new
 * Exception whose message starts with the method's name, so only the message text reaches the
 * caller.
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
using Fields = BuzonTributarioCore.EntityObjects.CLS_Obligacion_Info.FieldNames;

namespace BuzonTributarioCore.DataLayer
{
    /// <summary>
    /// Data access for the BTObligaciones book. Deleted rows keep a negated NUM_DOC and are never read.
    /// </summary>
    public class CLS_Obligacion_DAL
    {
        public const string BookName = "BTObligaciones";
        private readonly string headerTableName;
        public string ConnectionString { get; set; }

        public CLS_Obligacion_DAL() : this(CONFIG.SystemConnectionString)
        {
        }

        public CLS_Obligacion_DAL(string connectionString)
        {
            // With a null or empty string, ConnectionString and headerTableName both stay null,
            // and every read then fails in Select with the book-not-found message. Setting
            // ConnectionString later does not help, because headerTableName is readonly and is set
            // only here.
            if (!string.IsNullOrEmpty(connectionString))
            {
                ConnectionString = connectionString;
                headerTableName = new CLS_MAESTRA { ConnectionString = connectionString }.GetHeaderTableName(BookName);
            }
        }

        public int Insert(CLS_Obligacion_Info info)
        {
            try
            {
                if (info == null) throw new Exception("No se recibió parámetro para agregar.");
                // info.Id is not sent; the new row gets only the six columns from GetFieldValues.
                return Functions.InsertinBook(BookName, GetFieldValues(info), null, ConnectionString);
            }
            catch (Exception ex)
            {
                throw new Exception("Insert: " + ex.Message);
            }
        }

        public int Update(CLS_Obligacion_Info info)
        {
            try
            {
                if (info == null) throw new Exception("No se recibió parámetro para actualizar.");
                // info.Id picks the row, and all six fields from GetFieldValues are sent, empty
                // ones included.
                return Functions.UpdateinBook(BookName, GetFieldValues(info), null, info.Id, ConnectionString);
            }
            catch (Exception ex)
            {
                throw new Exception("Update: " + ex.Message);
            }
        }

        /// <summary>
        /// The first live row with that Obligacion and FechaAlta, or null.
        /// </summary>
        public CLS_Obligacion_Info GetEntityObjectByObligationAndEntryDate(string obligacion, DateTime fechaAlta)
        {
            try
            {
                // A null obligacion becomes an empty string. That matches only rows with an empty
                // Obligacion, never NULL ones, because SQL = does not match NULL. fechaAlta is
                // compared exactly, including the time of day.
                var parameters = new Hashtable { { "@obligacion", obligacion ?? string.Empty }, { "@fechaAlta", fechaAlta } };
                // Select returns null rather than an empty list when nothing matches, so ?[0]
                // yields null. When several rows match, they share the same FechaAlta, so the one
                // with the lowest NUM_DOC comes first.
                return Select($"{Fields.Obligacion} = @obligacion AND {Fields.FechaAlta} = @fechaAlta", parameters)?[0];
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObjectByObligationAndEntryDate: " + ex.Message);
            }
        }

        /// <summary>
        /// Every live row by FechaAlta; null when there is none.
        /// </summary>
        public List<CLS_Obligacion_Info> GetEntityObjects()
        {
            try
            {
                // The always-true condition leaves only Select's live-row filter.
                return Select("1 = 1", null);
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObjects: " + ex.Message);
            }
        }

        private List<CLS_Obligacion_Info> Select(string condition, Hashtable parameters)
        {
            if (string.IsNullOrEmpty(headerTableName)) throw new Exception($"No se encontró el book [{BookName}]");
            // Values travel only as Hashtable parameters, while headerTableName and condition are
            // pasted into the SQL text; each condition built in this class is a fixed string with
            // @ placeholders.
            DataTable dt = SqlHelper.ExecuteDatatable($"SELECT * FROM {headerTableName} WHERE NUM_DOC > 0 AND {condition} ORDER BY {Fields.FechaAlta}, NUM_DOC;", parameters, ConnectionString, 0);
            if (dt == null || dt.Rows.Count == 0) return null;
            var list = new List<CLS_Obligacion_Info>();
            foreach (DataRow row in dt.Rows) list.Add(GetEntityObject(row));
            return list;
        }

        /// <summary>
        /// Id is converted without a DBNull check. NULL text columns become null, and NULL dates
        /// become DateTime.MinValue, the same sentinel that GetFieldValues turns back into an empty
        /// FechaBaja.
        /// </summary>
        private static CLS_Obligacion_Info GetEntityObject(DataRow row) => new CLS_Obligacion_Info
        {
            Id = Convert.ToInt32(row[Fields.Id]),
            Obligacion = row[Fields.Obligacion] == DBNull.Value ? null : row[Fields.Obligacion].ToString(),
            Motivo = row[Fields.Motivo] == DBNull.Value ? null : row[Fields.Motivo].ToString(),
            Fundamento = row[Fields.Fundamento] == DBNull.Value ? null : row[Fields.Fundamento].ToString(),
            FechaAlta = row[Fields.FechaAlta] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(row[Fields.FechaAlta]),
            FechaBaja = row[Fields.FechaBaja] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(row[Fields.FechaBaja]),
            PeriodoCumplimiento = row[Fields.PeriodoCumplimiento] == DBNull.Value ? null : row[Fields.PeriodoCumplimiento].ToString()
        };

        /// <summary>
        /// A FechaBaja of DateTime.MinValue is sent as an empty string, so an obligation still in
        /// force gets no end date. FechaAlta is always sent, formatted by DateTime.ToString in the
        /// current culture.
        /// </summary>
        private static List<CLS_FieldValues> GetFieldValues(CLS_Obligacion_Info info) => new List<CLS_FieldValues>
        {
            new CLS_FieldValues(Fields.Obligacion, info.Obligacion, ModEnums.FieldType.String),
            new CLS_FieldValues(Fields.Motivo, info.Motivo, ModEnums.FieldType.String),
            new CLS_FieldValues(Fields.Fundamento, info.Fundamento, ModEnums.FieldType.String),
            new CLS_FieldValues(Fields.FechaAlta, info.FechaAlta.ToString(), ModEnums.FieldType.DateTime),
            new CLS_FieldValues(Fields.FechaBaja, info.FechaBaja == DateTime.MinValue ? "" : info.FechaBaja.ToString(), ModEnums.FieldType.DateTime),
            new CLS_FieldValues(Fields.PeriodoCumplimiento, info.PeriodoCumplimiento, ModEnums.FieldType.String)
        };
    }
}
