/*
 * Reads and writes records of the BTTramiteDevolucionCompensacion book, each made of a header row
 * plus child rows that carry only EstatusAnterior, and builds a report query over that book. The
 * constructors look up the book's header and detail table names once through CLS_MAESTRA. Inserts
 * and updates hand field lists to Functions.InsertinBook and UpdateinBook, while deletes and reads
 * run SQL text through SqlHelper against the stored names. A header counts as live while its
 * NUM_DOC is positive: DeleteLogic negates it, and most read queries filter on NUM_DOC > 0. Every
 * single-record and list read maps its rows through GetEntityObject(DataRow) and
 * GetEntityObjectDetails, and each public method rethrows any failure as a plain Exception
 * prefixed with a label.
 */
using NASA.CONSOFT.CoreFoundation.Common.DataLayer;
using NASA.CONSOFT.CoreFoundation.eBOOK.DataLayer;
using NASA.CONSOFT.CoreFoundation.eBOOK.DataLayer.ModEnums;
using NASA.PROCNASA.DataAccess;
using NASA.PROCNASA.GLOBAL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using BuzonTributarioCore.EntityObjects;

namespace BuzonTributarioCore.DataLayer
{
    /// <summary>
    /// Holds the connection string, the shared CLS_MAESTRA helper and the two table names. An
    /// instance built with an empty connection string leaves all of these null. The read methods
    /// that check headerTableName then throw their "book not found" message, and
    /// GetTramiteReportScript fails on the null maestraDal with a wrapped exception.
    /// </summary>
    public class CLS_TramiteDevolucionCompensacion_DAL
    {
        /// <summary>
        /// Kept after construction because GetEntityObjectsByEjercicio,
        /// GetEntityObjectsByEjerciciPeriodoRangos and GetTramiteReportScript look up other books'
        /// table names (BTDeclaraciones, Meses) through it on each call.
        /// </summary>
        CLS_MAESTRA maestraDal;

        #region "Propiedades"

        /// <summary>
        /// Nombre del book
        /// </summary>
        public const string BookName = "BTTramiteDevolucionCompensacion";

        /// <summary>
        /// obtiene la cadena de conexión
        /// </summary>
        public string ConnectionString { get; set; }

        /// <summary>
        /// obriene el nombre de la tabla de encabezado
        /// </summary>
        private readonly string headerTableName;

        /// <summary>
        /// obtiene el nombren de la tabla de detalle
        /// </summary>
        private readonly string detailTableName;

        #endregion

        #region "Constructores"

        /// <summary>
        /// Inicializa una nueva instancia de la clase <see cref="CLS_TramiteDevolucionCompensacion_DAL"/> 
        ///     usando el  <see cref="SystemConnectionString"/> del config.
        /// </summary>
        public CLS_TramiteDevolucionCompensacion_DAL()
        {
            // A null or empty configured connection string skips all setup, so construction runs
            // no lookup at all and the instance keeps null names.
            if (!string.IsNullOrEmpty(CONFIG.SystemConnectionString))
            {
                ConnectionString = CONFIG.SystemConnectionString;
                // The helper gets the same connection string, so the table-name lookups read the
                // same database that the later queries run against.
                maestraDal = new CLS_MAESTRA { ConnectionString = ConnectionString };
                // Both names are looked up once here and reused by every SQL-text query in this
                // class. They are readonly, so a change to the book's tables only shows up in a
                // new instance.
                headerTableName = maestraDal.GetHeaderTableName(BookName);
                detailTableName = maestraDal.GetDetailTableName(BookName);
            }
        }

        /// <summary>
        /// Inicializa una nueva instancia de la clase  <see cref="CLS_TramiteDevolucionCompensacion_DAL"/>
        /// </summary>
        /// <param name="connectionString">La cadena de conexión.</param>
        public CLS_TramiteDevolucionCompensacion_DAL(string connectionString)
        {
            // Same setup as the parameterless constructor, but it uses the caller's connection
            // string instead of CONFIG.SystemConnectionString.
            if (!string.IsNullOrEmpty(connectionString))
            {
                ConnectionString = connectionString;
                maestraDal = new CLS_MAESTRA { ConnectionString = ConnectionString };
                headerTableName = maestraDal.GetHeaderTableName(BookName);
                detailTableName = maestraDal.GetDetailTableName(BookName);
            }
        }

        #endregion

        #region "Metodos"

