/*
 * Reads and writes the single general-configuration record of the BTConfiguracion book. The
 * constructor resolves the book's header table once through CLS_MAESTRA. GetDefaultObject queries
 * that table directly and maps the row through GetEntityObject. Insert and Update instead hand the
 * field list from GetFieldValues to the book functions by book name, not by table. Every public
 * method catches any failure and rethrows a plain Exception whose message starts with the method
 * name, so callers only get text such as "Update: No se recibió parámetro para actualizar.".
 */
using System;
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
    /// Clase de acceso a datos para el libro [BTConfiguracion]: la configuración general, un solo registro.
    /// </summary>
    public class CLS_Configuracion_DAL
    {
        /// <summary>
        /// Used only in the constructor to resolve the header table name; no other member reads it.
        /// </summary>
        private CLS_MAESTRA maestraDal;
        public string ConnectionString { get; set; }
        public const string BookName = "BTConfiguracion";

        /// <summary>
        /// Null when the constructor got an empty connection string, or when GetHeaderTableName
        /// returned nothing. GetDefaultObject checks it and throws "No se encontró el book" rather
        /// than building a query with no table name.
        /// </summary>
        private readonly string headerTableName;

        public CLS_Configuracion_DAL() : this(CONFIG.SystemConnectionString)
        {
        }

        public CLS_Configuracion_DAL(string connectionString)
        {
            // A null or empty connection string skips all setup, leaving ConnectionString,
            // maestraDal and headerTableName null. The object still constructs, and reads fail
            // later with the book-not-found message.
            if (!string.IsNullOrEmpty(connectionString))
            {
                ConnectionString = connectionString;
                maestraDal = new CLS_MAESTRA { ConnectionString = ConnectionString };
                headerTableName = maestraDal.GetHeaderTableName(BookName);
            }
        }

        public int Insert(CLS_Configuracion_Info configuracionInfo)
        {
            try
            {
                if (configuracionInfo == null)
                    throw new Exception("No se recibió parámetro para agregar.");

                // Returns whatever Functions.InsertinBook returns. The argument's Id is not sent,
                // because GetFieldValues leaves it out.
                return Functions.InsertinBook(BookName, GetFieldValues(configuracionInfo), null, ConnectionString);
            }
            catch (Exception ex)
            {
                throw new Exception($"Insert: {ex.Message}");
            }
        }

        public int Update(CLS_Configuracion_Info configuracionInfo)
        {
            try
            {
                if (configuracionInfo == null)
                    throw new Exception("No se recibió parámetro para actualizar.");

                // The record is located by configuracionInfo.Id, so the object should be the one
                // read back by GetDefaultObject. All five writable fields are sent, including
                // properties left at their defaults.
                return Functions.UpdateinBook(BookName, GetFieldValues(configuracionInfo), null, configuracionInfo.Id, ConnectionString);
            }
            catch (Exception ex)
            {
                throw new Exception($"Update: {ex.Message}");
            }
        }

        /// <summary>
        /// Builds the five writable columns; Id is not among them. Null texts are sent as empty
        /// strings, and the two TimePeriod enums go as their integer values: a member with value 2
        /// is written as "2", and GetEntityObject casts the number back.
        /// </summary>
        private static List<CLS_FieldValues> GetFieldValues(CLS_Configuracion_Info configuracionInfo)
        {
            return new List<CLS_FieldValues>
            {
                new CLS_FieldValues(CLS_Configuracion_Info.FieldNames.DiasParaAviso, configuracionInfo.DiasParaAviso.ToString(), ModEnums.FieldType.Numeric),
                new CLS_FieldValues(CLS_Configuracion_Info.FieldNames.RepresentanteLegal, configuracionInfo.RepresentanteLegal ?? "", ModEnums.FieldType.text),
                new CLS_FieldValues(CLS_Configuracion_Info.FieldNames.ClaveCIEC, configuracionInfo.ClaveCIEC ?? "", ModEnums.FieldType.text),
                new CLS_FieldValues(CLS_Configuracion_Info.FieldNames.PeriodoValidacionContactos, ((int)configuracionInfo.PeriodoValidacionContactos).ToString(), ModEnums.FieldType.Numeric),
                new CLS_FieldValues(CLS_Configuracion_Info.FieldNames.PeriodoValidacionSucursales, ((int)configuracionInfo.PeriodoValidacionSucursales).ToString(), ModEnums.FieldType.Numeric)
            };
        }

        /// <summary>
        /// The configuration record: the book's form edits its last folio, so the highest live one. Null when none.
        /// </summary>
        public CLS_Configuracion_Info GetDefaultObject()
        {
            try
            {
                if (string.IsNullOrEmpty(headerTableName))
                    throw new Exception($"No se encontró el book [{BookName}]");

                // NUM_DOC > 0 skips rows with a zero or negative folio, and TOP 1 with descending
                // order picks the highest. With folios 1, 4 and -3, the row with folio 4 is
                // returned.
                var dt = SqlHelper.ExecuteDatatable($"SELECT TOP 1 * FROM {headerTableName} WHERE NUM_DOC > 0 ORDER BY NUM_DOC DESC;", ConnectionString);

                // An empty result gives null rather than an exception, so callers must handle a
                // book with no live record.
                return dt != null && dt.Rows.Count > 0 ? GetEntityObject(dt.Rows[0]) : null;
            }
            catch (Exception ex)
            {
                throw new Exception("GetDefaultObject: " + ex.Message);
            }
        }

        public CLS_Configuracion_Info GetEntityObject(DataRow row)
        {
            try
            {
                // A null row still reaches the caller as a plain Exception from the catch below,
                // with the message prefixed by "GetEntityObject: ".
                if (row == null)
                    throw new ArgumentNullException("El Valor del registro especificado está vació.");

                var configuracionInfo = new CLS_Configuracion_Info();

                // Each column is copied only when it is not DBNull, so a NULL column leaves the
                // property as new CLS_Configuracion_Info() set it. A column missing from the row
                // makes the indexer throw, and that error is rethrown with the method prefix.
                if (row[CLS_Configuracion_Info.FieldNames.Id] != DBNull.Value)
                    configuracionInfo.Id = Convert.ToInt32(row[CLS_Configuracion_Info.FieldNames.Id]);

                if (row[CLS_Configuracion_Info.FieldNames.DiasParaAviso] != DBNull.Value)
                    configuracionInfo.DiasParaAviso = Convert.ToInt32(row[CLS_Configuracion_Info.FieldNames.DiasParaAviso]);

                if (row[CLS_Configuracion_Info.FieldNames.RepresentanteLegal] != DBNull.Value)
                    configuracionInfo.RepresentanteLegal = row[CLS_Configuracion_Info.FieldNames.RepresentanteLegal].ToString();

                if (row[CLS_Configuracion_Info.FieldNames.ClaveCIEC] != DBNull.Value)
                    configuracionInfo.ClaveCIEC = row[CLS_Configuracion_Info.FieldNames.ClaveCIEC].ToString();

                // The stored integer is cast straight to TimePeriod with no range check, so a
                // number with no matching member still becomes an enum value.
                if (row[CLS_Configuracion_Info.FieldNames.PeriodoValidacionContactos] != DBNull.Value)
                    configuracionInfo.PeriodoValidacionContactos = (CLS_Configuracion_Info.TimePeriod)Convert.ToInt32(row[CLS_Configuracion_Info.FieldNames.PeriodoValidacionContactos]);

                if (row[CLS_Configuracion_Info.FieldNames.PeriodoValidacionSucursales] != DBNull.Value)
                    configuracionInfo.PeriodoValidacionSucursales = (CLS_Configuracion_Info.TimePeriod)Convert.ToInt32(row[CLS_Configuracion_Info.FieldNames.PeriodoValidacionSucursales]);

                return configuracionInfo;
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObject: " + ex.Message);
            }
        }
    }
}
