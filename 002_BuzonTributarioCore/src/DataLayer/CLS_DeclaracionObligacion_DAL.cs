/*
 * Reads and writes declaration-obligation records kept in the book named by BookName, and turns
 * each stored row into a CLS_DeclaracionObligacion_Info. A constructor first resolves the book's
 * table names through CLS_MAESTRA. The delete and query methods then build SQL against the header
 * table and run it through SqlHelper, while Insert and Update pass field/value pairs to Functions
 * by book name. A record counts as active while its NUM_DOC is positive: deletes negate NUM_DOC
 * instead of removing rows, and most queries filter on NUM_DOC > 0. Every public method rethrows
 * failures as a new Exception whose message starts with the method name.
 */
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer;
using System;
using System.Collections.Generic;
using System.Data;
using BuzonTributarioCore.EntityObjects;
using LORVAVEX.EVRERA.DataAccess;


namespace BuzonTributarioCore.DataLayer
{
    /// <summary>
    /// Each instance holds the connection string and the table names resolved for it, so one
    /// instance serves all calls against one database.
    /// </summary>
    public class CLS_DeclaracionObligacion_DAL
    {
        #region Propiedades

        /// <summary>
        /// Used only while constructing, to look up the physical table names of the book from its
        /// name.
        /// </summary>
        private CLS_MAESTRA maestraDal;
        public const string BookName = "BTDeclaracionObligaciones";
        /// <summary>
        /// Stays null when the constructor gets no connection string; the delete and query methods
        /// check it before building SQL and throw "No se encontró el book" or "No encontré la
        /// tabla" when it is empty.
        /// </summary>
        private readonly string headerTableName;
        private readonly string detailTableName;
        /// <summary>
        /// Cadena de conexión que se usará en DataLayer
        /// </summary>
        public string ConnectionString { get; set; }

        #endregion

        #region Constructores
        /// <summary>
        /// Takes the connection string from the global configuration. If that value is null or
        /// empty, nothing is set, and ConnectionString can still be assigned later but the table
        /// names stay null.
        /// </summary>
        public CLS_DeclaracionObligacion_DAL()
        {
            if (!string.IsNullOrEmpty(LORVAVEX.EVRERA.GLOBAL.CONFIG.SystemConnectionString))
            {
                ConnectionString = LORVAVEX.EVRERA.GLOBAL.CONFIG.SystemConnectionString;
                maestraDal = new CLS_MAESTRA { ConnectionString = ConnectionString };
                headerTableName = maestraDal.GetHeaderTableName(BookName);
                detailTableName = maestraDal.GetDetailTableName(BookName);
            }
        }

        /// <summary>
        /// Same lookup as the parameterless constructor, for an explicit connection string. An
        /// empty argument leaves the instance without table names.
        /// </summary>
        public CLS_DeclaracionObligacion_DAL(string connectionString)
        {
            if (!string.IsNullOrEmpty(connectionString))
            {
                ConnectionString = connectionString;
                maestraDal = new CLS_MAESTRA { ConnectionString = ConnectionString };
                headerTableName = maestraDal.GetHeaderTableName(BookName);
                detailTableName = maestraDal.GetDetailTableName(BookName);
            }
        }
        #endregion


        #region Metodos


        #region Transaccionales

        #region Insert