        /// <summary>
        /// Agregar un nuevo elemento
        /// </summary>
        /// <param name="TramiteDevolucionCompensacionInfo"></param>
        /// <returns></returns>
        public int Insert(CLS_TramiteDevolucionCompensacion_Info TramiteDevolucionCompensacionInfo)
        {
            try
            {
                // A null argument skips to the throw below, which the catch wraps again, so the
                // caller sees "Insert: No se recibió parámetro para agregar."
                if (TramiteDevolucionCompensacionInfo != null)
                {
                    // Header fields passed to the book layer. Ejercicio, MontoDevolver and
                    // FechaPresentacion are turned into text with ToString, which formats by the
                    // current culture, before being tagged with their FieldType.
                    List<CLS_FieldValues> listFieldValues = new List<CLS_FieldValues>
                    {
                        new CLS_FieldValues("NumeroControl", TramiteDevolucionCompensacionInfo.NumeroControl,
                            FieldType.C),
                        new CLS_FieldValues("TipoSolicitud", TramiteDevolucionCompensacionInfo.TipoSolicitud,
                            FieldType.C),
                        new CLS_FieldValues("Estatus", TramiteDevolucionCompensacionInfo.Estatus, FieldType.C),
                        new CLS_FieldValues("TipoTramite", TramiteDevolucionCompensacionInfo.TipoTramite, FieldType.C),
                        new CLS_FieldValues("Impuesto", TramiteDevolucionCompensacionInfo.Impuesto, FieldType.C),
                        new CLS_FieldValues("Concepto", TramiteDevolucionCompensacionInfo.Concepto, FieldType.C),
                        new CLS_FieldValues("Ejercicio", TramiteDevolucionCompensacionInfo.Ejercicio.ToString(),
                            FieldType.N),
                        new CLS_FieldValues("Periodo", TramiteDevolucionCompensacionInfo.Periodo, FieldType.C),
                        new CLS_FieldValues("FechaPresentacion",
                            TramiteDevolucionCompensacionInfo.FechaPresentacion.ToString(), FieldType.F),
                        new CLS_FieldValues("MontoDevolver", TramiteDevolucionCompensacionInfo.MontoDevolver.ToString(),
                            FieldType.N),
                        new CLS_FieldValues("Observaciones", TramiteDevolucionCompensacionInfo.Observaciones,
                            FieldType.C),
                        new CLS_FieldValues("Acuse", TramiteDevolucionCompensacionInfo.Acuse, FieldType.C),
                        new CLS_FieldValues("NoDeclaracion", TramiteDevolucionCompensacionInfo.NoDeclaracion,
                            FieldType.C),
                        new CLS_FieldValues("AcuseRecibo", TramiteDevolucionCompensacionInfo.AcuseRecibo, FieldType.C)
                    };

                    #region "valida datos del pago"
                    // MontoPagado is added only when Estatus equals "Pagada" exactly, an ordinal,
                    // case-sensitive match. Any other status, including "pagada", stores no paid
                    // amount from this call. FechaPago is never part of the insert.
                    if (TramiteDevolucionCompensacionInfo.Estatus == "Pagada")
                    {
                        listFieldValues.Add(new CLS_FieldValues("MontoPagado",
                             TramiteDevolucionCompensacionInfo.MontoPagado.ToString(), FieldType.N));
                    }

                    #endregion

                    // Each detail becomes its own one-field list, so three Detalles produce three
                    // inner lists, each holding one EstatusAnterior value.
                    List<List<CLS_FieldValues>> DetailList = new List<List<CLS_FieldValues>>();

                    if (TramiteDevolucionCompensacionInfo.Detalles != null)
                    {
                        foreach (CLS_TramiteDevolucionCompensacionDET_Info detail in TramiteDevolucionCompensacionInfo.Detalles)
                        {

                            List<CLS_FieldValues> detailFields = new List<CLS_FieldValues>
                            {
                             new CLS_FieldValues("EstatusAnterior", detail.EstatusAnterior.ToString(), FieldType.I),
                            };

                            DetailList.Add(detailFields);
                        }
                    }
                    else {
                        // A null Detalles is passed on as a null detail list, while an empty
                        // Detalles passes an empty list, so InsertinBook receives two different
                        // inputs for these cases.
                        DetailList = null;
                    }

                    // Returns the integer that InsertinBook reports, with no further handling
                    // here.
                    return Functions.InsertinBook(BookName, listFieldValues, DetailList, ConnectionString);
                }

                throw new Exception("No se recibió parámetro para agregar.");
            }
            catch (Exception exception)
            {
                throw new Exception("Insert: " + exception.Message);
            }
        }

        /// <summary>
        /// Actualiza la fecha de pago, el monto pagado y el estatus
        /// </summary>
        /// <param name="TramiteDevolucionCompensacionInfo">La información del pago.</param>
        /// <returns>Número de registros actualizados.</returns>
        public int UpdateFechaPagoAndMontoPagado(CLS_TramiteDevolucionCompensacion_Info TramiteDevolucionCompensacionInfo)
        {
            try
            {
                // Unlike Update, this method has no null check, so a null argument raises a
                // NullReferenceException that the catch wraps. MontoPagado is written here
                // whatever Estatus holds, unlike the "Pagada" rule in Insert and Update.
                List<CLS_FieldValues> fieldValues = new List<CLS_FieldValues>
                {
                        new CLS_FieldValues("FechaPago",  TramiteDevolucionCompensacionInfo.FechaPago.ToString(), FieldType.F),
                        new CLS_FieldValues("MontoPagado",  TramiteDevolucionCompensacionInfo.MontoPagado.ToString(), FieldType.N),
                        new CLS_FieldValues("Estatus",  TramiteDevolucionCompensacionInfo.Estatus, FieldType.C)
                };

                // The record is chosen by Info.Id, and null is passed for the detail list, so only
                // these three header fields are sent.
                return Functions.UpdateinBook(BookName, fieldValues, null, TramiteDevolucionCompensacionInfo.Id, ConnectionString);
            }
            catch (Exception exception)
            {
                throw new Exception("Insert: " + exception.Message);
            }
        }

