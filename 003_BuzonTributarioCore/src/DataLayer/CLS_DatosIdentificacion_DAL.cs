/*
 * Reads and writes taxpayer identification records (name, RFC, status, address and contact data)
 * that are stored as a "book" whose table names are looked up at construction. A constructor takes
 * a connection string, either from CONFIG or passed in, and asks CLS_MAESTRA for the header and
 * detail table names of BookName. Insert and Update turn an entity into a list of named, typed
 * field values and hand it to Functions, which needs only the book name. The delete and query
 * methods build SQL directly against the resolved header table, using NUM_DOC as the record id. A
 * negative NUM_DOC marks a row as logically deleted, and the list and RFC queries filter it out.
 * Each public method catches any exception and rethrows a plain Exception whose message starts
 * with the method name.
 */
using LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.EVRERA.DataAccess;
using static LORVAVEX.EVRERA.GLOBAL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using BuzonTributarioCore.EntityObjects;

namespace BuzonTributarioCore.DataLayer
{
    /// <summary>
    /// Clase para el manejo de Datos propietario
    /// </summary>
    /// <remarks>
    /// Fecha: 19/11/2020.
    /// </remarks>
    public class CLS_DatosIdentificacion_DAL
    {
        #region Propiedades (Book)

        /// <summary>
        /// Helper created in each constructor with the same connection string; it is used only
        /// there to resolve the book's table names.
        /// </summary>
        CLS_MAESTRA maestraDal;
        /// <summary>
        /// Book identifier passed to CLS_MAESTRA for table lookup and to Functions for insert and
        /// update; it also appears literally in the "not found" messages of the single-record
        /// getters.
        /// </summary>
        public const string BookName = "BTDatosIdentificacion";        
        /// <summary>
        /// Set only when a non-empty connection string reaches a constructor; otherwise it stays
        /// null, and every query method except DeleteLogic then throws its "book not found" message
        /// instead of running SQL.
        /// </summary>
        readonly string headerTableName;
        readonly string detailTableName;
        /// <summary>
        /// Public setter, but changing it after construction does not re-resolve the table names,
        /// which stay tied to the connection used in the constructor.
        /// </summary>
        public string ConnectionString { get; set; }
        #endregion


        #region Contructor

        /// <summary>
        /// Constructor de de clase CLS_DatosIdentificacion_DAL
        /// </summary>
        public CLS_DatosIdentificacion_DAL()
        {
            // With an empty CONFIG.SystemConnectionString nothing is initialised:
            // ConnectionString, maestraDal and both table names stay null.
            if (!string.IsNullOrEmpty(CONFIG.SystemConnectionString))
            {
                ConnectionString = CONFIG.SystemConnectionString;
                maestraDal = new CLS_MAESTRA { ConnectionString = ConnectionString };
                // Header and detail names are resolved once here and reused by every later query,
                // so the book must already be registered when the object is built.
                headerTableName = maestraDal.GetHeaderTableName(BookName);
                detailTableName = maestraDal.GetDetailTableName(BookName);
            }
        }

        /// <summary>
        /// Same initialisation as the parameterless constructor, but with a caller-supplied
        /// connection string in place of CONFIG.SystemConnectionString.
        /// </summary>
        public CLS_DatosIdentificacion_DAL(string connectionString)
        {
            // A null or empty argument leaves the instance uninitialised, exactly as in the
            // parameterless case.
            if (!string.IsNullOrEmpty(connectionString))
            {
                ConnectionString = connectionString;
                maestraDal = new CLS_MAESTRA { ConnectionString = ConnectionString };
                headerTableName = maestraDal.GetHeaderTableName(BookName);
                detailTableName = maestraDal.GetDetailTableName(BookName);
            }
        }

        #endregion

        #region Funciones y Procedimientos

