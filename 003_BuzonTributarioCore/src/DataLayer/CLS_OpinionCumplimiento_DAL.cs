/*
 * Stores compliance opinions in the BTOpinionesCumplimiento book. Insert and Update turn an entity
 * into the three-field list from GetFieldValues for the eBOOK write functions.
 * GetEntityObject(int) reads one live row straight from the header table that the constructor
 * looked up through CLS_MAESTRA, then hands it to the DataRow overload for mapping. Each public
 * method rewraps failures as an Exception whose message starts with the method's name.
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
    /// Clase de acceso a datos para el libro [BTOpinionesCumplimiento]: cada opinión de cumplimiento
    /// recuperada del SAT, con su PDF como archivo adjunto (DocumentoAdjunto).
    /// </summary>
    public class CLS_OpinionCumplimiento_DAL
    {
        /// <summary>
        /// Kept only for the header-table lookup in the constructor; with an empty connection
        /// string it stays null.
        /// </summary>
        private CLS_MAESTRA maestraDal;
        public string ConnectionString { get; set; }
        public const string BookName = "BTOpinionesCumplimiento";

        private readonly string headerTableName;

        public CLS_OpinionCumplimiento_DAL() : this(CONFIG.SystemConnectionString)
        {
        }

        public CLS_OpinionCumplimiento_DAL(string connectionString)
        {
            // On a null or empty string, headerTableName stays null, so GetEntityObject(int) later
            // throws the book-not-found message while Insert and Update still run with a null
            // ConnectionString.
            if (!string.IsNullOrEmpty(connectionString))
            {
                ConnectionString = connectionString;
                maestraDal = new CLS_MAESTRA { ConnectionString = ConnectionString };
                headerTableName = maestraDal.GetHeaderTableName(BookName);
            }
        }

        public int Insert(CLS_OpinionCumplimiento_Info opinionInfo)
        {
            try
            {
                if (opinionInfo == null)
                    throw new Exception("No se recibió parámetro para agregar.");

                // The entity's Id is not part of the field list, so it has no effect on the
                // insert.
                return Functions.InsertinBook(BookName, GetFieldValues(opinionInfo), null, ConnectionString);
            }
            catch (Exception ex)
            {
                throw new Exception($"Insert: {ex.Message}");
            }
        }

        public int Update(CLS_OpinionCumplimiento_Info opinionInfo)
        {
            try
            {
                if (opinionInfo == null)
                    throw new Exception("No se recibió parámetro para actualizar.");

                // opinionInfo.Id picks the row to overwrite with the three fields.
                return Functions.UpdateinBook(BookName, GetFieldValues(opinionInfo), null, opinionInfo.Id, ConnectionString);
            }
            catch (Exception ex)
            {
                throw new Exception($"Update: {ex.Message}");
            }
        }

        /// <summary>
        /// FechaRecuperacion is always sent through DateTime.ToString in the current culture, so an
        /// unset date is written as DateTime.MinValue rather than left empty. RFC and
        /// DocumentoAdjunto go as text, null included.
        /// </summary>
        private static List<CLS_FieldValues> GetFieldValues(CLS_OpinionCumplimiento_Info opinionInfo)
        {
            return new List<CLS_FieldValues>
            {
                new CLS_FieldValues(CLS_OpinionCumplimiento_Info.FieldNames.RFC, opinionInfo.RFC, ModEnums.FieldType.text),
                new CLS_FieldValues(CLS_OpinionCumplimiento_Info.FieldNames.FechaRecuperacion, opinionInfo.FechaRecuperacion.ToString(), ModEnums.FieldType.DateTime),
                new CLS_FieldValues(CLS_OpinionCumplimiento_Info.FieldNames.DocumentoAdjunto, opinionInfo.DocumentoAdjunto, ModEnums.FieldType.text)
            };
        }

        public CLS_OpinionCumplimiento_Info GetEntityObject(int Id)
        {
            try
            {
                if (string.IsNullOrEmpty(headerTableName))
                    throw new Exception($"No se encontró el book [{BookName}]");

                // NUM_DOC > 0 keeps deleted rows out. An Id of zero or below therefore always
                // gives null, as does an unknown Id.
                var dt = SqlHelper.ExecuteDatatable($"SELECT * FROM {headerTableName} WHERE NUM_DOC = @Id AND NUM_DOC > 0;", new Hashtable { { "@Id", Id } }, ConnectionString, 0);

                return dt != null && dt.Rows.Count > 0 ? GetEntityObject(dt.Rows[0]) : null;
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObject: " + ex.Message);
            }
        }

        /// <summary>
        /// Every column is checked for DBNull, Id included. A NULL column leaves its property at
        /// its default: 0, null or DateTime.MinValue.
        /// </summary>
        public CLS_OpinionCumplimiento_Info GetEntityObject(DataRow row)
        {
            try
            {
                if (row == null)
                    throw new ArgumentNullException("El Valor del registro especificado está vació.");

                var opinionInfo = new CLS_OpinionCumplimiento_Info();

                if (row[CLS_OpinionCumplimiento_Info.FieldNames.Id] != DBNull.Value)
                    opinionInfo.Id = Convert.ToInt32(row[CLS_OpinionCumplimiento_Info.FieldNames.Id]);

                if (row[CLS_OpinionCumplimiento_Info.FieldNames.RFC] != DBNull.Value)
                    opinionInfo.RFC = row[CLS_OpinionCumplimiento_Info.FieldNames.RFC].ToString();

                if (row[CLS_OpinionCumplimiento_Info.FieldNames.FechaRecuperacion] != DBNull.Value)
                    opinionInfo.FechaRecuperacion = Convert.ToDateTime(row[CLS_OpinionCumplimiento_Info.FieldNames.FechaRecuperacion]);

                if (row[CLS_OpinionCumplimiento_Info.FieldNames.DocumentoAdjunto] != DBNull.Value)
                    opinionInfo.DocumentoAdjunto = row[CLS_OpinionCumplimiento_Info.FieldNames.DocumentoAdjunto].ToString();

                return opinionInfo;
            }
            catch (Exception ex)
            {
                // The ArgumentNullException for a null row surfaces here as a plain Exception.
                // Reached through GetEntityObject(int), the message carries the prefix twice:
                // "GetEntityObject: GetEntityObject: …".
                throw new Exception("GetEntityObject: " + ex.Message);
            }
        }
    }
}