        /// <summary>
        /// Actualiza la informacion de un CLS_TramiteDevolucionCompensacion_Info
        /// </summary>
        /// <param name="TramiteDevolucionCompensacionInfo"></param>
        /// <returns></returns>
        public int Update(CLS_TramiteDevolucionCompensacion_Info TramiteDevolucionCompensacionInfo)
        {
            try
            {
                // A null argument leads to the throw below, which the catch wraps with the
                // "Update: " prefix.
                if (TramiteDevolucionCompensacionInfo != null)
                {
                    // Same header fields as Insert. FechaPago is left out, so a general update
                    // never sends the payment date; only UpdateFechaPagoAndMontoPagado writes it.
                    List<CLS_FieldValues> ListFiledValue = new List<CLS_FieldValues>
                    {
                        new CLS_FieldValues("NumeroControl", TramiteDevolucionCompensacionInfo.NumeroControl, FieldType.C),
                        new CLS_FieldValues("TipoSolicitud", TramiteDevolucionCompensacionInfo.TipoSolicitud, FieldType.C),
                        new CLS_FieldValues("Estatus", TramiteDevolucionCompensacionInfo.Estatus, FieldType.C),
                        new CLS_FieldValues("TipoTramite", TramiteDevolucionCompensacionInfo.TipoTramite, FieldType.C),
                        new CLS_FieldValues("Impuesto", TramiteDevolucionCompensacionInfo.Impuesto, FieldType.C),
                        new CLS_FieldValues("Concepto", TramiteDevolucionCompensacionInfo.Concepto, FieldType.C),
                        new CLS_FieldValues("Ejercicio", TramiteDevolucionCompensacionInfo.Ejercicio.ToString(), FieldType.N),
                        new CLS_FieldValues("Periodo", TramiteDevolucionCompensacionInfo.Periodo, FieldType.C),
                            new CLS_FieldValues("FechaPresentacion",
                            TramiteDevolucionCompensacionInfo.FechaPresentacion.ToString(), FieldType.F),
                        new CLS_FieldValues("MontoDevolver", TramiteDevolucionCompensacionInfo.MontoDevolver.ToString(), FieldType.N),
                        new CLS_FieldValues("Observaciones", TramiteDevolucionCompensacionInfo.Observaciones, FieldType.C),
                        new CLS_FieldValues("Acuse", TramiteDevolucionCompensacionInfo.Acuse, FieldType.C),
                        new CLS_FieldValues("NoDeclaracion", TramiteDevolucionCompensacionInfo.NoDeclaracion, FieldType.C),
                        new CLS_FieldValues("AcuseRecibo", TramiteDevolucionCompensacionInfo.AcuseRecibo, FieldType.C)
                    };

                    #region "valida datos del pago"
                    // Same rule as Insert: unless Estatus is exactly "Pagada", this update sends
                    // no MontoPagado.
                    if (TramiteDevolucionCompensacionInfo.Estatus == "Pagada")
                    {
                        ListFiledValue.Add(new CLS_FieldValues("MontoPagado",
                             TramiteDevolucionCompensacionInfo.MontoPagado.ToString(), FieldType.N));
                    }

                    #endregion

                    // Each detail again becomes a one-field list holding EstatusAnterior, built
                    // the same way as in Insert.
                    List<List<CLS_FieldValues>> DetailList = new List<List<CLS_FieldValues>>();

                    if (TramiteDevolucionCompensacionInfo.Detalles != null)
                    {
                        foreach (CLS_TramiteDevolucionCompensacionDET_Info detail in TramiteDevolucionCompensacionInfo.Detalles)
                        {

                            List<CLS_FieldValues> detailFields = new List<CLS_FieldValues>
                            {
                             new CLS_FieldValues("EstatusAnterior", detail.EstatusAnterior.ToString(), FieldType.I),
                            };

                            DetailList.Add(detailFields);
                        }
                    }
                    else
                    {
                        // As in Insert, null Detalles sends a null detail list and an empty
                        // Detalles sends an empty one.
                        DetailList = null;
                    }

                    // The target record is found only by Info.Id, which the read methods fill from
                    // NUM_DOC. An Id of 0 on an object that was never loaded is passed through
                    // unchanged.
                    return Functions.UpdateinBook(BookName, ListFiledValue, DetailList, TramiteDevolucionCompensacionInfo.Id,
                        ConnectionString);
                }
                throw new Exception("No se recibió parámetro para agregar.");
            }
            catch (Exception exception)
            {
                throw new Exception("Update: " + exception.Message);
            }
        }

        /// <summary>
        /// Elimina logicamente la información del book CLS_TramiteDevolucionCompensacion_Info.
        /// </summary>
        /// <param name="Id">Entidad que deseas eliminar.</param>
        /// <returns>Registro afectado.</returns>
        public int DeleteLogic(int Id)
        {
            try
            {
                // Negating NUM_DOC hides the header from every query that filters NUM_DOC > 0 but
                // keeps the row: Id 15 becomes -15. A second call with 15 matches nothing and
                // returns 0, while a call with -15 matches the hidden row and turns it back into
                // 15. Detail rows are not touched by this statement.
                var script = string.Format("UPDATE {0} SET NUM_DOC = (NUM_DOC * -1) WHERE NUM_DOC = {1}; SELECT @@RowCount ",
                headerTableName, Id);

                // SELECT @@RowCount returns the number of rows the UPDATE changed as the scalar
                // result, and Convert turns that into the int returned to the caller.
                return Convert.ToInt32(SqlHelper.ExecuteScalar(script, ConnectionString));
            }
            catch (Exception exception)
            {
                throw new Exception(string.Format("DeleteLogic: {0}", exception.Message));
            }
        }

