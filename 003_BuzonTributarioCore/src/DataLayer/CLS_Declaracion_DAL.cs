/*
 * Reads and writes tax declaration records kept in the BTDeclaraciones book, whose physical header
 * and detail table names are looked up through CLS_MAESTRA when an instance is built. Inserts and
 * updates hand a field/value list to the book helper functions, while deletes and queries run SQL
 * text against the resolved header table through SqlHelper. Each query result row is turned into a
 * CLS_Declaracion_Info by the DataRow overload of GetEntityObject, which also loads the
 * declaration's obligations. Soft deletion negates NUM_DOC, and the list queries and the
 * operation-number lookup keep only active rows by requiring NUM_DOC > 0.
 */
namespace BuzonTributarioCore.DataLayer {
    using BuzonTributarioCore.EntityObjects;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Text;
    using LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer;
    using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
    using LORVAVEX.EVRERA.DataAccess;
    using static LORVAVEX.EVRERA.GLOBAL;

    /// <summary>
    /// An instance is only usable after a constructor received a non-empty connection string,
    /// because that is the only path that fills maestraDal and the two table names the query
    /// methods depend on.
    /// </summary>
    public class CLS_Declaracion_DAL {

        /// <summary>
        /// Resolves book names to physical table names; it is also used later to find the
        /// obligations, months and tramites tables, so it stays null when the constructor skipped
        /// initialization.
        /// </summary>
        private CLS_MAESTRA maestraDal;
        /// <summary>
        /// Logical book name used both for the insert/update helpers and for resolving the header
        /// and detail table names.
        /// </summary>
        public const string BookName = "BTDeclaraciones";
        /// <summary>
        /// Physical header table name, set only in the constructors; the query methods check it for
        /// null or empty and throw or return false when it was not resolved.
        /// </summary>
        private readonly string headerTableName;
        private readonly string detailTableName;

        /// <summary>
        /// Changing this after construction does not re-resolve the table names or update the
        /// connection string already copied into maestraDal.
        /// </summary>
        public string ConnectionString { get; set; }

        /// <summary>
        /// Constructor de la clase.
        /// </summary>
        public CLS_Declaracion_DAL(){

            // With an empty system connection string nothing is initialized, so later calls fail
            // with the "book not found" style exceptions instead of here.
            if (!String.IsNullOrEmpty(CONFIG.SystemConnectionString)) {
                this.ConnectionString = CONFIG.SystemConnectionString;
                maestraDal = new CLS_MAESTRA { ConnectionString = this.ConnectionString };
                headerTableName = maestraDal.GetHeaderTableName(BookName);
                detailTableName = maestraDal.GetDetailTableName(BookName);
            }
        }

        /// <summary>
        /// Constructor sobrecargado de la clase.
        /// </summary>
        /// <param name="connectionString">Cadena de conexión a la base de datos.</param>
        public CLS_Declaracion_DAL(string connectionString) {
            // Same initialization as the parameterless constructor, but with a caller-supplied
            // connection string; an empty value leaves all fields null.
            if (!String.IsNullOrEmpty(connectionString)) {
                this.ConnectionString = connectionString;
                maestraDal = new CLS_MAESTRA { ConnectionString = this.ConnectionString };
                headerTableName = maestraDal.GetHeaderTableName(BookName);
                detailTableName = maestraDal.GetDetailTableName(BookName);
            }
        }

