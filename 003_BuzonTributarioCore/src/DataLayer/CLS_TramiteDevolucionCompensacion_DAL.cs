/*
 * Reads and writes refund-or-compensation procedure records, which are header rows with optional
 * detail rows, in two book tables. Their physical names are looked up from the constant BookName
 * through CLS_MAESTRA when the object is constructed. Insert, Update and
 * UpdateFechaPagoAndMontoPagado turn an info object into named, typed field lists and hand them to
 * Functions.InsertinBook or UpdateinBook. The read methods build SQL text, run it through
 * SqlHelper and map each DataRow with the two row mappers. Deletion is logical: DeleteLogic
 * negates a header's NUM_DOC, and most read queries keep only positive NUM_DOC values. Each method
 * wraps any failure in a new Exception whose message starts with a prefix.
 */
using System;
using System.Data;
using System.Text;
using System.Collections.Generic;
using System.Data.SqlTypes;
using LORVAVEX.EVRERA.DataAccess;
using static LORVAVEX.EVRERA.GLOBAL;
using LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using BuzonTributarioCore.EntityObjects;


namespace BuzonTributarioCore.DataLayer
{
    /// <summary>
    /// An instance is usable only when it received a non-empty connection string. Otherwise
    /// maestraDal and both table names stay null, and the readers that check headerTableName throw
    /// their book-not-found message instead of querying.
    /// </summary>
    public class CLS_TramiteDevolucionCompensacion_DAL
    {
        #region Miembros de la clase

        #region Atributos

        /// <summary>
        /// Lookup helper bound to the connection string at construction. The joined queries use it
        /// again later to resolve the BTDeclaraciones and Meses table names.
        /// </summary>
        CLS_MAESTRA maestraDal;
        
        /// <summary>
        /// Book key used both to resolve the physical table names and as the book argument of
        /// Functions.InsertinBook and UpdateinBook.
        /// </summary>
        public const string BookName = "BTTramiteDevolucionCompensacion";
        /// <summary>
        /// Physical header table name, resolved once in the constructor and interpolated directly
        /// into the SQL text. Header rows are keyed by NUM_DOC.
        /// </summary>
        readonly string headerTableName;
        /// <summary>
        /// Physical detail table name. Detail rows point at their header through CVE_ENC, which
        /// holds the header's NUM_DOC.
        /// </summary>
        readonly string detailTableName;

        #endregion //Atributos

        #region Propiedades

        /// <summary>
        /// Agrega o retorna cadena de conexión a la base de datos
        /// </summary>
        public string ConnectionString { get; set; }
            

        #endregion //Propiedades

        #region Constructores

        /// <summary>
        /// Nueva instacia de la clase CLS_TramiteDevolucionCompensacion_DAL
        /// </summary>
        public CLS_TramiteDevolucionCompensacion_DAL()
        {
            // Uses the configured system connection string. When that is null or empty nothing is
            // initialized, and the object is left without table names.
            if (!string.IsNullOrEmpty(CONFIG.SystemConnectionString))
            {
                this.ConnectionString = CONFIG.SystemConnectionString;

                // The table-name lookups run here, so constructing this object already queries
                // through CLS_MAESTRA. The names stay fixed afterwards, even if ConnectionString
                // is reassigned later.
                maestraDal = new CLS_MAESTRA { ConnectionString = this.ConnectionString };
                headerTableName = maestraDal.GetHeaderTableName(BookName);
                detailTableName = maestraDal.GetDetailTableName(BookName);
            }
        }

        /// <summary>
        /// Nueva instancia de la clase CLS_TramiteDevolucionCompensacion_DAL
        /// </summary>
        public CLS_TramiteDevolucionCompensacion_DAL(string connectionString)
        {
            // Same initialization as the parameterless constructor, but with a caller-supplied
            // connection string. An empty string leaves maestraDal and the table names null.
            if (!string.IsNullOrEmpty(connectionString))
            {
                this.ConnectionString = connectionString;

                maestraDal = new CLS_MAESTRA { ConnectionString = this.ConnectionString };
                headerTableName = maestraDal.GetHeaderTableName(BookName);
                detailTableName = maestraDal.GetDetailTableName(BookName);
            }
        }

        #endregion //Constructores

        #endregion //Miembros de la clase
        
        #region Métodos

