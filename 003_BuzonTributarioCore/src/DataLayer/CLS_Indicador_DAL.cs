/*
 * Stores and reads the KPI rows of the BTIndicadores book, each with a key, section, name, last
 * check date, pass flag and remark. The constructor resolves the header table once through
 * CLS_MAESTRA. Insert and Update send the list built by GetFieldValues to the book functions by
 * book name. GetEntityObjectByClave queries the table and maps the row with GetEntityObject.
 * GetIndicadoresReportScript only returns the report SQL for a caller to run. GetFieldValues and
 * GetEntityObject are the two halves of one column mapping and must change together.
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
using Fields = BuzonTributarioCore.EntityObjects.CLS_Indicador_Info.FieldNames;

namespace BuzonTributarioCore.DataLayer
{
    /// <summary>
    /// Data access for the BTIndicadores book: one row per KPI, keyed by its Clave. Deleted rows keep a negated NUM_DOC.
    /// </summary>
    public class CLS_Indicador_DAL
    {
        public const string BookName = "BTIndicadores";
        /// <summary>
        /// Null when the connection string is empty; GetEntityObjectByClave and
        /// GetIndicadoresReportScript then throw the book-not-found message.
        /// </summary>
        private readonly string headerTableName;
        public string ConnectionString { get; set; }

        public CLS_Indicador_DAL() : this(CONFIG.SystemConnectionString)
        {
        }

        public CLS_Indicador_DAL(string connectionString)
        {
            if (!string.IsNullOrEmpty(connectionString))
            {
                ConnectionString = connectionString;
                headerTableName = new CLS_MAESTRA { ConnectionString = connectionString }.GetHeaderTableName(BookName);
            }
        }

        public int Insert(CLS_Indicador_Info info)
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

        public int Update(CLS_Indicador_Info info)
        {
            try
            {
                if (info == null) throw new Exception("No se recibió parámetro para actualizar.");
                // The row is chosen by info.Id, so the object should come from
                // GetEntityObjectByClave. Clave is in the field list and is written like any other
                // column.
                return Functions.UpdateinBook(BookName, GetFieldValues(info), null, info.Id, ConnectionString);
            }
            catch (Exception ex)
            {
                throw new Exception("Update: " + ex.Message);
            }
        }

        /// <summary>
        /// The live indicator with that Clave, or null.
        /// </summary>
        public CLS_Indicador_Info GetEntityObjectByClave(string clave)
        {
            try
            {
                if (string.IsNullOrEmpty(headerTableName)) throw new Exception($"No se encontró el book [{BookName}]");
                // Clave is passed as a parameter, and a null key becomes empty, matching rows with
                // an empty Clave. Nothing here keeps keys unique; if two live rows share one,
                // ordering by NUM_DOC returns the older.
                DataTable dt = SqlHelper.ExecuteDatatable($"SELECT * FROM {headerTableName} WHERE NUM_DOC > 0 AND {Fields.Clave} = @clave ORDER BY NUM_DOC;",
                    new Hashtable { { "@clave", clave ?? string.Empty } }, ConnectionString, 0);
                return dt != null && dt.Rows.Count > 0 ? GetEntityObject(dt.Rows[0]) : null;
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObjectByClave: " + ex.Message);
            }
        }

        /// <summary>
        /// SQL of the indicators report: every live indicator by section and key.
        /// </summary>
        public string GetIndicadoresReportScript()
        {
            try
            {
                if (string.IsNullOrEmpty(headerTableName)) throw new Exception($"No se encontró el book [{BookName}]");
                // Only builds the text, with this instance's resolved table name already filled
                // in. The bracketed aliases are the report's column headings. Rows are sorted by
                // section, then by key within each section.
                return $"SELECT {Fields.Seccion} [SECCION], {Fields.Clave} [CLAVE], {Fields.Nombre} [INDICADOR], {Fields.Ok} [OK], {Fields.Observacion} [OBSERVACION], " +
                       $"{Fields.UltimaVerificacion} [ULTIMA VERIFICACION] FROM {headerTableName} WHERE NUM_DOC > 0 ORDER BY {Fields.Seccion}, {Fields.Clave};";
            }
            catch (Exception ex)
            {
                throw new Exception("GetIndicadoresReportScript: " + ex.Message);
            }
        }

        /// <summary>
        /// Id is read without a DBNull check. Ok is true for any nonzero stored number and false
        /// for 0 or NULL: a stored 2 reads as true and is written back as 1. A NULL
        /// UltimaVerificacion becomes DateTime.MinValue.
        /// </summary>
        private static CLS_Indicador_Info GetEntityObject(DataRow row) => new CLS_Indicador_Info
        {
            Id = Convert.ToInt32(row[Fields.Id]),
            Clave = row[Fields.Clave] == DBNull.Value ? null : row[Fields.Clave].ToString(),
            Seccion = row[Fields.Seccion] == DBNull.Value ? null : row[Fields.Seccion].ToString(),
            Nombre = row[Fields.Nombre] == DBNull.Value ? null : row[Fields.Nombre].ToString(),
            UltimaVerificacion = row[Fields.UltimaVerificacion] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(row[Fields.UltimaVerificacion]),
            Ok = row[Fields.Ok] != DBNull.Value && Convert.ToInt32(row[Fields.Ok]) != 0,
            Observacion = row[Fields.Observacion] == DBNull.Value ? null : row[Fields.Observacion].ToString()
        };

        /// <summary>
        /// Ok goes out as 1 or 0, and a null Observacion as an empty string, while null Clave,
        /// Seccion and Nombre are passed as null. UltimaVerificacion is sent as DateTime.ToString()
        /// text even when it is DateTime.MinValue.
        /// </summary>
        private static List<CLS_FieldValues> GetFieldValues(CLS_Indicador_Info info) => new List<CLS_FieldValues>
        {
            new CLS_FieldValues(Fields.Clave, info.Clave, ModEnums.FieldType.String),
            new CLS_FieldValues(Fields.Seccion, info.Seccion, ModEnums.FieldType.String),
            new CLS_FieldValues(Fields.Nombre, info.Nombre, ModEnums.FieldType.String),
            new CLS_FieldValues(Fields.UltimaVerificacion, info.UltimaVerificacion.ToString(), ModEnums.FieldType.DateTime),
            new CLS_FieldValues(Fields.Ok, (info.Ok ? 1 : 0).ToString(), ModEnums.FieldType.Integer),
            new CLS_FieldValues(Fields.Observacion, info.Observacion ?? string.Empty, ModEnums.FieldType.String)
        };
    }
}