        /// <summary>
        /// Procedimiento Insert
        /// </summary>
        /// <param name="DatosIdentificacionInfo ">Entidad de tipo DatosIdentificacionInfo</param>
        public int Insert(CLS_DatosIdentificacion_Info DatosIdentificacionInfo)
        {
            // Any failure, including the null-argument exception below, is caught and rethrown
            // with an "Insert: " prefix, so callers see only a plain Exception and its message.
            try
            {
                if (DatosIdentificacionInfo != null)
                {
                    // Column names here must match the book's header columns read back in
                    // GetEntityObject(DataRow). NUM_DOC is not sent, so the new id comes from the
                    // insert routine. The three date fields are passed as DateTime.ToString() text
                    // tagged typeDateTime, so their format follows the current culture.
                    List<CLS_FieldValues> ListFields = new List<CLS_FieldValues> {
                        new CLS_FieldValues("RazonSocial" , DatosIdentificacionInfo.RazonSocial,ModEnums.FieldType.typeString),
                        new CLS_FieldValues("RFC" , DatosIdentificacionInfo.RFC ,ModEnums.FieldType.typeString),
                        new CLS_FieldValues("FechaConstitucion" , DatosIdentificacionInfo.FechaConstitucion.ToString() ,ModEnums.FieldType.typeDateTime),
                        new CLS_FieldValues("Situacion" , DatosIdentificacionInfo.Situacion,ModEnums.FieldType.typeString),
                        new CLS_FieldValues("DetalleSituacion" , DatosIdentificacionInfo.DetalleSituacion,ModEnums.FieldType.typeString),
                        new CLS_FieldValues("FechaSituacion" , DatosIdentificacionInfo.FechaSituacion.ToString() ,ModEnums.FieldType.typeDateTime),
                        new CLS_FieldValues("EstatusDomicilio" , DatosIdentificacionInfo.EstatusDomicilio,ModEnums.FieldType.typeString),
                        new CLS_FieldValues("EstatusContribuyenteDomicilio" , DatosIdentificacionInfo.EstatusContribuyenteDomicilio,ModEnums.FieldType.typeString),
                        new CLS_FieldValues("FechaAltaDomicilio" , DatosIdentificacionInfo.FechaAltaDomicilio.ToString() ,ModEnums.FieldType.typeDateTime),
                        new CLS_FieldValues("AD" , DatosIdentificacionInfo.AD,ModEnums.FieldType.typeString),
                        new CLS_FieldValues("NombreEntidadFederativa" , DatosIdentificacionInfo.NombreEntidadFederativa,ModEnums.FieldType.typeString),
                        new CLS_FieldValues("NombreMunicipio" , DatosIdentificacionInfo.NombreMunicipio,ModEnums.FieldType.typeString),
                        new CLS_FieldValues("NombreLocalidad" , DatosIdentificacionInfo.NombreLocalidad,ModEnums.FieldType.typeString),
                        new CLS_FieldValues("NombreColonia" , DatosIdentificacionInfo.NombreColonia,ModEnums.FieldType.typeString),
                        new CLS_FieldValues("NombreVialidad" , DatosIdentificacionInfo.NombreVialidad,ModEnums.FieldType.typeString),
                        new CLS_FieldValues("NumeroExterior" , DatosIdentificacionInfo.NumeroExterior,ModEnums.FieldType.typeString),
                        new CLS_FieldValues("NumeroInterior" , DatosIdentificacionInfo.NumeroInterior,ModEnums.FieldType.typeString),
                        new CLS_FieldValues("EntreCalle" , DatosIdentificacionInfo.EntreCalle,ModEnums.FieldType.typeString),
                        new CLS_FieldValues("YCalle" , DatosIdentificacionInfo.YCalle,ModEnums.FieldType.typeString),
                        new CLS_FieldValues("TipoVialidad" , DatosIdentificacionInfo.TipoVialidad,ModEnums.FieldType.typeString),
                        new CLS_FieldValues("CodigoPostal" , DatosIdentificacionInfo.CodigoPostal,ModEnums.FieldType.typeString),
                        new CLS_FieldValues("TipoInmueble" , DatosIdentificacionInfo.TipoInmueble,ModEnums.FieldType.typeString),
                        new CLS_FieldValues("TelFijo" , DatosIdentificacionInfo.TelFijo,ModEnums.FieldType.typeString),
                        new CLS_FieldValues("TelMovil" , DatosIdentificacionInfo.TelMovil,ModEnums.FieldType.typeString),
                        new CLS_FieldValues("Correo" , DatosIdentificacionInfo.Correo,ModEnums.FieldType.typeString),
                        new CLS_FieldValues("Referencias" , DatosIdentificacionInfo.Referencias,ModEnums.FieldType.typeString),
                    };

                    // The int returned by Functions.InsertinBook is passed back unchanged; the
                    // null argument takes the place of detail-table fields, so only the header is
                    // written.
                    return Functions.InsertinBook(BookName, ListFields, null, ConnectionString);
                }
                else
                {
                    // Raised for a null entity and immediately caught below, so the final message
                    // reads "Insert: No se recibió parámetro para agregar."
                    throw new Exception("No se recibió parámetro para agregar.");
                }
            }
            catch (Exception e)
            {
                // The original exception type and stack trace are not kept; only its message is
                // carried into the new Exception.
                throw new Exception("Insert: " + e.Message);
            }
        }