        /// <summary>
        /// Obtiene una CLS_TramiteDevolucionCompensacion_Info.
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public CLS_TramiteDevolucionCompensacion_Info GetEntityObject(int Id)
        {
            try
            {
                // With no header table name, for example after construction with an empty
                // connection string, the method throws instead of querying.
                if (!string.IsNullOrEmpty(headerTableName))
                {
                    // The header is matched by NUM_DOC alone, with no NUM_DOC > 0 filter. Because
                    // deletion negates NUM_DOC, GetEntityObject(15) after DeleteLogic(15) finds no
                    // row and returns null.
                    string sqlStatement = string.Format("Select * FROM {0} " +
                                      "WHERE NUM_DOC = {1};", headerTableName, Id);

                    //Consulto la tabla de encabezado
                    DataTable dt_header = SqlHelper.ExecuteDatatable(sqlStatement, ConnectionString);

                    if (dt_header != null && dt_header.Rows.Count > 0)
                    {
                        // Only the first header row returned is mapped.
                        CLS_TramiteDevolucionCompensacion_Info TramiteDevolucionCompensacionEntity = GetEntityObject(dt_header.Rows[0]);

                        //Consulto la tabla de Detalle
                        sqlStatement = string.Format("Select * FROM {0} " +
                            "WHERE NUM_DOC > 0 AND CVE_ENC = {1};", detailTableName, Id);

                        // Detail rows point to their header through CVE_ENC, which holds the
                        // header's NUM_DOC. Detail rows whose own NUM_DOC is not positive are left
                        // out.
                        DataTable dt_det = SqlHelper.ExecuteDatatable(sqlStatement, ConnectionString);

                        // When no live detail rows exist, Detalles is not assigned and keeps
                        // whatever default the entity gives it.
                        if (dt_det != null && dt_det.Rows.Count > 0)
                        {


                            List<CLS_TramiteDevolucionCompensacionDET_Info> Detalles = new List<CLS_TramiteDevolucionCompensacionDET_Info>();

                            foreach (DataRow row in dt_det.Rows)
                                Detalles.Add(GetEntityObjectDetails(row));

                            TramiteDevolucionCompensacionEntity.Detalles = Detalles;
                        }

                        return TramiteDevolucionCompensacionEntity;
                    }
                    else
                    {
                        // Null, not an exception, tells the caller that no header row has this
                        // NUM_DOC.
                        return null;
                    }
                }

                throw new Exception("No se encontró el book [BTTramiteDevolucionCompensacion]");
            }
            catch (Exception exception)
            {
                throw new Exception("GetEntityObject: " + exception.Message);
            }
        }

        /// <summary>
        /// Obtiene una CLS_TramiteDevolucionCompensacion_Info.
        /// </summary>
        /// <param name="NumeroControl"></param>
        /// <returns></returns>
        public CLS_TramiteDevolucionCompensacion_Info GetEntityObject(string NumeroControl)
        {
            try
            {
                if (!string.IsNullOrEmpty(headerTableName))
                {
                    // A null control number is searched as the empty string. Each single quote is
                    // doubled so the value stays inside the quoted SQL literal, for example AB'12
                    // becomes AB''12.
                    string numeroControlSql = (NumeroControl ?? string.Empty).Replace("'", "''");

                    //Consulto la tabla de encabezado
                    string sqlStatement = "SELECT * FROM " + headerTableName + " WHERE NumeroControl = '" + numeroControlSql + "' AND NUM_DOC > 0;";
                    // Only live headers (NUM_DOC > 0) match here, unlike the Id overload, which
                    // also finds negated rows.
                    DataTable dt_header = SqlHelper.ExecuteDatatable(sqlStatement, ConnectionString);

                    if (dt_header != null && dt_header.Rows.Count > 0)
                    {
                        // The first live header with this control number becomes the returned
                        // entity.
                        CLS_TramiteDevolucionCompensacion_Info TramiteDevolucionCompensacionEntity = GetEntityObject(dt_header.Rows[0]);

                        //Consulto la tabla de Detalle
                        sqlStatement = "Select D.* FROM " + headerTableName + " E " +
                                      "INNER JOIN " + detailTableName + " D ON E.NUM_DOC = D.CVE_ENC " +
                                      "WHERE E.NUM_DOC > 0 AND E.NumeroControl  = '" + numeroControlSql + "' ";

                        // The detail query joins on the control number rather than on the mapped
                        // header's NUM_DOC. If several live headers share a NumeroControl, the
                        // detail rows of all of them are collected onto the first header. Detail
                        // rows are not filtered on their own NUM_DOC here.
                        DataTable dt_det = SqlHelper.ExecuteDatatable(sqlStatement, ConnectionString);

                        if (dt_det != null && dt_det.Rows.Count > 0)
                        {
                            List<CLS_TramiteDevolucionCompensacionDET_Info> Detalles = new List<CLS_TramiteDevolucionCompensacionDET_Info>();

                            foreach (DataRow row in dt_det.Rows)
                                Detalles.Add(GetEntityObjectDetails(row));

                            TramiteDevolucionCompensacionEntity.Detalles = Detalles;
                        }

                        return TramiteDevolucionCompensacionEntity;
                    }
                    else
                    {
                        // Null means no live header carries this control number.
                        return null;
                    }


                }

                throw new Exception("No se encontró el book [BTTramiteDevolucionCompensacion]");
            }
            catch (Exception exception)
            {
                throw new Exception("GetTramiteId: " + exception.Message);
            }
        }