        /// <summary>
        /// Agrega el registro en la tabla de CLS_Declaracions.
        /// </summary>
        /// <param name="DeclaracionInfo">Entity object que contiene los valores del registro</param>
        /// <returns>Identificador del registro agregado.</returns>
        public int Insert(CLS_Declaracion_Info DeclaracionInfo) {
            // Any failure, including the null check below, is rethrown as a plain Exception
            // prefixed with "Insert: ", keeping only the message and not the original exception as
            // inner exception.
            try {
                // The field names in the list below must match the column names read back in
                // GetEntityObject(DataRow); numeric and date values are passed as strings with a
                // type tag so the helper can format them for the column type.
                if (DeclaracionInfo == null) {
                    throw new Exception(@"No se recibió parámetro para agregar.");
                }

                //Creo la lista de campos y valores del book.
                List<CLS_FieldValues> listCamposValores = new List<CLS_FieldValues> {
                    new CLS_FieldValues("RFC", DeclaracionInfo.RFC, ModEnums.FieldType.Alfanumerico),
                    new CLS_FieldValues("RazonSocial", DeclaracionInfo.RazonSocial, ModEnums.FieldType.Alfanumerico),
                    new CLS_FieldValues("TipoDeclaracion", DeclaracionInfo.TipoDeclaracion, ModEnums.FieldType.Alfanumerico),
                    new CLS_FieldValues("TipoComplementaria", DeclaracionInfo.TipoComplementaria, ModEnums.FieldType.Alfanumerico),
                    new CLS_FieldValues("LineaCaptura", DeclaracionInfo.LineaCaptura, ModEnums.FieldType.Alfanumerico),
                    new CLS_FieldValues("Ejercicio", DeclaracionInfo.Ejercicio.ToString(), ModEnums.FieldType.Decimal),
                    new CLS_FieldValues("Periodo", DeclaracionInfo.Periodo, ModEnums.FieldType.Alfanumerico),
                    new CLS_FieldValues("FechaPresentacion", DeclaracionInfo.FechaPresentacion.ToString(), ModEnums.FieldType.Fecha),
                    new CLS_FieldValues("NoOperacion", DeclaracionInfo.NoOperacion.ToString(), ModEnums.FieldType.Decimal),
                    new CLS_FieldValues("Declaracion", DeclaracionInfo.Declaracion, ModEnums.FieldType.Alfanumerico),
                    new CLS_FieldValues("DeclaracionJSON", DeclaracionInfo.DeclaracionJSON, ModEnums.FieldType.Alfanumerico),
                    new CLS_FieldValues("Acuse", DeclaracionInfo.Acuse, ModEnums.FieldType.Alfanumerico),
                    new CLS_FieldValues("Pago", DeclaracionInfo.Pago, ModEnums.FieldType.Alfanumerico),
                    new CLS_FieldValues("SaldoFavor", DeclaracionInfo.SaldoFavor.ToString(), ModEnums.FieldType.Decimal),
                    new CLS_FieldValues("SaldoCargo", DeclaracionInfo.SaldoCargo.ToString(), ModEnums.FieldType.Decimal),
                    new CLS_FieldValues("Observaciones", DeclaracionInfo.Observaciones, ModEnums.FieldType.Alfanumerico),
                    new CLS_FieldValues("OrigenDeclaracion", DeclaracionInfo.OrigenDeclaracion, ModEnums.FieldType.Alfanumerico)
                };

                //Realizo el insert
                var identity = Functions.InsertinBook(BookName, listCamposValores, connectionString: this.ConnectionString);

                // The value returned is whatever InsertinBook reports for the new record, which is
                // what callers use as the Id for later Update, DeleteLogic or GetEntityObject(int)
                // calls.
                return identity;
            }
            catch (Exception ex) {

                throw new Exception("Insert: " + ex.Message);
            }
        }

        /// <summary>
        /// Actualiza el registro en la tabla de CLS_Declaracions.
        /// </summary>
        /// <param name="DeclaracionInfo">Entity object que contiene los valores del registro</param>
        /// <returns>Número de registros actualizados.</returns>
        public int Update(CLS_Declaracion_Info DeclaracionInfo) {
            // Sends the same seventeen fields as Insert, so a property left at its default in the
            // entity overwrites the stored value rather than being skipped.
            try {
                // A null entity throws before any database work; the exception is caught below and
                // rethrown with the "Update: " prefix.
                if (DeclaracionInfo == null) {
                    throw new Exception(@"No se recibió parámetro para agregar.");
                }

                //Creo la lista de campos y valores del book.
                List<CLS_FieldValues> listCamposValores = new List<CLS_FieldValues> {
                    new CLS_FieldValues("RFC", DeclaracionInfo.RFC, ModEnums.FieldType.Alfanumerico),
                    new CLS_FieldValues("RazonSocial", DeclaracionInfo.RazonSocial, ModEnums.FieldType.Alfanumerico),
                    new CLS_FieldValues("TipoDeclaracion", DeclaracionInfo.TipoDeclaracion, ModEnums.FieldType.Alfanumerico),
                    new CLS_FieldValues("TipoComplementaria", DeclaracionInfo.TipoComplementaria, ModEnums.FieldType.Alfanumerico),
                    new CLS_FieldValues("LineaCaptura", DeclaracionInfo.LineaCaptura, ModEnums.FieldType.Alfanumerico),
                    new CLS_FieldValues("Ejercicio", DeclaracionInfo.Ejercicio.ToString(), ModEnums.FieldType.Decimal),
                    new CLS_FieldValues("Periodo", DeclaracionInfo.Periodo, ModEnums.FieldType.Alfanumerico),
                    new CLS_FieldValues("FechaPresentacion", DeclaracionInfo.FechaPresentacion.ToString(), ModEnums.FieldType.Fecha),
                    new CLS_FieldValues("NoOperacion", DeclaracionInfo.NoOperacion.ToString(), ModEnums.FieldType.Decimal),
                    new CLS_FieldValues("Declaracion", DeclaracionInfo.Declaracion, ModEnums.FieldType.Alfanumerico),
                    new CLS_FieldValues("DeclaracionJSON", DeclaracionInfo.DeclaracionJSON, ModEnums.FieldType.Alfanumerico),
                    new CLS_FieldValues("Acuse", DeclaracionInfo.Acuse, ModEnums.FieldType.Alfanumerico),
                    new CLS_FieldValues("Pago", DeclaracionInfo.Pago, ModEnums.FieldType.Alfanumerico),
                    new CLS_FieldValues("SaldoFavor", DeclaracionInfo.SaldoFavor.ToString(), ModEnums.FieldType.Decimal),
                    new CLS_FieldValues("SaldoCargo", DeclaracionInfo.SaldoCargo.ToString(), ModEnums.FieldType.Decimal),
                    new CLS_FieldValues("Observaciones", DeclaracionInfo.Observaciones, ModEnums.FieldType.Alfanumerico),
                    new CLS_FieldValues("OrigenDeclaracion", DeclaracionInfo.OrigenDeclaracion, ModEnums.FieldType.Alfanumerico)
                };

                //Realizo el update
                int result = Functions.UpdateinBook(BookName, listCamposValores, idBook: DeclaracionInfo.Id, connectionString: this.ConnectionString);

                // The row to change is selected by DeclaracionInfo.Id passed as idBook, so the
                // entity must carry the NUM_DOC it was loaded with.
                return result;
            }
            catch (Exception ex) {

                throw new Exception("Update: " + ex.Message);
            }
        }