        /// <summary>
        /// Procedimiento Update
        /// </summary>
        /// <param name="DatosIdentificacionInfo">Entidad de tipo DatosIdentificacionInfo</param>
        /// <seealso cref="BuzonTributarioCore.EntityObjects.CLS_DatosIdentificacion_Info"/>
        public int Update(CLS_DatosIdentificacion_Info DatosIdentificacionInfo)
        {
            // A null entity or any failure inside the update is rethrown as a plain Exception with
            // an "Update: " prefix.
            try
            {
                if (DatosIdentificacionInfo != null)
                {
                    // Same columns, order and type tags as in Insert, so a change to one list
                    // usually has to be made in the other and in GetEntityObject(DataRow).
                    List<CLS_FieldValues> ListFields = new List<CLS_FieldValues> {
                        new CLS_FieldValues("RazonSocial" , DatosIdentificacionInfo.RazonSocial,ModEnums.FieldType.typeString),
                        new CLS_FieldValues("RFC" , DatosIdentificacionInfo.RFC ,ModEnums.FieldType.typeString),
                        new CLS_FieldValues("FechaConstitucion" , DatosIdentificacionInfo.FechaConstitucion.ToString() ,ModEnums.FieldType.typeDateTime),
                        new CLS_FieldValues("Situacion" , DatosIdentificacionInfo.Situacion,ModEnums.FieldType.typeString),
                        new CLS_FieldValues("DetalleSituacion" , DatosIdentificacionInfo.DetalleSituacion,ModEnums.FieldType.typeString),
                        new CLS_FieldValues("FechaSituacion" , DatosIdentificacionInfo.FechaSituacion.ToString() ,ModEnums.FieldType.typeDateTime),
                        new CLS_FieldValues("EstatusDomicilio" , DatosIdentificacionInfo.EstatusDomicilio,ModEnums.FieldType.typeString),
                        new CLS_FieldValues("EstatusContribuyenteDomicilio" , DatosIdentificacionInfo.EstatusContribuyenteDomicilio,ModEnums.FieldType.typeString),
                        new CLS_FieldValues("FechaAltaDomicilio" , DatosIdentificacionInfo.FechaAltaDomicilio.ToString() ,ModEnums.FieldType.typeDateTime),
                        new CLS_FieldValues("AD" , DatosIdentificacionInfo.AD,ModEnums.FieldType.typeString),
                        new CLS_FieldValues("NombreEntidadFederativa" , DatosIdentificacionInfo.NombreEntidadFederativa,ModEnums.FieldType.typeString),
                        new CLS_FieldValues("NombreMunicipio" , DatosIdentificacionInfo.NombreMunicipio,ModEnums.FieldType.typeString),
                        new CLS_FieldValues("NombreLocalidad" , DatosIdentificacionInfo.NombreLocalidad,ModEnums.FieldType.typeString),
                        new CLS_FieldValues("NombreColonia" , DatosIdentificacionInfo.NombreColonia,ModEnums.FieldType.typeString),
                        new CLS_FieldValues("NombreVialidad" , DatosIdentificacionInfo.NombreVialidad,ModEnums.FieldType.typeString),
                        new CLS_FieldValues("NumeroExterior" , DatosIdentificacionInfo.NumeroExterior,ModEnums.FieldType.typeString),
                        new CLS_FieldValues("NumeroInterior" , DatosIdentificacionInfo.NumeroInterior,ModEnums.FieldType.typeString),
                        new CLS_FieldValues("EntreCalle" , DatosIdentificacionInfo.EntreCalle,ModEnums.FieldType.typeString),
                        new CLS_FieldValues("YCalle" , DatosIdentificacionInfo.YCalle,ModEnums.FieldType.typeString),
                        new CLS_FieldValues("TipoVialidad" , DatosIdentificacionInfo.TipoVialidad,ModEnums.FieldType.typeString),
                        new CLS_FieldValues("CodigoPostal" , DatosIdentificacionInfo.CodigoPostal,ModEnums.FieldType.typeString),
                        new CLS_FieldValues("TipoInmueble" , DatosIdentificacionInfo.TipoInmueble,ModEnums.FieldType.typeString),
                        new CLS_FieldValues("TelFijo" , DatosIdentificacionInfo.TelFijo,ModEnums.FieldType.typeString),
                        new CLS_FieldValues("TelMovil" , DatosIdentificacionInfo.TelMovil,ModEnums.FieldType.typeString),
                        new CLS_FieldValues("Correo" , DatosIdentificacionInfo.Correo,ModEnums.FieldType.typeString),
                        new CLS_FieldValues("Referencias" , DatosIdentificacionInfo.Referencias,ModEnums.FieldType.typeString),
                    };

                    // The row is chosen by DatosIdentificacionInfo.Id, so the entity must carry
                    // the NUM_DOC value that was read back; again no detail fields are sent, and
                    // the int result is returned as is.
                    return Functions.UpdateinBook(BookName, ListFields, null, DatosIdentificacionInfo.Id, ConnectionString);
                }
                else
                {
                    throw new Exception("No se recibió parámetro para agregar.");
                }
            }
            catch (Exception e)
            {
                // Message becomes "Update: " followed by the inner message.
                throw new Exception("Update: " + e.Message);
            }
        }