        /// <summary>
        /// Método que recibe un objeto de tipo CLS_DeclaracionObligacion_Info.
        /// Recibe un objeto completo de DeclaracionDETInfo y lo agrega como un registro nuevo en la base de datos.
        /// </summary>
        /// <param name="DeclaracionDETInfo">Contiene el objeto correspondiente a la Clase CLS_DeclaracionObligacion_Info</param>
        /// <returns>Retorna el Id del registro insertado.</returns>
        public int Insert(CLS_DeclaracionObligacion_Info DeclaracionDETInfo)
        {
            try
            {
                if (DeclaracionDETInfo == null)
                {
                    throw new System.Exception("No se recibió parámetro para agregar.");
                }

                // The field names here must match the column names that GetEntityObject(DataRow)
                // reads back. Numbers are sent as their ToString text, tagged NUMBER. Concepto and
                // Archivo are passed as they are, including null.
                List<CLS_FieldValues> FormFieldsAndValues =
                    new List<CLS_FieldValues>
                    {
                        new CLS_FieldValues("NoOperacion", DeclaracionDETInfo.NoOperacion.ToString(),ModEnums.FieldType.NUMBER),
                        new CLS_FieldValues("Concepto", DeclaracionDETInfo.Concepto,ModEnums.FieldType.STRING),
                        new CLS_FieldValues("Archivo", DeclaracionDETInfo.Archivo,ModEnums.FieldType.STRING),
                        new CLS_FieldValues("SaldoFavor", DeclaracionDETInfo.SaldoFavor.ToString(),ModEnums.FieldType.NUMBER),
                        new CLS_FieldValues("SaldoCargo", DeclaracionDETInfo.SaldoCargo.ToString(),ModEnums.FieldType.NUMBER)
                    };
                // Unlike the delete and query methods, this does not check headerTableName,
                // because Functions receives only the book name and the connection string.
                return Functions.InsertinBook(BookName, FormFieldsAndValues, null, ConnectionString);


            }
            catch (System.Exception ex)
            {
                throw new System.Exception("Insert: " + ex.Message);
            }
        }


        #endregion

        #region Update

        /// <summary>
        /// Recibe un objeto completo de DeclaracionDETInfo y actualiza el registro correspondiente en la base de datos.
        /// </summary>
        /// <param name="DeclaracionDETInfo">Contiene el objeto correspondiente a la Clase CLS_DeclaracionObligacion_Info</param>
        /// <returns>Retorna el Id del registro actualizado.</returns>
        public int Update(CLS_DeclaracionObligacion_Info DeclaracionDETInfo)
        {
            try
            {
                if (DeclaracionDETInfo == null)
                {
                    throw new System.Exception("No se recibió parámetro para agregar.");
                }

                List<CLS_FieldValues> FormFieldsAndValues =
                    new List<CLS_FieldValues>
                    {
                        new CLS_FieldValues("NoOperacion", DeclaracionDETInfo.NoOperacion.ToString(),ModEnums.FieldType.NUMBER),
                        new CLS_FieldValues("Concepto", DeclaracionDETInfo.Concepto,ModEnums.FieldType.STRING),
                        new CLS_FieldValues("Archivo", DeclaracionDETInfo.Archivo,ModEnums.FieldType.STRING),
                        new CLS_FieldValues("SaldoFavor", DeclaracionDETInfo.SaldoFavor.ToString(),ModEnums.FieldType.NUMBER),
                        new CLS_FieldValues("SaldoCargo", DeclaracionDETInfo.SaldoCargo.ToString(),ModEnums.FieldType.NUMBER)
                    };
                // Sends the same five fields as Insert, plus DeclaracionDETInfo.Id, which picks
                // the record to overwrite. That Id is the NUM_DOC value GetEntityObject fills in.
                return Functions.UpdateinBook(BookName, FormFieldsAndValues, null, DeclaracionDETInfo.Id, ConnectionString);

            }
            catch (System.Exception ex)
            {
                throw new System.Exception("Update: " + ex.Message);
            }
        }
        #endregion

        #region Delete

        /// <summary>
        /// Ejecuta el borrado lógico de todos los registros activos en el edoc
        /// </summary>
        /// <returns> Número de lineas modificadas.</returns>
        public int DeleteAll()
        {
            try
            {
                // The table name goes straight into the SQL text, so the query cannot be built
                // without it.
                if (string.IsNullOrEmpty(headerTableName))
                {
                    throw new Exception($"No se encontró el book [{BookName}]");
                }

                // A logical delete of every active row: negating NUM_DOC moves it below zero, so
                // the NUM_DOC > 0 filters elsewhere no longer see it. For example, rows 3 and 8
                // become -3 and -8, and @@RowCount returns 2. A second call matches nothing and
                // returns 0.
                var query = $"UPDATE {headerTableName} SET NUM_DOC = (NUM_DOC * -1) WHERE NUM_DOC > 0; SELECT @@RowCount ";

                // ExecuteScalar returns the single value selected after the UPDATE, which is the
                // count of changed rows.
                return System.Convert.ToInt32(SqlHelper.ExecuteScalar(query, ConnectionString));
            }
            catch(Exception ex)
            {
                throw new Exception($"DeleteAll: {ex.Message}");
            }
        }

