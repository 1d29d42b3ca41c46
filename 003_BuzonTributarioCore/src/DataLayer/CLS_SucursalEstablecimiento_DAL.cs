/*
 * Stores CLS_SucursalEstablecimiento_Info records in the book named by BookName and reads them
 * back. Construction resolves the book's header and detail table names through CLS_MAESTRA. Insert
 * and Update pass field lists to Functions.InsertinBook and Functions.UpdateinBook, while
 * DeleteLogic and the readers run SQL directly against the header table. A record is soft-deleted
 * by negating NUM_DOC, and every SELECT except the one in GetEntityObject(int) keeps only NUM_DOC
 * > 0, so deleted records drop out of lists and lookups. Each public method wraps any exception in
 * a new Exception whose message starts with a label such as "Insert:".
 */
using BuzonTributarioCore.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.EVRERA.DataAccess;
using static LORVAVEX.EVRERA.GLOBAL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace BuzonTributarioCore.DataLayer
{
    public class CLS_SucursalEstablecimiento_DAL
    {
        #region Variables Locales
        /// <summary>
        /// Used only by the constructors, to look up the table names.
        /// </summary>
        private CLS_MAESTRA maestraDal;

        /// <summary>
        /// The same book key is used both for the table-name lookup and for the InsertinBook and
        /// UpdateinBook calls.
        /// </summary>
        public const string BookName = "BTSucursalesEstablecimientos";

        /// <summary>
        /// Stays null when construction received an empty connection string. The SELECT methods
        /// check it and throw their "not found" message, while DeleteLogic does not check it.
        /// </summary>
        private readonly string headerTableName;
        private readonly string detailTableName;
        #endregion

        #region Propiedades
        public string ConnectionString
        {
            get;
            set;
        }
        #endregion

        #region Constructores
        /// <summary>
        /// Takes CONFIG.SystemConnectionString. When that is empty, nothing is set:
        /// ConnectionString and both table names stay null.
        /// </summary>
        public CLS_SucursalEstablecimiento_DAL()
        {
            if (!string.IsNullOrEmpty(CONFIG.SystemConnectionString))
            {
                ConnectionString = CONFIG.SystemConnectionString;
                maestraDal = new CLS_MAESTRA()
                {
                    ConnectionString = ConnectionString
                };

                headerTableName = maestraDal.GetHeaderTableName(BookName);
                detailTableName = maestraDal.GetDetailTableName(BookName);
            }
        }

        /// <summary>
        /// Same as the default constructor, but with the given string. An empty or null argument
        /// leaves every member unset.
        /// </summary>
        public CLS_SucursalEstablecimiento_DAL(string connectionString)
        {
            if (!string.IsNullOrEmpty(connectionString))
            {
                ConnectionString = connectionString;
                maestraDal = new CLS_MAESTRA()
                {
                    ConnectionString = ConnectionString
                };

                headerTableName = maestraDal.GetHeaderTableName(BookName);
                detailTableName = maestraDal.GetDetailTableName(BookName);
            }
        }
        #endregion

        #region Metodos Publicos        
        /// <summary>
        /// Returns whatever InsertinBook returns. A null argument throws, and the catch below
        /// re-wraps it, so the caller sees "Insert: No se recibió parámetro para agregar.".
        /// </summary>
        public int Insert(CLS_SucursalEstablecimiento_Info sucursalInfo)
        {
            try
            {
                if (sucursalInfo != null)
                {
                    // No is sent as numeric text marked ft_Numeric. The other fields are sent as
                    // the entity's string values.
                    List<CLS_FieldValues> fieldValues = new List<CLS_FieldValues>()
                    {
                        new CLS_FieldValues("Estatus",sucursalInfo.Estatus),
                        new CLS_FieldValues("EntidadFederativa",sucursalInfo.EntidadFederativa),
                        new CLS_FieldValues("No",sucursalInfo.No.ToString(),ModEnums.FieldType.ft_Numeric),
                        new CLS_FieldValues("Municipio",sucursalInfo.Municipio),
                        new CLS_FieldValues("Localidad",sucursalInfo.Localidad),
                        new CLS_FieldValues("Colonia",sucursalInfo.Colonia),
                        new CLS_FieldValues("Vialidad",sucursalInfo.Vialidad),
                        new CLS_FieldValues("CodigoPostal",sucursalInfo.CodigoPostal),
                        new CLS_FieldValues("UsuarioValida",sucursalInfo.UsuarioValida)
                    };

                    // DateTime.MinValue is the default for an unset DateTime, so a record with no
                    // validation date omits FechaValidacion from the list entirely.
                    if (sucursalInfo.FechaValidacion != DateTime.MinValue)
                    {
                        fieldValues.Add(new CLS_FieldValues("FechaValidacion", sucursalInfo.FechaValidacion.ToString(), ModEnums.FieldType.ft_Time));
                    }

                    return Functions.InsertinBook(BookName, fieldValues, null, ConnectionString);
                }

                throw new Exception("No se recibió parámetro para agregar.");
            }
            catch (Exception ex)
            {
                throw new Exception($"Insert: {ex.Message}");
            }
        }

        /// <summary>
        /// Builds the same field list as Insert and targets the book record whose id is
        /// sucursalInfo.Id.
        /// </summary>
        public int Update(CLS_SucursalEstablecimiento_Info sucursalInfo)
        {
            try
            {
                if (sucursalInfo != null)
                {

                    List<CLS_FieldValues> fieldValues = new List<CLS_FieldValues>()
                    {
                        new CLS_FieldValues("Estatus",sucursalInfo.Estatus),
                        new CLS_FieldValues("EntidadFederativa",sucursalInfo.EntidadFederativa),
                        new CLS_FieldValues("No",sucursalInfo.No.ToString(),ModEnums.FieldType.ft_Numeric),
                        new CLS_FieldValues("Municipio",sucursalInfo.Municipio),
                        new CLS_FieldValues("Localidad",sucursalInfo.Localidad),
                        new CLS_FieldValues("Colonia",sucursalInfo.Colonia),
                        new CLS_FieldValues("Vialidad",sucursalInfo.Vialidad),
                        new CLS_FieldValues("CodigoPostal",sucursalInfo.CodigoPostal),
                        new CLS_FieldValues("UsuarioValida",sucursalInfo.UsuarioValida)
                    };

                    // As in Insert, an unset date means FechaValidacion is not sent with the
                    // update.
                    if (sucursalInfo.FechaValidacion != DateTime.MinValue)
                    {
                        fieldValues.Add(new CLS_FieldValues("FechaValidacion", sucursalInfo.FechaValidacion.ToString(), ModEnums.FieldType.ft_Time));
                    }

                    return Functions.UpdateinBook(BookName, fieldValues, null, sucursalInfo.Id, ConnectionString);
                }

                // Uses the same message as Insert, but the catch prefixes it with "Update:".
                throw new Exception("No se recibió parámetro para agregar.");
            }
            catch (Exception ex)
            {
                throw new Exception($"Update: {ex.Message}");
            }


        }

        public int DeleteLogic(int Id)
        {
            try
            {
                // Id is an int, so its formatted value contains only digits and an optional sign.
                string sqlSentence = string.Format("UPDATE {0} SET NUM_DOC = (NUM_DOC * -1) WHERE NUM_DOC = {1}; SELECT @@RowCount ", headerTableName, Id);

                return Convert.ToInt32(SqlHelper.ExecuteScalar(sqlSentence, ConnectionString));
            }
            catch (Exception ex)
            {
                throw new Exception($"DeleteLogic: {ex.Message}");
            }
        }

        /// <summary>
        /// Returns the first matching row or null. There is no NUM_DOC &gt; 0 filter here, so a
        /// negative Id reaches a soft-deleted row.
        /// </summary>
        public CLS_SucursalEstablecimiento_Info GetEntityObject(int Id)
        {
            try
            {
                if (!string.IsNullOrEmpty(headerTableName))
                {
                    string sqlSTM = string.Format("SELECT * FROM {0} WHERE NUM_DOC = {1};", headerTableName, Id);

                    DataTable dtResult = SqlHelper.ExecuteDatatable(sqlSTM, ConnectionString);

                    if (dtResult != null && dtResult.Rows.Count > 0)
                    {
                        return GetEntityObject(dtResult.Rows[0]);
                    }

                    return null;
                }

                throw new Exception("No se encontró el book [BTSucursalesEstablecimientos]");

            }
            catch (Exception ex)
            {
                throw new Exception($"GetEntityObject: {ex.Message}");
            }
        }

        public CLS_SucursalEstablecimiento_Info GetEntityObjectByNumberAndStatus(int No, string Estatus)
        {
            try
            {
                if (!string.IsNullOrEmpty(headerTableName))
                {
                    // Single quotes in Estatus are doubled, so O'x becomes 'O''x'. A null Estatus
                    // formats as '', and only active rows (NUM_DOC > 0) are matched.
                    string sqlSTM = string.Format("SELECT * FROM {0} WHERE {1} = {2} AND {3} = '{4}' AND NUM_DOC > 0;", headerTableName, "No", No, "Estatus", Estatus?.Replace("'", "''"));

                    DataTable dtResult = SqlHelper.ExecuteDatatable(sqlSTM, ConnectionString);

                    if (dtResult != null && dtResult.Rows.Count > 0)
                    {
                        return GetEntityObject(dtResult.Rows[0]);
                    }

                    return null;
                }

                throw new Exception("No se encontró el book [BTSucursalesEstablecimientos]");

            }
            catch (Exception ex)
            {
                // The catch reuses the "GetEntityObject:" label, not this method's name.
                throw new Exception($"GetEntityObject: {ex.Message}");
            }
        }


        /// <summary>
        /// Copies each column only when it is not DBNull, leaving that property at its default
        /// otherwise. Every listed column must exist in the row, because DataRow's name indexer
        /// throws for an unknown column.
        /// </summary>
        public CLS_SucursalEstablecimiento_Info GetEntityObject(DataRow row)
        {
            try
            {
                if (row != null)
                {
                    CLS_SucursalEstablecimiento_Info sucursalResult = new CLS_SucursalEstablecimiento_Info();

                    if (row["NUM_DOC"] != DBNull.Value)
                    {
                        // Id comes straight from NUM_DOC, so a soft-deleted row maps to a negative
                        // Id.
                        sucursalResult.Id = Convert.ToInt32(row["NUM_DOC"]);
                    }
                    if (row["Estatus"] != DBNull.Value)
                    {
                        sucursalResult.Estatus = row["Estatus"].ToString();
                    }
                    if (row["EntidadFederativa"] != DBNull.Value)
                    {
                        sucursalResult.EntidadFederativa = row["EntidadFederativa"].ToString();
                    }
                    if (row["No"] != DBNull.Value)
                    {
                        sucursalResult.No = Convert.ToInt32(row["No"]);
                    }
                    if (row["Municipio"] != DBNull.Value)
                    {
                        sucursalResult.Municipio = row["Municipio"].ToString();
                    }
                    if (row["Localidad"] != DBNull.Value)
                    {
                        sucursalResult.Localidad = row["Localidad"].ToString();
                    }
                    if (row["Colonia"] != DBNull.Value)
                    {
                        sucursalResult.Colonia = row["Colonia"].ToString();
                    }
                    if (row["Vialidad"] != DBNull.Value)
                    {
                        sucursalResult.Vialidad = row["Vialidad"].ToString();
                    }
                    if (row["CodigoPostal"] != DBNull.Value)
                    {
                        sucursalResult.CodigoPostal = row["CodigoPostal"].ToString();
                    }
                    if (row["UsuarioValida"] != DBNull.Value)
                    {
                        sucursalResult.UsuarioValida = row["UsuarioValida"].ToString();
                    }
                    if (row["FechaValidacion"] != DBNull.Value)
                    {
                        sucursalResult.FechaValidacion = Convert.ToDateTime(row["FechaValidacion"]);
                    }
                    
                    return sucursalResult;
                }

                // The catch below re-wraps this, so callers get a plain Exception prefixed with
                // "GetEntityObject:" rather than an ArgumentNullException.
                throw new ArgumentNullException("El Valor del registro especificado está vació.");
            }
            catch (Exception ex)
            {
                throw new Exception($"GetEntityObject: {ex.Message}");
            }
        }

        /// <summary>
        /// Returns null, not an empty list, when there are no active rows. Each row is mapped
        /// through GetEntityObject(DataRow).
        /// </summary>
        public List<CLS_SucursalEstablecimiento_Info> GetEntityObjects()
        {
            try
            {
                if (!string.IsNullOrEmpty(headerTableName))
                {
                    DataTable dtResult = SqlHelper.ExecuteDatatable($"SELECT * FROM {headerTableName} WHERE NUM_DOC > 0;", ConnectionString);

                    List<CLS_SucursalEstablecimiento_Info> sucursalList = null;

                    if (dtResult != null && dtResult.Rows.Count > 0)
                    {
                        sucursalList = new List<CLS_SucursalEstablecimiento_Info>();

                        foreach (DataRow row in dtResult.Rows)
                        {
                            sucursalList.Add(GetEntityObject(row));
                        }
                    }

                    return sucursalList;
                }

                throw new Exception($"No encontré la tabla de encabezado del book [{BookName}] ");
            }
            catch (Exception ex)
            {
                throw new Exception($"GetEntityObjects: {ex.Message}");
            }
        }
        #endregion
    }
}