        /// <summary>
        /// Funcion para eliminar logico
        /// </summary>
        /// <param name="Id">Entidad del info</param>
        public int DeleteLogic(int Id)
        {
            // Marks a row as deleted by negating its NUM_DOC instead of removing it, and returns
            // the number of rows changed.
            try
            {
                // Example: Id 42 turns NUM_DOC 42 into -42 and returns 1. A second call with 42
                // finds nothing and returns 0, while a call with -42 flips the row back to 42.
                // Rows at -42 no longer appear in GetEntityObjects or in the RFC lookup, which
                // require NUM_DOC > 0. The Id is an int, so it is formatted straight into the
                // statement.
                return Convert.ToInt32(SqlHelper.ExecuteScalar(string.Format("UPDATE {0} SET NUM_DOC = (NUM_DOC * -1) WHERE NUM_DOC = {1}; SELECT @@RowCount ", headerTableName,Id), ConnectionString));
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("DeleteLogic: {0}", e.Message));
            }
        }


        /// <summary>
        /// Función para obtener un objeto mediante un identificador
        /// </summary>
        /// <param name="Id">Identificador del registro</param>
        /// <returns>Entidad del registro</returns>
        /// <remarks>
        /// Fecha: 19/11/2020
        /// </remarks>
        public CLS_DatosIdentificacion_Info GetEntityObject(int Id)
        {
            try
            {
                // The table name is null only when the constructor got an empty connection string;
                // that case ends in the exception below.
                if (!string.IsNullOrEmpty(headerTableName))
                {
                    // This lookup has no NUM_DOC > 0 filter, so a logically deleted row can be
                    // read by passing its negative id. Example: after DeleteLogic(42),
                    // GetEntityObject(42) returns null but GetEntityObject(-42) returns the row.
                    DataTable dataTable = SqlHelper.ExecuteDatatable(string.Format("SELECT * FROM {0} WHERE NUM_DOC = {1};", headerTableName, Id), ConnectionString);

                    if (dataTable != null && dataTable.Rows.Count > 0)
                    {
                        // Only the first row is mapped; NUM_DOC is expected to be unique.
                        return GetEntityObject(dataTable.Rows[0]);
                    }

                    // No matching row gives null rather than an exception, so callers must check
                    // for null.
                    return null;
                }

                // Caught just below, so the message reaches the caller as "GetEntityObject: No se
                // encontró el book [BTDatosIdentificacion]".
                throw new Exception("No se encontró el book [BTDatosIdentificacion]");
            }
            catch (Exception er)
            {
                throw new Exception("GetEntityObject: " + er.Message);
            }
        }


