/*
 * Logs each run of a synchronization process as one row of the BTBitacora book and finds the last
 * successful run of a given process type. Insert and Update write the row through the shared book
 * functions with the field list from GetFieldValues; GetLastSucessOrDefaultRecordByProcessType
 * queries the header table directly and maps the row back with GetEntityObject. The header table
 * name is looked up once in the constructor, from CONFIG's system connection unless another
 * connection string is given.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using BuzonTributarioCore.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.EVRERA.DataAccess;
using static LORVAVEX.EVRERA.GLOBAL;

namespace BuzonTributarioCore.DataLayer
{
    /// <summary>
    /// Clase de acceso a datos para el libro [BTBitacora]: una fila por ejecución de un proceso de sincronización.
    /// </summary>
    public class CLS_Bitacora_DAL
    {
        /// <summary>
        /// Used only to look up the header table name in the constructor.
        /// </summary>
        private CLS_MAESTRA maestraDal;
        public string ConnectionString { get; set; }
        public const string BookName = "BTBitacora";

        private readonly string headerTableName;

        /// <summary>
        /// Takes the connection that CLS_Function.NewConnectionString sets, so an object built
        /// before the project switch stays on the earlier project.
        /// </summary>
        public CLS_Bitacora_DAL() : this(CONFIG.SystemConnectionString)
        {
        }

        /// <summary>
        /// The header table is resolved once, here. With an empty connection string it stays null
        /// and the reads throw "book not found".
        /// </summary>
        public CLS_Bitacora_DAL(string connectionString)
        {
            if (!string.IsNullOrEmpty(connectionString))
            {
                ConnectionString = connectionString;
                maestraDal = new CLS_MAESTRA { ConnectionString = ConnectionString };
                headerTableName = maestraDal.GetHeaderTableName(BookName);
            }
        }

        public int Insert(CLS_Bitacora_Info bitacoraInfo)
        {
            try
            {
                if (bitacoraInfo == null)
                    throw new Exception("No se recibió parámetro para agregar.");

                // Only the fields of GetFieldValues are sent; Id is not among them, so Insert does
                // not use it.
                return Functions.InsertinBook(BookName, GetFieldValues(bitacoraInfo), null, ConnectionString);
            }
            catch (Exception ex)
            {
                throw new Exception($"Insert: {ex.Message}");
            }
        }

        public int Update(CLS_Bitacora_Info bitacoraInfo)
        {
            try
            {
                if (bitacoraInfo == null)
                    throw new Exception("No se recibió parámetro para actualizar.");

                // The row is picked by bitacoraInfo.Id, so a run inserted without EndDate can be
                // updated later with it.
                return Functions.UpdateinBook(BookName, GetFieldValues(bitacoraInfo), null, bitacoraInfo.Id, ConnectionString);
            }
            catch (Exception ex)
            {
                throw new Exception($"Update: {ex.Message}");
            }
        }

        private static List<CLS_FieldValues> GetFieldValues(CLS_Bitacora_Info bitacoraInfo)
        {
            // OkExecuted goes as 1 or 0 and SyncProcess as the enum's integer, the forms the
            // lookup query compares against; a null Observation is sent as an empty string.
            List<CLS_FieldValues> fieldValues = new List<CLS_FieldValues>
            {
                new CLS_FieldValues(CLS_Bitacora_Info.FieldNames.InitialDate, bitacoraInfo.InitialDate.ToString(), ModEnums.FieldType.DateTime),
                new CLS_FieldValues(CLS_Bitacora_Info.FieldNames.OkExecuted, bitacoraInfo.OkExecuted ? "1" : "0", ModEnums.FieldType.Numeric),
                new CLS_FieldValues(CLS_Bitacora_Info.FieldNames.SyncProcess, ((int)bitacoraInfo.SyncProcess).ToString(), ModEnums.FieldType.Numeric),
                new CLS_FieldValues(CLS_Bitacora_Info.FieldNames.Observation, bitacoraInfo.Observation ?? "", ModEnums.FieldType.text)
            };

            // A run that has not finished has no end date; the column is left as it is.
            if (bitacoraInfo.EndDate.HasValue)
                fieldValues.Add(new CLS_FieldValues(CLS_Bitacora_Info.FieldNames.EndDate, bitacoraInfo.EndDate.Value.ToString(), ModEnums.FieldType.DateTime));

            return fieldValues;
        }

        /// <summary>
        /// The latest successful run of the process (by start date), or null when it never ran successfully.
        /// </summary>
        public CLS_Bitacora_Info GetLastSucessOrDefaultRecordByProcessType(CLS_Bitacora_Info.SyncProcessType syncProcess)
        {
            try
            {
                if (string.IsNullOrEmpty(headerTableName))
                    throw new Exception($"No se encontró el book [{BookName}]");

                // Only live rows with OkExecuted = 1 and the requested process count; the newest
                // InitialDate wins and, on a tie, the higher NUM_DOC, so two runs started at the
                // same moment with NUM_DOC 7 and 9 give the row with 9.
                var dt = SqlHelper.ExecuteDatatable($"SELECT TOP 1 * FROM {headerTableName} WHERE NUM_DOC > 0 AND OkExecuted = 1 AND SyncProcess = @SyncProcess ORDER BY InitialDate DESC, NUM_DOC DESC",
                    new Hashtable { { "@SyncProcess", (int)syncProcess } }, ConnectionString, 0);

                return dt != null && dt.Rows.Count > 0 ? GetEntityObject(dt.Rows[0]) : null;
            }
            catch (Exception ex)
            {
                throw new Exception("GetLastSucessOrDefaultRecordByProcessType: " + ex.Message);
            }
        }

        /// <summary>
        /// Each column is read only when not null, so a NULL EndDate stays null and other nulls
        /// leave defaults; OkExecuted is true for any nonzero value, and any stored integer becomes
        /// a SyncProcessType value whether or not the enum names it.
        /// </summary>
        public CLS_Bitacora_Info GetEntityObject(DataRow row)
        {
            try
            {
                if (row == null)
                    throw new ArgumentNullException("El Valor del registro especificado está vació.");

                var bitacoraInfo = new CLS_Bitacora_Info();

                if (row[CLS_Bitacora_Info.FieldNames.Id] != DBNull.Value)
                    bitacoraInfo.Id = Convert.ToInt32(row[CLS_Bitacora_Info.FieldNames.Id]);

                if (row[CLS_Bitacora_Info.FieldNames.InitialDate] != DBNull.Value)
                    bitacoraInfo.InitialDate = Convert.ToDateTime(row[CLS_Bitacora_Info.FieldNames.InitialDate]);

                if (row[CLS_Bitacora_Info.FieldNames.EndDate] != DBNull.Value)
                    bitacoraInfo.EndDate = Convert.ToDateTime(row[CLS_Bitacora_Info.FieldNames.EndDate]);

                if (row[CLS_Bitacora_Info.FieldNames.OkExecuted] != DBNull.Value)
                    bitacoraInfo.OkExecuted = Convert.ToInt32(row[CLS_Bitacora_Info.FieldNames.OkExecuted]) != 0;

                if (row[CLS_Bitacora_Info.FieldNames.SyncProcess] != DBNull.Value)
                    bitacoraInfo.SyncProcess = (CLS_Bitacora_Info.SyncProcessType)Convert.ToInt32(row[CLS_Bitacora_Info.FieldNames.SyncProcess]);

                if (row[CLS_Bitacora_Info.FieldNames.Observation] != DBNull.Value)
                    bitacoraInfo.Observation = row[CLS_Bitacora_Info.FieldNames.Observation].ToString();

                return bitacoraInfo;
            }
            catch (Exception ex)
            {
                // Any failure, a missing column included, comes back as a plain Exception prefixed
                // with the method name.
                throw new Exception("GetEntityObject: " + ex.Message);
            }
        }
    }
}