        /// <summary>
        /// Obtiene una CLS_TramiteDevolucionCompensacion_Info.
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public CLS_TramiteDevolucionCompensacion_Info GetEntityObject(DataRow row)
        {
            try
            {
                // Every column read below except FechaDeclaracion must exist in row.Table, or the
                // DataRow indexer throws an ArgumentException that comes back wrapped. A column
                // holding DBNull leaves the matching property at its default.
                if (row != null)
                {
                    CLS_TramiteDevolucionCompensacion_Info TramiteDevolucionCompensacionInfo = new CLS_TramiteDevolucionCompensacion_Info();

                    if (row["NUM_DOC"] != DBNull.Value)
                    {
                        TramiteDevolucionCompensacionInfo.Id = Convert.ToInt32(row["NUM_DOC"]);
                    }
                    if (row["NumeroControl"] != DBNull.Value)
                    {
                        TramiteDevolucionCompensacionInfo.NumeroControl = row["NumeroControl"].ToString();
                    }
                    if (row["TipoSolicitud"] != DBNull.Value)
                    {
                        TramiteDevolucionCompensacionInfo.TipoSolicitud = row["TipoSolicitud"].ToString();
                    }
                    if (row["Estatus"] != DBNull.Value)
                    {
                        TramiteDevolucionCompensacionInfo.Estatus = row["Estatus"].ToString();
                    }
                    if (row["TipoTramite"] != DBNull.Value)
                    {
                        TramiteDevolucionCompensacionInfo.TipoTramite = row["TipoTramite"].ToString();
                    }

                    if (row["Impuesto"] != DBNull.Value)
                    {
                        TramiteDevolucionCompensacionInfo.Impuesto = row["Impuesto"].ToString();
                    }
                    if (row["Concepto"] != DBNull.Value)
                    {
                        TramiteDevolucionCompensacionInfo.Concepto = row["Concepto"].ToString();
                    }
                    if (row["Ejercicio"] != DBNull.Value)
                    {
                        // Ejercicio goes through Convert.ToInt32, so a stored value that is not
                        // numeric fails the whole mapping.
                        TramiteDevolucionCompensacionInfo.Ejercicio = Convert.ToInt32(row["Ejercicio"]);
                    }
                    if (row["Periodo"] != DBNull.Value)
                    {
                        TramiteDevolucionCompensacionInfo.Periodo = row["Periodo"].ToString();
                    }
                    if (row["FechaPresentacion"] != DBNull.Value)
                    {
                        TramiteDevolucionCompensacionInfo.FechaPresentacion = Convert.ToDateTime(row["FechaPresentacion"]);
                    }
                    if (row["MontoDevolver"] != DBNull.Value)
                    {
                        TramiteDevolucionCompensacionInfo.MontoDevolver = Convert.ToDouble(row["MontoDevolver"]);
                    }
                    if (row["FechaPago"] != DBNull.Value)
                    {
                        TramiteDevolucionCompensacionInfo.FechaPago = Convert.ToDateTime(row["FechaPago"]);
                    }
                    if (row["MontoPagado"] != DBNull.Value)
                    {
                        TramiteDevolucionCompensacionInfo.MontoPagado = Convert.ToDouble(row["MontoPagado"]);
                    }
                    // FechaDeclaracion exists only in rows from the declaration-join queries
                    // (GetEntityObjectsByEjercicio and the Rangos variant). Its presence is
                    // checked before indexing, so plain header rows skip it and leave the property
                    // unset.
                    if (row.Table.Columns.Contains("FechaDeclaracion") && row["FechaDeclaracion"] != DBNull.Value)
                    {
                        TramiteDevolucionCompensacionInfo.FechaDeclaracion = Convert.ToDateTime(row["FechaDeclaracion"]);

                    }
                    if (row["Observaciones"] != DBNull.Value)
                    {
                        TramiteDevolucionCompensacionInfo.Observaciones = row["Observaciones"].ToString();
                    }
                    if (row["Acuse"] != DBNull.Value)
                    {
                        TramiteDevolucionCompensacionInfo.Acuse = row["Acuse"].ToString();
                    }
                    if (row["NoDeclaracion"] != DBNull.Value)
                    {
                        TramiteDevolucionCompensacionInfo.NoDeclaracion = row["NoDeclaracion"].ToString();
                    }
                    if (row["AcuseRecibo"] != DBNull.Value)
                    {
                        TramiteDevolucionCompensacionInfo.AcuseRecibo = row["AcuseRecibo"].ToString();
                    }
                    return TramiteDevolucionCompensacionInfo;
                }
                // A null row ends in an exception that the catch turns into a plain Exception
                // prefixed "GetEntityObject: ".
                throw new ArgumentNullException("El Valor del registro especificado está vació.");
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObject: " + ex.Message);
            }
        }