        /// <summary>
        /// Builds the header field list and adds MontoPagado only for paid procedures. Each
        /// detail's EstatusAnterior becomes its own one-field row, and Functions.InsertinBook
        /// writes the header and details into the book. The int it returns is passed back
        /// unchanged. A null argument raises the 'No se recibió parámetro' message, wrapped with
        /// 'Insert: '.
        /// </summary>
        public int Insert(CLS_TramiteDevolucionCompensacion_Info TramiteDevolucionCompensacionInfo)
        {
            try
            {
                if (TramiteDevolucionCompensacionInfo != null)
                {
                    // Numeric and date values are sent as strings made by ToString, which follows
                    // the current culture. The FieldType tag tells the book layer how to treat
                    // each string.
                    List<CLS_FieldValues> headerFields = new List<CLS_FieldValues>
                    {
                        new CLS_FieldValues("NumeroControl", TramiteDevolucionCompensacionInfo.NumeroControl, ModEnums.FieldType.Text),
                        new CLS_FieldValues("TipoSolicitud", TramiteDevolucionCompensacionInfo.TipoSolicitud, ModEnums.FieldType.Text),
                        new CLS_FieldValues("Estatus", TramiteDevolucionCompensacionInfo.Estatus, ModEnums.FieldType.Text),
                        new CLS_FieldValues("TipoTramite", TramiteDevolucionCompensacionInfo.TipoTramite, ModEnums.FieldType.Text),
                        new CLS_FieldValues("Impuesto", TramiteDevolucionCompensacionInfo.Impuesto, ModEnums.FieldType.Text),
                        new CLS_FieldValues("Concepto", TramiteDevolucionCompensacionInfo.Concepto, ModEnums.FieldType.Text),
                        new CLS_FieldValues("Ejercicio", TramiteDevolucionCompensacionInfo.Ejercicio.ToString(), ModEnums.FieldType.Number),
                        new CLS_FieldValues("Periodo", TramiteDevolucionCompensacionInfo.Periodo, ModEnums.FieldType.Text),
                        new CLS_FieldValues("FechaPresentacion", TramiteDevolucionCompensacionInfo.FechaPresentacion.ToString(), ModEnums.FieldType.Fecha),
                        new CLS_FieldValues("MontoDevolver", TramiteDevolucionCompensacionInfo.MontoDevolver.ToString(), ModEnums.FieldType.Number),
                        new CLS_FieldValues("Observaciones", TramiteDevolucionCompensacionInfo.Observaciones, ModEnums.FieldType.Text),
                        new CLS_FieldValues("Acuse", TramiteDevolucionCompensacionInfo.Acuse, ModEnums.FieldType.Text),
                        new CLS_FieldValues("NoDeclaracion", TramiteDevolucionCompensacionInfo.NoDeclaracion, ModEnums.FieldType.Text),
                        new CLS_FieldValues("AcuseRecibo", TramiteDevolucionCompensacionInfo.AcuseRecibo, ModEnums.FieldType.Text)
                    };

                    // Exact, case-sensitive comparison. 'Pagada' adds MontoPagado, while 'pagada'
                    // or any other status leaves that column out of the insert entirely.
                    if (TramiteDevolucionCompensacionInfo.Estatus == "Pagada")
                    {
                        headerFields.Add(new CLS_FieldValues("MontoPagado", TramiteDevolucionCompensacionInfo.MontoPagado.ToString(), ModEnums.FieldType.Number));
                    }

                    // One inner list per detail row. For example, two details with EstatusAnterior
                    // 3 and 5 give [[EstatusAnterior='3'], [EstatusAnterior='5']].
                    List<List<CLS_FieldValues>> detailFields = new List<List<CLS_FieldValues>>();
                    if(TramiteDevolucionCompensacionInfo.Detalles != null)
                    {
                        foreach (CLS_TramiteDevolucionCompensacionDET_Info detail in TramiteDevolucionCompensacionInfo.Detalles)
                        {
                            List<CLS_FieldValues> detailField = new List<CLS_FieldValues>{
                                new CLS_FieldValues("EstatusAnterior", detail.EstatusAnterior.ToString(), ModEnums.FieldType.Entero)
                            };
                            detailFields.Add(detailField);
                        }
                    }
                    else
                    {
                        // A null Detalles is passed on as a null detail list, whereas an empty
                        // Detalles is passed on as an empty list. The two cases reach InsertinBook
                        // differently.
                        detailFields = null;
                    }

                    // InsertinBook receives the book name, not the table names resolved in this
                    // object's constructor.
                    return Functions.InsertinBook(CLS_TramiteDevolucionCompensacion_DAL.BookName, headerFields, detailFields, ConnectionString);
                }
                else
                {
                    throw new Exception("No se recibió parámetro para agregar.");
                }
            }
            catch (Exception ex)
            {
                // Any failure, including the null-argument one above, becomes a plain Exception
                // whose message is prefixed 'Insert: '. The original exception type and stack
                // trace are not carried into it.
                throw new Exception("Insert: " + ex.Message);
            }
        }

