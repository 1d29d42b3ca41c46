/*
 * Reads and writes branch-establishment records kept in the book named BookName. Insert and Update
 * send a list of field/value pairs to Functions.InsertinBook and UpdateinBook. The read methods
 * and DeleteLogic run SQL directly against the header table whose name the constructor resolves.
 * NUM_DOC is the record id. DeleteLogic negates it, and the list and number/status queries keep
 * only NUM_DOC > 0, so negated rows disappear from them. GetEntityObject(DataRow) turns a row into
 * the info object for every read method. Each public method other than the constructors rethrows
 * failures as a new Exception whose message is prefixed with a method name.
 */
using LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using BuzonTributarioCore.EntityObjects;
using LORVAVEX.EVRERA.DataAccess;
using System;
using System.Collections.Generic;
using System.Data;

namespace BuzonTributarioCore.DataLayer
{
    public class CLS_SucursalEstablecimiento_DAL
    {
        #region PROPIEDADES

        /// <summary>
        /// Stays null when the constructor receives an empty connection string.
        /// </summary>
        private CLS_MAESTRA maestraDal;
        public const string BookName = "BTSucursalesEstablecimientos";

        /// <summary>
        /// Resolved once in the constructor. If it stays null, the read methods throw their "book
        /// not found" error.
        /// </summary>
        private readonly string headerTableName;
        private readonly string detailTableName;
        /// <summary>
        /// Assigning this after construction does not resolve the table names again.
        /// </summary>
        public string ConnectionString { get; set; }

        #endregion

        #region CONSTRUCTOR E INICIALIZACIÓN

        /// <summary>
        /// If the global system connection string is empty, no field is set, and the object cannot
        /// read until it is rebuilt.
        /// </summary>
        public CLS_SucursalEstablecimiento_DAL()
        {
            if(!string.IsNullOrEmpty(LORVAVEX.EVRERA.GLOBAL.CONFIG.SystemConnectionString))
            {
                this.ConnectionString = LORVAVEX.EVRERA.GLOBAL.CONFIG.SystemConnectionString;
                maestraDal = new CLS_MAESTRA() { ConnectionString = this.ConnectionString };
                headerTableName = maestraDal.GetHeaderTableName(BookName);
                detailTableName = maestraDal.GetDetailTableName(BookName);
            }
        }
        public CLS_SucursalEstablecimiento_DAL(string connectionString)
        {
            if (!string.IsNullOrEmpty(connectionString))
            {
                this.ConnectionString = connectionString;
                maestraDal = new CLS_MAESTRA() { ConnectionString = this.ConnectionString };
                headerTableName = maestraDal.GetHeaderTableName(BookName);
                detailTableName = maestraDal.GetDetailTableName(BookName);
            }
        }

        #endregion

