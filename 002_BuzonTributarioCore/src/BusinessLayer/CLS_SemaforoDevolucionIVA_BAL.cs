/*
 * Keeps stored declaration records in step with declaration rows and their procedure rows, and
 * reports progress through a background callback. LoadData fetches the declarations through the
 * data-access object and hands the first table to the callback. SyncDeclarationsByMonth then runs
 * SendDeclarations on the first table and UpdateDeclarations on the second, while SyncDeclarations
 * does both in one pass over parent rows and their child rows. Each declaration is created or
 * updated before its procedures are matched to it by ID. Each procedure's status text is then
 * mapped onto status codes, authorized amounts, payments and requirement records. All database
 * work goes through the single data-access instance built in the constructor, and Log appends to a
 * dated text file chosen at that time.
 */
using LORVAVEX.EVRERA.BackgroundTask;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using BuzonTributarioCore.BusinessLayer.Funciones;
using BuzonTributarioCore.DataLayer;
using BuzonTributarioCore.EntityObjects;
using CHK_NET = LORVAVEX.MINETRA.CoreFoundation.CHK_NET;

namespace BuzonTributarioCore.BusinessLayer
{
    /// <summary>
    /// Holds one data-access object and one log file name for its whole life. UpdateDeclarations
    /// only looks declarations up and never creates them, so it relies on SendDeclarations, or an
    /// earlier run, having written them.
    /// </summary>
    public class CLS_SemaforoDevolucionIVA_BAL
    {
        /// <summary>
        /// Every query and update in this class goes through this instance, which the constructor
        /// creates.
        /// </summary>
        private CLS_SemaforoDevolucionIVA_DAL SemaforoDevolucionDAL;
        public const string xmlFile = "ListaEmpresas.xml";
        /// <summary>
        /// Set once by CreateLogFile when the object is built. Log keeps writing to this path
        /// afterwards, so an instance kept past midnight goes on writing to the earlier day's file.
        /// </summary>
        private string FileNameLog;

        /// <summary>
        /// Both connection strings live only on the data-access object. These properties forward
        /// reads and writes to it and keep no copy here.
        /// </summary>
        public string ConnectionString { get => SemaforoDevolucionDAL.ConnectionString; set => SemaforoDevolucionDAL.ConnectionString = value; }
        public string ConnectionStringDalnolio { get => SemaforoDevolucionDAL.ConnectionStringDalnolio; set => SemaforoDevolucionDAL.ConnectionStringDalnolio = value; }
        public bool execType { get; set; }
        
        /// <summary>
        /// Building the object touches the file system. If the log folder or file cannot be made,
        /// the exception from CreateLogFile escapes the constructor.
        /// </summary>
        public CLS_SemaforoDevolucionIVA_BAL()
        {
            SemaforoDevolucionDAL = new CLS_SemaforoDevolucionIVA_DAL();
            CreateLogFile();
        }