        /// <summary>
        /// Obtiene una CLS_TramiteDevolucionCompensacionDET_Info.
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public CLS_TramiteDevolucionCompensacionDET_Info GetEntityObjectDetails(DataRow row)
        {
            try
            {
                if (row != null)
                {
                    CLS_TramiteDevolucionCompensacionDET_Info TramiteDevolucionCompensacionDETInfo = new CLS_TramiteDevolucionCompensacionDET_Info();

                    // A detail row needs the NUM_DOC and EstatusAnterior columns; any other detail
                    // column is ignored, and a DBNull value leaves the property at its default.
                    if (row["NUM_DOC"] != DBNull.Value) TramiteDevolucionCompensacionDETInfo.Id = Convert.ToInt32(row["NUM_DOC"]);

                    if (row["EstatusAnterior"] != DBNull.Value) TramiteDevolucionCompensacionDETInfo.EstatusAnterior = Convert.ToInt32(row["EstatusAnterior"]);

                    return TramiteDevolucionCompensacionDETInfo;
                }

                throw new ArgumentNullException("El Valor del registro especificado está vació.");
            }
            catch (Exception ex)
            {
                throw new Exception("CLS_TramiteDevolucionCompensacion_Info: " + ex.Message);
            }
        }

        /// <summary>
        /// Obtiene todos los CLS_TramiteDevolucionCompensacion_Info
        /// </summary>
        /// <returns></returns>
        public List<CLS_TramiteDevolucionCompensacion_Info> GetEntityObjects()
        {
            try
            {
                if (string.IsNullOrEmpty(headerTableName))
                {
                    throw new Exception(string.Format("No encontré la tabla de encabezado del book [{0}] ", BookName));
                }

                // Lists every live header without loading detail rows, so Detalles stays unset on
                // each entity.
                string sqlStatement = string.Format("SELECT * FROM {0} WHERE NUM_DOC > 0;", headerTableName);
                DataTable dt = SqlHelper.ExecuteDatatable(sqlStatement, ConnectionString);

                // Null rather than an empty list is returned when the query finds no rows, so
                // callers must check for null before looping.
                List<CLS_TramiteDevolucionCompensacion_Info> TramiteDevolucionCompensacionFiscalInfoList = null;

                if (dt != null && dt.Rows.Count > 0)
                {
                    TramiteDevolucionCompensacionFiscalInfoList =
                        new List<CLS_TramiteDevolucionCompensacion_Info>();
                    foreach (DataRow row in dt.Rows)
                    {
                        TramiteDevolucionCompensacionFiscalInfoList.Add(GetEntityObject(row));
                    }
                }
                return TramiteDevolucionCompensacionFiscalInfoList;
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObjects: " + ex.Message);
            }
        }

        /// <summary>
        /// Obtiene todos los CLS_TramiteDevolucionCompensacion_Info con status requerida
        /// </summary>
        /// <returns></returns>
        public List<CLS_TramiteDevolucionCompensacion_Info> GetEntityObjectsWithStatusRequired()
        {
            try
            {
                if (string.IsNullOrEmpty(headerTableName))
                {
                    throw new Exception(string.Format("No encontré la tabla de encabezado del book [{0}] ", BookName));
                }

                // Status is matched against the literal 'Requerida'. As in GetEntityObjects,
                // detail rows are not loaded and an empty result gives null.
                string sqlStatement = "SELECT * FROM " + headerTableName + " WHERE NUM_DOC > 0 AND Estatus='Requerida';";
                DataTable dt = SqlHelper.ExecuteDatatable(sqlStatement, ConnectionString);

                List<CLS_TramiteDevolucionCompensacion_Info> TramiteDevolucionCompensacionFiscalInfoList = null;

                if (dt != null && dt.Rows.Count > 0)
                {
                    TramiteDevolucionCompensacionFiscalInfoList =
                        new List<CLS_TramiteDevolucionCompensacion_Info>();
                    foreach (DataRow row in dt.Rows)
                    {
                        TramiteDevolucionCompensacionFiscalInfoList.Add(GetEntityObject(row));
                    }
                }
                return TramiteDevolucionCompensacionFiscalInfoList;
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObjects: " + ex.Message);
            }
        }