        /// <summary>
        /// Passes no detail fields (null) and returns whatever InsertinBook returns.
        /// </summary>
        public int Insert(CLS_SucursalEstablecimiento_Info sucursalInfo)
        {
            try
            {
                if (sucursalInfo != null)
                {
                    // No is sent as text tagged Int32. The order of the pairs matches Update's
                    // list.
                    var headerFieldsValues = new List<CLS_FieldValues>() { 
                        new CLS_FieldValues("Estatus", sucursalInfo.Estatus, ModEnums.FieldType.String),
                        new CLS_FieldValues("EntidadFederativa", sucursalInfo.EntidadFederativa, ModEnums.FieldType.String),
                        new CLS_FieldValues("No", sucursalInfo.No.ToString(), ModEnums.FieldType.Int32),
                        new CLS_FieldValues("Municipio", sucursalInfo.Municipio, ModEnums.FieldType.String),
                        new CLS_FieldValues("Localidad", sucursalInfo.Localidad, ModEnums.FieldType.String),
                        new CLS_FieldValues("Colonia", sucursalInfo.Colonia, ModEnums.FieldType.String),
                        new CLS_FieldValues("Vialidad", sucursalInfo.Vialidad, ModEnums.FieldType.String),
                        new CLS_FieldValues("CodigoPostal", sucursalInfo.CodigoPostal, ModEnums.FieldType.String),
                        new CLS_FieldValues("UsuarioValida", sucursalInfo.UsuarioValida, ModEnums.FieldType.String),
                    };
                    // DateTime.MinValue stands for "not set", so an unset FechaValidacion leaves
                    // that column out of the insert.
                    if (sucursalInfo.FechaValidacion != DateTime.MinValue) headerFieldsValues.Add(new CLS_FieldValues("FechaValidacion", sucursalInfo.FechaValidacion.ToString(), ModEnums.FieldType.DateTime));
                    var resultado = Functions.InsertinBook(BookName, headerFieldsValues, null, this.ConnectionString);
                    return resultado;
                }
                // The catch below rewraps this, so a null argument surfaces as "Insert: No se
                // recibió parámetro para agregar.".
                throw new Exception("No se recibió parámetro para agregar.");
            }
            catch (Exception e)
            {
                throw new Exception("Insert: " + e.Message);
            }
        }
        /// <summary>
        /// Sends the same field set as Insert, keyed by sucursalInfo.Id, which holds NUM_DOC.
        /// </summary>
        public int Update(CLS_SucursalEstablecimiento_Info sucursalInfo)
        {
            try
            {
                if (sucursalInfo != null)
                {
                    var headerFieldsValues = new List<CLS_FieldValues>() { 
                        new CLS_FieldValues("Estatus", sucursalInfo.Estatus, ModEnums.FieldType.String),
                        new CLS_FieldValues("EntidadFederativa", sucursalInfo.EntidadFederativa, ModEnums.FieldType.String),
                        new CLS_FieldValues("No", sucursalInfo.No.ToString(), ModEnums.FieldType.Int32),
                        new CLS_FieldValues("Municipio", sucursalInfo.Municipio, ModEnums.FieldType.String),
                        new CLS_FieldValues("Localidad", sucursalInfo.Localidad, ModEnums.FieldType.String),
                        new CLS_FieldValues("Colonia", sucursalInfo.Colonia, ModEnums.FieldType.String),
                        new CLS_FieldValues("Vialidad", sucursalInfo.Vialidad, ModEnums.FieldType.String),
                        new CLS_FieldValues("CodigoPostal", sucursalInfo.CodigoPostal, ModEnums.FieldType.String),
                        new CLS_FieldValues("UsuarioValida", sucursalInfo.UsuarioValida, ModEnums.FieldType.String),
                    };
                    if (sucursalInfo.FechaValidacion != DateTime.MinValue) headerFieldsValues.Add(new CLS_FieldValues("FechaValidacion", sucursalInfo.FechaValidacion.ToString(), ModEnums.FieldType.DateTime));
                    var resultado = Functions.UpdateinBook(BookName, headerFieldsValues, null, sucursalInfo.Id, this.ConnectionString);
                    return resultado;
                }
                // Rewrapped below as "Update: ..." with the same text Insert uses.
                throw new Exception("No se recibió parámetro para agregar.");
            }
            catch (Exception e)
            {
                throw new Exception("Update: " + e.Message);
            }
        }
        /// <summary>
        /// Example: Id 42 turns NUM_DOC into -42 and returns 1. Calling it again with 42 matches
        /// nothing and returns 0. Calling it with -42 turns the value back to 42.
        /// </summary>
        public int DeleteLogic(int Id)
        {
            try
            {
                string sql = string.Format("UPDATE {0} SET NUM_DOC = (NUM_DOC * -1) WHERE NUM_DOC = {1}; SELECT @@RowCount ", headerTableName, Id);
                object value = SqlHelper.ExecuteScalar(sql, this.ConnectionString);
                // The batch's SELECT @@RowCount is the scalar read here, so the count covers only
                // the UPDATE.
                return Convert.ToInt32(value);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("DeleteLogic: {0}", e.Message));
            }
        }