        /// <summary>
        /// Fires STARTED, SHOWSPLASH, SETDATASOURCE (carrying the first table of the result) and
        /// FINISHED, in that order. The result is both stored in Declaraciones and returned. On any
        /// exception it fires ERROR with a "LoadData: " prefix and returns null. Declaraciones
        /// keeps whatever was assigned before the failure, so a set with no tables is first
        /// assigned and then reported as an error when Tables[0] is read.
        /// </summary>
        public DataSet LoadData(CLS_BackgroundCallBack CallBack, int anio, string mes, int ProjectId, bool isComplementary, bool IsAuto, ref DataSet Declaraciones)
        {
            try
            {
                CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "STARTED" });
                CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "SHOWSPLASH", StrValue = string.Format("Consultando declaraciones...") });
                Declaraciones = SemaforoDevolucionDAL.GetDeclarations(anio, mes, isComplementary, ProjectId);
                CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "SETDATASOURCE", TableValue = Declaraciones.Tables[0] });
                CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "FINISHED", StrValue = "Declaraciones cargadas correctamente" });

                // STARTPROCESS is sent only after a successful load, so an automatic run never
                // starts syncing after a failed load.
                if (IsAuto)
                    CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "STARTPROCESS" });
                return Declaraciones;
            }
            catch (Exception ex)
            {
                CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "ERROR", MssgError = string.Format("LoadData: {0}", ex.Message) });
                return null;
            }

        }
        
        /// <summary>
        /// Uses a relative folder, so the log lands under the process's current directory. The file
        /// is created empty when missing and is never truncated. Any failure is rethrown as a new
        /// Exception that carries only the prefixed message, not the original exception.
        /// </summary>
        public void CreateLogFile()
        {
            try
            {
                if (!Directory.Exists(@"Log\SolicitudDevolucion"))
                    Directory.CreateDirectory(@"Log\SolicitudDevolucion");

                // The yyyyMMdd stamp gives one file per calendar day. Every instance built on that
                // day in the same working folder shares it.
                FileNameLog = string.Format(@"Log\SolicitudDevolucion\SemaforoIVALog{0}.txt", DateTime.Now.ToString("yyyyMMdd"));
                if (!File.Exists(FileNameLog))
                {
                    File.CreateText(FileNameLog).Close();
                }
                // If the file cannot be opened for writing, this throws and so fails the
                // constructor. Nothing is written through the stream before it is disposed.
                FileStream Fs = new FileStream(FileNameLog, FileMode.OpenOrCreate, FileAccess.Write);
                StreamWriter m_streamWriter = new StreamWriter(Fs);
                Fs.Dispose();
            }
            catch (Exception ex)
            {
                throw new Exception("CreateLogFile: " + ex.Message);
            }
        }
        /// <summary>
        /// Opens, appends and closes the file on every call. Each entry is two lines: the local
        /// short date and long time, " : " and the message, then a dashed separator. A failure is
        /// rethrown with a "Log: " prefix, so a logging error stops the caller.
        /// </summary>
        public void Log(string message)
        {
            try
            {
                using (StreamWriter w = File.AppendText(FileNameLog))
                {
                    w.WriteLine(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString() + " : " + message);
                    w.WriteLine("-------------------------------");
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Log: {0}", ex.Message));
            }
        }
        public bool validateParameters(Dictionary<string, object> param, string[] fields)
        {
            try
            {
                // Starts true and is only ever cleared, so one blank required value is enough to
                // fail. The loop still visits the remaining keys.
                bool validate = true;
                foreach (var item in param.Keys)
                {
                    // Find returns null when the key is not one of the required names, because
                    // null is the default for string.
                    if (fields.ToList().Find(x => x == item) != null)
                    {
                        if (param[item] == null || string.IsNullOrWhiteSpace(Convert.ToString(param[item])))
                            validate = false;
                    }
                }
                return validate;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Does nothing, and fires no event, when the set is null or has no tables. Otherwise it
        /// needs two tables: declarations first, then procedures, which UpdateDeclarations links to
        /// their declarations through the second table's first parent relation. SendDeclarations
        /// runs first so the declarations are stored before UpdateDeclarations looks them up.
        /// Unlike SyncDeclarations, this method fires no FINISHED event and rethrows failures with
        /// a "SyncDeclarations: " prefix instead of firing ERROR, so the caller has to report them.
        /// </summary>
        public void SyncDeclarationsByMonth(CLS_BackgroundCallBack CallBack, DataSet dsDeclaraciones)
        {
            try
            {
                if (dsDeclaraciones == null || !(dsDeclaraciones.Tables.Count > 0))
                    return;

                CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "STARTED" });
                SendDeclarations(CallBack, dsDeclaraciones.Tables[0]);
                UpdateDeclarations(CallBack, dsDeclaraciones.Tables[1]);
            }
            catch (Exception ex)
            {
                throw new Exception("SyncDeclarations: " + ex.Message);
            }
        }
        /// <summary>
        /// Walks the declaration rows in order and creates or updates one stored declaration per
        /// row through CreateOrUpdateDeclaration, with its last argument fixed to true. A row is
        /// reported and skipped when its period cannot be converted, or when it is a complementary
        /// declaration with a balance of zero or less. Any exception stops the loop at that row and
        /// is rethrown with a "SendDeclarations: " prefix.
        /// </summary>
        public void SendDeclarations(CLS_BackgroundCallBack CallBack, DataTable dtDeclarations)
        {
            try
            {
                int row = 0;
                foreach (DataRow dr in dtDeclarations.Rows)
                {
                    CLS_Function clsFunction = new CLS_Function();
                    CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "SHOWSPLASH", StrValue = "Verificando Declaración..." });
                    string connStr = clsFunction.NewConnectionString(Convert.ToInt32(dr["IdProyecto"]));
                    decimal saldoFavor = Convert.ToDecimal(dr["SaldoFavor"]);
                    // The direct cast requires IdEmpresa to hold a string. A DBNull or numeric
                    // value throws InvalidCastException and ends the whole run.
                    string idEmpresa = (string)dr["IdEmpresa"];
                    // getMonthNumber maps the period name to its month number; a 0 is reported and
                    // the row skipped, since GetBusinessDay would throw on it.
                    int periodoDeclaracion = SemaforoDevolucionDAL.getMonthNumber(Convert.ToString(dr["Periodo"]));
                    // Ejercicio is converted through its text form, so both a numeric column and a
                    // text column holding digits work. A blank or DBNull value throws
                    // FormatException.
                    int ejercicio = Convert.ToInt32(Convert.ToString(dr["Ejercicio"]));
                    if (periodoDeclaracion == 0)
                    {
                        // IntValue is the row's position in the table. Every branch of the loop
                        // advances row exactly once, including before each continue, so later rows
                        // keep their correct positions in REFRESHROW events.
                        CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "REFRESHROW", IntValue = row, StrValue = "No se puede convertir el periodo" });
                        row++;
                        continue;
                    }
                    // Any type text other than exactly "Normal" counts as complementary, including
                    // blanks and a lower-case "normal". The resulting 1 is also sent below as the
                    // @ExcluirSemaforo flag.
                    int complementaria = Convert.ToString(dr["TipoDeclaracion"]) == "Normal" ? 0 : 1;
                    bool existeDeclaracion = SemaforoDevolucionDAL.ExistDeclaration(Convert.ToInt32(dr["Ejercicio"]), SemaforoDevolucionDAL.getMonthNumber(Convert.ToString(dr["Periodo"])), idEmpresa, complementaria);
                    int idDeclaracion = 0;
                    string mensaje = string.Empty;
                    // Complementary rows need a positive balance to be stored. Normal rows are
                    // stored whatever their balance, zero or negative included.
                    if (complementaria == 1 && saldoFavor <= 0)
                    {
                        CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "REFRESHROW", IntValue = row, StrValue = "Declaración Complementaria sin Saldo a Favor" });
                        row++;
                        continue;
                    }
                    else
                    {
                        // @Fecha_Presentacion is sent as formatted text, while @Fecha_Declaracion
                        // is a DateTime: the first weekday of the declared month, taken from
                        // GetBusinessDay.
                        Dictionary<string, object> paramDeclaracion = new Dictionary<string, object>
                        {
                            { "@No_Documento","" },
                            { "@Descripcion","Generado automáticamente por INFOSAT" },
                            { "@IdEmpresa",idEmpresa },
                            { "@Importe_Presentacion",saldoFavor },
                            { "@Fecha_Presentacion",Convert.ToDateTime(dr["FechaPresentacion"]).ToString("yyyy-MM-dd HH:mm:ss") },
                            { "@Fecha_Declaracion",GetBusinessDay(periodoDeclaracion, Convert.ToInt32(ejercicio)) },
                            { "@Autor","InfoSAT" },
                            { "@Auto",1 },
                            { "@ExcluirSemaforo",complementaria }
                        };

                        // The tuple's first item is kept as the declaration ID. A note is produced
                        // only when that ID is positive and the second item is false. A row with
                        // no note fires no REFRESHROW, although row still advances.
                        var detailAction = SemaforoDevolucionDAL.CreateOrUpdateDeclaration(Convert.ToInt32(ejercicio), periodoDeclaracion, idEmpresa, complementaria, paramDeclaracion, true);
                        if (detailAction.Item1 > 0 && !detailAction.Item2)
                            mensaje += "| Saldo a favor actualizado";

                        idDeclaracion = detailAction.Item1;

                        if (!string.IsNullOrWhiteSpace(mensaje))
                            CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "REFRESHROW", IntValue = row, StrValue = mensaje });

                        row++;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("SendDeclarations: " + ex.Message);
            }
        }
        /// <summary>
        /// Applies each procedure row's status to the stored declaration of its parent row. For
        /// every procedure it finds the declaration ID, reads the stored record, and records the
        /// authorized amount if none is stored yet. It then acts on the status text. Procedures
        /// with no parent row or no stored declaration are skipped silently. A status text that
        /// matches no case gets only the authorized-amount step. Exceptions end the loop and are
        /// rethrown with an "UpdateDeclarations: " prefix.
        /// </summary>
        public void UpdateDeclarations(CLS_BackgroundCallBack CallBack, DataTable dtTramites)
        {
            try
            {
                // row, idDeclaracion and mensaje are declared outside the loop, so their values
                // carry from one procedure to the next.
                int row = 0;
                int idDeclaracion = 0;
                string mensaje = string.Empty;
                foreach (DataRow dr in dtTramites.Rows)
                {
                    // The procedure's declaration is the one SendDeclarations wrote for its parent
                    // row, found as CreateOrUpdateDeclaration finds it. A procedure whose
                    // declaration was skipped there has none, and is skipped too.
                    DataRow drDeclaracion = dr.GetParentRow(dtTramites.ParentRelations[0]);
                    if (drDeclaracion == null)
                        continue;
                    int periodoDeclaracion = SemaforoDevolucionDAL.getMonthNumber(Convert.ToString(drDeclaracion["Periodo"]));
                    int ejercicio = Convert.ToInt32(Convert.ToString(drDeclaracion["Ejercicio"]));
                    string idEmpresa = (string)drDeclaracion["IdEmpresa"];
                    // Normal declarations are found by year, month and company. Any other type
                    // also needs the presentation time, formatted with the same pattern
                    // SendDeclarations used for @Fecha_Presentacion. The same "Normal" test as in
                    // SendDeclarations picks the lookup, so a row stored as complementary there is
                    // looked up as complementary here.
                    if (Convert.ToString(drDeclaracion["TipoDeclaracion"]) == "Normal")
                    {
                        DataTable dtNormal = SemaforoDevolucionDAL.GetDeclaracionNormal(ejercicio, periodoDeclaracion, idEmpresa);
                        // Only the first returned row is used. A null or empty table gives 0,
                        // which the check below skips.
                        idDeclaracion = dtNormal != null && dtNormal.Rows.Count > 0 ? Convert.ToInt32(dtNormal.Rows[0]["IdDeclaracion"]) : 0;
                    }
                    else
                        idDeclaracion = SemaforoDevolucionDAL.GetIdDeclaracionComplentaria(ejercicio, periodoDeclaracion, Convert.ToDateTime(drDeclaracion["FechaPresentacion"]).ToString("yyyy-MM-dd HH:mm:ss"), idEmpresa);
                    if (idDeclaracion <= 0)
                        continue;

                    // Row 0 is read without a count check, so GetDeclaracion must return a row for
                    // any ID found above. The table is read once per procedure and not refreshed
                    // after the updates below, so later tests in this iteration still see the
                    // values from before those updates.
                    DataTable dtSyncData = SemaforoDevolucionDAL.GetDeclaracion(idDeclaracion);
                    // The control number from the procedure row is sent as @No_Documento in every
                    // update below.
                    string estatusSync = Convert.ToString(dr["Estatus"]);
                    string noControl = Convert.ToString(dr["NumeroControl"]);
                    string fhaCambio = string.Empty;
                    // Runs for every status, before the switch. While no authorized amount is
                    // stored (null or 0), MontoDevolver is written with FHA_CAMBIO as its date, or
                    // with the current time when FHA_CAMBIO is blank. validateParameters drops the
                    // update when MontoDevolver is null or blank, so a procedure without an amount
                    // leaves the record untouched here.
                    if (dtSyncData.Rows[0]["Importe_Autorizado"] == DBNull.Value || Convert.ToDecimal(dtSyncData.Rows[0]["Importe_Autorizado"]) == 0)
                    {
                        fhaCambio = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(dr["FHA_CAMBIO"])))
                            fhaCambio = Convert.ToDateTime(dr["FHA_CAMBIO"]).ToString("yyyy-MM-dd HH:mm:ss");

                        var paramUpdAut = new Dictionary<string, object>
                        {
                            { "@IdDeclaracion", idDeclaracion },
                            { "@No_Documento", noControl },
                            { "@Importe_Autorizado", dr["MontoDevolver"] },
                            { "@Fecha_Autorizacion", fhaCambio }
                        };
                        if (validateParameters(paramUpdAut, new string[] { "@IdDeclaracion", "@Importe_Autorizado", "@Fecha_Autorizacion" }))
                        {
                            SemaforoDevolucionDAL.ActualizarDeclaracion(paramUpdAut);
                            mensaje += "| Información de autorizado actualizado";
                        }
                    }
                    // Status texts are matched exactly, accents and case included. A continue
                    // inside a case skips the rest of this procedure and moves to the next one.
                    switch (estatusSync)
                    {
                        case "En Revisión":
                            // A positive incident number is required before any change for this
                            // status. When none is obtained, the failure is reported and the
                            // procedure skipped.
                            int noOficio = SemaforoDevolucionDAL.GetOrCreateIncidentNumber(idDeclaracion, "ControlIvaRequerimiento1");
                            if (!(noOficio > 0))
                            {
                                mensaje += string.Format("No se creo el numero de incidente para la declaración: {0}", idDeclaracion);
                                CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "REFRESHROW", IntValue = row, StrValue = mensaje });
                                row++;
                                continue;
                            }
                            // The stored requirements decide the target code. It starts at "03";
                            // an unanswered REQ1 sets "03" and an unanswered REQ2 sets "05". Each
                            // row overwrites the last, so the last unanswered requirement in the
                            // returned order wins. Example: rows [REQ2 open, REQ1 open] give "03",
                            // while [REQ1 open, REQ2 open] give "05". Answered requirements change
                            // nothing.
                            string estatus = "03";
                            DataTable dtReqAdd = null;
                            dtReqAdd = SemaforoDevolucionDAL.GetRequerimientoDeclaracion(idDeclaracion);
                            if (dtReqAdd != null && dtReqAdd.Rows.Count > 0)
                            {
                                foreach (DataRow drAdd in dtReqAdd.Rows)
                                {
                                    if (Convert.ToString(drAdd["Tipo"]) == "REQ1" && drAdd["Fecha_Contestacion"] == DBNull.Value)
                                        estatus = "03"; //Requerido
                                    if (Convert.ToString(drAdd["Tipo"]) == "REQ2" && drAdd["Fecha_Contestacion"] == DBNull.Value)
                                        estatus = "05"; //En Proceso de Ejercicio.
                                }
                            }
                            // When the stored short name already equals the target code, the
                            // procedure is left alone. This keeps a repeated sync from writing the
                            // status and inserting another requirement.
                            if (dtSyncData != null && dtSyncData.Rows.Count > 0)
                            {
                                if (Convert.ToString(dtSyncData.Rows[0]["NombreCorto"]) == estatus)
                                {
                                    continue;
                                }
                            }
                            // The answer date recorded with the requirement comes from FHA_CAMBIO
                            // when present, otherwise from the current time.
                            fhaCambio = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                            if (!string.IsNullOrWhiteSpace(Convert.ToString(dr["FHA_CAMBIO"])))
                                fhaCambio = Convert.ToDateTime(dr["FHA_CAMBIO"]).ToString("yyyy-MM-dd HH:mm:ss");

                            var param = new Dictionary<string, object>
                            {
                                { "@IdDeclaracion", idDeclaracion },
                                { "@No_Documento", noControl },
                                { "@Estatus_Declaracion", estatus }
                            };
                            // Only the ID is required here. After the status update, a REQ1
                            // requirement is inserted with the current time as its requirement
                            // date and fhaCambio as its answer date.
                            if (validateParameters(param, new string[] { "@IdDeclaracion" }))
                            {
                                SemaforoDevolucionDAL.ActualizarDeclaracion(param);
                                var param2 = new Dictionary<string, object>();
                                param2.Add("@IdDeclaracion", idDeclaracion);
                                param2.Add("@RequerimientoTipo", "REQ1");
                                param2.Add("@Fecha_Requerimiento", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                                param2.Add("@Fecha_Contestacion", fhaCambio);
                                param2.Add("@No_Requerimiento", "Requerimiento 1");
                                SemaforoDevolucionDAL.insertarRequerimiento(param2);
                                mensaje += "| Actualizado de Requerimiento Contestado";
                            }
                            break;
                        case "Autorizado":
                        case "Autorizada":
                        case "En Proceso de Pago":
                        case "Autorizada Total":

                            fhaCambio = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                            if (!string.IsNullOrWhiteSpace(Convert.ToString(dr["FHA_CAMBIO"])))
                                fhaCambio = Convert.ToDateTime(dr["FHA_CAMBIO"]).ToString("yyyy-MM-dd HH:mm:ss");
                            // dtSyncData still holds the values read before the pre-switch update,
                            // so this test gives the same result as that one. When the authorized
                            // amount was written above, it is written again here together with the
                            // status value "default".
                            if (dtSyncData.Rows[0]["Importe_Autorizado"] == DBNull.Value || Convert.ToDecimal(dtSyncData.Rows[0]["Importe_Autorizado"]) == 0)
                            {
                                var paramUpd = new Dictionary<string, object>
                                {
                                    { "@IdDeclaracion", idDeclaracion },
                                    { "@No_Documento", noControl },
                                    { "@Estatus_Declaracion", "default" },
                                    { "@Importe_Autorizado", dr["MontoDevolver"] },
                                    { "@Fecha_Autorizacion", fhaCambio }
                                };
                                if (validateParameters(paramUpd, new string[] { "@IdDeclaracion", "@Importe_Autorizado", "@Fecha_Autorizacion" }))
                                {
                                    SemaforoDevolucionDAL.ActualizarDeclaracion(paramUpd);
                                    mensaje += "| Información de autorizado actualizado";
                                }
                            }
                            break;
                        case "Requerido":
                        case "Requerida":
                            // The target code is "02", and nothing happens when it is already
                            // stored. Otherwise selValidacionNoRequerimiento runs for the ID
                            // before the status update, and a REQ1 requirement is inserted with
                            // the current time and no answer date.
                            string estatusRequerido = "02";
                            string fecha = string.Empty;
                            if (dtSyncData != null && dtSyncData.Rows.Count > 0)
                            {
                                if (Convert.ToString(dtSyncData.Rows[0]["NombreCorto"]) == estatusRequerido)
                                {
                                    continue;
                                }
                            }
                            fecha = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                            var paramReq = new Dictionary<string, object>
                                {
                                    { "@IdDeclaracion", idDeclaracion },
                                    { "@No_Documento", noControl },
                                    { "@Estatus_Declaracion", estatusRequerido }
                                };
                            if (validateParameters(paramReq, new string[] { "@IdDeclaracion" }))
                            {
                                SemaforoDevolucionDAL.selValidacionNoRequerimiento(Convert.ToInt32(paramReq["@IdDeclaracion"]));
                                SemaforoDevolucionDAL.ActualizarDeclaracion(paramReq);
                                var param2 = new Dictionary<string, object>();
                                param2.Add("@IdDeclaracion", idDeclaracion);
                                param2.Add("@RequerimientoTipo", "REQ1");
                                param2.Add("@Fecha_Requerimiento", fecha);
                                param2.Add("@No_Requerimiento", "Requerimiento 1");
                                SemaforoDevolucionDAL.insertarRequerimiento(param2);
                                mensaje += "| Actualizado en estatus de " + estatusSync;
                            }
                            break;
                        case "Pagada":
                            // A payment is recorded only once: the procedure is skipped when the
                            // stored code is already "06" or a received amount above 0 is stored.
                            // The update requires MontoPagado and FechaPago to be non-blank.
                            // FechaPago is passed as the raw column value, not as formatted text.
                            if (dtSyncData != null && dtSyncData.Rows.Count > 0)
                            {
                                if (Convert.ToString(dtSyncData.Rows[0]["NombreCorto"]) == "06")
                                {
                                    continue;
                                }
                                if (dtSyncData.Rows[0]["Importe_Recibido"] != DBNull.Value && Convert.ToDecimal(dtSyncData.Rows[0]["Importe_Recibido"]) > 0)
                                {
                                    continue;
                                }
                            }
                            var paramDep = new Dictionary<string, object>
                                {
                                    { "@IdDeclaracion", idDeclaracion },
                                    { "@No_Documento", noControl },
                                    { "@Importe_Recibido", dr["MontoPagado"] },
                                    { "@Fecha_Recibido", dr["FechaPago"] },
                                    { "@Estatus_Declaracion", "06" }
                                };
                            if (validateParameters(paramDep, new string[] { "@IdDeclaracion", "@Importe_Recibido", "@Fecha_Recibido" }))
                            {
                                SemaforoDevolucionDAL.ActualizarDeclaracion(paramDep);
                                mensaje += "| Información de depósito actualizado";
                            }
                            break;
                        // All these texts set code "07" with no field check and no comparison with
                        // the stored code. ActualizarDeclaracion therefore runs again on every
                        // sync while the status stays the same.
                        case "Negado":
                        case "Negada":
                        case "Rechazada":
                        case "Desistido":
                        case "Desistida":
                            var paramNegado = new Dictionary<string, object>
                            {
                                { "@IdDeclaracion", idDeclaracion },
                                { "@No_Documento", noControl },
                                { "@Estatus_Declaracion", "07" }
                            };
                            SemaforoDevolucionDAL.ActualizarDeclaracion(paramNegado);
                            mensaje += "| Actualizado con estatus " + estatusSync;
                            break;
                    }
                }
                // Sent once, after the loop, with the notes gathered from all procedures.
                if (!string.IsNullOrWhiteSpace(mensaje))
                    CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "REFRESHROW", IntValue = row, StrValue = mensaje });
                row++;
            }
            catch (Exception ex)
            {
                throw new Exception("UpdateDeclarations: " + ex.Message);
            }
        }
        /// <summary>
        /// Does the declaration and procedure work in one pass: each declaration row is created or
        /// updated, and its child rows under the set's first relation are then applied to it.
        /// Several rules differ from SendDeclarations and UpdateDeclarations. The last
        /// CreateOrUpdateDeclaration argument comes from the row's Tramite column, and procedure
        /// dates are always the current time. The "En Revisión" target is always "03", and
        /// authorized procedures get code "01". "Requerido" is applied even when "02" is already
        /// stored, and "Pagada" checks only the ID and the stored code. Exceptions become an ERROR
        /// event and are not rethrown.
        /// </summary>
        public void SyncDeclarations(CLS_BackgroundCallBack CallBack, DataSet dsDeclaraciones)
        {
            try
            {
                int row = 0;
                if (dsDeclaraciones == null || !(dsDeclaraciones.Tables.Count > 0))
                    return;

                // STARTED fires only after the empty-set check, so an empty input produces no
                // events at all.
                CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "STARTED" });
                CLS_Function clsFunction = new CLS_Function();
                foreach (DataRow dr in dsDeclaraciones.Tables[0].Rows)
                {
                    CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "SHOWSPLASH", StrValue = "Verificando Declaración..." });
                    string connStr = clsFunction.NewConnectionString(Convert.ToInt32(dr["IdProyecto"]));
                    decimal saldoFavor = Convert.ToDecimal(dr["SaldoFavor"]);
                    string idEmpresa = (string)dr["IdEmpresa"];
                    int periodoDeclaracion = SemaforoDevolucionDAL.getMonthNumber(Convert.ToString(dr["Periodo"]));
                    int ejercicio = Convert.ToInt32(Convert.ToString(dr["Ejercicio"]));
                    // getMonthNumber returns 0 for a period name it can't convert. This path
                    // catches that before GetBusinessDay would throw. SendDeclarations has the same
                    // guard.
                    if (periodoDeclaracion == 0)
                    {
                        CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "REFRESHROW", IntValue = row, StrValue = "No se puede convertir el periodo" });
                        row++;
                        continue;
                    }
                    // Same rule as in SendDeclarations: anything other than exactly "Normal" is
                    // complementary, and complementary rows need a positive balance to be stored.
                    int complementaria = Convert.ToString(dr["TipoDeclaracion"]) == "Normal" ? 0 : 1;
                    bool existeDeclaracion = SemaforoDevolucionDAL.ExistDeclaration(Convert.ToInt32(dr["Ejercicio"]), SemaforoDevolucionDAL.getMonthNumber(Convert.ToString(dr["Periodo"])), idEmpresa, complementaria);
                    int idDeclaracion = 0;
                    string mensaje = string.Empty;
                    if (complementaria == 1 && saldoFavor <= 0)
                    {
                        CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "REFRESHROW", IntValue = row, StrValue = "Declaración Complementaria sin Saldo a Favor" });
                        row++;
                        continue;
                    }
                    else
                    {
                        Dictionary<string, object> paramDeclaracion = new Dictionary<string, object>
                        {
                            { "@No_Documento","" },
                            { "@Descripcion","Generado automáticamente por INFOSAT" },
                            { "@IdEmpresa",idEmpresa },
                            { "@Importe_Presentacion",saldoFavor },
                            { "@Fecha_Presentacion",Convert.ToDateTime(dr["FechaPresentacion"]).ToString("yyyy-MM-dd HH:mm:ss") },
                            { "@Fecha_Declaracion",GetBusinessDay(periodoDeclaracion, Convert.ToInt32(ejercicio)) },
                            { "@Autor","InfoSAT" },
                            { "@Auto",1 },
                            { "@ExcluirSemaforo",complementaria }
                        };

                        // Tramite must hold a value that Convert.ToBoolean accepts, such as a bool
                        // or the text "True" or "False". A DBNull throws and, through the catch,
                        // ends the whole run with an ERROR event.
                        var detailAction = SemaforoDevolucionDAL.CreateOrUpdateDeclaration(ejercicio, periodoDeclaracion, idEmpresa, complementaria, paramDeclaracion, Convert.ToBoolean(dr["Tramite"]));
                        if (detailAction.Item1 > 0 && !detailAction.Item2)
                            mensaje += "| Saldo a favor actualizado";

                        idDeclaracion = detailAction.Item1;
                        // Child rows come from the first relation in the whole set, so the
                        // declaration-to-procedure relation must come first in the set's relation
                        // list.
                        foreach (DataRow drChild in dr.GetChildRows(dsDeclaraciones.Relations[0]))
                        {
                            // The stored record is fetched again for each child, so a later child
                            // sees the changes written for earlier ones. Row 0 is read without a
                            // count check.
                            DataTable dtSyncData = SemaforoDevolucionDAL.GetDeclaracion(idDeclaracion);
                            string estatusSync = Convert.ToString(drChild["Estatus"]);
                            string noControl = Convert.ToString(drChild["NumeroControl"]);
                            string fhaCambio = string.Empty;
                            // Same pre-switch authorized-amount step as in UpdateDeclarations, but
                            // the date is always the current time rather than FHA_CAMBIO.
                            if (dtSyncData.Rows[0]["Importe_Autorizado"] == DBNull.Value || Convert.ToDecimal(dtSyncData.Rows[0]["Importe_Autorizado"]) == 0)
                            {
                                fhaCambio = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                                var paramUpdAut = new Dictionary<string, object>
                                {
                                    { "@IdDeclaracion", idDeclaracion },
                                    { "@No_Documento", noControl },
                                    { "@Importe_Autorizado", drChild["MontoDevolver"] },
                                    { "@Fecha_Autorizacion", fhaCambio }
                                };
                                if (validateParameters(paramUpdAut, new string[] { "@IdDeclaracion", "@Importe_Autorizado", "@Fecha_Autorizacion" }))
                                {
                                    SemaforoDevolucionDAL.ActualizarDeclaracion(paramUpdAut);
                                    mensaje += "| Información de autorizado actualizado";
                                }
                            }
                            // Here a continue inside a case moves on to the next child row of the
                            // same declaration.
                            switch (estatusSync)
                            {
                                case "En Revisión":
                                    int noOficio = SemaforoDevolucionDAL.GetOrCreateIncidentNumber(idDeclaracion, "ControlIvaRequerimiento1");
                                    if (!(noOficio > 0))
                                    {
                                        mensaje += string.Format("No se creo el numero de incidente para la declaración: {0}", idDeclaracion);
                                        CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "REFRESHROW", IntValue = row, StrValue = mensaje });
                                        row++;
                                        continue;
                                    }
                                    // No requirements are consulted on this path: the target is
                                    // always "03", and the child is skipped when that code is
                                    // already stored. The inserted REQ1 gets the current time as
                                    // both its requirement date and its answer date.
                                    string estatus = "03";
                                    if (dtSyncData != null && dtSyncData.Rows.Count > 0)
                                    {
                                        if (Convert.ToString(dtSyncData.Rows[0]["NombreCorto"]) == estatus)
                                        {
                                            continue;
                                        }
                                    }
                                    fhaCambio = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                                    var param = new Dictionary<string, object>
                                    {
                                        { "@IdDeclaracion", idDeclaracion },
                                        { "@No_Documento", noControl },
                                        { "@Estatus_Declaracion", estatus }
                                    };
                                    if (validateParameters(param, new string[] { "@IdDeclaracion" }))
                                    {
                                        SemaforoDevolucionDAL.ActualizarDeclaracion(param);
                                        var param2 = new Dictionary<string, object>();
                                        param2.Add("@IdDeclaracion", idDeclaracion);
                                        param2.Add("@RequerimientoTipo", "REQ1");
                                        param2.Add("@Fecha_Requerimiento", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                                        param2.Add("@Fecha_Contestacion", fhaCambio);
                                        param2.Add("@No_Requerimiento", "Requerimiento 1");
                                        SemaforoDevolucionDAL.insertarRequerimiento(param2);
                                        mensaje += "| Actualizado de Requerimiento Contestado";
                                    }
                                    break;
                                case "Autorizado":
                                case "Autorizada":
                                case "En Proceso de Pago":
                                case "Autorizada Total":

                                    fhaCambio = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                                    // As in UpdateDeclarations, dtSyncData was read before the
                                    // pre-switch update, so both blocks run together. Here the
                                    // status written alongside the amount is "01".
                                    if (dtSyncData.Rows[0]["Importe_Autorizado"] == DBNull.Value || Convert.ToDecimal(dtSyncData.Rows[0]["Importe_Autorizado"]) == 0)
                                    {
                                        var paramUpd = new Dictionary<string, object>
                                        {
                                            { "@IdDeclaracion", idDeclaracion },
                                            { "@No_Documento", noControl },
                                            { "@Estatus_Declaracion", "01"},
                                            { "@Importe_Autorizado", drChild["MontoDevolver"] },
                                            { "@Fecha_Autorizacion", fhaCambio }
                                        };
                                        if (validateParameters(paramUpd, new string[] { "@IdDeclaracion", "@Importe_Autorizado", "@Fecha_Autorizacion" }))
                                        {
                                            SemaforoDevolucionDAL.ActualizarDeclaracion(paramUpd);
                                            mensaje += "| Información de autorizado actualizado";
                                        }
                                    }
                                    break;
                                case "Requerido":
                                case "Requerida":
                                    // There is no check of the stored code here, so
                                    // insertarRequerimiento is called again on every sync of a
                                    // "Requerido" or "Requerida" child.
                                    string estatusRequerido = "02";
                                    string fecha = string.Empty;
                                    fecha = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                                    var paramReq = new Dictionary<string, object>
                                    {
                                        { "@IdDeclaracion", idDeclaracion },
                                        { "@No_Documento", noControl },
                                        { "@Estatus_Declaracion", estatusRequerido }
                                    };
                                    if (validateParameters(paramReq, new string[] { "@IdDeclaracion" }))
                                    {

                                        SemaforoDevolucionDAL.selValidacionNoRequerimiento(Convert.ToInt32(paramReq["@IdDeclaracion"]));
                                        SemaforoDevolucionDAL.ActualizarDeclaracion(paramReq);
                                        var param2 = new Dictionary<string, object>();
                                        param2.Add("@IdDeclaracion", idDeclaracion);
                                        param2.Add("@RequerimientoTipo", "REQ1");
                                        param2.Add("@Fecha_Requerimiento", fecha);
                                        param2.Add("@No_Requerimiento", "Requerimiento 1");
                                        SemaforoDevolucionDAL.insertarRequerimiento(param2);
                                        mensaje += "| Actualizado en estatus de " + estatusSync;
                                    }
                                    break;
                                case "Pagada":
                                    // Only an already stored "06" skips the payment. A stored
                                    // received amount does not, and only the ID is required, so
                                    // blank MontoPagado or FechaPago values are passed on to the
                                    // update.
                                    if (dtSyncData != null && dtSyncData.Rows.Count > 0)
                                    {
                                        if (Convert.ToString(dtSyncData.Rows[0]["NombreCorto"]) == "06")
                                        {
                                            continue;
                                        }
                                    }
                                    var paramDep = new Dictionary<string, object>
                                    {
                                        { "@IdDeclaracion", idDeclaracion },
                                        { "@No_Documento", noControl },
                                        { "@Importe_Recibido", drChild["MontoPagado"] },
                                        { "@Fecha_Recibido", drChild["FechaPago"] },
                                        { "@Estatus_Declaracion", "06" }
                                    };
                                    if (validateParameters(paramDep, new string[] { "@IdDeclaracion" }))
                                    {
                                        SemaforoDevolucionDAL.ActualizarDeclaracion(paramDep);
                                        mensaje += "| Información de depósito actualizado";
                                    }
                                    break;
                                case "Negado":
                                case "Negada":
                                case "Rechazada":
                                case "Desistido":
                                case "Desistida":
                                    var paramNegado = new Dictionary<string, object>
                                    {
                                        { "@IdDeclaracion", idDeclaracion },
                                        { "@No_Documento", noControl },
                                        { "@Estatus_Declaracion", "07" }
                                    };
                                    SemaforoDevolucionDAL.ActualizarDeclaracion(paramNegado);
                                    mensaje += "| Actualizado con estatus " + estatusSync;
                                    break;
                            }
                        }
                        // The notes for this declaration and all its children go out in one
                        // REFRESHROW, and row then advances once for the declaration.
                        if (!string.IsNullOrWhiteSpace(mensaje))
                            CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "REFRESHROW", IntValue = row, StrValue = mensaje });

                        row++;
                    }
                }
                // Reached only when every row finished without an exception. On failure the catch
                // fires ERROR instead, and neither FINISHED nor CLOSEFORM is sent.
                CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "FINISHED", StrValue = "Proceso terminado correctamente" });
                CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "CLOSEFORM" });
            }
            catch (Exception ex)
            {
                CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "ERROR", MssgError = string.Format("SyncDeclarations: {0}", ex.Message) });
            }
        }
        private string getStatus(string status)
        {
            try
            {
                switch (status)
                {
                    case "":

                        break;
                }
                return "";
            }
            catch (Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// Returns the first Monday-to-Friday day of the month, at midnight; public holidays are
        /// not considered. The loop checks days 1 to n−1 of an n-day month. Any three consecutive
        /// days include a weekday, so it always returns by the 3rd. Example: when the 1st is a
        /// Saturday, the 1st and 2nd are passed over and the 3rd, a Monday, is returned. A month
        /// outside 1 to 12 makes the DateTime constructor throw, and the error is rethrown with a
        /// "GetBusinessDay: " prefix.
        /// </summary>
        private DateTime GetBusinessDay(int month, int year)
        {
            try
            {
                DateTime firstDay = new DateTime(year, month, 1);
                DateTime lastDay = firstDay.AddMonths(1).AddDays(-1);
                for (int i = 0; i < (lastDay - firstDay).Days; i++)
                {
                    DateTime curDay = new DateTime(year, month, i + 1);
                    if (curDay.DayOfWeek != DayOfWeek.Saturday
                        && curDay.DayOfWeek != DayOfWeek.Sunday)
                        return curDay;
                }
                // Returns DateTime.MinValue. Given the loop bound above, this line is not reached
                // for any valid month.
                return new DateTime();
            }
            catch (Exception ex)
            {
                throw new Exception("GetBusinessDay: " + ex.Message);
            }
        }
        /// <summary>
        /// Builds a two-column table (Id, Name) from the projects listed in the configuration held
        /// by the data-access object. No query is run here. Id is each entry's IdEmpresa, and Name
        /// is the ConfigurationName of the project GetProject returns for that value. Rows follow
        /// the list's order. A null or empty list gives an empty table that still has both columns.
        /// Failures, including any from GetProject, are rethrown with a "GetProjects: " prefix.
        /// </summary>
        public DataTable GetProjects()
        {
            try
            {
                CLS_Function clsFunction = new CLS_Function();
                List<CLS_ConfigurationIVA_Info.CLS_Proyectos_Info> lProyectos = SemaforoDevolucionDAL.ConfigurationIVAInfo.Proyectos;
                DataTable dtProjects = new DataTable();
                dtProjects.Columns.Add("Id", typeof(int));
                dtProjects.Columns.Add("Name", typeof(string));
                if (lProyectos != null && lProyectos.Count > 0)
                {
                    foreach (var item in lProyectos)
                    {
                        // GetProject is called once per listed entry. A null result makes reading
                        // ConfigurationName throw, which ends the build.
                        CHK_NET.EntityObjects.CLS_ProjectInfo proyectoInfo = clsFunction.GetProject(item.IdEmpresa);
                        dtProjects.Rows.Add(item.IdEmpresa, proyectoInfo.ConfigurationName);
                    }
                }
                return dtProjects;
            }
            catch (Exception ex)
            {
                throw new Exception("GetProjects: " + ex.Message);
            }
        }
    }
}