        /// <summary>
        /// Elimina el registro de acuerdo al identificador proporcionado.
        /// </summary>
        /// <param name="Id">Identificador del registro.</param>
        /// <returns>1 si se eliminó correctamente.</returns>
        public int DeleteLogic(int Id) {
            // Logical delete: the row stays in the table but its NUM_DOC becomes negative, which
            // hides it from every query here that filters NUM_DOC > 0.
            try {
                // Without a resolved header table there is nothing to update, so this throws
                // before building SQL.
                if (String.IsNullOrEmpty(headerTableName)) {
                    throw new Exception("No se encontró el book [BTDeclaraciones]");
                }
                // For Id 15 the row's NUM_DOC becomes -15 and @@RowCount returns 1; calling it
                // again with 15 finds no row and returns 0, and the batch's trailing SELECT is
                // what ExecuteScalar reads.
                string logicDelete = $"UPDATE {headerTableName} SET NUM_DOC = (NUM_DOC * -1) WHERE NUM_DOC = {Id}; SELECT @@RowCount ";

                // Convert.ToInt32 turns the scalar row count into the method result, so 0 means no
                // row had that NUM_DOC.
                int result = Convert.ToInt32(SqlHelper.ExecuteScalar(logicDelete, this.ConnectionString));

                return result;
            }
            catch (Exception ex) {
                throw new Exception(string.Format("DeleteLogic: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Obtiene el entity object del registro solicitado.
        /// </summary>
        /// <param name="Id">Identificador del registro.</param>
        /// <returns>Entidad que contiene los datos de un registro de CLS_Declaracions.</returns>
        public CLS_Declaracion_Info GetEntityObject(int Id) {
            // Looks up a single row by exact NUM_DOC without the NUM_DOC > 0 filter, so a positive
            // Id never matches a soft-deleted row whose number was negated.
            try {
                if (String.IsNullOrEmpty(headerTableName)) {
                    throw new Exception("No se encontró el book [BTDeclaraciones]");
                }

                // Only the first row is used; NUM_DOC is expected to identify one record.
                var dtHeader = SqlHelper.ExecuteDatatable($"Select * FROM {headerTableName} WHERE NUM_DOC = {Id};", this.ConnectionString);

                if (dtHeader != null && dtHeader.Rows.Count > 0) {
                    return GetEntityObject(dtHeader.Rows[0]);
                }
                // Returning null, not throwing, is how callers learn that no row has this Id.
                return null;
            }
            catch (Exception ex) {
                throw new Exception("GetEntityObject: " + ex.Message);
            }
        }

        /// <summary>
        /// Obtiene el entity object del registro solicitado por el numero de operacion de SAT.
        /// </summary>
        /// <param name="NumeroOperacion">Numero de operacion del registro.</param>
        /// <returns>Entidad que contiene los datos de un registro de CLS_Declaracions.</returns>
        public CLS_Declaracion_Info GetEntityObjectByOperationNumber(long NumeroOperacion) {
            // Finds a declaration by its operation number rather than by NUM_DOC, ignoring
            // soft-deleted rows; when several active rows share the number only the first row
            // returned is mapped.
            try {
                if (String.IsNullOrEmpty(headerTableName)) {
                    throw new Exception("No se encontró el book [BTDeclaraciones]");
                }

                // NumeroOperacion is a long, so it is placed in the SQL as a plain number without
                // quotes.
                var dtHeader = SqlHelper.ExecuteDatatable($"SELECT * FROM {headerTableName} WHERE NoOperacion = {NumeroOperacion} AND NUM_DOC > 0;", this.ConnectionString);

                if (dtHeader != null && dtHeader.Rows.Count > 0) {
                    return GetEntityObject(dtHeader.Rows[0]);
                }
                // No active row with that operation number yields null, matching the behavior of
                // GetEntityObject(int).
                return null;
            }
            catch (Exception ex) {
                // Errors from this lookup are reported with the same "GetEntityObject: " prefix as
                // the Id overload.
                throw new Exception("GetEntityObject: " + ex.Message);
            }
        }

        /// <summary>
        /// Obtiene el entity object del registro solicitado.
        /// </summary>
        /// <param name="row">Fila en un DataTable.</param>
        /// <returns>Entidad que contiene los datos de un registro de CLS_Declaracions.</returns>
        public CLS_Declaracion_Info GetEntityObject(DataRow row) {
            // Shared mapper used by every lookup and list method; each column except NumeroControl
            // is read by name, so the row must come from a query that returns all of them, and a
            // DBNull value leaves the entity property at its default.
            try {
                if (row != null) {
                    var DeclaracionInfo = new CLS_Declaracion_Info();

                    // NUM_DOC becomes the entity Id, which Update later passes back as idBook.
                    if (row["NUM_DOC"] != DBNull.Value)
                        DeclaracionInfo.Id = Convert.ToInt32(row["NUM_DOC"]);

                    if (row["RFC"] != DBNull.Value)
                        DeclaracionInfo.RFC = row["RFC"].ToString();

                    if (row["RazonSocial"] != DBNull.Value)
                        DeclaracionInfo.RazonSocial = row["RazonSocial"].ToString();

                    if (row["TipoDeclaracion"] != DBNull.Value)
                        DeclaracionInfo.TipoDeclaracion = row["TipoDeclaracion"].ToString();

                    if (row["TipoComplementaria"] != DBNull.Value)
                        DeclaracionInfo.TipoComplementaria = row["TipoComplementaria"].ToString();

                    if (row["LineaCaptura"] != DBNull.Value)
                        DeclaracionInfo.LineaCaptura = row["LineaCaptura"].ToString();

                    // Ejercicio is sent as a Decimal field on insert and read back here as an int.
                    if (row["Ejercicio"] != DBNull.Value)
                        DeclaracionInfo.Ejercicio = Convert.ToInt32(row["Ejercicio"]);

                    if (row["Periodo"] != DBNull.Value)
                        DeclaracionInfo.Periodo = row["Periodo"].ToString();

                    if (row["FechaPresentacion"] != DBNull.Value)
                        DeclaracionInfo.FechaPresentacion = Convert.ToDateTime(row["FechaPresentacion"]);

                    // NoOperacion is read as Int64 before the obligations step below, which
                    // depends on it being filled.
                    if (row["NoOperacion"] != DBNull.Value)
                        DeclaracionInfo.NoOperacion = Convert.ToInt64(row["NoOperacion"]);

                    if (row["Declaracion"] != DBNull.Value)
                        DeclaracionInfo.Declaracion = row["Declaracion"].ToString();

                    if (row["DeclaracionJSON"] != DBNull.Value)
                        DeclaracionInfo.DeclaracionJSON = row["DeclaracionJSON"].ToString();

                    if (row["Acuse"] != DBNull.Value)
                        DeclaracionInfo.Acuse = row["Acuse"].ToString();

                    if (row["Pago"] != DBNull.Value)
                        DeclaracionInfo.Pago = row["Pago"].ToString();

                    if (row["SaldoFavor"] != DBNull.Value)
                        DeclaracionInfo.SaldoFavor = Convert.ToDecimal(row["SaldoFavor"]);

                    if (row["SaldoCargo"] != DBNull.Value)
                        DeclaracionInfo.SaldoCargo = Convert.ToDecimal(row["SaldoCargo"]);

                    // Obligations are loaded with a separate data access call per mapped row, so a
                    // list of n declarations with operation numbers triggers n extra lookups; a
                    // zero or missing operation number leaves Obligaciones unset.
                    if (DeclaracionInfo.NoOperacion > 0)
                        DeclaracionInfo.Obligaciones = new CLS_DeclaracionObligacion_DAL(ConnectionString).GetEntityObjects(DeclaracionInfo.NoOperacion);

                    // NumeroControl only exists in queries that join the tramites table, so its
                    // presence is checked first; HasTramite becomes true when a joined tramite
                    // supplied a non-empty control number.
                    if (row.Table.Columns.Contains("NumeroControl") && row["NumeroControl"] != DBNull.Value)
                        DeclaracionInfo.HasTramite = !string.IsNullOrEmpty(row["NumeroControl"]?.ToString());

                    if (row["Observaciones"] != DBNull.Value)
                        DeclaracionInfo.Observaciones = row["Observaciones"].ToString();

                    if (row["OrigenDeclaracion"] != DBNull.Value)
                        DeclaracionInfo.OrigenDeclaracion = row["OrigenDeclaracion"].ToString();

                    // Observaciones and OrigenDeclaracion are filled just above, after the
                    // obligations and tramite steps, so the column order of this mapping does not
                    // follow Insert.
                    return DeclaracionInfo;
                }
                else {
                    // A null row is reported as ArgumentNullException, which the catch below turns
                    // into a plain Exception with the "GetEntityObject: " prefix.
                    throw new ArgumentNullException("El Valor del registro especificado está vació.");
                }
            }
            catch (Exception ex) {
                throw new Exception("GetEntityObject: " + ex.Message);
            }
        }

        /// <summary>
        /// Obtener el script para generar el reporte de declaraciones.
        /// </summary>
        /// <returns>Script SQL</returns>
        public string GetDeclaracionesReportScript() {
            // Builds and returns the SQL text for the declarations report without running it;
            // maestraDal is used directly, so this needs a constructor that received a non-empty
            // connection string.
            try {
                //Obtener el book de los detalles.
                var detailTableName = maestraDal.GetHeaderTableName("BTDeclaracionObligaciones");
                // The months table supplies M.NUMEROMES, matched by month name against the
                // declaration's Periodo.
                var mesesTableName = maestraDal.GetHeaderTableName("Meses");

                var sbSelect = new StringBuilder();
                // Header balances are aliased SALDOCARGOTOTAL and SALDOFAVORTOTAL so they stay
                // distinct from the per-obligation SaldoCargo and SaldoFavor columns selected
                // next.
                sbSelect.AppendFormat("SELECT D.{0}, M.NUMEROMES, {1}, {2}, D.{3} SALDOCARGOTOTAL,D.{4} SALDOFAVORTOTAL, \n", "NoOperacion", "Periodo", "Ejercicio", "SaldoCargo", "SaldoFavor");
                sbSelect.AppendFormat("{0} IMPUESTO, O.{1}, O.{2} \n", "Concepto", "SaldoCargo", "SaldoFavor");
                sbSelect.AppendFormat("FROM {0} AS D \n", headerTableName);
                sbSelect.AppendFormat("INNER JOIN {0} AS O \n", detailTableName);
                // The inner join keeps only declarations with at least one obligation row whose
                // Concepto is not null, and yields one result row per such obligation.
                sbSelect.AppendFormat("ON D.{0} = O.{1} AND {2} IS NOT NULL \n", "NoOperacion", "NoOperacion", "Concepto");
                // LEFT JOIN keeps a row even when its Periodo matches no month name; M.NUMEROMES
                // is then null.
                sbSelect.AppendFormat("LEFT JOIN {0} AS M \n", mesesTableName);
                sbSelect.AppendFormat("ON D.{0} = M.NOMBREMES;", "Periodo");

                // The whole text, including resolved table names, is uppercased, so the first line
                // reads "SELECT D.NOOPERACION, M.NUMEROMES, PERIODO, EJERCICIO, ...".
                return sbSelect.ToString().ToUpper();
            }
            catch (Exception ex) {
                throw new Exception("GetDeclaracionesReportScript " + ex.Message);
            }
        }

        /// <summary>
        /// Obtiene un listado de todos los registros de CLS_Declaracions.
        /// </summary>
        /// <returns>Listado de datos.</returns>
        public List<CLS_Declaracion_Info> GetEntityObjects() {
            // Returns every active declaration; callers get null, not an empty list, when the
            // table has no active rows.
            try {
                if (!String.IsNullOrEmpty(headerTableName)) {

                    // NUM_DOC > 0 excludes rows negated by DeleteLogic.
                    var dtHeader = SqlHelper.ExecuteDatatable($"SELECT * FROM {headerTableName} WHERE NUM_DOC > 0;", this.ConnectionString);
                    List<CLS_Declaracion_Info> listCampaniaArribo = null;

                    if (dtHeader != null && dtHeader.Rows.Count > 0) {
                        listCampaniaArribo = new List<CLS_Declaracion_Info>();

                        foreach (DataRow row in dtHeader.Rows) {
                            listCampaniaArribo.Add(GetEntityObject(row));
                        }
                    }
                    // Each row goes through GetEntityObject(DataRow), so this list also triggers
                    // one obligations lookup per row with an operation number.
                    return listCampaniaArribo;
                }
                else {
                    throw new Exception(string.Format("No encontré la tabla de encabezado del book [{0}] ", BookName));
                }

            }
            catch (Exception ex) {
                throw new Exception("GetEntityObjects: " + ex.Message);
            }
        }

        /// <summary>
        /// Obtiene un listado de todos los registros de CLS_Declaracions.
        /// </summary>
        /// <returns>Listado de datos.</returns>
        public List<CLS_Declaracion_Info> GetEntityObjectsByEjercicioPeriodo(int Ejercicio, string Periodo, bool SoloSaldoAFavor) {
            // Filters active declarations by a numeric Ejercicio and a textual Periodo, joining
            // active tramites so each entity's HasTramite can be set from NumeroControl.
            try {
                if (!String.IsNullOrEmpty(headerTableName)) {
                    // The tramites table is resolved on every call, and a missing book stops the
                    // query before any SQL runs.
                    var tramitesTableName = maestraDal.GetHeaderTableName("BTTramiteDevolucionCompensacion");
                    if (String.IsNullOrEmpty(tramitesTableName)) {
                        throw new Exception("No se encontró el book de tramites de devolución.");
                    }

                    var sbSelect = new StringBuilder();
                    sbSelect.AppendFormat("SELECT d.*, t.{0} ", "NumeroControl");
                    sbSelect.AppendFormat("FROM {0} as d ", headerTableName);
                    sbSelect.AppendFormat("LEFT JOIN {0} as t ", tramitesTableName);
                    // Tramite rows are matched by NoDeclaracion against the declaration's
                    // NoOperacion, and only tramites with positive NUM_DOC take part.
                    sbSelect.AppendFormat("on  t.NUM_DOC>0 AND d.{0}=t.{1} ", "NoOperacion", "NoDeclaracion");
                    // Single quotes in Periodo are doubled before it is placed in the quoted
                    // literal, so "O'x" becomes 'O''x'; Ejercicio is an int and is written
                    // unquoted.
                    sbSelect.AppendFormat("WHERE d.NUM_DOC>0 AND d.{0}={1} AND d.{2}='{3}' ", "Ejercicio", Ejercicio, "Periodo", Periodo?.Replace("'", "''"));
                    // With SoloSaldoAFavor the list is limited to positive SaldoFavor and sorted
                    // by that balance descending; otherwise all matches are sorted by
                    // FechaPresentacion ascending.
                    if (SoloSaldoAFavor)
                        sbSelect.AppendFormat("AND d.SaldoFavor > 0 ORDER BY SaldoFavor DESC");
                    else
                        sbSelect.AppendFormat("ORDER BY FechaPresentacion ASC");

                    var dtHeader = SqlHelper.ExecuteDatatable(sbSelect.ToString(), this.ConnectionString);
                    List<CLS_Declaracion_Info> listDeclaracion = null;

                    if (dtHeader != null && dtHeader.Rows.Count > 0) {
                        listDeclaracion = new List<CLS_Declaracion_Info>();

                        foreach (DataRow row in dtHeader.Rows) {
                            listDeclaracion.Add(GetEntityObject(row));
                        }
                    }
                    // An empty result returns null rather than an empty list.
                    return listDeclaracion;
                }
                else {
                    throw new Exception(string.Format("No encontré la tabla de encabezado del book [{0}] ", BookName));
                }

            }
            catch (Exception ex) {
                throw new Exception("GetEntityObjects: " + ex.Message);
            }
        }

        /// <summary>
        /// Obtiene un listado de todos los registros de CLS_Declaracions.
        /// </summary>
        /// <returns>Listado de datos.</returns>
        public List<CLS_Declaracion_Info> GetEntityObjectsByEjercicioPeriodoRangos(List<string> Ejercicio, List<string> Periodo, bool SoloSaldoAFavor) {
            // Ejercicio and Periodo are parallel lists: entry i of each forms one pair, so Periodo
            // must have at least as many items as Ejercicio or the indexer throws.
            try {
                if (!String.IsNullOrEmpty(headerTableName)) {
                    var tramitesTableName = maestraDal.GetHeaderTableName("BTTramiteDevolucionCompensacion");
                    if (String.IsNullOrEmpty(tramitesTableName)) {
                        throw new Exception("No se encontró el book de tramites de devolución.");
                    }

                    var sbSelect = new StringBuilder();
                    sbSelect.AppendFormat("SELECT d.*, t.{0} ", "NumeroControl");
                    sbSelect.AppendFormat("FROM {0} as d ", headerTableName);
                    sbSelect.AppendFormat("LEFT JOIN {0} as t ", tramitesTableName);
                    sbSelect.AppendFormat("ON t.NUM_DOC>0 AND d.{0}=t.{1} ", "NoOperacion", "NoDeclaracion");
                    // The opening parenthesis groups all pairs so the OR terms do not escape the
                    // NUM_DOC > 0 condition.
                    sbSelect.AppendLine($"WHERE d.NUM_DOC > 0 AND (");
                    // Two pairs such as ("X","Enero") and ("Y","Febrero") produce (d.Ejercicio='X'
                    // AND d.Periodo='Enero') OR (d.Ejercicio='Y' AND d.Periodo='Febrero'); unlike
                    // the single-period method, Ejercicio is compared as a quoted string with
                    // doubled quotes.
                    for (int i = 0; i < Ejercicio.Count; i++) {
                        sbSelect.AppendFormat("(d.{0}='{1}' AND d.{2}='{3}') ", "Ejercicio", Ejercicio[i]?.Replace("'", "''"), "Periodo", Periodo[i]?.Replace("'", "''"));
                        // " OR " is added only between pairs, never after the last one.
                        if ((i + 1) < Ejercicio.Count)
                            sbSelect.AppendFormat(" OR ");
                    }
                    // [saldoFavor] is a placeholder placed after the closing parenthesis and
                    // replaced in the next step with either the balance filter and its ordering or
                    // the date ordering.
                    sbSelect.AppendLine(") [saldoFavor];");
                    sbSelect.Replace("[saldoFavor]", SoloSaldoAFavor ? " AND (d.SaldoFavor > 0) ORDER BY SaldoFavor DESC" : "ORDER BY FechaPresentacion ASC");

                    // The statement sent is the whole builder after the Replace, including the
                    // line breaks added by AppendLine.
                    var dtHeader = SqlHelper.ExecuteDatatable(sbSelect.ToString(), this.ConnectionString);
                    List<CLS_Declaracion_Info> listDeclaracion = null;

                    if (dtHeader != null && dtHeader.Rows.Count > 0) {
                        listDeclaracion = new List<CLS_Declaracion_Info>();

                        foreach (DataRow row in dtHeader.Rows) {
                            listDeclaracion.Add(GetEntityObject(row));
                        }
                    }
                    // No matching active rows yields null.
                    return listDeclaracion;
                }
                else {
                    throw new Exception(string.Format("No encontré la tabla de encabezado del book [{0}] ", BookName));
                }

            }
            catch (Exception ex) {
                throw new Exception("GetEntityObjectsByEjercicioPeriodoRangos: " + ex.Message);
            }
        }

        /// <summary>
        /// Obtiene un listado de todos los registros de CLS_Declaracions.
        /// </summary>
        /// <returns>Listado de datos.</returns>
        public List<CLS_Declaracion_Info> GetEntityObjectsByEjercicio(int Ejercicio, bool SoloSaldoAFavor) {
            // Same query shape as the period method but filtered only by the numeric Ejercicio, so
            // every period of that year is returned.
            try {
                if (!String.IsNullOrEmpty(headerTableName)) {
                    var tramitesTableName = maestraDal.GetHeaderTableName("BTTramiteDevolucionCompensacion");
                    if (String.IsNullOrEmpty(tramitesTableName)) {
                        throw new Exception("No se encontró el book de tramites de devolución.");
                    }

                    var sbSelect = new StringBuilder();
                    sbSelect.AppendFormat("SELECT d.*, t.{0} ", "NumeroControl");
                    sbSelect.AppendFormat("FROM {0} as d ", headerTableName);
                    sbSelect.AppendFormat("LEFT JOIN {0} as t ", tramitesTableName);
                    sbSelect.AppendFormat("on t.NUM_DOC>0 AND d.{0}=t.{1} ", "NoOperacion", "NoDeclaracion");
                    // The placeholder sits before the semicolon so the chosen filter and ORDER BY
                    // land at the end of the WHERE clause.
                    sbSelect.AppendFormat("WHERE d.NUM_DOC>0 AND d.{0}={1} [saldoFavor];", "Ejercicio", Ejercicio);
                    // For SoloSaldoAFavor the SQL ends "... d.Ejercicio=N AND d.SaldoFavor > 0
                    // ORDER BY SaldoFavor DESC;", otherwise "... d.Ejercicio=N ORDER BY
                    // FechaPresentacion ASC;".
                    sbSelect.Replace("[saldoFavor]", SoloSaldoAFavor ? "AND d.SaldoFavor > 0 ORDER BY SaldoFavor DESC" : "ORDER BY FechaPresentacion ASC");

                    var dtHeader = SqlHelper.ExecuteDatatable(sbSelect.ToString(), this.ConnectionString);
                    List<CLS_Declaracion_Info> listDeclaracion = null;

                    if (dtHeader != null && dtHeader.Rows.Count > 0) {
                        listDeclaracion = new List<CLS_Declaracion_Info>();

                        foreach (DataRow row in dtHeader.Rows) {
                            listDeclaracion.Add(GetEntityObject(row));
                        }
                    }
                    return listDeclaracion;
                }
                else {
                    throw new Exception(string.Format("No encontré la tabla de encabezado del book [{0}] ", BookName));
                }

            }
            catch (Exception ex) {
                throw new Exception("GetEntityObjects: " + ex.Message);
            }
        }

        /// <summary>
        /// Obtiene un listado de todos los registros de CLS_Declaracions.
        /// </summary>
        /// <returns>Listado de datos.</returns>
        public List<CLS_Declaracion_Info> GetEntityObjectsWithoutTramite() {
            // Returns active declarations with a positive SaldoFavor that have no active tramite
            // linked through NoDeclaracion.
            try {
                if (String.IsNullOrEmpty(headerTableName)) {
                    // Unlike the other list methods, the missing-table check comes first and the
                    // query builds without an else branch, but the thrown message is the same.
                    throw new Exception(string.Format("No encontré la tabla de encabezado del book [{0}] ", BookName));
                }

                var tramitesTableName = maestraDal.GetHeaderTableName("BTTramiteDevolucionCompensacion");
                if (String.IsNullOrEmpty(tramitesTableName)) {
                    throw new Exception("No se encontró el book de tramites de devolución.");
                }

                var sbSelect = new StringBuilder();
                sbSelect.AppendFormat("SELECT d.*, t.{0} ", "NumeroControl");
                sbSelect.AppendFormat("FROM {0} as d ", headerTableName);
                sbSelect.AppendFormat("LEFT JOIN {0} as t ", tramitesTableName);
                sbSelect.AppendFormat("on t.NUM_DOC>0 AND d.{0}=t.{1} ", "NoOperacion", "NoDeclaracion");
                // t.NUM_DOC is null keeps only declarations for which the LEFT JOIN found no
                // active tramite, so NumeroControl is null in every returned row and HasTramite is
                // left at its default.
                sbSelect.AppendFormat("WHERE d.NUM_DOC>0 AND d.{0} > 0 AND t.NUM_DOC is null;", "SaldoFavor");

                var dtHeader = SqlHelper.ExecuteDatatable(sbSelect.ToString(), this.ConnectionString);
                List<CLS_Declaracion_Info> listDeclaracion = null;

                if (dtHeader != null && dtHeader.Rows.Count > 0) {
                    listDeclaracion = new List<CLS_Declaracion_Info>();

                    foreach (DataRow row in dtHeader.Rows) {
                        listDeclaracion.Add(GetEntityObject(row));
                    }
                }
                // Null is returned when every positive-balance declaration already has an active
                // tramite or none exists.
                return listDeclaracion;

            }
            catch (Exception ex) {
                throw new Exception("GetEntityObjects: " + ex.Message);
            }
        }

        /// <summary>
        /// Modifica la longitud de caracteres de la columna para que pueda almacenar una cadena de más de 4000 caracteres.
        /// </summary>
        public bool ChangeContentColumnLength() {
            // Widens the DeclaracionJSON column from NVARCHAR(4000) to NVARCHAR(MAX); returns
            // false when the header table was not resolved and true after checking every column in
            // the list.
            try {
                if (!String.IsNullOrEmpty(headerTableName)) {
                    // Only the columns in this list are checked; adding a name here applies the
                    // same length test and alteration to it.
                    var colUpdate = new List<string> { "DeclaracionJSON" };
                    // [COLUMN] is a placeholder swapped for each column name in the loop, matched
                    // against the header table name in INFORMATION_SCHEMA.COLUMNS.
                    var querySQL = "SELECT CHARACTER_MAXIMUM_LENGTH as Caracteres FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = '" + headerTableName + "' AND COLUMN_NAME = '[COLUMN]';";
                    var updateSQL = "ALTER TABLE " + headerTableName + " ALTER COLUMN [COLUMN] NVARCHAR(MAX);";

                    foreach (var column in colUpdate) {
                        // A null scalar, as when the column is not found, becomes "0" and converts
                        // to 0, so nothing is altered.
                        int result = Convert.ToInt32(SqlHelper.ExecuteScalar(querySQL.Replace("[COLUMN]", column), this.ConnectionString) ?? "0");
                        // Only exactly 4000 triggers the change; SQL Server reports NVARCHAR(MAX)
                        // as -1, so once the column has been widened later calls find -1 and skip
                        // the ALTER, and other lengths such as 2000 are left alone.
                        if (result == 4000) {
                            SqlHelper.ExecuteNonQuery(updateSQL.Replace("[COLUMN]", column), this.ConnectionString);
                        }
                    }
                    return true;
                }
                else {
                    return false;
                }
            }
            catch (Exception ex) {
                // Failures from the schema query or the ALTER are rethrown with this method's
                // prefix and only the original message.
                throw new Exception("ChangeContentColumnLenght: " + ex.Message);
            }
        }
    }
}
