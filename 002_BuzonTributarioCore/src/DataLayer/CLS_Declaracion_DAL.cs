/*
 * Stores and reads tax declaration records kept in the "BTDeclaraciones" book, whose physical
 * header table name is resolved once by CLS_MAESTRA in the constructor. Inserts and updates pass a
 * field list to the book layer's InsertinBook and UpdateinBook, while lookups, logical deletes and
 * the schema change build SQL text against the resolved header table and run it through SqlHelper.
 * Every method that returns entities sends each row through GetEntityObject(DataRow), which also
 * loads the obligations of the declaration through CLS_DeclaracionObligacion_DAL. A row with
 * NUM_DOC of zero or less counts as deleted: DeleteLogic negates NUM_DOC, and most queries keep
 * only NUM_DOC > 0. The object must be built with a non-empty connection string, because otherwise
 * the table names and the CLS_MAESTRA instance are never set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace BuzonTributarioCore.DataLayer
{
    // REGISTRO DE DECLARACIONES
    public class CLS_Declaracion_DAL
    {
        #region [Propiedades]
        /// <summary>
        /// Passed to every SqlHelper call and to the book-layer insert and update calls. Assigning
        /// a new value after construction does not resolve the table names again, so they still
        /// come from the database given to the constructor.
        /// </summary>
        public string ConnectionString { get; set; }
        /// <summary>
        /// Dal para obtener información base de las tablas en Consoft.
        /// </summary>
        private NASA.CONSOFT.CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA maestraDal;
        /// <summary>
        /// Logical book key used by CLS_MAESTRA to find the header and detail tables, by
        /// InsertinBook and UpdateinBook to pick the target book, and inside the "book not found"
        /// error messages.
        /// </summary>
        public const string BookName = "BTDeclaraciones";
        /// <summary>
        /// Construye el nombre de la tabla de encabezado para acceder directamente a ella
        /// </summary>
        private readonly string headerTableName;
        /// <summary>
        /// Construye el nombre de la tabla de detalle para acceder directamente a ella.
        /// </summary>
        private readonly string detailTableName;
        #endregion

        #region [Constructores]
        /// <summary>
        /// Construye el objeto declaracionDAL con la cadena de conexión de Consoft.
        /// </summary>
        public CLS_Declaracion_DAL()
        {
            // Obtiene la cadena de conexión de Procnasa de manera estatica
            if (!String.IsNullOrEmpty(NASA.PROCNASA.GLOBAL.CONFIG.SystemConnectionString))
            {
                // The connection string, the CLS_MAESTRA instance and both table names are set
                // together in this branch, so they are either all assigned or all left null.
                ConnectionString = NASA.PROCNASA.GLOBAL.CONFIG.SystemConnectionString;
                maestraDal = new NASA.CONSOFT.CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA()
                {
                    ConnectionString = ConnectionString
                };
                // The header table is resolved only here and the field is readonly. An empty
                // result makes every query method throw its "book not found" message before any
                // SQL is built.
                headerTableName = maestraDal.GetHeaderTableName(BookName);
                detailTableName = maestraDal.GetDetailTableName(BookName);
            }
        }
        /// <summary>
        /// Construye el objeto declaraciónDAL con una cadena de conexión.
        /// </summary>
        /// <param name="connectionString">Cadena de conexión de Consoft para acceso a la base de datos.</param>
        public CLS_Declaracion_DAL(string connectionString)
        {
            // With a null or empty argument nothing is assigned: ConnectionString, maestraDal and
            // both table names stay null, and later calls fail at their table-name checks or when
            // they first use maestraDal.
            if(!String.IsNullOrEmpty(connectionString))
            {
                ConnectionString = connectionString;
                maestraDal = new NASA.CONSOFT.CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA()
                {
                    ConnectionString = ConnectionString
                };
                headerTableName = maestraDal.GetHeaderTableName(BookName);
                detailTableName = maestraDal.GetDetailTableName(BookName);
            }
        }
        #endregion

        #region [Métodos de Consulta]

        /// <summary>
        /// Inserta un registro de declaración
        /// </summary>
        /// <param name="DeclaracionInfo">Objeto de entidad que contiene los datos que se agregarán a la base deatos.</param>
        /// <returns>El identificador del registro agregado</returns>
        public int Insert(EntityObjects.CLS_Declaracion_Info DeclaracionInfo)
        {
            // Any exception raised inside this block, including the null-argument one below, is
            // caught and rethrown with an "Insert: " prefix.
            try
            {
                if (DeclaracionInfo != null)
                {
                    // Maps each entity property to its column name and book field type. Numbers
                    // and the date are turned into text with ToString, and the book layer
                    // interprets that text according to the declared FieldType. Id is not in the
                    // list, because the book layer assigns the record key. The same columns, in
                    // the same order, appear in Update and are read back in
                    // GetEntityObject(DataRow), so a new column has to be added in all three
                    // places.
                    List<NASA.CONSOFT.CoreFoundation.Common.DataLayer.CLS_FieldValues> _FieldsValue = new List<NASA.CONSOFT.CoreFoundation.Common.DataLayer.CLS_FieldValues>()
                    {
                        new NASA.CONSOFT.CoreFoundation.Common.DataLayer.CLS_FieldValues("RFC",DeclaracionInfo.RFC, NASA.CONSOFT.CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.Varchar),
                        new NASA.CONSOFT.CoreFoundation.Common.DataLayer.CLS_FieldValues("RazonSocial",DeclaracionInfo.RazonSocial, NASA.CONSOFT.CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.Varchar),
                        new NASA.CONSOFT.CoreFoundation.Common.DataLayer.CLS_FieldValues("TipoDeclaracion",DeclaracionInfo.TipoDeclaracion, NASA.CONSOFT.CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.Varchar),
                        new NASA.CONSOFT.CoreFoundation.Common.DataLayer.CLS_FieldValues("TipoComplementaria",DeclaracionInfo.TipoComplementaria, NASA.CONSOFT.CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.Varchar),
                        new NASA.CONSOFT.CoreFoundation.Common.DataLayer.CLS_FieldValues("LineaCaptura",DeclaracionInfo.LineaCaptura, NASA.CONSOFT.CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.Varchar),
                        new NASA.CONSOFT.CoreFoundation.Common.DataLayer.CLS_FieldValues("Ejercicio",DeclaracionInfo.Ejercicio.ToString(), NASA.CONSOFT.CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.Number),
                        new NASA.CONSOFT.CoreFoundation.Common.DataLayer.CLS_FieldValues("Periodo",DeclaracionInfo.Periodo, NASA.CONSOFT.CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.Varchar),
                        new NASA.CONSOFT.CoreFoundation.Common.DataLayer.CLS_FieldValues("FechaPresentacion",DeclaracionInfo.FechaPresentacion.ToString(), NASA.CONSOFT.CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.DateTime),
                        new NASA.CONSOFT.CoreFoundation.Common.DataLayer.CLS_FieldValues("NoOperacion",DeclaracionInfo.NoOperacion.ToString(), NASA.CONSOFT.CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.Number),
                        new NASA.CONSOFT.CoreFoundation.Common.DataLayer.CLS_FieldValues("Declaracion", DeclaracionInfo.Declaracion, NASA.CONSOFT.CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.Varchar),
                        new NASA.CONSOFT.CoreFoundation.Common.DataLayer.CLS_FieldValues("DeclaracionJSON", DeclaracionInfo.DeclaracionJSON, NASA.CONSOFT.CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.Varchar),
                        new NASA.CONSOFT.CoreFoundation.Common.DataLayer.CLS_FieldValues("Acuse", DeclaracionInfo.Acuse, NASA.CONSOFT.CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.Varchar),
                        new NASA.CONSOFT.CoreFoundation.Common.DataLayer.CLS_FieldValues("Pago", DeclaracionInfo.Pago, NASA.CONSOFT.CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.Varchar),
                        new NASA.CONSOFT.CoreFoundation.Common.DataLayer.CLS_FieldValues("SaldoFavor",DeclaracionInfo.SaldoFavor.ToString(), NASA.CONSOFT.CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.Number),
                        new NASA.CONSOFT.CoreFoundation.Common.DataLayer.CLS_FieldValues("SaldoCargo",DeclaracionInfo.SaldoCargo.ToString(), NASA.CONSOFT.CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.Number),
                        new NASA.CONSOFT.CoreFoundation.Common.DataLayer.CLS_FieldValues("Observaciones", DeclaracionInfo.Observaciones, NASA.CONSOFT.CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.Varchar),
                        new NASA.CONSOFT.CoreFoundation.Common.DataLayer.CLS_FieldValues("OrigenDeclaracion", DeclaracionInfo.OrigenDeclaracion, NASA.CONSOFT.CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.Varchar)
                    };
                    // Returns whatever InsertinBook returns for the new record. The connection
                    // string is passed explicitly so that the insert goes to the same database as
                    // the reads.
                    return NASA.CONSOFT.CoreFoundation.eBOOK.DataLayer.Functions.InsertinBook(BookName, _FieldsValue, connectionString: ConnectionString);
                }
                else
                {
                    // The catch below wraps this error, so the caller receives the message
                    // "Insert: No se recibió parámetro para agregar.".
                    throw new Exception("No se recibió parámetro para agregar.");
                }


            }
            catch (Exception ex)
            {
                // Callers always receive a plain Exception whose message is the method name
                // followed by the inner message. The original exception is not attached as
                // InnerException.
                throw new Exception("Insert: " + ex.Message);
            }

        }

        /// <summary>
        /// Actualiza un registro de declaración
        /// </summary>
        /// <param name="DeclaracionInfo">Objeto de entidad que contiene los datos que se agregarán a la base deatos.</param>
        /// <returns>El identificador del registro agregado</returns>
        public int Update(EntityObjects.CLS_Declaracion_Info DeclaracionInfo)
        {
            try
            {
                // A null entity throws before the field list is built. The catch rewraps the error
                // with an "Update: " prefix.
                if (DeclaracionInfo == null)
                    throw new Exception("No se recibió parámetro para agregar.");

                // Sends every column, so each stored value is overwritten with the entity's
                // current value. Properties left at their defaults are written as defaults, not
                // skipped.
                List<NASA.CONSOFT.CoreFoundation.Common.DataLayer.CLS_FieldValues> _FieldsValue = new List<NASA.CONSOFT.CoreFoundation.Common.DataLayer.CLS_FieldValues>()
                {
                        new NASA.CONSOFT.CoreFoundation.Common.DataLayer.CLS_FieldValues("RFC",DeclaracionInfo.RFC, NASA.CONSOFT.CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.Varchar),
                        new NASA.CONSOFT.CoreFoundation.Common.DataLayer.CLS_FieldValues("RazonSocial",DeclaracionInfo.RazonSocial, NASA.CONSOFT.CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.Varchar),
                        new NASA.CONSOFT.CoreFoundation.Common.DataLayer.CLS_FieldValues("TipoDeclaracion",DeclaracionInfo.TipoDeclaracion, NASA.CONSOFT.CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.Varchar),
                        new NASA.CONSOFT.CoreFoundation.Common.DataLayer.CLS_FieldValues("TipoComplementaria",DeclaracionInfo.TipoComplementaria, NASA.CONSOFT.CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.Varchar),
                        new NASA.CONSOFT.CoreFoundation.Common.DataLayer.CLS_FieldValues("LineaCaptura",DeclaracionInfo.LineaCaptura, NASA.CONSOFT.CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.Varchar),
                        new NASA.CONSOFT.CoreFoundation.Common.DataLayer.CLS_FieldValues("Ejercicio",DeclaracionInfo.Ejercicio.ToString(), NASA.CONSOFT.CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.Number),
                        new NASA.CONSOFT.CoreFoundation.Common.DataLayer.CLS_FieldValues("Periodo",DeclaracionInfo.Periodo, NASA.CONSOFT.CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.Varchar),
                        new NASA.CONSOFT.CoreFoundation.Common.DataLayer.CLS_FieldValues("FechaPresentacion",DeclaracionInfo.FechaPresentacion.ToString(), NASA.CONSOFT.CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.DateTime),
                        new NASA.CONSOFT.CoreFoundation.Common.DataLayer.CLS_FieldValues("NoOperacion",DeclaracionInfo.NoOperacion.ToString(), NASA.CONSOFT.CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.Number),
                        new NASA.CONSOFT.CoreFoundation.Common.DataLayer.CLS_FieldValues("Declaracion", DeclaracionInfo.Declaracion, NASA.CONSOFT.CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.Varchar),
                        new NASA.CONSOFT.CoreFoundation.Common.DataLayer.CLS_FieldValues("DeclaracionJSON", DeclaracionInfo.DeclaracionJSON, NASA.CONSOFT.CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.Varchar),
                        new NASA.CONSOFT.CoreFoundation.Common.DataLayer.CLS_FieldValues("Acuse", DeclaracionInfo.Acuse, NASA.CONSOFT.CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.Varchar),
                        new NASA.CONSOFT.CoreFoundation.Common.DataLayer.CLS_FieldValues("Pago", DeclaracionInfo.Pago, NASA.CONSOFT.CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.Varchar),
                        new NASA.CONSOFT.CoreFoundation.Common.DataLayer.CLS_FieldValues("SaldoFavor",DeclaracionInfo.SaldoFavor.ToString(), NASA.CONSOFT.CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.Number),
                        new NASA.CONSOFT.CoreFoundation.Common.DataLayer.CLS_FieldValues("SaldoCargo",DeclaracionInfo.SaldoCargo.ToString(), NASA.CONSOFT.CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.Number),
                        new NASA.CONSOFT.CoreFoundation.Common.DataLayer.CLS_FieldValues("Observaciones", DeclaracionInfo.Observaciones, NASA.CONSOFT.CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.Varchar),
                        new NASA.CONSOFT.CoreFoundation.Common.DataLayer.CLS_FieldValues("OrigenDeclaracion", DeclaracionInfo.OrigenDeclaracion, NASA.CONSOFT.CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.Varchar)
                };
                // indexValue selects the row to change. GetEntityObject fills Id from NUM_DOC, so
                // an entity read from the database and then modified updates its own row.
                return NASA.CONSOFT.CoreFoundation.eBOOK.DataLayer.Functions.UpdateinBook(BookName, _FieldsValue, indexValue: DeclaracionInfo.Id,
                    connectionString: ConnectionString);
            }
            catch (Exception ex)
            {
                throw new Exception("Update: " + ex.Message);
            }
        }

        /// <summary>
        /// Borrado lógico para registros de declaraciones.
        /// </summary>
        /// <param name="Id">Identificador del registro</param>
        /// <returns>Identificador del registro borrad</returns>
        public int DeleteLogic(int Id)
        {
            // Failures are rethrown as Exception with a "DeleteLogic: " prefix.
            try
            {
                // An empty header table name means the constructor received no connection string
                // or CLS_MAESTRA found no table for the book.
                if (string.IsNullOrEmpty(this.headerTableName))
                {
                    throw new Exception($"No se encontró el book [{BookName}]");
                }

                // Flags the row as deleted by negating its key instead of removing it. For
                // example, Id 25 becomes NUM_DOC -25, and the NUM_DOC > 0 filters in the list
                // queries then skip the row. Calling again with 25 matches nothing, while calling
                // with -25 turns the key back into 25. An Id of 0 stays 0.
                string _txtSql = $"UPDATE {headerTableName} SET NUM_DOC = (NUM_DOC * -1) " +
                    $"WHERE NUM_DOC = {Id}; " +
                    $"SELECT @@RowCount ";

                // @@RowCount returns the number of rows the UPDATE changed, so the result is 1
                // when the row existed and 0 when it did not. It is a count, not the record id.
                return Convert.ToInt32(NASA.PROCNASA.DataAccess.SqlHelper.ExecuteScalar(_txtSql, ConnectionString));
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("DeleteLogic: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Obtiene un objeto de entidad de declaración con el Id específicado en la Base de Datos.
        /// </summary>
        /// <param name="Id">Identificador único del registro a consultar</param>
        /// <returns>Objeto de Entidad <see cref="EntityObjects.CLS_Declaracion_Info"/></returns>
        public EntityObjects.CLS_Declaracion_Info GetEntityObject(int Id)
        {
            // Failures are rethrown with a "GetEntityObject: " prefix.
            try
            {
                if (string.IsNullOrEmpty(this.headerTableName))
                {
                    throw new Exception($"No se encontró el book [{BookName}]");
                }

                // This lookup has no NUM_DOC > 0 filter, so passing a negated key such as -25
                // still returns a logically deleted row.
                string _txtSQL = $"Select * FROM {headerTableName} WHERE NUM_DOC = {Id};";
                DataTable _dtContent = NASA.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(_txtSQL, ConnectionString);

                // Returns null when no row matches. Only the first row is mapped, because NUM_DOC
                // identifies a single record.
                if (_dtContent != null && _dtContent.Rows.Count > 0)
                {
                    return GetEntityObject(_dtContent.Rows[0]);
                }
                else
                {
                    return null;
                }

            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObject: " + ex.Message);
            }
        }
        /// <summary>
        /// Obtiene un objeto de entidad de declaración con el número de operación específicado en la Base de Datos.
        /// </summary>
        /// <param name="NumeroOperacion">Número de operación único del registro a consultar</param>
        /// <returns>Objeto de entidad de declaración.</returns>
        public EntityObjects.CLS_Declaracion_Info GetEntityObjectByOperationNumber(long NumeroOperacion)
        {
            try
            {
                if (string.IsNullOrEmpty(this.headerTableName))
                {
                    throw new Exception($"No se encontró el book [{BookName}]");
                }

                // Skips deleted rows. If several active rows share the operation number, the first
                // row returned is used, and without ORDER BY that choice is left to the database.
                string _txtSQL = $"SELECT * FROM {headerTableName} WHERE {Declaracion.FIELD_NoOPERACION} = {NumeroOperacion} AND NUM_DOC > 0;";
                DataTable _dtContent = NASA.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(_txtSQL, ConnectionString);

                if (_dtContent != null && _dtContent.Rows.Count > 0)
                {
                    return GetEntityObject(_dtContent.Rows[0]);
                }
                else
                {
                    return null;
                }

            }
            catch (Exception ex)
            {
                // Uses the same "GetEntityObject: " prefix as the lookup by Id, so the message
                // alone does not tell the two lookups apart.
                throw new Exception("GetEntityObject: " + ex.Message);
            }
        }
        /// <summary>
        /// Obtiene un objeto de entidad de declaración en base a una fila de la consulta en sql.
        /// </summary>
        /// <param name="row">Fila que contiene los datos del objeto de entidad.</param>
        /// <returns>Objeto de Entidad <see cref="EntityObjects.CLS_Declaracion_Info"/></returns>
        public EntityObjects.CLS_Declaracion_Info GetEntityObject(DataRow row)
        {
            // Failures, including a missing column or a value that cannot be converted, are
            // rethrown with a "GetEntityObject: " prefix.
            try
            {
                if (row != null)
                {

                    // Properties whose column holds DBNull keep the default value given by the
                    // entity constructor.
                    EntityObjects.CLS_Declaracion_Info _entity = new EntityObjects.CLS_Declaracion_Info();

                    #region [Campos Obligatorios]
                    // Each column is read through the row indexer, so a column missing from the
                    // result set throws an ArgumentException, which is then wrapped. Every query
                    // in this class that feeds this method selects the full header row with * or
                    // d.*, so these columns are present.
                    if (!(row["NUM_DOC"] == DBNull.Value)) _entity.Id = Convert.ToInt32(row["NUM_DOC"]);
                    if (!(row["RFC"] == DBNull.Value)) _entity.RFC = row["RFC"].ToString();
                    if (!(row["RazonSocial"] == DBNull.Value)) _entity.RazonSocial = row["RazonSocial"].ToString();
                    if (!(row["TipoDeclaracion"] == DBNull.Value)) _entity.TipoDeclaracion = row["TipoDeclaracion"].ToString();
                    if (!(row["TipoComplementaria"] == DBNull.Value)) _entity.TipoComplementaria = row["TipoComplementaria"].ToString();
                    if (!(row["LineaCaptura"] == DBNull.Value)) _entity.LineaCaptura = row["LineaCaptura"].ToString();
                    if (!(row["Ejercicio"] == DBNull.Value)) _entity.Ejercicio = Convert.ToInt32(row["Ejercicio"]);
                    if (!(row["Periodo"] == DBNull.Value)) _entity.Periodo = row["Periodo"].ToString();
                    if (!(row["FechaPresentacion"] == DBNull.Value)) _entity.FechaPresentacion = Convert.ToDateTime(row["FechaPresentacion"]);
                    if (!(row["NoOperacion"] == DBNull.Value)) _entity.NoOperacion = Convert.ToInt64(row["NoOperacion"]);
                    if (!(row["Declaracion"] == DBNull.Value)) _entity.Declaracion = row["Declaracion"].ToString();
                    if (!(row["DeclaracionJSON"] == DBNull.Value)) _entity.DeclaracionJSON = row["DeclaracionJSON"].ToString();
                    if (!(row["Acuse"] == DBNull.Value)) _entity.Acuse = row["Acuse"].ToString();
                    if (!(row["Pago"] == DBNull.Value)) _entity.Pago = row["Pago"].ToString();
                    if (!(row["SaldoFavor"] == DBNull.Value)) _entity.SaldoFavor = Convert.ToDecimal(row["SaldoFavor"]);
                    // The two balances are read with Convert.ToDecimal. The report script and the
                    // saldo-a-favor filters in the list queries also rely on these same columns.
                    if (!(row["SaldoCargo"] == DBNull.Value)) _entity.SaldoCargo = Convert.ToDecimal(row["SaldoCargo"]);
                    // Obtenemos las obligaciones
                    if (_entity.NoOperacion > 0)
                    {
                        // Runs a separate query for each mapped row, so a list of N declarations
                        // with operation numbers issues N extra obligation queries. When
                        // NoOperacion is 0 or negative, including when the column was DBNull,
                        // Obligaciones keeps its default value.
                        _entity.Obligaciones = new CLS_DeclaracionObligacion_DAL(ConnectionString).GetEntityObjects(_entity.NoOperacion);
                    }
                    // The NumeroControl column exists only in the queries that join the tramite
                    // table and select t.NumeroControl. In those queries HasTramite becomes true
                    // when a joined tramite has a non-empty control number. When the column is
                    // absent or DBNull, HasTramite keeps its default value.
                    if (row.Table.Columns.Contains(Declaracion.FIELD_NumeroControl) &&
                        !(row[Declaracion.FIELD_NumeroControl] == DBNull.Value))
                        _entity.HasTramite = !String.IsNullOrEmpty(row[Declaracion.FIELD_NumeroControl]?.ToString());
                    #endregion

                    #region [Campos no obligatorios]
                    // These columns are also read through the indexer, so they must exist in the
                    // result set even though their values may be null.
                    if (!(row["Observaciones"] == DBNull.Value)) _entity.Observaciones = row["Observaciones"].ToString();
                    if (!(row["OrigenDeclaracion"] == DBNull.Value)) _entity.OrigenDeclaracion = row["OrigenDeclaracion"].ToString();
                    #endregion

                    return _entity;
                }
                else
                {
                    // The string given here becomes the parameter name of the
                    // ArgumentNullException. The catch then rewraps it, so callers receive a plain
                    // Exception prefixed with "GetEntityObject: ".
                    throw new ArgumentNullException("El Valor del registro especificado está vació.");
                }
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObject: " + ex.Message);
            }
        }

        /// <summary>
        /// Obtiene una cadena sql que produce un reporte de impuestos declarados a partir de la tabla de declaraciones
        /// y de la tabla de obligaciones de declaraciones
        /// </summary>
        /// <returns>Un string que contiene el script</returns>
        public string GetDeclaracionesReportScript()
        {
            // Returns the SQL text only and never runs it. Failures are rethrown with a
            // "GetDeclaracionesReportScript " prefix.
            try
            {
                // Both table names are resolved on every call through maestraDal, which is set
                // only when the constructor received a connection string.
                string tablaDeclaracionObligaciones = maestraDal.GetHeaderTableName(CLS_DeclaracionObligacion_DAL.BookName);
                string tablaMes = maestraDal.GetHeaderTableName(CLS_Catalogos_DAL.Meses_BookName);
                StringBuilder script = new StringBuilder();
                // Selects the operation number, the month number from the month catalog, period
                // and exercise, and the declaration's balances with the aliases SALDOCARGOTOTAL
                // and SALDOFAVORTOTAL. The trailing index comment maps the placeholders 0 to 4 to
                // the five arguments below.
                script.AppendFormat("SELECT D.{0}, M.NUMEROMES, {1}, {2}, D.{3} " +
                    "SALDOCARGOTOTAL,D.{4} SALDOFAVORTOTAL, \n", // 0 1 2 3 4
                    Declaracion.FIELD_NoOPERACION, Declaracion.FIELD_Periodo,
                    Declaracion.FIELD_Ejercicio, "SaldoCargo",
                    Declaracion.FIELD_SaldoFavor);
                // Adds one row per obligation: its concept, aliased as IMPUESTO, and the
                // obligation's own balances due and in favor.
                script.AppendFormat("{0} IMPUESTO, O.{1}, O.{2} \n",
                    DeclaracionObligacion.FIELD_CONCEPTO,
                    DeclaracionObligacion.BDField_SaldoACargo,
                    DeclaracionObligacion.BDField_SaldoAFavor);
                script.AppendFormat("FROM {0} AS D \n", this.headerTableName);
                script.AppendFormat("INNER JOIN {0} AS O \n", tablaDeclaracionObligaciones);
                // The inner join keeps only declarations that have obligations, and it drops
                // obligations whose concept is NULL.
                script.AppendFormat("ON D.{0} = O.{1} AND {2} IS NOT NULL \n",
                    Declaracion.FIELD_NoOPERACION, "NoOperacion",
                    DeclaracionObligacion.FIELD_CONCEPTO);
                // The LEFT JOIN matches the declaration's Periodo text against NOMBREMES, so a
                // period that is not a month name still produces rows, with NUMEROMES null.
                script.AppendFormat("LEFT JOIN {0} AS M \n", tablaMes);
                script.AppendFormat("ON D.{0} = M.NOMBREMES;", Declaracion.FIELD_Periodo);
                // The whole statement is upper-cased, including table names, aliases and literals.
                // The script has no NUM_DOC filter, so logically deleted declarations are included
                // as well.
                return script.ToString().ToUpper();
            }
            catch (Exception ex)
            {
                throw new Exception("GetDeclaracionesReportScript " + ex.Message);
            }
        }
        
        /// <summary>
        /// Obtiene una lista de objetos de entidad de declaraciones
        /// </summary>
        /// <returns>Lista de objetos de entidad de declaraciones<see cref="EntityObjects.CLS_Declaracion_Info"/> </returns>
        public List<EntityObjects.CLS_Declaracion_Info> GetEntityObjects()
        {
            // Failures are rethrown with a "GetEntityObjects: " prefix.
            try
            {
                if (!string.IsNullOrEmpty(this.headerTableName))
                {

                    // Loads every active declaration without joining the tramite table, so
                    // HasTramite is never set by this query.
                    string _txtSQL = $"SELECT * FROM {this.headerTableName} WHERE NUM_DOC > 0;";

                    System.Data.DataTable _dtContent = NASA.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(_txtSQL, ConnectionString);
                    // The list stays null when the query returns no rows, so callers must check
                    // for null instead of an empty list. The other list methods behave the same
                    // way.
                    List<EntityObjects.CLS_Declaracion_Info> _list = null;
                    if (_dtContent != null && _dtContent.Rows.Count > 0)
                    {
                        _list = new List<EntityObjects.CLS_Declaracion_Info>();

                        foreach (System.Data.DataRow row in _dtContent.Rows)
                        {
                            // Each row also triggers the obligations query inside GetEntityObject.
                            _list.Add(GetEntityObject(row));
                        }
                    }


                    // Returns null when there were no active rows, otherwise one entity per row in
                    // the order the database returned them.
                    return _list;
                }
                else
                {
                    throw new Exception($"No encontré la tabla de encabezado del book [{BookName}] ");
                }

            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObjects: " + ex.Message);
            }
        }

        /// <summary>
        /// Obtiene una lista de objetos de entidad de declaraciones
        /// </summary>
        /// <returns>Lista de objetos de entidad de declaraciones<see cref="EntityObjects.CLS_Declaracion_Info"/> </returns>
        public List<EntityObjects.CLS_Declaracion_Info> GetEntityObjectsByEjercicioPeriodo(int Ejercicio, string Periodo, bool SoloSaldoAFavor)
        {
            try
            {
                if (string.IsNullOrEmpty(this.headerTableName))
                {
                    throw new Exception($"No encontré la tabla de encabezado del book [{BookName}] ");
                }
                // The tramite table is required even when a declaration has no tramite, because
                // the LEFT JOIN is always part of the statement.
                string tramiteTable = maestraDal.GetHeaderTableName(CLS_TramiteDevolucionCompensacion_DAL.BookName);
                if (string.IsNullOrEmpty(tramiteTable))
                {
                    throw new Exception("No se encontró el book de tramites de devolución.");
                }
                StringBuilder script = new StringBuilder();
                // Adds t.NumeroControl to the selected columns so that GetEntityObject can fill
                // HasTramite.
                script.AppendFormat("SELECT d.*, t.{0} ", Declaracion.FIELD_NumeroControl);
                script.AppendFormat("FROM {0} as d ", this.headerTableName);
                script.AppendFormat("LEFT JOIN {0} as t ", tramiteTable);
                // Joins only active tramites (t.NUM_DOC>0) whose declaration number equals the
                // operation number. A declaration with two active tramites appears twice in the
                // result, once for each tramite.
                script.AppendFormat("on  t.NUM_DOC>0 AND d.{0}=t.{1} ", Declaracion.FIELD_NoOPERACION,
                    TramiteDevolucionCompensacion.FIELD_NoDeclaracion);
                // The exercise is inserted as a number and the period as a quoted literal with
                // each apostrophe doubled, so the period O'A becomes 'O''A'. A null Periodo is
                // formatted as an empty string and only matches rows with an empty period.
                script.AppendFormat("WHERE d.NUM_DOC>0 AND d.{0}={1} AND d.{2}='{3}' ",
                    Declaracion.FIELD_Ejercicio, Ejercicio, Declaracion.FIELD_Periodo, Periodo?.Replace("'", "''"));
                if (SoloSaldoAFavor)
                {
                    // Filtra las declaraciones que tienen saldo a favor y los ordena descendentemente en ese rubro.
                    script.AppendFormat("AND d.SaldoFavor > 0 ORDER BY SaldoFavor DESC");
                }
                else
                {
                    // Without the saldo-a-favor filter, all matching declarations are returned
                    // from the earliest submission date to the latest.
                    script.AppendFormat("ORDER BY FechaPresentacion ASC");
                }
                System.Data.DataTable _dtContent = NASA.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(script.ToString(), ConnectionString);
                List<EntityObjects.CLS_Declaracion_Info> _list = null;
                if (_dtContent != null && _dtContent.Rows.Count > 0)
                {
                    _list = new List<EntityObjects.CLS_Declaracion_Info>();

                    foreach (System.Data.DataRow row in _dtContent.Rows)
                    {
                        _list.Add(GetEntityObject(row));
                    }
                }
                // Returns null when nothing matched.
                return _list;
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObjects: " + ex.Message);
            }
        }

        /// <summary>
        /// Obtiene una lista de objetos de entidad de declaraciones
        /// </summary>
        /// <returns>Lista de objetos de entidad de declaraciones<see cref="EntityObjects.CLS_Declaracion_Info"/> </returns>
        public List<EntityObjects.CLS_Declaracion_Info> GetEntityObjectsByEjercicioPeriodoRangos(List<String> Ejercicio, List<string> Periodo, bool SoloSaldoAFavor)
        {
            // Failures are rethrown with a "GetEntityObjectsByEjercicioPeriodoRangos: " prefix.
            try
            {
                if (string.IsNullOrEmpty(this.headerTableName))
                {
                    throw new Exception($"No encontré la tabla de encabezado del book [{BookName}] ");
                }
                string tramiteTable = maestraDal.GetHeaderTableName(CLS_TramiteDevolucionCompensacion_DAL.BookName);
                if (string.IsNullOrEmpty(tramiteTable))
                {
                    throw new Exception("No se encontró el book de tramites de devolución.");
                }
                StringBuilder script = new StringBuilder();
                script.AppendFormat("SELECT d.*, t.{0} ", Declaracion.FIELD_NumeroControl);
                script.AppendFormat("FROM {0} as d ", this.headerTableName);
                script.AppendFormat("LEFT JOIN {0} as t ", tramiteTable);
                script.AppendFormat("ON t.NUM_DOC>0 AND d.{0}=t.{1} ", Declaracion.FIELD_NoOPERACION,
                    TramiteDevolucionCompensacion.FIELD_NoDeclaracion);
                // Opens the group of OR conditions. The closing parenthesis is added after the
                // loop.
                script.AppendLine("WHERE d.NUM_DOC > 0 AND (");
                // Ejercicio and Periodo are paired by index, so Periodo needs at least as many
                // entries as Ejercicio, and any extra periods are ignored. Ejercicio also needs at
                // least one entry for the parentheses to hold a condition. Two pairs produce
                // (exercise='a' AND period='p') OR (exercise='b' AND period='q').
                for (int i = 0; i < Ejercicio.Count; i++)
                {
                    // Here the exercise is compared as a quoted string, unlike the numeric
                    // comparison in the single-exercise queries. Both values have their
                    // apostrophes doubled.
                    script.AppendFormat("(d.{0}='{1}' AND d.{2}='{3}') ",
                        Declaracion.FIELD_Ejercicio, Ejercicio[i]?.Replace("'", "''"), Declaracion.FIELD_Periodo, Periodo[i]?.Replace("'", "''"));
                    // Adds OR between pairs but not after the last one.
                    if ((i + 1) < Ejercicio.Count)
                    {
                        script.AppendFormat(" OR ");
                    }
                }
                // [saldoFavor] is a placeholder that the next statement replaces, so the filter
                // and the ORDER BY end up after the closing parenthesis and before the semicolon.
                script.AppendLine(") [saldoFavor];");
                // With the flag, the statement keeps only declarations with a positive balance in
                // favor, largest first. Without it, all matches are ordered by submission date.
                script.Replace("[saldoFavor]", SoloSaldoAFavor ? 
                    " AND (d.SaldoFavor > 0) ORDER BY SaldoFavor DESC" : "ORDER BY FechaPresentacion ASC");
                System.Data.DataTable _dtContent = NASA.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(script.ToString(), ConnectionString);
                List<EntityObjects.CLS_Declaracion_Info> _list = null;
                if (_dtContent != null && _dtContent.Rows.Count > 0)
                {
                    _list = new List<EntityObjects.CLS_Declaracion_Info>();

                    foreach (System.Data.DataRow row in _dtContent.Rows)
                    {
                        _list.Add(GetEntityObject(row));
                    }
                }
                // Returns null when no pair matched.
                return _list;
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObjectsByEjercicioPeriodoRangos: " + ex.Message);
            }
        }
        /// <summary>
        /// Obtiene una lista de objetos de entidad de declaraciones
        /// </summary>
        /// <returns>Lista de objetos de entidad de declaraciones<see cref="EntityObjects.CLS_Declaracion_Info"/> </returns>
        public List<EntityObjects.CLS_Declaracion_Info> GetEntityObjectsByEjercicio(int Ejercicio,
            bool SoloSaldoAFavor)
        {
            try
            {
                // Unlike the other joined queries, this method checks the header table in an
                // if/else, but the result is the same: the error is thrown when the name is empty.
                if (!string.IsNullOrEmpty(this.headerTableName))
                {
                    string tramiteTable = maestraDal.GetHeaderTableName(CLS_TramiteDevolucionCompensacion_DAL.BookName);
                    if (string.IsNullOrEmpty(tramiteTable))
                    {
                        throw new Exception("No se encontró el book de tramites de devolución.");
                    }
                    StringBuilder script = new StringBuilder();
                    script.AppendFormat("SELECT d.*, t.{0} ", Declaracion.FIELD_NumeroControl);
                    script.AppendFormat("FROM {0} as d ", this.headerTableName);
                    script.AppendFormat("LEFT JOIN {0} as t ", tramiteTable);
                    script.AppendFormat("on t.NUM_DOC>0 AND d.{0}=t.{1} ", Declaracion.FIELD_NoOPERACION,
                        TramiteDevolucionCompensacion.FIELD_NoDeclaracion);
                    // The exercise is compared as a number. The [saldoFavor] placeholder sits
                    // before the semicolon and is replaced below.
                    script.AppendFormat("WHERE d.NUM_DOC>0 AND d.{0}={1} [saldoFavor];",
                        Declaracion.FIELD_Ejercicio, Ejercicio);
                    // The same two endings as in the range query: a positive-balance filter with
                    // descending order, or ordering by submission date.
                    script.Replace("[saldoFavor]", SoloSaldoAFavor ?
                        "AND d.SaldoFavor > 0 ORDER BY SaldoFavor DESC" : "ORDER BY FechaPresentacion ASC");
                    System.Data.DataTable _dtContent = NASA.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(script.ToString(), ConnectionString);
                    List<EntityObjects.CLS_Declaracion_Info> _list = null;
                    if (_dtContent != null && _dtContent.Rows.Count > 0)
                    {
                        _list = new List<EntityObjects.CLS_Declaracion_Info>();

                        foreach (System.Data.DataRow row in _dtContent.Rows)
                        {
                            _list.Add(GetEntityObject(row));
                        }
                    }
                    // Returns null when the exercise has no active declarations.
                    return _list;
                }
                else
                {
                    throw new Exception($"No encontré la tabla de encabezado del book [{BookName}] ");
                }
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObjects: " + ex.Message);
            }
        }
        /// <summary>
        /// Obtiene una lista de objetos de entidad de declaraciones con saldo a favor sin trámite de devolución
        /// </summary>
        /// <returns>Lista de objetos de entidad de declaraciones<see cref="EntityObjects.CLS_Declaracion_Info"/> </returns>
        public List<EntityObjects.CLS_Declaracion_Info> GetEntityObjectsWithoutTramite()
        {
            // Failures are rethrown with a "GetEntityObjects: " prefix.
            try
            {
                if (string.IsNullOrEmpty(this.headerTableName))
                {
                    throw new Exception($"No encontré la tabla de encabezado del book [{BookName}] ");
                }
                string tramiteTable = maestraDal.GetHeaderTableName(CLS_TramiteDevolucionCompensacion_DAL.BookName);
                if (string.IsNullOrEmpty(tramiteTable))
                {
                    throw new Exception("No se encontró el book de tramites de devolución.");
                }
                StringBuilder script = new StringBuilder();
                script.AppendFormat("SELECT d.*, t.{0} ", Declaracion.FIELD_NumeroControl);
                script.AppendFormat("FROM {0} as d ", this.headerTableName);
                script.AppendFormat("LEFT JOIN {0} as t ", tramiteTable);
                // Because t.NUM_DOC>0 is part of the join condition, deleted tramites never match,
                // so a declaration whose only tramites were deleted still counts as having none.
                script.AppendFormat("on t.NUM_DOC>0 AND d.{0}=t.{1} ", Declaracion.FIELD_NoOPERACION,
                    TramiteDevolucionCompensacion.FIELD_NoDeclaracion);
                // t.NUM_DOC is null keeps only declarations that found no active tramite in the
                // LEFT JOIN, and the balance condition keeps only positive balances in favor.
                // There is no ORDER BY, so the row order is up to the database.
                script.AppendFormat("WHERE d.NUM_DOC>0 AND d.{0} > 0 AND t.NUM_DOC is null;",
                    Declaracion.FIELD_SaldoFavor);
                System.Data.DataTable _dtContent = NASA.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(script.ToString(), ConnectionString);
                List<EntityObjects.CLS_Declaracion_Info> _list = null;
                if (_dtContent != null && _dtContent.Rows.Count > 0)
                {
                    _list = new List<EntityObjects.CLS_Declaracion_Info>();

                    foreach (System.Data.DataRow row in _dtContent.Rows)
                    {
                        _list.Add(GetEntityObject(row));
                    }
                }
                // Returns null when every declaration with a balance in favor already has a
                // tramite.
                return _list;
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObjects: " + ex.Message);
            }
        }

        /// <summary>
        /// Este método cambia el campo DeclaracionJSON si la longitud es 4000 a Max.
        /// </summary>
        /// <returns></returns>
        public bool ChangeContentColumnLength()
        {
            // Failures from the schema query or the ALTER are rethrown with a
            // "ChangeContentColumnLenght: " prefix.
            try
            {
                // Returns false without throwing when the header table is unresolved, unlike the
                // query methods, which raise an error in that case.
                if (!String.IsNullOrEmpty(this.headerTableName))
                {
                    // The columns to widen. Any column added to this list is checked and altered
                    // the same way.
                    List<string> _columns = new List<string>()
                    {
                        "DeclaracionJSON"
                    };

                    // [COLUMN] is a placeholder replaced by each column name in the loop. The
                    // table name is compared against TABLE_NAME as stored in INFORMATION_SCHEMA.
                    string sqlGetSize = "SELECT CHARACTER_MAXIMUM_LENGTH as Caracteres FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = '" + this.headerTableName + "' AND COLUMN_NAME = '[COLUMN]';";

                    // Turns the column into NVARCHAR(MAX) and keeps the data already stored in it.
                    string sqlChangeColum = "ALTER TABLE " + this.headerTableName + " ALTER COLUMN [COLUMN] NVARCHAR(MAX);";

                    foreach (string column in _columns)
                    {
                        // When no column matches, ExecuteScalar returns null, which becomes "0"
                        // and then 0, so nothing is altered. SQL Server reports NVARCHAR(MAX) as
                        // -1, so a column that was already widened is also skipped.
                        int length = Convert.ToInt32(NASA.PROCNASA.DataAccess.SqlHelper.ExecuteScalar(sqlGetSize.Replace("[COLUMN]", column), ConnectionString) ?? "0");

                        // Only a length of exactly 4000 triggers the change. For example, 4000 is
                        // altered, while -1 (already MAX) and 2000 are left as they are.
                        if (length == 4000)
                        {
                            NASA.PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery(sqlChangeColum.Replace("[COLUMN]", column), ConnectionString);
                        }
                    }
                    // Returns true whether or not any column was altered.
                    return true;
                }
                else return false;
            }
            catch (Exception ex)
            {
                throw new Exception("ChangeContentColumnLenght: " + ex.Message);
            }
        }
        #endregion

    }
}