        /// <summary>
        /// Finds the first active record (NUM_DOC &gt; 0) whose RFC equals the given text and whose
        /// FechaSituacion equals the given date written as text; returns null when none matches and
        /// throws when the header table was not resolved.
        /// </summary>
        public CLS_DatosIdentificacion_Info GetEntityObjectByRFCAndSituationDate(string RFC, DateTime FechaSituacion)
        {
            try
            {
                if (!string.IsNullOrEmpty(headerTableName))
                {
                    // A null RFC becomes an empty string, and each single quote is doubled so the
                    // value stays inside its SQL string literal; for example O'X becomes O''X.
                    string safeRFC = (RFC ?? string.Empty).Replace("'", "''");
                    // Column names are passed as format arguments rather than written inline. The
                    // date uses the custom pattern yyy-MM-dd, which keeps only year, month and
                    // day, so the time part of FechaSituacion is not part of the text sent.
                    DataTable dataTable = SqlHelper.ExecuteDatatable(string.Format("SELECT * FROM {0} WHERE {1} = '{2}' AND {3} = '{4:yyy-MM-dd}' AND NUM_DOC > 0;", headerTableName,"RFC",safeRFC, "FechaSituacion",FechaSituacion), ConnectionString);

                    if (dataTable != null && dataTable.Rows.Count > 0)
                    {
                        return GetEntityObject(dataTable.Rows[0]);
                    }

                    // As in the id lookup, no match gives null. Errors here are rethrown with the
                    // "GetEntityObject: " prefix, not this method's name.
                    return null;
                }

                throw new Exception("No se encontró el book [BTDatosIdentificacion]");
            }
            catch (Exception er)
            {
                throw new Exception("GetEntityObject: " + er.Message);
            }
        }

        /// <summary>
        /// Función para obtener un objeto de tipo CLS_DatosIdentificacion_Info de un DataRow
        /// </summary>
        /// <param name="row">DataRow del cuál se obteniendrá el objeto</param>
        /// <returns>Entidad del registro</returns>
        /// <remarks>
        /// Función para retornar un objeto
        /// Fecha:  19/11/2020
        /// </remarks>
        /// <seealso cref="BuzonTributarioCore.EntityObjects.CLS_DatosIdentificacion_Info"/>
        public CLS_DatosIdentificacion_Info GetEntityObject(DataRow row)
        {
            try
            {
                // A null row raises ArgumentNullException, but the catch below turns it into a
                // plain Exception, so callers cannot catch it by type.
                if (row != null)
                {
                    CLS_DatosIdentificacion_Info info = new CLS_DatosIdentificacion_Info();

                    // Every column named here must exist in the row, because indexing a missing
                    // column throws; the SELECT * queries in this class supply them. Columns
                    // holding DBNull are skipped, so the entity keeps its default values for those
                    // properties.
                    if (row["NUM_DOC"] != DBNull.Value)
                        info.Id = Convert.ToInt32(row["NUM_DOC"]);

                    if (row["RazonSocial"] != DBNull.Value)
                        info.RazonSocial = row["RazonSocial"].ToString();

                    if (row["RFC"] != DBNull.Value)
                        info.RFC = row["RFC"].ToString();

                    // Date columns are converted with Convert.ToDateTime, so a non-date value in
                    // the column throws and is reported with the "GetEntityObject: " prefix.
                    if (row["FechaConstitucion"] != DBNull.Value)
                        info.FechaConstitucion = Convert.ToDateTime(row["FechaConstitucion"]);

                    if (row["Situacion"] != DBNull.Value)
                        info.Situacion= row["Situacion"].ToString();

                    if (row["DetalleSituacion"] != DBNull.Value)
                        info.DetalleSituacion = row["DetalleSituacion"].ToString();

                    if (row["FechaSituacion"] != DBNull.Value)
                        info.FechaSituacion = Convert.ToDateTime(row["FechaSituacion"]);

                    if (row["EstatusDomicilio"] != DBNull.Value)
                        info.EstatusDomicilio= row["EstatusDomicilio"].ToString();

                    if (row["EstatusContribuyenteDomicilio"] != DBNull.Value)
                        info.EstatusContribuyenteDomicilio= row["EstatusContribuyenteDomicilio"].ToString();

                    // FechaAltaDomicilio is handled like the other date fields; only the braces
                    // differ.
                    if (row["FechaAltaDomicilio"] != DBNull.Value)
                    {
                        info.FechaAltaDomicilio = Convert.ToDateTime(row["FechaAltaDomicilio"]);
                    }
                        

                    if (row["AD"] != DBNull.Value)
                        info.AD= row["AD"].ToString();

                    if (row["NombreEntidadFederativa"] != DBNull.Value)
                        info.NombreEntidadFederativa= row["NombreEntidadFederativa"].ToString();

                    if (row["NombreMunicipio"] != DBNull.Value)
                        info.NombreMunicipio= row["NombreMunicipio"].ToString();

                    if (row["NombreLocalidad"] != DBNull.Value)
                        info.NombreLocalidad= row["NombreLocalidad"].ToString();

                    if (row["NombreColonia"] != DBNull.Value)
                        info.NombreColonia= row["NombreColonia"].ToString();

                    if (row["NombreVialidad"] != DBNull.Value)
                        info.NombreVialidad= row["NombreVialidad"].ToString();

                    if (row["NumeroExterior"] != DBNull.Value)
                        info.NumeroExterior= row["NumeroExterior"].ToString();

                    if (row["NumeroInterior"] != DBNull.Value)
                        info.NumeroInterior= row["NumeroInterior"].ToString();

                    if (row["EntreCalle"] != DBNull.Value)
                        info.EntreCalle= row["EntreCalle"].ToString();

                    if (row["YCalle"] != DBNull.Value)
                        info.YCalle= row["YCalle"].ToString();

                    if (row["TipoVialidad"] != DBNull.Value)
                        info.TipoVialidad= row["TipoVialidad"].ToString();

                    if (row["CodigoPostal"] != DBNull.Value)
                        info.CodigoPostal= row["CodigoPostal"].ToString();

                    if (row["TipoInmueble"] != DBNull.Value)
                        info.TipoInmueble= row["TipoInmueble"].ToString();

                    if (row["TelFijo"] != DBNull.Value)
                        info.TelFijo= row["TelFijo"].ToString();

                    if (row["TelMovil"] != DBNull.Value)
                        info.TelMovil= row["TelMovil"].ToString();

                    if (row["Correo"] != DBNull.Value)
                        info.Correo= row["Correo"].ToString();

                    if (row["Referencias"] != DBNull.Value)
                        info.Referencias = row["Referencias"].ToString();

                    // The returned entity's Id is the stored NUM_DOC, which is negative for a
                    // logically deleted row read through GetEntityObject(int).
                    return info;
                }
                else
                    throw new ArgumentNullException("El Valor del registro especificado está vació.");
            }
            catch (Exception er)
            {
                // When this overload is called from GetEntityObject(int) or GetEntityObjects, an
                // error is wrapped twice, for example "GetEntityObject: GetEntityObject: <inner
                // message>".
                throw new Exception("GetEntityObject: " + er.Message);
            }
        }