        /// <summary>
        /// Partial update for the payment step. It overwrites FechaPago, MontoPagado and Estatus on
        /// the header identified by the info's Id, whatever the status value is. Update, by
        /// contrast, sends MontoPagado only for 'Pagada'.
        /// </summary>
        public int UpdateFechaPagoAndMontoPagado(CLS_TramiteDevolucionCompensacion_Info TramiteDevolucionCompensacionInfo)
        {
            try
            {
                List<CLS_FieldValues> headerFields = new List<CLS_FieldValues>
                {
                    new CLS_FieldValues("FechaPago", TramiteDevolucionCompensacionInfo.FechaPago.ToString(), ModEnums.FieldType.Fecha),
                    new CLS_FieldValues("MontoPagado", TramiteDevolucionCompensacionInfo.MontoPagado.ToString(), ModEnums.FieldType.Number),
                    new CLS_FieldValues("Estatus", TramiteDevolucionCompensacionInfo.Estatus, ModEnums.FieldType.Text)
                };

                // Only payment date, amount and status are sent, with no detail rows. As in
                // Update, ConnectionString is passed. A null argument surfaces as a
                // NullReferenceException wrapped with the prefix "Insert: ".
                return Functions.UpdateinBook(CLS_TramiteDevolucionCompensacion_DAL.BookName, headerFields, null, TramiteDevolucionCompensacionInfo.Id, ConnectionString);
            }
            catch (Exception ex)
            {
                throw new Exception("Insert: " + ex.Message);
            }
        }