        /// <summary>
        /// Matches NUM_DOC exactly, so passing a negated id still returns a logically deleted
        /// record. It returns null when no row matches.
        /// </summary>
        public CLS_SucursalEstablecimiento_Info GetEntityObject(int Id)
        {
            try
            {
                if (!string.IsNullOrEmpty(headerTableName))
                {
                    string sql = string.Format("SELECT * FROM {0} WHERE NUM_DOC = {1};", headerTableName, Id);
                    DataTable dt = SqlHelper.ExecuteDatatable(sql, this.ConnectionString);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        return GetEntityObject(dt.Rows[0]);
                    }
                    return null;
                }
                throw new Exception("No se encontró el book [BTSucursalesEstablecimientos]");
            }
            catch (Exception e)
            {
                throw new Exception("GetEntityObject: " + e.Message);
            }
        }
        public CLS_SucursalEstablecimiento_Info GetEntityObjectByNumberAndStatus(int No, string Estatus)
        {
            try
            {
                if (!string.IsNullOrEmpty(headerTableName))
                {
                    // Doubles single quotes in Estatus. A null Estatus formats as an empty string,
                    // so the filter becomes Estatus = ''. Only the first of several matching rows
                    // is returned.
                    string sql = string.Format("SELECT * FROM {0} WHERE {1} = {2} AND {3} = '{4}' AND NUM_DOC > 0;", headerTableName, "No", No, "Estatus", Estatus?.Replace("'", "''"));
                    DataTable dt = SqlHelper.ExecuteDatatable(sql, this.ConnectionString);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        return GetEntityObject(dt.Rows[0]);
                    }
                    return null;
                }
                throw new Exception("No se encontró el book [BTSucursalesEstablecimientos]");
            }
            catch (Exception e)
            {
                // Failures here carry the "GetEntityObject: " prefix, not this method's name.
                throw new Exception("GetEntityObject: " + e.Message);
            }
        }
        /// <summary>
        /// Every column read below must exist in the row, or the lookup throws and is rewrapped. A
        /// DBNull value leaves that property at its default.
        /// </summary>
        public CLS_SucursalEstablecimiento_Info GetEntityObject(DataRow row)
        {
            try
            {
                if (row != null)
                {
                    var entidadInfo = new CLS_SucursalEstablecimiento_Info();
                    if (row["NUM_DOC"] != DBNull.Value) entidadInfo.Id = Convert.ToInt32(row["NUM_DOC"]);
                    if (row["Estatus"] != DBNull.Value) entidadInfo.Estatus = row["Estatus"].ToString();
                    if (row["EntidadFederativa"] != DBNull.Value) entidadInfo.EntidadFederativa = row["EntidadFederativa"].ToString();
                    if (row["No"] != DBNull.Value) entidadInfo.No = Convert.ToInt32(row["No"]);
                    if (row["Municipio"] != DBNull.Value) entidadInfo.Municipio = row["Municipio"].ToString();
                    if (row["Localidad"] != DBNull.Value) entidadInfo.Localidad = row["Localidad"].ToString();
                    if (row["Colonia"] != DBNull.Value) entidadInfo.Colonia = row["Colonia"].ToString();
                    if (row["Vialidad"] != DBNull.Value) entidadInfo.Vialidad = row["Vialidad"].ToString();
                    if (row["CodigoPostal"] != DBNull.Value) entidadInfo.CodigoPostal = row["CodigoPostal"].ToString();
                    if (row["UsuarioValida"] != DBNull.Value) entidadInfo.UsuarioValida = row["UsuarioValida"].ToString();
                    if (row["FechaValidacion"] != DBNull.Value) entidadInfo.FechaValidacion = Convert.ToDateTime(row["FechaValidacion"]);
                    return entidadInfo;
                }
                // Also caught below, so a null row reaches the caller as a plain Exception
                // prefixed with "GetEntityObject: ".
                throw new ArgumentNullException("El Valor del registro especificado está vació.");
            }
            catch (Exception e)
            {
                throw new Exception("GetEntityObject: " + e.Message);
            }
        }
        /// <summary>
        /// Returns null, not an empty list, when no active rows exist, so callers must check for
        /// null before iterating.
        /// </summary>
        public List<CLS_SucursalEstablecimiento_Info> GetEntityObjects()
        {
            try
            {
                if (!string.IsNullOrEmpty(headerTableName))
                {
                    string sql = "SELECT * FROM " + headerTableName + " WHERE NUM_DOC > 0;";
                    DataTable dt = SqlHelper.ExecuteDatatable(sql, this.ConnectionString);
                    List<CLS_SucursalEstablecimiento_Info> lInfo = null;
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        lInfo = new List<CLS_SucursalEstablecimiento_Info>();
                        foreach (DataRow row in dt.Rows)
                        {
                            // A failure on any row aborts the whole call; no partial list is
                            // returned.
                            lInfo.Add(GetEntityObject(row));
                        }
                    }
                    return lInfo;
                }
                throw new Exception(string.Format("No encontré la tabla de encabezado del book [{0}] ", BookName));
            }
            catch (Exception e)
            {
                throw new Exception("GetEntityObjects: " + e.Message);
            }
        }
    }
}