        /// <summary>
        /// Ejecuta el borrado lógico del registro indicado en el edoc
        /// </summary>
        /// <returns> Número de lineas modificadas.</returns>
        public int DeleteLogic(int Id)
        {
            try
            {
                if (string.IsNullOrEmpty(headerTableName))
                {
                    throw new Exception($"No se encontró el book [{BookName}]");
                }

                // Only a row whose NUM_DOC equals Id is negated. For Id 7, NUM_DOC becomes -7 and
                // the result is 1. Calling again with 7 finds no row and returns 0.
                var query = $"UPDATE {headerTableName} SET NUM_DOC = (NUM_DOC * -1) WHERE NUM_DOC = {Id}; SELECT @@RowCount ";

                return System.Convert.ToInt32(SqlHelper.ExecuteScalar(query, ConnectionString));
            }
            catch (Exception ex)
            {
                throw new Exception($"DeleteLogic: {ex.Message}");
            }
        }

        #endregion

        #endregion

        #region No Transaccionales
        #region EntityObject

        /// <summary>
        /// Obtiene el objeto completo desde base datos del book [BTDeclaracionObligaciones]
        /// </summary>
        /// <param name="Id">Valor llave primaria [Id]</param>
        public CLS_DeclaracionObligacion_Info GetEntityObject(int Id)
        {
            try
            {
                if (string.IsNullOrEmpty(headerTableName))
                {
                    throw new Exception($"No se encontró el book [{BookName}]");
                }

                // This lookup does not filter on NUM_DOC > 0. Still, after DeleteLogic(7) the row
                // holds -7, so GetEntityObject(7) finds nothing and returns null.
                string query = $"SELECT * FROM {headerTableName} WHERE NUM_DOC = {Id};";

                var table = SqlHelper.ExecuteDatatable(query, ConnectionString);

                // Only the first row is mapped. When nothing matches, the caller gets null rather
                // than an exception.
                if (table != null && table.Rows.Count > 0)
                {
                    return GetEntityObject(table.Rows[0]);
                }
                  
                return null;

            }
            catch (System.Exception ex)
            {
                throw new System.Exception("GetEntityObject: " + ex.Message);
            }
        }

        public CLS_DeclaracionObligacion_Info GetEntityObject(long NumeroOperacion, string Concepto)
        {
            try
            {
                if (string.IsNullOrEmpty(headerTableName))
                {
                    throw new Exception($"No se encontró el book [{BookName}]");
                }

                // Concepto is embedded as a quoted literal, so each single quote is doubled first:
                // Pago's becomes 'Pago''s'. NumeroOperacion is a long and goes in unquoted.
                // Deleted rows are excluded here, unlike the lookup by Id.
                string query = $"SELECT * FROM {headerTableName} " +
                    $"WHERE {CLS_DeclaracionObligacion_Info.Columnas.NoOperacion} = {NumeroOperacion} AND {CLS_DeclaracionObligacion_Info.Columnas.Concepto} = '{Concepto?.Replace("'", "''")}' AND NUM_DOC > 0;";

                var table = SqlHelper.ExecuteDatatable(query, ConnectionString);

                if (table != null && table.Rows.Count > 0)
                {
                    return GetEntityObject(table.Rows[0]);
                }

                return null;

            }
            catch (System.Exception ex)
            {
                throw new System.Exception("GetEntityObject: " + ex.Message);
            }
        }