        /// <summary>
        /// Obtiene todos los CLS_TramiteDevolucionCompensacion_Info por ejercicio
        /// </summary>
        /// <returns></returns>
        public List<CLS_TramiteDevolucionCompensacion_Info> GetEntityObjectsByEjercicio(int Ejercicio)
        {
            try
            {
                if (!string.IsNullOrEmpty(headerTableName))
                {
                    // The declarations book is looked up on each call through maestraDal. A
                    // missing table name stops the method before any SQL runs.
                    var declaracionesHeaderTableName = maestraDal.GetHeaderTableName("BTDeclaraciones");
                    if (string.IsNullOrEmpty(declaracionesHeaderTableName))
                    {
                        throw new Exception("No se encontró el book de declaraciones.");
                    }
                    var sqlStatement = new StringBuilder();
                    // For Ejercicio 2020 the finished text reads: SELECT t.*, d.FechaPresentacion
                    // FechaDeclaracion FROM <header> as t LEFT JOIN <declaraciones> as d on
                    // d.NUM_DOC > 0 and d.NoOperacion = t.NoDeclaracion WHERE t.NUM_DOC > 0 AND
                    // t.Ejercicio = 2020; The FechaDeclaracion alias is the column
                    // GetEntityObject(DataRow) looks for.
                    sqlStatement.AppendFormat(
                        "SELECT t.*, d.{0} FechaDeclaracion ",
                        "FechaPresentacion");
                    sqlStatement.AppendFormat(
                        "FROM {0} as t ",
                        this.headerTableName);
                    sqlStatement.AppendFormat(
                        "LEFT JOIN {0} as d ",
                        declaracionesHeaderTableName);
                    // The d.NUM_DOC > 0 test sits in the ON clause, not in WHERE. A request with
                    // no live matching declaration therefore still appears, with FechaDeclaracion
                    // null. A request that matches two live declarations appears twice.
                    sqlStatement.AppendFormat(
                        "on d.NUM_DOC > 0 and d.{0} = t.{1} ",
                        "NoOperacion",
                        "NoDeclaracion");
                    // The integer Ejercicio is written straight into the statement as a number,
                    // not as a quoted string.
                    sqlStatement.AppendFormat(
                        "WHERE t.NUM_DOC > 0 AND t.{0} = {1}; ", 
                        "Ejercicio", 
                        Ejercicio);

                    DataTable dt = SqlHelper.ExecuteDatatable(sqlStatement.ToString(), ConnectionString);

                    // As with the other list reads, an empty result returns null rather than an
                    // empty list.
                    List<CLS_TramiteDevolucionCompensacion_Info> TramiteDevolucionCompensacionFiscalInfoList = null;

                    if (dt != null && dt.Rows.Count > 0)
                    {
                        TramiteDevolucionCompensacionFiscalInfoList =
                            new List<CLS_TramiteDevolucionCompensacion_Info>();
                        foreach (DataRow row in dt.Rows)
                        {
                            TramiteDevolucionCompensacionFiscalInfoList.Add(GetEntityObject(row));
                        }
                    }
                    return TramiteDevolucionCompensacionFiscalInfoList;

                }

                throw new Exception(string.Format("No encontré la tabla de encabezado del book [{0}] ", BookName));
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObjectsByEjercicio: " + ex.Message);
            }
        }

        /// <summary>
        /// Obtiene todos los CLS_TramiteDevolucionCompensacion_Info por ejercicio y periodo
        /// </summary>
        /// <param name="Ejercicio">Los ejercicios.</param>
        /// <param name="Periodo">Los periodos de cada ejercicio.</param>
        /// <returns>Lista de entidades</returns>
        public List<CLS_TramiteDevolucionCompensacion_Info> GetEntityObjectsByEjerciciPeriodoRangos(
            List<string> Ejercicio,
            List<string> Periodo)
        {
            try
            {
                if (string.IsNullOrEmpty(headerTableName))
                {
                    throw new Exception(string.Format("No encontré la tabla de encabezado del book [{0}] ", BookName));
                }

                // The declarations table is needed for the FechaDeclaracion join. If it cannot be
                // found, the method throws before the query is built.
                var declaracionesHeaderTableName = maestraDal.GetHeaderTableName("BTDeclaraciones");
                if (string.IsNullOrEmpty(declaracionesHeaderTableName))
                {
                    throw new Exception("No se encontró el book de declaraciones.");
                }

                var sqlStatement = new StringBuilder();
                // Same select list and LEFT JOIN as GetEntityObjectsByEjercicio, so each row
                // carries FechaDeclaracion and duplicates appear when several declarations match.
                sqlStatement.AppendFormat(
                    "SELECT t.*, d.{0} FechaDeclaracion ",
                    "FechaPresentacion");
                sqlStatement.AppendFormat(
                    "FROM {0} as t ",
                    this.headerTableName);
                sqlStatement.AppendFormat(
                    "LEFT JOIN {0} as d ",
                    declaracionesHeaderTableName);
                sqlStatement.AppendFormat(
                    "on d.NUM_DOC > 0 and d.{0} = t.{1} ",
                    "NoOperacion",
                    "NoDeclaracion");
                sqlStatement.AppendLine("WHERE t.NUM_DOC > 0 AND (");
                // Ejercicio and Periodo are paired by index, so Periodo must hold at least as many
                // items as Ejercicio; any extra Periodo items are ignored. Each pair becomes one
                // condition in parentheses, and the pairs are joined with OR. For Ejercicio
                // {"2019","2020"} and Periodo {"P1","P2"} the filter reads (t.Ejercicio='2019' AND
                // t.Periodo='P1') OR (t.Ejercicio='2020' AND t.Periodo='P2'). Both values are
                // compared as quoted text with single quotes doubled.
                for (int i = 0; i < Ejercicio.Count; i++)
                {
                    sqlStatement.AppendFormat("(t.{0}='{1}' AND t.{2}='{3}') ",                       
                   "Ejercicio", (Ejercicio[i] ?? string.Empty).Replace("'", "''"),
                   "Periodo", (Periodo[i] ?? string.Empty).Replace("'", "''"));
                    // OR is added only between pairs, never after the last pair.
                    if (i + 1 < Ejercicio.Count)
                    {
                        sqlStatement.AppendFormat(" OR "); 
                    }
                 
                }
                // Closes the parenthesis opened after "AND (", so the OR chain stays grouped and
                // t.NUM_DOC > 0 applies to every pair.
                sqlStatement.Append(")");

                DataTable dt = SqlHelper.ExecuteDatatable(sqlStatement.ToString(), ConnectionString);

                List<CLS_TramiteDevolucionCompensacion_Info> TramiteDevolucionCompensacionFiscalInfoList = null;

                if (dt != null && dt.Rows.Count > 0)
                {
                    TramiteDevolucionCompensacionFiscalInfoList =
                        new List<CLS_TramiteDevolucionCompensacion_Info>();
                    foreach (DataRow row in dt.Rows)
                    {
                        TramiteDevolucionCompensacionFiscalInfoList.Add(GetEntityObject(row));
                    }
                }
                return TramiteDevolucionCompensacionFiscalInfoList;
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObjectsByEjercicioPeriodoRangos: " + ex.Message);
            }
        }

