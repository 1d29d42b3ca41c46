/*
 * Reads the company's e.firma record from the Aud_FielTemporal book and records its expiry date.
 * The constructor resolves the header table once through CLS_MAESTRA. GetFielInfo selects the
 * latest live row and maps it with GetEntityObject, which fills the certificate and key paths,
 * RFC, ClavePrivada and FechaVencimiento. SetExpirationDate writes only FechaVencimiento back
 * through Functions.UpdateinBook, addressed by the record's Id, which a caller can take from
 * GetFielInfo.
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
    /// Clase de acceso a datos para el libro [Aud_FielTemporal]: la e.firma de la empresa (un solo registro,
    /// capturado en la forma del libro; el .cer y el .key son archivos adjuntos).
    /// </summary>
    public class CLS_FielTemporal_DAL
    {
        /// <summary>
        /// Used only by the constructor to look up the header table name.
        /// </summary>
        private CLS_MAESTRA maestraDal;
        public string ConnectionString { get; set; }
        public const string BookName = "Aud_FielTemporal";

        private readonly string headerTableName;

        public CLS_FielTemporal_DAL() : this(CONFIG.SystemConnectionString)
        {
        }

        public CLS_FielTemporal_DAL(string connectionString)
        {
            // With an empty connection string nothing is set: headerTableName stays null and
            // GetFielInfo throws the book-not-found message.
            if (!string.IsNullOrEmpty(connectionString))
            {
                ConnectionString = connectionString;
                maestraDal = new CLS_MAESTRA { ConnectionString = ConnectionString };
                headerTableName = maestraDal.GetHeaderTableName(BookName);
            }
        }

        /// <summary>
        /// The configured record: the book's form edits its last folio, so the highest live one. Null when none.
        /// </summary>
        public CLS_FielTemporalInfo GetFielInfo()
        {
            try
            {
                if (string.IsNullOrEmpty(headerTableName))
                    throw new Exception($"No se encontró el book [{BookName}]");

                // Filters and orders on the Id field. Id > 0 drops rows with a zero or negative
                // id, and TOP 1 with descending order returns the highest, so with ids 2, 5 and -1
                // the row with 5 comes back.
                var dt = SqlHelper.ExecuteDatatable($"SELECT TOP 1 * FROM {headerTableName} WHERE {CLS_FielTemporalInfo.FieldNames.Id} > 0 ORDER BY {CLS_FielTemporalInfo.FieldNames.Id} DESC;", ConnectionString);

                // No live row gives null, not an exception.
                return dt != null && dt.Rows.Count > 0 ? GetEntityObject(dt.Rows[0]) : null;
            }
            catch (Exception ex)
            {
                throw new Exception("GetFielInfo: " + ex.Message);
            }
        }

        public int SetExpirationDate(int Id, DateTime FechaVencimiento)
        {
            try
            {
                // Only FechaVencimiento is sent, as DateTime.ToString() text, which follows the
                // current culture. Id is neither checked nor looked up here, so the caller decides
                // which record is updated.
                var fieldValues = new List<CLS_FieldValues>
                {
                    new CLS_FieldValues(CLS_FielTemporalInfo.FieldNames.FechaVencimiento, FechaVencimiento.ToString(), ModEnums.FieldType.DateTime)
                };

                return Functions.UpdateinBook(BookName, fieldValues, null, Id, ConnectionString);
            }
            catch (Exception ex)
            {
                throw new Exception("SetExpirationDate: " + ex.Message);
            }
        }

        public CLS_FielTemporalInfo GetEntityObject(DataRow row)
        {
            try
            {
                // A null row throws inside the try and reaches the caller as a plain Exception
                // prefixed "GetEntityObject: ".
                if (row == null)
                    throw new ArgumentNullException("El Valor del registro especificado está vació.");

                var fielInfo = new CLS_FielTemporalInfo();

                // DBNull columns are skipped and keep the defaults of new CLS_FielTemporalInfo().
                // FechaVencimiento goes through Convert.ToDateTime, so a stored value that is not
                // a date throws and is rethrown with the method prefix.
                if (row[CLS_FielTemporalInfo.FieldNames.Id] != DBNull.Value)
                    fielInfo.Id = Convert.ToInt32(row[CLS_FielTemporalInfo.FieldNames.Id]);

                if (row[CLS_FielTemporalInfo.FieldNames.RutaCertificado] != DBNull.Value)
                    fielInfo.RutaCertificado = row[CLS_FielTemporalInfo.FieldNames.RutaCertificado].ToString();

                if (row[CLS_FielTemporalInfo.FieldNames.RutaKey] != DBNull.Value)
                    fielInfo.RutaKey = row[CLS_FielTemporalInfo.FieldNames.RutaKey].ToString();

                if (row[CLS_FielTemporalInfo.FieldNames.RFC] != DBNull.Value)
                    fielInfo.RFC = row[CLS_FielTemporalInfo.FieldNames.RFC].ToString();

                if (row[CLS_FielTemporalInfo.FieldNames.ClavePrivada] != DBNull.Value)
                    fielInfo.ClavePrivada = row[CLS_FielTemporalInfo.FieldNames.ClavePrivada].ToString();

                if (row[CLS_FielTemporalInfo.FieldNames.FechaVencimiento] != DBNull.Value)
                    fielInfo.FechaVencimiento = Convert.ToDateTime(row[CLS_FielTemporalInfo.FieldNames.FechaVencimiento]);

                return fielInfo;
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObject: " + ex.Message);
            }
        }
    }
}