        /// <summary>
        /// Función para obtener una lista de entidades
        /// </summary>
        /// <returns>Lista de tipo DatosIdentificacionInfo</returns>
        /// <remarks>
        /// Función para retornar una lista de CLS_DatosIdentificacion_Info,
        /// de todos los registros de la tabla del book [BTDatosIdentificacion]
        /// Fecha:  19/11/2020
        /// </remarks>
        /// <seealso cref="BuzonTributarioCore.EntityObjects.CLS_DatosIdentificacion_Info"/>
        public List<CLS_DatosIdentificacion_Info> GetEntityObjects()
        {
            try
            {
                // Without a resolved header table the method throws instead of querying.
                if (!string.IsNullOrEmpty(headerTableName))
                {
                    // Only active rows are read; rows negated by DeleteLogic are excluded.
                    DataTable dataTable = SqlHelper.ExecuteDatatable(string.Format("SELECT * FROM {0} WHERE NUM_DOC > 0;", headerTableName), ConnectionString);

                    // Stays null when the query gives no rows, so an empty book returns null
                    // rather than an empty list.
                    List<CLS_DatosIdentificacion_Info> info = null;
                    if (dataTable != null && dataTable.Rows.Count > 0)
                    {
                        info = new List<CLS_DatosIdentificacion_Info>();
                        // Rows are mapped one by one, and the first row that fails to map aborts
                        // the whole call with a doubly prefixed message: "GetEntityObjects:
                        // GetEntityObject: ...".
                        foreach (DataRow row in dataTable.Rows)
                        {
                            info.Add(GetEntityObject(row));
                        }
                    }

                    // Either null or a list with at least one entity, in the order the rows were
                    // returned by the query.
                    return info;
                }

                throw new Exception(string.Format("No encontré la tabla de encabezado del book [{0}] ", BookName));
            }
            catch (Exception er)
            {
                throw new Exception("GetEntityObjects: " + er.Message);
            }
        }

        #endregion

    }
}