        /// <summary>
        /// Get the report script for Tramite
        /// </summary>
        /// <returns>The script.</returns>
        public string GetTramiteReportScript()
        {
            try
            {
                // Looks up the header tables of three books on each call and returns only the SQL
                // text. The caller is responsible for running it.
                var tbHeaderTramite = this.maestraDal.GetHeaderTableName(BookName);
                var tbHeaderDeclaracion = this.maestraDal.GetHeaderTableName("BTDeclaraciones");
                var tbHeaderMeses = this.maestraDal.GetHeaderTableName("Meses");

                var script = new StringBuilder();
                // T.NUM_DOC and D.NUM_DOC are selected without aliases, so the result has two
                // columns named NUM_DOC. The trailing \n only splits the text into lines.
                script.AppendFormat(
                    "SELECT T.{0}, D.{1},T.{2} AS EJERCICIO,T.{3} AS PERIODO,D.{4} FECHADECLARACION,T.{5} FECHATRAMITE, T.{6} AS FECHAPAGO, \n",
                    "NUM_DOC",
                    "NUM_DOC",
                    "Ejercicio",
                    "Periodo",
                    "FechaPresentacion",
                    "FechaPresentacion",
                    "FechaPago");

                // This counts the days elapsed from the return's filing date to the request's
                // filing date with DATEDIFF(DD, ...).
                script.AppendFormat(
                   "DATEDIFF(DD,D.{1},T.{0}) AS CICLOPRESENTACION, \n",
                   "FechaPresentacion",
                   "FechaPresentacion");

                // CICLORECUPERACION counts days from the request's filing to its payment. A
                // request filed on the 1st and paid on the 31st of the same month gives 30. A null
                // FechaPago makes the value null.
                script.AppendFormat(
                  "DATEDIFF(DD,T.{1},T.{0}) AS CICLORECUPERACION, \n",
                  "FechaPago",
                  "FechaPresentacion");

                // SALDOFAVOR and SALDOCARGO come from the matched declaration and are null when no
                // declaration matched. NUMEROMES comes from the Meses book.
                script.AppendFormat("D.{0} AS SALDOFAVOR,D.{1} AS SALDOCARGO,T.{2} AS MONTODEVOLVER,T.{3} AS MONTOPAGADO,M.NUMEROMES \n", 
                    "SaldoFavor",
                    "SaldoCargo",
                    "MontoDevolver",
                    "MontoPagado");


                script.AppendFormat("FROM {0} AS T \n",
                    tbHeaderTramite);

                // Periodo is joined to Meses by month name, so NUMEROMES is filled only when the
                // stored Periodo text equals a NOMBREMES value.
                script.AppendFormat("LEFT JOIN {0} AS M ", tbHeaderMeses);
                script.AppendFormat(
                    "ON T.{0} = M.NOMBREMES ",
                    "Periodo");

                // A declaration matches only when Ejercicio, Periodo and the amount
                // (T.MontoDevolver = D.SaldoFavor) all agree and its NUM_DOC is positive.
                // Otherwise every D column, and CICLOPRESENTACION with them, is null. The WHERE
                // clause keeps only live requests.
                script.AppendFormat("LEFT JOIN {0} AS D ", tbHeaderDeclaracion);
                script.AppendFormat(
                    "ON D.{0} > 0 AND T.{1} = D.{2} AND T.{3} = D.{4} AND T.{5} = D.{6} WHERE T.{7} > 0;",
                    "NUM_DOC",
                    "Ejercicio",
                    "Ejercicio",
                    "Periodo", 
                    "Periodo",
                    "MontoDevolver",
                    "SaldoFavor",
                    "NUM_DOC");                               

                // The returned text ends with a semicolon and can be run as a single statement.
                return script.ToString();
            }
            catch (Exception ex)
            {
                throw new Exception("GetTramiteReportScript " + ex.Message);
            }

        }

        #endregion
    }
}