        /// <summary>
        /// Sends the same header fields and detail rows as Insert, but passes them to
        /// Functions.UpdateinBook together with the record's Id, which selects the target row. The
        /// field list is built separately from Insert's, so a column added to one must be added to
        /// the other too.
        /// </summary>
        public int Update(CLS_TramiteDevolucionCompensacion_Info TramiteDevolucionCompensacionInfo)
        {
            try
            {
                if (TramiteDevolucionCompensacionInfo != null)
                {
                    List<CLS_FieldValues> headerFields = new List<CLS_FieldValues>
                    {
                        new CLS_FieldValues("NumeroControl", TramiteDevolucionCompensacionInfo.NumeroControl, ModEnums.FieldType.Text),
                        new CLS_FieldValues("TipoSolicitud", TramiteDevolucionCompensacionInfo.TipoSolicitud, ModEnums.FieldType.Text),
                        new CLS_FieldValues("Estatus", TramiteDevolucionCompensacionInfo.Estatus, ModEnums.FieldType.Text),
                        new CLS_FieldValues("TipoTramite", TramiteDevolucionCompensacionInfo.TipoTramite, ModEnums.FieldType.Text),
                        new CLS_FieldValues("Impuesto", TramiteDevolucionCompensacionInfo.Impuesto, ModEnums.FieldType.Text),
                        new CLS_FieldValues("Concepto", TramiteDevolucionCompensacionInfo.Concepto, ModEnums.FieldType.Text),
                        new CLS_FieldValues("Ejercicio", TramiteDevolucionCompensacionInfo.Ejercicio.ToString(), ModEnums.FieldType.Number),
                        new CLS_FieldValues("Periodo", TramiteDevolucionCompensacionInfo.Periodo, ModEnums.FieldType.Text),
                        new CLS_FieldValues("FechaPresentacion", TramiteDevolucionCompensacionInfo.FechaPresentacion.ToString(), ModEnums.FieldType.Fecha),
                        new CLS_FieldValues("MontoDevolver", TramiteDevolucionCompensacionInfo.MontoDevolver.ToString(), ModEnums.FieldType.Number),
                        new CLS_FieldValues("Observaciones", TramiteDevolucionCompensacionInfo.Observaciones, ModEnums.FieldType.Text),
                        new CLS_FieldValues("Acuse", TramiteDevolucionCompensacionInfo.Acuse, ModEnums.FieldType.Text),
                        new CLS_FieldValues("NoDeclaracion", TramiteDevolucionCompensacionInfo.NoDeclaracion, ModEnums.FieldType.Text),
                        new CLS_FieldValues("AcuseRecibo", TramiteDevolucionCompensacionInfo.AcuseRecibo, ModEnums.FieldType.Text)
                    };

                    // As in Insert, MontoPagado is sent only when Estatus is exactly 'Pagada'. For
                    // any other status the stored MontoPagado is not in this update's field list.
                    if (TramiteDevolucionCompensacionInfo.Estatus == "Pagada")
                    {
                        headerFields.Add(new CLS_FieldValues("MontoPagado", TramiteDevolucionCompensacionInfo.MontoPagado.ToString(), ModEnums.FieldType.Number));
                    }

                    List<List<CLS_FieldValues>> detailFields = new List<List<CLS_FieldValues>>();

                    if (TramiteDevolucionCompensacionInfo.Detalles != null)
                    {
                        foreach (CLS_TramiteDevolucionCompensacionDET_Info detail in TramiteDevolucionCompensacionInfo.Detalles)
                        {
                            List<CLS_FieldValues> detailField = new List<CLS_FieldValues>
                            {
                                new CLS_FieldValues("EstatusAnterior", detail.EstatusAnterior.ToString(), ModEnums.FieldType.Entero)
                            };
                            detailFields.Add(detailField);
                        }
                    }
                    else
                    {
                        // A null Detalles becomes a null detail list and an empty Detalles an
                        // empty one, as in Insert.
                        detailFields = null;
                    }

                    return Functions.UpdateinBook(CLS_TramiteDevolucionCompensacion_DAL.BookName, headerFields, detailFields, TramiteDevolucionCompensacionInfo.Id, ConnectionString);
                }
                else
                {
                    // A null argument gives the same message text as Insert, wrapped here with
                    // 'Update: '.
                    throw new Exception("No se recibió parámetro para agregar.");
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Update: " + ex.Message);
            }
        }

        public int DeleteLogic(int Id)
        {
            try
            {
                // Id is an int, so the interpolated value is always a plain number.
                // headerTableName is not checked first. Any database error is rethrown with the
                // 'DeleteLogic: ' prefix.
                return Convert.ToInt32(SqlHelper.ExecuteScalar($"UPDATE {headerTableName} SET NUM_DOC = (NUM_DOC * -1) WHERE NUM_DOC = {Id}; SELECT @@RowCount ", ConnectionString));
            }
            catch (Exception ex)
            {
                throw new Exception($"DeleteLogic: {ex.Message}");
            }
        }

        /// <summary>
        /// Loads one procedure by header NUM_DOC, then its detail rows whose CVE_ENC equals that
        /// Id, and attaches them as Detalles. Returns null when no header row matches. When there
        /// are no positive-numbered details, Detalles keeps whatever default the info object has.
        /// </summary>
        public CLS_TramiteDevolucionCompensacion_Info GetEntityObject(int Id)
        {
            try
            {
                if(!string.IsNullOrEmpty(headerTableName))
                {
                    // This query has no NUM_DOC > 0 filter. A positive Id cannot match a logically
                    // deleted row, because deletion made its number negative. A negative Id such
                    // as -15 does return the deleted row, but its details keep CVE_ENC 15 and are
                    // not found.
                    DataTable dtDevolucion = SqlHelper.ExecuteDatatable($"Select * FROM {headerTableName} WHERE NUM_DOC = {Id};", ConnectionString);
                    if (dtDevolucion != null && dtDevolucion.Rows.Count > 0)
                    {
                        // Only the first row is mapped, since NUM_DOC is expected to identify a
                        // single header.
                        CLS_TramiteDevolucionCompensacion_Info objInfo = GetEntityObject(dtDevolucion.Rows[0]);

                        // Detail rows are also filtered on their own NUM_DOC > 0, so logically
                        // deleted detail rows are skipped.
                        DataTable dtDetails = SqlHelper.ExecuteDatatable($"Select * FROM {detailTableName} WHERE NUM_DOC > 0 AND CVE_ENC = {Id};", ConnectionString);
                        if(dtDetails != null && dtDetails.Rows.Count > 0)
                        {
                            List<CLS_TramiteDevolucionCompensacionDET_Info> details = new List<CLS_TramiteDevolucionCompensacionDET_Info>();

                            foreach (DataRow detailRow in dtDetails.Rows)
                            {
                                details.Add(GetEntityObjectDetails(detailRow));
                            }
                            objInfo.Detalles = details;
                        }

                        return objInfo;
                    } 
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    // Reached when the constructor could not resolve the header table, for example
                    // because no connection string was available.
                    throw new Exception("No se encontró el book [BTTramiteDevolucionCompensacion]");
                }
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObject: " + ex.Message);
            }
        }

        /// <summary>
        /// Looks a procedure up by NumeroControl among non-deleted headers. Quotes in the value are
        /// doubled so it stays inside the SQL string literal: O'X is written as 'O''X'. A null
        /// NumeroControl becomes NumeroControl = '', which matches only empty-string control
        /// numbers.
        /// </summary>
        public CLS_TramiteDevolucionCompensacion_Info GetEntityObject(string NumeroControl)
        {
            try
            {
                if (!string.IsNullOrEmpty(headerTableName))
                {
                    string numeroControlSql = NumeroControl?.Replace("'", "''");
                    DataTable dtDevolucion = SqlHelper.ExecuteDatatable($"SELECT * FROM {headerTableName} WHERE NumeroControl = '{numeroControlSql}' AND NUM_DOC > 0;", ConnectionString);
                    if (dtDevolucion != null && dtDevolucion.Rows.Count > 0)
                    {
                        // If several live headers share the NumeroControl, the first returned row
                        // becomes the result.
                        CLS_TramiteDevolucionCompensacion_Info objInfo = GetEntityObject(dtDevolucion.Rows[0]);

                        // Details are found through a join on the control number rather than on
                        // the Id. If several live headers share that NumeroControl, details from
                        // all of them are attached to the first header. Unlike the Id overload,
                        // the detail rows' own NUM_DOC is not filtered here.
                        DataTable dtDetails = SqlHelper.ExecuteDatatable($"Select D.* FROM {headerTableName} E INNER JOIN {detailTableName} D ON E.NUM_DOC = D.CVE_ENC WHERE E.NUM_DOC > 0 AND E.NumeroControl  = '{numeroControlSql}' ", ConnectionString);
                        if (dtDetails != null && dtDetails.Rows.Count > 0)
                        {
                            List<CLS_TramiteDevolucionCompensacionDET_Info> details = new List<CLS_TramiteDevolucionCompensacionDET_Info>();

                            foreach (DataRow detailRow in dtDetails.Rows)
                            {
                                details.Add(GetEntityObjectDetails(detailRow));
                            }
                            objInfo.Detalles = details;
                        }

                        return objInfo;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    throw new Exception("No se encontró el book [BTTramiteDevolucionCompensacion]");
                }
            }
            catch (Exception ex)
            {
                // Errors from this overload carry the prefix 'GetTramiteId: '.
                throw new Exception("GetTramiteId: " + ex.Message);
            }
        }

        /// <summary>
        /// Maps one header row to an info object, setting only columns that are not DBNull, so the
        /// object's defaults remain for nulls. Every column except FechaDeclaracion is read without
        /// a presence check. The row must therefore come from a query that returns the full header
        /// column set. A missing column makes the DataRow indexer throw, and the error is rethrown
        /// with the 'GetEntityObject: ' prefix.
        /// </summary>
        public CLS_TramiteDevolucionCompensacion_Info GetEntityObject(DataRow row)
        {
            try
            {
                if (row != null)
                {
                    CLS_TramiteDevolucionCompensacion_Info objInfo = new CLS_TramiteDevolucionCompensacion_Info();
                    
                    if (row["NUM_DOC"] != DBNull.Value)
                    {
                        objInfo.Id = Convert.ToInt32(row["NUM_DOC"]);
                    }

                    if (row["NumeroControl"] != DBNull.Value)
                    {
                        objInfo.NumeroControl = row["NumeroControl"].ToString();
                    }

                    if (row["TipoSolicitud"] != DBNull.Value)
                    {
                        objInfo.TipoSolicitud = row["TipoSolicitud"].ToString();
                    }

                    if (row["Estatus"] != DBNull.Value)
                    {
                        objInfo.Estatus = row["Estatus"].ToString();
                    }

                    if (row["TipoTramite"] != DBNull.Value)
                    {
                        objInfo.TipoTramite = row["TipoTramite"].ToString();
                    }

                    if (row["Impuesto"] != DBNull.Value)
                    {
                        objInfo.Impuesto = row["Impuesto"].ToString();
                    }

                    if (row["Concepto"] != DBNull.Value)
                    {
                        objInfo.Concepto = row["Concepto"].ToString();
                    }

                    if (row["Ejercicio"] != DBNull.Value)
                    {
                        objInfo.Ejercicio = Convert.ToInt32(row["Ejercicio"]);
                    }

                    if (row["Periodo"] != DBNull.Value)
                    {
                        objInfo.Periodo = row["Periodo"].ToString();
                    }

                    if (row["FechaPresentacion"] != DBNull.Value)
                    {
                        objInfo.FechaPresentacion = Convert.ToDateTime(row["FechaPresentacion"]);
                    }

                    if (row["MontoDevolver"] != DBNull.Value)
                    {
                        // Amounts are read as double whatever their SQL numeric type, so decimal
                        // values pass through binary floating point.
                        objInfo.MontoDevolver = Convert.ToDouble(row["MontoDevolver"]);
                    }

                    if (row["FechaPago"] != DBNull.Value)
                    {
                        objInfo.FechaPago = Convert.ToDateTime(row["FechaPago"]);
                    }

                    if (row["MontoPagado"] != DBNull.Value)
                    {
                        objInfo.MontoPagado = Convert.ToDouble(row["MontoPagado"]);
                    }

                    // FechaDeclaracion exists only in rows from the joined queries in
                    // GetEntityObjectsByEjercicio and GetEntityObjectsByEjerciciPeriodoRangos,
                    // where it holds the declaration's FechaPresentacion. The column check keeps
                    // plain header rows mappable. A LEFT JOIN with no matching declaration yields
                    // DBNull, which leaves the field unset.
                    if (row.Table.Columns.Contains("FechaDeclaracion") && row["FechaDeclaracion"] != DBNull.Value)
                    {
                        objInfo.FechaDeclaracion = Convert.ToDateTime(row["FechaDeclaracion"]);
                    }

                    if (row["Observaciones"] != DBNull.Value)
                    {
                        objInfo.Observaciones = row["Observaciones"].ToString();
                    }

                    if (row["Acuse"] != DBNull.Value)
                    {
                        objInfo.Acuse = row["Acuse"].ToString();
                    }

                    if (row["NoDeclaracion"] != DBNull.Value)
                    {
                        objInfo.NoDeclaracion = row["NoDeclaracion"].ToString();
                    }

                    if (row["AcuseRecibo"] != DBNull.Value)
                    {
                        objInfo.AcuseRecibo = row["AcuseRecibo"].ToString();
                    }
                    return objInfo;
                }
                else
                {
                    // The single-string ArgumentNullException constructor takes this text as the
                    // parameter name. The catch below then rewraps it as a plain Exception.
                    throw new ArgumentNullException("El Valor del registro especificado está vació.");
                }
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObject: " + ex.Message);
            }
        }

        /// <summary>
        /// Maps one detail row, reading only NUM_DOC as the detail's Id and EstatusAnterior as an
        /// int. CVE_ENC is not copied onto the detail object.
        /// </summary>
        public CLS_TramiteDevolucionCompensacionDET_Info GetEntityObjectDetails(DataRow row)
        {
            try
            {
                if (row != null)
                {
                    CLS_TramiteDevolucionCompensacionDET_Info objInfo = new CLS_TramiteDevolucionCompensacionDET_Info();

                    if (row["NUM_DOC"] != DBNull.Value)
                    {
                        objInfo.Id = Convert.ToInt32(row["NUM_DOC"]);
                    }

                    if (row["EstatusAnterior"] != DBNull.Value)
                    {
                        objInfo.EstatusAnterior = Convert.ToInt32(row["EstatusAnterior"]);
                    }

                    return objInfo;
                }
                else
                {
                    throw new ArgumentNullException("El Valor del registro especificado está vació.");
                }
            }
            catch (Exception ex)
            {
                // Errors here carry the prefix 'CLS_TramiteDevolucionCompensacion_Info: '.
                throw new Exception("CLS_TramiteDevolucionCompensacion_Info: " + ex.Message);
            }
        }

        /// <summary>
        /// Obtiene y agrega todos los objetos en los que el DAL se especializa. 
        /// </summary>
        /// <returns></returns>
        public List<CLS_TramiteDevolucionCompensacion_Info> GetEntityObjects()
        {
            try
            {
                if(string.IsNullOrEmpty(headerTableName))
                {
                    throw new Exception($"No encontré la tabla de encabezado del book [{BookName}] ");
                }

                // Returns every non-deleted header without detail rows, because only the header
                // mapper is used. No rows gives null rather than an empty list, so callers must
                // check for null.
                DataTable dtDevuelta = SqlHelper.ExecuteDatatable($"SELECT * FROM {headerTableName} WHERE NUM_DOC > 0;", ConnectionString);

                List<CLS_TramiteDevolucionCompensacion_Info> Returnedvalue = null;

                if (dtDevuelta != null && dtDevuelta.Rows.Count > 0)
                {
                    Returnedvalue = new List<CLS_TramiteDevolucionCompensacion_Info>();

                    foreach (DataRow row in dtDevuelta.Rows)
                    {
                        Returnedvalue.Add(GetEntityObject(row));
                    }
                }
                return Returnedvalue;
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObjects: " + ex.Message);
            }
        }

        public List<CLS_TramiteDevolucionCompensacion_Info> GetEntityObjectsWithStatusRequired()
        {
            try
            {
                if (string.IsNullOrEmpty(headerTableName))
                {
                    throw new Exception($"No encontré la tabla de encabezado del book [{BookName}] ");
                }

                // Same as GetEntityObjects but limited to headers whose Estatus is exactly
                // 'Requerida'. No rows gives null, and errors share the 'GetEntityObjects: '
                // prefix.
                DataTable dtDevuelta = SqlHelper.ExecuteDatatable($"SELECT * FROM {headerTableName} WHERE NUM_DOC > 0 AND Estatus='Requerida';", ConnectionString);

                List<CLS_TramiteDevolucionCompensacion_Info> Returnedvalue = null;

                if (dtDevuelta != null && dtDevuelta.Rows.Count > 0)
                {
                    Returnedvalue = new List<CLS_TramiteDevolucionCompensacion_Info>();

                    foreach (DataRow row in dtDevuelta.Rows)
                    {
                        Returnedvalue.Add(GetEntityObject(row));
                    }
                }
                return Returnedvalue;
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObjects: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns live headers with the given Ejercicio, each joined to its declaration to fill
        /// FechaDeclaracion. The join matches the declaration's NoOperacion to the procedure's
        /// NoDeclaracion and skips deleted declarations. Because it is a LEFT JOIN, a procedure
        /// with no declaration still appears with a null date, and one matching several
        /// declarations appears once per match. No rows gives null.
        /// </summary>
        public List<CLS_TramiteDevolucionCompensacion_Info> GetEntityObjectsByEjercicio(int Ejercicio)
        {
            try
            {
                if (!string.IsNullOrEmpty(headerTableName))
                {
                    // The declarations book is resolved on each call rather than in the
                    // constructor. If that book is missing, the method stops with its own message.
                    string declaracionesHeader = maestraDal.GetHeaderTableName("BTDeclaraciones");

                    if (string.IsNullOrEmpty(declaracionesHeader))
                    {
                        throw new Exception("No se encontró el book de declaraciones.");
                    }

                    StringBuilder sb = new StringBuilder();
                    // t.* already contains a FechaPresentacion column. The declaration's
                    // FechaPresentacion is therefore aliased FechaDeclaracion, the name
                    // GetEntityObject(DataRow) looks for.
                    sb.AppendFormat("SELECT t.*, d.{0} FechaDeclaracion ", "FechaPresentacion");
                    sb.AppendFormat("FROM {0} as t ", headerTableName);
                    sb.AppendFormat("LEFT JOIN {0} as d ", declaracionesHeader);
                    sb.AppendFormat("on d.NUM_DOC > 0 and d.{0} = t.{1} ", "NoOperacion", "NoDeclaracion");
                    // The int parameter is formatted straight into the SQL. For Ejercicio 5 the
                    // clause reads 'WHERE t.NUM_DOC > 0 AND t.Ejercicio = 5; '.
                    sb.AppendFormat("WHERE t.NUM_DOC > 0 AND t.{0} = {1}; ", "Ejercicio", Ejercicio);

                    DataTable dtDevuelta = SqlHelper.ExecuteDatatable(sb.ToString(), ConnectionString);

                    List<CLS_TramiteDevolucionCompensacion_Info> Returnedvalue = null;

                    if (dtDevuelta != null && dtDevuelta.Rows.Count > 0)
                    {
                        Returnedvalue = new List<CLS_TramiteDevolucionCompensacion_Info>();

                        foreach (DataRow row in dtDevuelta.Rows)
                        {
                            Returnedvalue.Add(GetEntityObject(row));
                        }
                    }
                    return Returnedvalue;
                }
                else
                {
                    throw new Exception($"No encontré la tabla de encabezado del book [{BookName}] ");
                }
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObjectsByEjercicio: " + ex.Message);
            }
        }

        /// <summary>
        /// Like GetEntityObjectsByEjercicio, but matches any of several (Ejercicio, Periodo) pairs
        /// given as two parallel lists, where entry i of one pairs with entry i of the other.
        /// Periodo must have at least as many entries as Ejercicio, or indexing throws. Ejercicio
        /// must be non-empty so that the parenthesized OR group contains a condition.
        /// </summary>
        public List<CLS_TramiteDevolucionCompensacion_Info> GetEntityObjectsByEjerciciPeriodoRangos(List<string> Ejercicio, List<string> Periodo)
        {
            try
            {
                if(string.IsNullOrEmpty(headerTableName))
                {
                    throw new Exception($"No encontré la tabla de encabezado del book [{BookName}] ");
                }
                string declaracionesHeader = maestraDal.GetHeaderTableName("BTDeclaraciones");

                if (string.IsNullOrEmpty(declaracionesHeader))
                {
                    throw new Exception("No se encontró el book de declaraciones.");
                }

                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("SELECT t.*, d.{0} FechaDeclaracion ", "FechaPresentacion");
                sb.AppendFormat("FROM {0} as t ", headerTableName);
                sb.AppendFormat("LEFT JOIN {0} as d ", declaracionesHeader);
                sb.AppendFormat("on d.NUM_DOC > 0 and d.{0} = t.{1} ", "NoOperacion", "NoDeclaracion");
                sb.AppendLine("WHERE t.NUM_DOC > 0 AND (");

                // For Ejercicio ['5','6'] and Periodo ['P1','P2'] the loop writes t.Ejercicio=5
                // AND t.Periodo='P1'  OR t.Ejercicio=6 AND t.Periodo='P2'. SQL evaluates AND
                // before OR, so each pair is matched together.
                for (int i = 0; i < Ejercicio.Count; i++)
                {
                    // Each year string goes through Convert.ToInt32, so a non-numeric entry throws
                    // FormatException before any query runs. Periods have their quotes doubled,
                    // and a null period is written as ''.
                    sb.AppendFormat("t.{0}={1} AND t.{2}='{3}' ", "Ejercicio", Convert.ToInt32(Ejercicio[i]), "Periodo", Periodo[i]?.Replace("'", "''"));
                    if ((i + 1) < Ejercicio.Count)
                    {
                        sb.AppendFormat(" OR ");
                    }
                }
                sb.Append(")");

                DataTable dtDevuelta = SqlHelper.ExecuteDatatable(sb.ToString(), ConnectionString);

                List<CLS_TramiteDevolucionCompensacion_Info> Returnedvalue = null;

                if (dtDevuelta != null && dtDevuelta.Rows.Count > 0)
                {
                    Returnedvalue = new List<CLS_TramiteDevolucionCompensacion_Info>();

                    foreach (DataRow row in dtDevuelta.Rows)
                    {
                        Returnedvalue.Add(GetEntityObject(row));
                    }
                }
                return Returnedvalue;
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObjectsByEjercicioPeriodoRangos: " + ex.Message);
            }
        }

        /// <summary>
        /// Builds and returns a report query over live procedures without executing it. Each
        /// procedure is joined to its month number from the Meses book and to a declaration, and
        /// day counts are derived. Table names are looked up again on every call instead of using
        /// the cached fields. The result has two columns both named NUM_DOC, taken from T and from
        /// D.
        /// </summary>
        public string GetTramiteReportScript()
        {
            try
            {
                // Without a connection string at construction, maestraDal is null and this call
                // throws. The error is rethrown with the 'GetTramiteReportScript ' prefix.
                string headerTable = maestraDal.GetHeaderTableName(BookName);
                string declHeaderTable = maestraDal.GetHeaderTableName("BTDeclaraciones");
                string mesesTable = maestraDal.GetHeaderTableName("Meses");

                StringBuilder sb = new StringBuilder();
                // Both T and D contribute a FechaPresentacion: the declaration's becomes
                // FECHADECLARACION and the procedure's becomes FECHATRAMITE. CICLOPRESENTACION on
                // the next line counts from the first to the second.
                sb.AppendFormat("SELECT T.{0}, D.{1},T.{2} AS EJERCICIO,T.{3} AS PERIODO,D.{4} FECHADECLARACION,T.{5} FECHATRAMITE, T.{6} AS FECHAPAGO, \n", "NUM_DOC", "NUM_DOC", "Ejercicio", "Periodo", "FechaPresentacion","FechaPresentacion", "FechaPago");
                // DATEDIFF(DD, b, a) gives the plain number of days from b to a.
                sb.AppendFormat("DATEDIFF(DD, D.{1}, T.{0}) AS CICLOPRESENTACION, \n", "FechaPresentacion", "FechaPresentacion");
                // CICLORECUPERACION counts from the procedure's FechaPresentacion to its
                // FechaPago. If payment came 30 days after filing, the value is 30. A null
                // FechaPago makes it NULL.
                sb.AppendFormat("DATEDIFF(DD, T.{1}, T.{0}) AS CICLORECUPERACION, \n", "FechaPago", "FechaPresentacion");
                sb.AppendFormat("D.{0} AS SALDOFAVOR,D.{1} AS SALDOCARGO,T.{2} AS MONTODEVOLVER,T.{3} AS MONTOPAGADO,M.NUMEROMES \n", "SaldoFavor", "SaldoCargo", "MontoDevolver", "MontoPagado");
                sb.AppendFormat("FROM {0} AS T \n", headerTable);
                sb.AppendFormat("LEFT JOIN {0} AS M ", mesesTable);
                // Periodo is matched to the month name in Meses to obtain NUMEROMES. A Periodo
                // with no matching name leaves NUMEROMES null but keeps the row.
                sb.AppendFormat("ON T.{0} = M.NOMBREMES ", "Periodo");
                sb.AppendFormat("LEFT JOIN {0} AS D ", declHeaderTable);
                // A declaration is paired only if Ejercicio and Periodo match and its SaldoFavor
                // equals MontoDevolver exactly. With no such declaration, the D columns and
                // CICLOPRESENTACION are null. Several matches repeat the procedure row.
                sb.AppendFormat("ON D.{0} > 0 AND T.{1} = D.{2} AND T.{3} = D.{4} AND T.{5} = D.{6} WHERE T.{7} > 0;", 
                    "NUM_DOC", "Ejercicio", "Ejercicio", "Periodo", "Periodo", "MontoDevolver", "SaldoFavor", "NUM_DOC");


                return sb.ToString();
            }
            catch(Exception ex)
            {
                throw new Exception("GetTramiteReportScript " + ex.Message);
            }
        }

        #endregion //Métodos
    }
}