        /// <summary>
        /// Maps one row into a new entity. The row must contain all six columns read below, because
        /// indexing a missing column throws. Columns holding DBNull leave the entity's property at
        /// its default.
        /// </summary>
        public CLS_DeclaracionObligacion_Info GetEntityObject(DataRow row)
        {
            try
            {
                if (row != null)
                {
                    var resultObject = new CLS_DeclaracionObligacion_Info();

                    // NUM_DOC is the record key and becomes Id, which Update later uses to pick
                    // the record. A logically deleted row yields a negative Id here.
                    if (row["NUM_DOC"] != DBNull.Value)
                    {
                        resultObject.Id = Convert.ToInt32(row["NUM_DOC"]);
                    }

                    if (row["NoOperacion"] != DBNull.Value)
                    {
                        // NoOperacion is read as Int64, matching the long parameter of the lookup
                        // methods. The two balances are read as decimals.
                        resultObject.NoOperacion = Convert.ToInt64(row["NoOperacion"]);
                    }

                    if (row["Concepto"] != DBNull.Value)
                    {
                        resultObject.Concepto = row["Concepto"].ToString();
                    }

                    if (row["Archivo"] != DBNull.Value)
                    {
                        resultObject.Archivo = row["Archivo"].ToString();
                    }

                    if (row["SaldoFavor"] != DBNull.Value)
                    {
                        resultObject.SaldoFavor = Convert.ToDecimal(row["SaldoFavor"]);
                    }
                    if (row["SaldoCargo"] != DBNull.Value)
                    {
                        resultObject.SaldoCargo = Convert.ToDecimal(row["SaldoCargo"]);
                    }
                    return resultObject;
                }

                // A null row ends up, after the catch below, as an Exception whose message starts
                // with "GetEntityObject: ".
                throw new ArgumentNullException("El Valor del registro especificado está vació.");
            }
            catch (System.Exception ex)
            {
                // Only the message survives the rewrap, not the original exception type. When this
                // runs inside GetEntityObjects, the final message is chained, as in
                // "GetEntityObjects: GetEntityObject: ...".
                throw new System.Exception("GetEntityObject: " + ex.Message);
            }
        }


        public List<CLS_DeclaracionObligacion_Info> GetEntityObjects()
        {
            try
            {
                if (!string.IsNullOrEmpty(headerTableName))
                {
                    string query = "SELECT * FROM " + headerTableName + " WHERE NUM_DOC > 0;";

                    var table = SqlHelper.ExecuteDatatable(query, ConnectionString);

                    // The list is created only when at least one active row exists. Callers
                    // receive null, not an empty list, when every row is deleted or the table is
                    // empty.
                    List<CLS_DeclaracionObligacion_Info> resultList = null;
                    if (table != null && table.Rows.Count > 0)
                    {
                        resultList = new List<CLS_DeclaracionObligacion_Info>();

                        // Rows are mapped in the order the DataTable returns them. The query sets
                        // no ORDER BY, so the order is left to the database.
                        foreach (DataRow currentRow in table.Rows)
                        {
                            resultList.Add(GetEntityObject(currentRow));
                        }
                    }

                    return resultList;

                }
                else
                {
                    throw new System.Exception(string.Format("No encontré la tabla de encabezado del book [{0}] ", BookName));
                }
            }
            catch (System.Exception ex)
            {
                throw new System.Exception("GetEntityObjects: " + ex.Message);
            }
        }


        public List<CLS_DeclaracionObligacion_Info> GetEntityObjects(long NumeroOperacion)
        {
            try
            {
                if (!string.IsNullOrEmpty(headerTableName))
                {
                    // Returns all active rows for one operation number, which may be several, such
                    // as one per Concepto. GetEntityObject(long, string) narrows this to a single
                    // record. As with the unfiltered overload, no match gives null.
                    string query = $"SELECT * FROM {headerTableName} WHERE " +
                        $"{CLS_DeclaracionObligacion_Info.Columnas.NoOperacion} = {NumeroOperacion} AND NUM_DOC > 0;";

                    var table = SqlHelper.ExecuteDatatable(query, ConnectionString);

                    List<CLS_DeclaracionObligacion_Info> resultList = null;
                    if (table != null && table.Rows.Count > 0)
                    {
                        resultList = new List<CLS_DeclaracionObligacion_Info>();

                        foreach (DataRow currentRow in table.Rows)
                        {
                            resultList.Add(GetEntityObject(currentRow));
                        }

                    }

                    return resultList;

                }
                else
                {
                    throw new System.Exception(string.Format("No encontré la tabla de encabezado del book [{0}] ", BookName));
                }
            }
            catch (System.Exception ex)
            {
                throw new System.Exception("GetEntityObjects: " + ex.Message);
            }
        }
        #endregion
        #endregion
      
        #endregion




    }
}
