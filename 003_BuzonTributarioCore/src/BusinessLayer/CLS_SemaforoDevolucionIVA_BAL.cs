/*
 * Reconciles tax declarations that carry a credit balance, and the procedures linked to them,
 * against stored declaration records, and reports progress to a background caller. LoadData reads
 * the declarations for a year, month and project into a DataSet. SyncDeclarations, or
 * SyncDeclarationsByMonth, then walks that DataSet through one shared DAL instance. For each
 * declaration row a record is created or updated, and each child procedure's status text is mapped
 * to a status code, requirement rows, authorized amounts or payment data. Each step fires
 * CLS_BackgroundResponseInfo events whose StepCustom value tells the caller what to show. A
 * per-day text log is opened at construction and appended to by Log.
 */
using BuzonTributarioCore.BusinessLayer.Funciones;
using BuzonTributarioCore.DataLayer;
using BuzonTributarioCore.EntityObjects;
using BuzonTributarioCore.Properties;
using Newtonsoft.Json;

using Newtonsoft.Json.Linq;
using LORVAVEX.MINETRA.CoreFoundation.CHK_NET.DataTableUtils.Methods;
using LORVAVEX.MINETRA.CoreFoundation.CHK_NET.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.CHK_NET.XmlUtils.Methods;
using LORVAVEX.EVRERA.BackgroundTask;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Sockets;

namespace BuzonTributarioCore.BusinessLayer
{
    /// <summary>
    /// Clase con funcionalidad de lógica de negocio para semáforo de devolución de IVA
    /// </summary>
    public class CLS_SemaforoDevolucionIVA_BAL
    {
        #region "Inicioalización"

        /// <summary>
        /// Single data-access instance built in the constructor; the connection-string properties
        /// and every query in this class go through it, so it must exist before any of them is
        /// used.
        /// </summary>
        private CLS_SemaforoDevolucionIVA_DAL SemaforoDevolucionDAL;
        public const string xmlFile = "ListaEmpresas.xml";

        /// <summary>
        /// String de conexión
        /// </summary>
        public string ConnectionString
        {
            // The getter and setter pass straight through to the DAL, so setting this after
            // construction changes the connection for every later call.
            get { return SemaforoDevolucionDAL.ConnectionString; }
            set { SemaforoDevolucionDAL.ConnectionString = value; }
        }

        /// <summary>
        /// String de conexión
        /// </summary>
        public string ConnectionStringDalnolio
        {
            get { return SemaforoDevolucionDAL.ConnectionStringDalnolio; }
            set { SemaforoDevolucionDAL.ConnectionStringDalnolio = value; }
        }

        /// <summary>
        /// Indica si la ejecución es manual o automática
        /// </summary>
        public bool execType { get; set; }

        /// <summary>
        /// Clase de constructor
        /// </summary>
        public CLS_SemaforoDevolucionIVA_BAL()
        {
            // The DAL must be created before CreateLogFile or any property access, since the
            // connection-string properties read and write through it.
            SemaforoDevolucionDAL = new CLS_SemaforoDevolucionIVA_DAL();
            // Creates the log file at construction, so an I/O failure here makes the constructor
            // throw and no instance is returned.
            CreateLogFile();
        }

        /// <summary>
        /// Loads the declarations for one period and hands them back twice: as the return value and
        /// through the ref parameter, so the caller can keep the DataSet for a later sync. The
        /// callback receives STARTED, a splash text, the first table as grid source and FINISHED,
        /// in that order. When IsAuto is true, a final STARTPROCESS event follows. On any exception
        /// the caller gets an ERROR event and a null return, and the ref argument keeps whatever
        /// was assigned before the failure.
        /// </summary>
        public DataSet LoadData(CLS_BackgroundCallBack CallBack, int anio, string mes, int ProjectId, bool isComplementary, bool IsAuto, ref DataSet Declaraciones)
        {
            try
            {
                CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "STARTED" });
                CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "SHOWSPLASH", StrValue = string.Format("Consultando declaraciones...") });
                // Tables[0] of the result is used as the grid source; the sync methods later also
                // expect child rows linked to it through a relation.
                Declaraciones = SemaforoDevolucionDAL.GetDeclarations(anio, mes, isComplementary, ProjectId);

                CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "SETDATASOURCE", TableValue = Declaraciones.Tables[0] });
                CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "FINISHED", StrValue = "Declaraciones cargadas correctamente" });
                // STARTPROCESS is only sent after FINISHED, so an automatic run is signalled once
                // the grid is already filled.
                if (IsAuto)
                {
                    CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "STARTPROCESS" });
                }
                return Declaraciones;
            }
            catch (Exception Ex)
            {
                // Errors are not rethrown: the message is prefixed with the method name and sent
                // to the caller, and null is returned.
                CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "ERROR", MssgError = string.Format("LoadData: {0}", Ex.Message) });
                return null;
            }
        }


        #endregion


        #region "Funciones and Sub-Funciones"

        #region "Log Files"

        /// <summary>
        /// Nombre del archivo de log
        /// </summary>
        private string FileNameLog;

        /// <summary>
        /// Crea archivo de log
        /// </summary>
        public void CreateLogFile()
        {
            try
            {
                // The path is relative, so the Log folder is created under the process's current
                // working directory, not necessarily beside the executable.
                if (!Directory.Exists(Path.Combine("Log", "SolicitudDevolucion")))
                {
                    Directory.CreateDirectory(Path.Combine("Log", "SolicitudDevolucion"));

                }
                // The name includes the current date in yyyyMMdd form, giving one file per
                // calendar day. Because it is computed only once, at construction, a long-running
                // instance keeps writing to the file of the day it started.
                FileNameLog = Path.Combine("Log", "SolicitudDevolucion", string.Format("SemaforoIVALog{0}.txt", DateTime.Now.ToString("yyyyMMdd")));
                if (!File.Exists(FileNameLog))
                {
                    File.CreateText(FileNameLog).Close();
                }
                // Opening the file for writing checks that it is writable now; a locked or
                // read-only file surfaces here as an exception prefixed with CreateLogFile.
                FileStream fStream = new FileStream(FileNameLog, FileMode.OpenOrCreate, FileAccess.Write);
                StreamWriter sWriter = new StreamWriter(fStream);
                fStream.Dispose();
            }
            catch (Exception Ex)
            {
                throw new Exception("CreateLogFile: " + Ex.Message);
            }
        }

        /// <summary>
        /// Agrega log con fecha y comentario indicado
        /// </summary>
        public void Log(string message)
        {
            try
            {
                // Appends to the file chosen by CreateLogFile; each call writes a timestamped line
                // followed by a separator line.
                using (StreamWriter FileLog = File.AppendText(FileNameLog))
                {
                    // Uses the short date plus long time in the current culture's format, so the
                    // text layout depends on the machine's regional settings.
                    FileLog.WriteLine(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString() + " : " + message);
                    FileLog.WriteLine("-------------------------------");
                };
            }
            catch (Exception Ex)
            {
                throw new Exception(string.Format("Log: {0}", Ex.Message));
            }
        }
        #endregion


        /// <summary>
        /// Valida los parametros requeridos para ejecutar un insert o update de declaración
        /// </summary>
        public bool validateParameters(Dictionary<string, object> param, string[] fields)
        {
            try
            {
                // Returns true unless a listed field is present with an empty value. Only keys
                // that actually appear in param are checked, so a required name that is missing
                // from the dictionary altogether does not make the result false.
                bool isValid = true;
                
                foreach (var field in param.Keys)
                {
                    // Example: with fields {"@IdDeclaracion","@Importe_Autorizado"} and param
                    // holding @Importe_Autorizado = DBNull.Value, Convert.ToString gives an empty
                    // string, so the method returns false. A zero amount passes, because "0" is
                    // not blank.
                    if (fields.ToList().Find(x => x == field) != null)
                        if (param[field] == null || string.IsNullOrWhiteSpace(Convert.ToString(param[field]))) 
                            isValid = false;
                }

                return isValid;
            }
            catch (Exception Ex)
            {
                // Any exception during the check is treated as invalid input rather than
                // propagated.
                return false;
            }
        }


        /// <summary>
        /// Runs the two-table variant of the sync: declarations first, then procedures. Unlike
        /// SyncDeclarations it sends no FINISHED or CLOSEFORM event, and errors are rethrown with a
        /// prefix instead of being reported through the callback.
        /// </summary>
        public void SyncDeclarationsByMonth(CLS_BackgroundCallBack CallBack, DataSet dsDeclaraciones)
        {
            try
            {
                #region "LLenar Grilla"
                // Only an absent or empty DataSet returns quietly; a DataSet with a single table
                // fails at Tables[1] and is rethrown as a SyncDeclarations error.
                if (dsDeclaraciones == null || dsDeclaraciones.Tables.Count <= 0)
                    return;

                CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "STARTED" });
                // Declarations must be written before procedures are processed, because
                // UpdateDeclarations looks up the stored record for each procedure's parent row.
                SendDeclarations(CallBack, dsDeclaraciones.Tables[0]);
                UpdateDeclarations(CallBack, dsDeclaraciones.Tables[1]);

                #endregion

            }
            catch (Exception Ex)
            {
                throw new Exception("SyncDeclarations: " + Ex.Message);
            }
        }


        /// <summary>
        /// Creates or updates one stored declaration per row of the declarations table and reports
        /// each row's outcome by its index. The row counter advances on every path except an
        /// exception, so REFRESHROW indexes stay aligned with the grid rows.
        /// </summary>
        public void SendDeclarations(CLS_BackgroundCallBack CallBack,DataTable dtDeclarations)
        {
            try
            {
                int row = 0;
                foreach (DataRow drDeclaracion in dtDeclarations.Rows)
                {
                    // A fresh helper is created for each row and used only to switch the
                    // connection to the row's project.
                    CLS_Function _bslFunction = new CLS_Function();
                    CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "SHOWSPLASH", StrValue = "Verificando Declaración..." });

                    // Called before any DAL query for the row, with the row's IdProyecto, so the
                    // lookups that follow run in that project's context.
                    _bslFunction.NewConnectionString(Convert.ToInt32(drDeclaracion["IdProyecto"]));

                    decimal saldoFavor = Convert.ToDecimal(drDeclaracion["SaldoFavor"]);
                    string IdEmpresa = (string)drDeclaracion["IdEmpresa"];
                    int Month = SemaforoDevolucionDAL.getMonthNumber(Convert.ToString(drDeclaracion["Periodo"]));
                    int Year = Convert.ToInt32(Convert.ToString(drDeclaracion["Ejercicio"]));
                    // A month of 0 is reported and the row skipped, as in SyncDeclarations, since
                    // GetBusinessDay would throw for it.
                    if (Month == 0)
                    {
                        CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "REFRESHROW", IntValue = row, StrValue = "No se puede convertir el periodo" });
                        row++;
                        continue;
                    }
                    // Any TipoDeclaracion other than exactly "Normal" (including empty) counts as
                    // complementary, i.e. 1. The same flag is later sent as @ExcluirSemaforo.
                    int isComplementary = Convert.ToString(drDeclaracion["TipoDeclaracion"]) == "Normal" ? 0 : 1;

                    SemaforoDevolucionDAL.ExistDeclaration(Convert.ToInt32(drDeclaracion["Ejercicio"]), SemaforoDevolucionDAL.getMonthNumber(Convert.ToString(drDeclaracion["Periodo"])), IdEmpresa, isComplementary);

                    string message = string.Empty;
                    // Complementary declarations are only recorded when they carry a positive
                    // credit balance; a balance of 0 or less is reported and the row skipped.
                    if (isComplementary == 1 && saldoFavor <= 0)
                    {
                        CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "REFRESHROW", IntValue = row, StrValue = "Declaración Complementaria sin Saldo a Favor" });
                        row++;
                        continue;
                    }
                    //Crear
                    Dictionary<string, object> parameters = new Dictionary<string, object>
                    {
                        {"@No_Documento", "" },
                        {"@Descripcion", "Generado automáticamente por INFOSAT" },
                        {"@IdEmpresa",IdEmpresa },
                        {"@Importe_Presentacion",   saldoFavor},
                        {"@Fecha_Presentacion",    Convert.ToDateTime(drDeclaracion["FechaPresentacion"]).ToString("yyyy-MM-dd HH:mm:ss")},
                        {"@Fecha_Declaracion", GetBusinessDay(Month, Convert.ToInt32(Year)) },
                        {"@Autor", "InfoSAT" },
                        {"@Auto", 1 },
                        {"@ExcluirSemaforo", isComplementary}
                    };

                    // The last argument is always true here, whereas SyncDeclarations passes the
                    // row's Tramite column.
                    Tuple<int, bool> FlagConfirm = SemaforoDevolucionDAL.CreateOrUpdateDeclaration(Year, Month, IdEmpresa, isComplementary, parameters, true);
                    // The message is set only when the returned id is positive and the second flag
                    // is false; any other result leaves the row without a REFRESHROW event.
                    if (FlagConfirm.Item1 > 0 && FlagConfirm.Item2 == false)
                        message += "| Saldo a favor actualizado";

                    int idDeclaracion = FlagConfirm.Item1;

                    if (!string.IsNullOrWhiteSpace(message))
                        CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "REFRESHROW", IntValue = row, StrValue = message });
                    row++;
                }
            }
            catch (Exception Ex)
            {
                throw new Exception("SendDeclarations: " + Ex.Message);
            }
        }

        /// <summary>
        /// Applies each procedure row's status to the declaration record stored for its parent row.
        /// Unlike the per-declaration loop in SyncDeclarations, this method uses FHA_CAMBIO as the
        /// change date when present, and takes extra skip checks for "En Revisión", "Requerido" and
        /// "Pagada".
        /// </summary>
        public void UpdateDeclarations(CLS_BackgroundCallBack CallBack, DataTable dtTramites)
        {
            try
            {
                int row = 0;
                int idDeclaracion = 0;
                // The message collects text from every procedure in the table and is reported
                // once, after the loop, under the current value of row.
                string message=string.Empty;

                foreach (DataRow drTramite in dtTramites.Rows)
                {
                    // The procedure's declaration is the one SendDeclarations wrote for its parent
                    // row, found as CreateOrUpdateDeclaration finds it. A procedure whose
                    // declaration was skipped there has none, and is skipped too.
                    DataRow drDeclaracion = drTramite.GetParentRow(dtTramites.ParentRelations[0]);
                    if (drDeclaracion == null)
                        continue;
                    int Month = SemaforoDevolucionDAL.getMonthNumber(Convert.ToString(drDeclaracion["Periodo"]));
                    int Year = Convert.ToInt32(Convert.ToString(drDeclaracion["Ejercicio"]));
                    string IdEmpresa = (string)drDeclaracion["IdEmpresa"];
                    // Normal declarations are found by year, month and company. Complementary ones
                    // additionally need the filing date, formatted as in SendDeclarations, because
                    // one period can hold several complementary declarations.
                    if (Convert.ToString(drDeclaracion["TipoDeclaracion"]) == "Normal")
                    {
                        DataTable dtNormal = SemaforoDevolucionDAL.GetDeclaracionNormal(Year, Month, IdEmpresa);
                        // A missing or empty result becomes id 0, which the check below treats as
                        // "not found".
                        idDeclaracion = dtNormal != null && dtNormal.Rows.Count > 0 ? Convert.ToInt32(dtNormal.Rows[0]["IdDeclaracion"]) : 0;
                    }
                    else
                        idDeclaracion = SemaforoDevolucionDAL.GetIdDeclaracionComplentaria(Year, Month, Convert.ToDateTime(drDeclaracion["FechaPresentacion"]).ToString("yyyy-MM-dd HH:mm:ss"), IdEmpresa);
                    // Procedures whose declaration cannot be found are skipped without any
                    // message.
                    if (idDeclaracion <= 0)
                        continue;

                    // Read once, before any update for this procedure, so every later check in the
                    // switch sees the values as they were before this iteration's writes.
                    DataTable dtDraftDeclarations = SemaforoDevolucionDAL.GetDeclaracion(idDeclaracion);
                    string estatusTramite = Convert.ToString(drTramite["Estatus"]);
                    string No_Documento = Convert.ToString(drTramite["NumeroControl"]);
                    string lastUpdedDatetime = string.Empty;

                    #region "Actualiza información de autorizado de estatus autorizado"

                    // Stores the authorized amount and number whenever none is recorded yet,
                    // whatever the procedure status. A blank MontoDevolver fails validation and
                    // skips the write.
                    if (dtDraftDeclarations.Rows[0]["Importe_Autorizado"] == DBNull.Value || Convert.ToDecimal(dtDraftDeclarations.Rows[0]["Importe_Autorizado"]) == 0)
                    {
                            lastUpdedDatetime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                            // The change timestamp from the procedure replaces the current time
                            // when it is present; the same fallback is repeated in the cases
                            // below.
                            if (!string.IsNullOrWhiteSpace(Convert.ToString(drTramite["FHA_CAMBIO"])))
                            {
                                lastUpdedDatetime = Convert.ToDateTime(drTramite["FHA_CAMBIO"]).ToString("yyyy-MM-dd HH:mm:ss");
                            }  

                            Dictionary<string, object> parameterUpdateAuthorize = new Dictionary<string, object>()
                            {
                                {"@IdDeclaracion", idDeclaracion},
                                {"@No_Documento", No_Documento},
                                {"@Importe_Autorizado",drTramite["MontoDevolver"] },
                                {"@Fecha_Autorizacion", lastUpdedDatetime}
                            };

                            // Requires the id, the amount and the date; @No_Documento may be
                            // blank.
                            if (validateParameters(parameterUpdateAuthorize, new string[] { "@IdDeclaracion", "@Importe_Autorizado","@Fecha_Autorizacion" }))
                            { 
                                SemaforoDevolucionDAL.ActualizarDeclaracion(parameterUpdateAuthorize);
                                message += "| Información de autorizado actualizado";
                            }
                        
                    }
                    #endregion

                    // Matching is exact on the status text, so spelling and accents must match;
                    // any unlisted status falls to default and changes nothing.
                    switch (estatusTramite)
                    {

                        // An incident number must exist or be created before the declaration can
                        // move to the review status code; without it the procedure is reported and
                        // skipped.
                        case "En Revisión":
                            //En Revisión
                            var createdIncident = SemaforoDevolucionDAL.GetOrCreateIncidentNumber(idDeclaracion, "ControlIvaRequerimiento1");

                            // This branch reports the accumulated message right away and advances
                            // row, so its text is sent as well as collected for the final report.
                            if (createdIncident <= 0)
                            {
                                message += string.Format("No se creo el numero de incidente para la declaración: {0}",idDeclaracion);
                                CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "REFRESHROW", IntValue = row, StrValue = message });
                                row++;
                                continue;
                            }

                            //consultar requerimientos de declarción



                            var estatusDeclaracion = "03";
                            // The target code starts as "03" and is changed by open (unanswered)
                            // requirements: each open REQ1 row sets "03" and each open REQ2 row
                            // sets "05", so the last open row in table order decides. Example:
                            // open REQ2 then open REQ1 gives "03".
                            var requerimientoDeclaracion = SemaforoDevolucionDAL.GetRequerimientoDeclaracion(idDeclaracion);
                            if (requerimientoDeclaracion != null && requerimientoDeclaracion.Rows.Count > 0)
                            {
                                
                                // Rows whose Fecha_Contestacion is filled leave the code as it
                                // was.
                                foreach (var req in requerimientoDeclaracion.Rows)
                                {
                                    if (Convert.ToString((req as DataRow)["Tipo"]) == "REQ1" && (req as DataRow)["Fecha_Contestacion"] == DBNull.Value)
                                        estatusDeclaracion = "03";
                                    if (Convert.ToString((req as DataRow)["Tipo"]) == "REQ2" && (req as DataRow)["Fecha_Contestacion"] == DBNull.Value)
                                        estatusDeclaracion = "05";
                                }


                            }
                            // If the stored code already equals the target, nothing is written,
                            // which keeps repeated syncs from inserting duplicate requirements.
                            if (dtDraftDeclarations != null && dtDraftDeclarations.Rows.Count > 0 && Convert.ToString(dtDraftDeclarations.Rows[0]["NombreCorto"]) == estatusDeclaracion)
                            {
                                continue;
                            }
                            else
                            {
                                lastUpdedDatetime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                                if (!string.IsNullOrWhiteSpace(Convert.ToString(drTramite["FHA_CAMBIO"])))
                                {
                                    lastUpdedDatetime = Convert.ToDateTime(drTramite["FHA_CAMBIO"]).ToString("yyyy-MM-dd HH:mm:ss");
                                }

                                var detDeclaracion = new Dictionary<string, object>
                                {
                                    {"@IdDeclaracion", idDeclaracion},
                                    {"@No_Documento", No_Documento},
                                    {"@Estatus_Declaracion", estatusDeclaracion}
                                };
                                // The only required field is the id; a blank control number is
                                // still written.
                                if (!validateParameters(detDeclaracion, new string[] { "@IdDeclaracion"}))
                                    continue;

                                SemaforoDevolucionDAL.ActualizarDeclaracion(detDeclaracion);

                                // A REQ1 requirement is inserted with the current time as request
                                // date and the procedure's change date as answer date.
                                var requerimiento = new Dictionary<string, object>()
                                {
                                    {"@IdDeclaracion",idDeclaracion },
                                    {"@RequerimientoTipo","REQ1" },
                                    { "@Fecha_Requerimiento", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")},
                                    { "@Fecha_Contestacion", lastUpdedDatetime},
                                    { "@No_Requerimiento", "Requerimiento 1"}
                                };


                                SemaforoDevolucionDAL.insertarRequerimiento(requerimiento);

                                message += "| Actualizado de Requerimiento Contestado";
                                continue;
                            }

                        // These statuses only write authorized data when none was stored. Because
                        // dtDraftDeclarations was read before the earlier update block, a record
                        // that was just filled there still looks empty here and is written again,
                        // this time with a status value.
                        case "Autorizado":
                        case "Autorizada":
                        case "En Proceso de Pago":
                        case "Autorizada Total":
                            lastUpdedDatetime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                            if (!string.IsNullOrWhiteSpace(Convert.ToString(drTramite["FHA_CAMBIO"])))
                            {
                                lastUpdedDatetime = Convert.ToDateTime(drTramite["FHA_CAMBIO"]).ToString("yyyy-MM-dd HH:mm:ss");
                            }

                            //No se ha agregado información del autorizado se agrega
                            if (dtDraftDeclarations.Rows[0]["Importe_Autorizado"] != DBNull.Value && Convert.ToDecimal(dtDraftDeclarations.Rows[0]["Importe_Autorizado"]) != 0)
                            {
                                continue;
                            }
                            else
                            {

                                // This variant passes the literal "default" as the status, while
                                // the same case in SyncDeclarations passes "01".
                                Dictionary<string, object> parameterUpdateAuth = new Dictionary<string, object>()
                                {
                                    {"@IdDeclaracion", idDeclaracion},
                                    {"@No_Documento", No_Documento},
                                    {"@Estatus_Declaracion", "default"},
                                    {"@Importe_Autorizado",drTramite["MontoDevolver"] },
                                    {"@Fecha_Autorizacion", lastUpdedDatetime}
                                };

                                // Returning false skips the write silently, with no message for
                                // this procedure.
                                if (!validateParameters(parameterUpdateAuth, new string[] { "@IdDeclaracion", "@Importe_Autorizado","@Fecha_Autorizacion"}))
                                    continue;
                                SemaforoDevolucionDAL.ActualizarDeclaracion(parameterUpdateAuth);
                                message += "| Información de autorizado actualizado";

                            }

                            continue;

                        // A record that already carries code "02" is left alone. Otherwise the
                        // status is set and a REQ1 requirement is inserted with only a request
                        // date.
                        case "Requerido":
                        case "Requerida":
                            var estatusDeclaracionReq = "02";
                            if (dtDraftDeclarations != null && dtDraftDeclarations.Rows.Count > 0 && Convert.ToString(dtDraftDeclarations.Rows[0]["NombreCorto"]) == estatusDeclaracionReq)
                            {
                                continue;
                            }

                            lastUpdedDatetime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                            var paraDetDeclaracion = new Dictionary<string, object>()
                                {
                                    {"@IdDeclaracion", idDeclaracion},
                                    {"@No_Documento", No_Documento},
                                    {"@Estatus_Declaracion", estatusDeclaracionReq}
                                };
                            if (!validateParameters(paraDetDeclaracion, new string[] { "@IdDeclaracion"}))
                                continue;

                            // Called before the status update and requirement insert; its return
                            // value is not used here.
                            SemaforoDevolucionDAL.selValidacionNoRequerimiento(Convert.ToInt32(paraDetDeclaracion["@IdDeclaracion"]));

                            SemaforoDevolucionDAL.ActualizarDeclaracion(paraDetDeclaracion);

                            var paramRequerimiento = new Dictionary<string, object>()
                            {
                                {"@IdDeclaracion",idDeclaracion },
                                {"@RequerimientoTipo","REQ1" },
                                { "@Fecha_Requerimiento", lastUpdedDatetime},
                                { "@No_Requerimiento", "Requerimiento 1"}
                            };


                            SemaforoDevolucionDAL.insertarRequerimiento(paramRequerimiento);

                            message = message + "| Actualizado en estatus de " + estatusTramite;
                            continue;

                        // A record counts as paid when its code is "06" or when it already has a
                        // received amount above zero; either case skips the procedure.
                        case "Pagada":
                            if (dtDraftDeclarations != null && dtDraftDeclarations.Rows.Count > 0 && (Convert.ToString(dtDraftDeclarations.Rows[0]["NombreCorto"]) == "06" || (dtDraftDeclarations.Rows[0]["Importe_Recibido"] != DBNull.Value && Convert.ToDecimal(dtDraftDeclarations.Rows[0]["Importe_Recibido"]) > 0)))
                            {
                                continue;
                            }
                            else
                            {
                                // Amount and date come straight from the procedure row. Validation
                                // requires both to be non-blank, so a procedure marked paid
                                // without MontoPagado or FechaPago is not recorded.
                                var detDeclaracion2 = new Dictionary<string, object>()
                                    {
                                        {"@IdDeclaracion", idDeclaracion},
                                        {"@No_Documento", No_Documento},
                                        {"@Importe_Recibido",drTramite["MontoPagado"] },
                                        {"@Fecha_Recibido", drTramite["FechaPago"] },
                                        {"@Estatus_Declaracion", "06"}
                                    };

                                if (!validateParameters(detDeclaracion2, new string[] { "@IdDeclaracion", "@Importe_Recibido","@Fecha_Recibido" }))
                                    continue;

                                SemaforoDevolucionDAL.ActualizarDeclaracion(detDeclaracion2);
                                message += "| Información de depósito actualizado";
                                continue;
                            }

                        // Every rejection or withdrawal status maps to code "07". This is written
                        // unconditionally, without validation or a check of the current code, so
                        // each sync repeats the update.
                        case "Negado":
                        case "Negada":
                        case "Rechazada":
                        case "Desistido":
                        case "Desistida":

                            var internalParam = new Dictionary<string, object>()
                            {
                                {"@IdDeclaracion", idDeclaracion},
                                {"@No_Documento", No_Documento},
                                {"@Estatus_Declaracion", "07"}
                            };

                            SemaforoDevolucionDAL.ActualizarDeclaracion(internalParam);

                            message = message + "| Actualizado con estatus "+ estatusTramite;
                            continue;

                        // Unknown statuses are ignored, and they add nothing to the message.
                        default:

                            continue;
                    }
                }

                // One summary event for the whole table; nothing is sent when no branch added
                // text.
                if (!string.IsNullOrWhiteSpace(message))
                    CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "REFRESHROW", IntValue = row, StrValue = message });
            }
            catch (Exception Ex)
            {
                throw new Exception("UpdateDeclarations: " + Ex.Message);
            }
        }
        /// <summary>
        /// Single-pass sync: each declaration row is created or updated, then its child procedures,
        /// reached through Relations[0], are applied before moving to the next row. Errors are not
        /// rethrown: the caller gets an ERROR event, and FINISHED and CLOSEFORM are sent only after
        /// every row succeeded.
        /// </summary>
        public void SyncDeclarations(CLS_BackgroundCallBack CallBack, DataSet dsDeclaraciones)
        {
            int row = 0;
            try
            {
                #region "LLenar Grilla"
                if (dsDeclaraciones == null || dsDeclaraciones.Tables.Count <= 0)
                    return;

                CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "STARTED" });

                // One helper instance is shared by all rows; only its connection string is
                // switched per row.
                CLS_Function _bslFunction = new CLS_Function();
                foreach (DataRow drDeclaracion in dsDeclaraciones.Tables[0].Rows)
                {
                    CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "SHOWSPLASH", StrValue = "Verificando Declaración..." });

                    // The project connection is switched before the row's DAL queries, as in
                    // SendDeclarations.
                    _bslFunction.NewConnectionString(Convert.ToInt32(drDeclaracion["IdProyecto"]));

                    decimal saldoFavor = Convert.ToDecimal(drDeclaracion["SaldoFavor"]);
                    string IdEmpresa = (string)drDeclaracion["IdEmpresa"];
                    int Month = SemaforoDevolucionDAL.getMonthNumber(Convert.ToString(drDeclaracion["Periodo"]));
                    int Year = Convert.ToInt32(Convert.ToString(drDeclaracion["Ejercicio"]));

                    if (Month == 0)
                    {
                        CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "REFRESHROW", IntValue = row, StrValue = "No se puede convertir el periodo" });
                        row++;
                        continue;
                    }

                    // As in SendDeclarations, anything but "Normal" is complementary and also
                    // becomes @ExcluirSemaforo.
                    int isComplementary = Convert.ToString(drDeclaracion["TipoDeclaracion"]) == "Normal" ? 0 : 1;

                    SemaforoDevolucionDAL.ExistDeclaration(Convert.ToInt32(drDeclaracion["Ejercicio"]), SemaforoDevolucionDAL.getMonthNumber(Convert.ToString(drDeclaracion["Periodo"])), IdEmpresa, isComplementary);

                    int idDeclaracion = 0;

                    string message = string.Empty;
                    if (isComplementary == 1 && saldoFavor <= 0)
                    {
                        CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "REFRESHROW", IntValue = row, StrValue = "Declaración Complementaria sin Saldo a Favor" });
                        row++;
                        continue;
                    }
                    //Crear
                    Dictionary<string, object> parameters = new Dictionary<string, object>
                    {
                        {"@No_Documento", "" },
                        {"@Descripcion", "Generado automáticamente por INFOSAT" },
                        {"@IdEmpresa",IdEmpresa },
                        {"@Importe_Presentacion",   saldoFavor},
                        {"@Fecha_Presentacion",    Convert.ToDateTime(drDeclaracion["FechaPresentacion"]).ToString("yyyy-MM-dd HH:mm:ss")},
                        {"@Fecha_Declaracion", GetBusinessDay(Month, Convert.ToInt32(Year)) },
                        {"@Autor", "InfoSAT" },
                        {"@Auto", 1 },
                        {"@ExcluirSemaforo", isComplementary}
                    };

                    // Here the Tramite column of the row decides the last argument.
                    // Convert.ToBoolean throws on a value it cannot convert, which ends the whole
                    // sync with an ERROR event.
                    Tuple<int, bool> FlagConfirm = SemaforoDevolucionDAL.CreateOrUpdateDeclaration(Year, Month, IdEmpresa, isComplementary, parameters, Convert.ToBoolean(drDeclaracion["Tramite"]));
                    if (FlagConfirm.Item1 > 0 && FlagConfirm.Item2 == false)
                        message += "| Saldo a favor actualizado";

                    idDeclaracion = FlagConfirm.Item1;

                    // Child procedures are applied to the id just returned, so they always target
                    // the record written in this iteration. With no relation in the DataSet,
                    // Relations[0] throws.
                    foreach (DataRow drTramite in drDeclaracion.GetChildRows(dsDeclaraciones.Relations[0]))
                    {
                        // Re-read for every procedure, so a later procedure of the same
                        // declaration sees the writes made by earlier ones.
                        DataTable dtDraftDeclarations = SemaforoDevolucionDAL.GetDeclaracion(idDeclaracion);
                        string estatusTramite = Convert.ToString(drTramite["Estatus"]);
                        string No_Documento = Convert.ToString(drTramite["NumeroControl"]);
                        string lastUpdedDatetime = string.Empty;

                        #region "Actualiza información de autorizado de estatus autorizado"

                        // Assumes the record has at least one row. Unlike UpdateDeclarations, the
                        // authorization date here is always the current time.
                        if (dtDraftDeclarations.Rows[0]["Importe_Autorizado"] == DBNull.Value || Convert.ToDecimal(dtDraftDeclarations.Rows[0]["Importe_Autorizado"]) == 0)
                        {
                            lastUpdedDatetime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                            Dictionary<string, object> parameterUpdateAuth = new Dictionary<string, object>()
                            {
                                {"@IdDeclaracion", idDeclaracion},
                                {"@No_Documento", No_Documento},
                                {"@Importe_Autorizado",drTramite["MontoDevolver"] },
                                {"@Fecha_Autorizacion", lastUpdedDatetime}
                            };
                             if (validateParameters(parameterUpdateAuth, new string[] { "@IdDeclaracion", "@Importe_Autorizado","@Fecha_Autorizacion" }))
                            { 
                                SemaforoDevolucionDAL.ActualizarDeclaracion(parameterUpdateAuth);
                                message += "| Información de autorizado actualizado";
                            }
                        }
                        #endregion

                        // Same status mapping as UpdateDeclarations, except for the differences
                        // noted on the individual cases.
                        switch (estatusTramite)
                        {

                            case "En Revisión":
                                //En Revisión
                                var createdIncident = SemaforoDevolucionDAL.GetOrCreateIncidentNumber(idDeclaracion, "ControlIvaRequerimiento1");

                                if (createdIncident <= 0)
                                {
                                    message += string.Format("No se creo el numero de incidente para la declaración: {0}", idDeclaracion);
                                    CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "REFRESHROW", IntValue = row, StrValue = message });
                                    row++;
                                    continue;
                                }

                                // No lookup of open requirements is made here, so the target code
                                // is always "03".
                                var estatusDeclaracion = "03";
                                if (dtDraftDeclarations != null && dtDraftDeclarations.Rows.Count > 0 && Convert.ToString(dtDraftDeclarations.Rows[0]["NombreCorto"]) == estatusDeclaracion)
                                {
                                    continue;
                                }
                                else
                                {
                                    lastUpdedDatetime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                                    
                                    var detDeclaracion = new Dictionary<string, object>
                                    {
                                        {"@IdDeclaracion", idDeclaracion},
                                        {"@No_Documento", No_Documento},
                                        {"@Estatus_Declaracion", estatusDeclaracion}
                                    };
                                    if (!validateParameters(detDeclaracion, new string[] { "@IdDeclaracion" }))
                                        continue;

                                    SemaforoDevolucionDAL.ActualizarDeclaracion(detDeclaracion);

                                    var requerimiento = new Dictionary<string, object>()
                                    {
                                        {"@IdDeclaracion",idDeclaracion },
                                        {"@RequerimientoTipo","REQ1" },
                                        { "@Fecha_Requerimiento", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")},
                                        { "@Fecha_Contestacion", lastUpdedDatetime},
                                        { "@No_Requerimiento", "Requerimiento 1"}
                                    };


                                    SemaforoDevolucionDAL.insertarRequerimiento(requerimiento);

                                    message += "| Actualizado de Requerimiento Contestado";
                                    continue;
                                }

                            // When no authorized amount is stored yet, it is written together with
                            // status "01" and the current time as authorization date.
                            case "Autorizado":
                            case "Autorizada":
                            case "En Proceso de Pago":
                            case "Autorizada Total":
                                lastUpdedDatetime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                                //No se ha agregado información del autorizado se agrega
                                if (dtDraftDeclarations.Rows[0]["Importe_Autorizado"] != DBNull.Value && Convert.ToDecimal(dtDraftDeclarations.Rows[0]["Importe_Autorizado"]) != 0)
                                {
                                    continue;
                                }
                                else
                                {
                                    //Estatus es autorizado redundante por si ya estaba la declaración a medio camino
                                    var detDeclaracion = new Dictionary<string, object>()
                                    {
                                        {"@IdDeclaracion", idDeclaracion},
                                        {"@No_Documento", No_Documento},
                                        {"@Estatus_Declaracion", "01"},
                                        {"@Importe_Autorizado",drTramite["MontoDevolver"] },
                                        {"@Fecha_Autorizacion", lastUpdedDatetime}
                                    };

                                    // Requires id, amount and date; the date is always filled, so
                                    // in practice only a blank MontoDevolver prevents the write.
                                    if (!validateParameters(detDeclaracion, new string[] { "@IdDeclaracion", "@Importe_Autorizado", "@Fecha_Autorizacion" }))
                                        continue;
                                    SemaforoDevolucionDAL.ActualizarDeclaracion(detDeclaracion);
                                    message += "| Información de autorizado actualizado";

                                }

                                continue;

                            // Unlike UpdateDeclarations, there is no check for an existing "02"
                            // code, so each run updates the status and inserts another REQ1
                            // requirement.
                            case "Requerido":
                            case "Requerida":
                                // Code written to the declaration; the same time value serves as
                                // the requirement's request date below.
                                var estatusDeclaracionReq = "02";

                                lastUpdedDatetime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                                var paraDetDeclaracion = new Dictionary<string, object>()
                                    {
                                        {"@IdDeclaracion", idDeclaracion},
                                        {"@No_Documento", No_Documento},
                                        {"@Estatus_Declaracion", estatusDeclaracionReq}
                                    };
                                if (!validateParameters(paraDetDeclaracion, new string[] { "@IdDeclaracion" }))
                                    continue;

                                SemaforoDevolucionDAL.selValidacionNoRequerimiento(Convert.ToInt32(paraDetDeclaracion["@IdDeclaracion"]));

                                SemaforoDevolucionDAL.ActualizarDeclaracion(paraDetDeclaracion);

                                var paramRequerimiento = new Dictionary<string, object>()
                                {
                                    {"@IdDeclaracion",idDeclaracion },
                                    {"@RequerimientoTipo","REQ1" },
                                    { "@Fecha_Requerimiento", lastUpdedDatetime},
                                    { "@No_Requerimiento", "Requerimiento 1"}
                                };

                                SemaforoDevolucionDAL.insertarRequerimiento(paramRequerimiento);

                                message = message + "| Actualizado en estatus de " + estatusTramite;
                                continue;

                            case "Pagada":

                                // Only status "06" counts as paid here. The paid amount and the
                                // payment date are stored with the status.
                                if (dtDraftDeclarations != null && dtDraftDeclarations.Rows.Count > 0 && Convert.ToString(dtDraftDeclarations.Rows[0]["NombreCorto"]) == "06")
                                {
                                    continue;
                                }
                                else
                                {
                                    // The paid amount and date are passed as they come from the
                                    // procedure row, including DBNull when they are empty.
                                    var detDeclaracion2 = new Dictionary<string, object>()
                                    {
                                        {"@IdDeclaracion", idDeclaracion},
                                        {"@No_Documento", No_Documento},
                                        {"@Importe_Recibido",drTramite["MontoPagado"] },
                                        {"@Fecha_Recibido", drTramite["FechaPago"] },
                                        {"@Estatus_Declaracion", "06"}
                                    };

                                    // Only the id is required here, so a payment without amount or
                                    // date still sets code "06".
                                    if (!validateParameters(detDeclaracion2, new string[] { "@IdDeclaracion" }))
                                        continue;

                                    SemaforoDevolucionDAL.ActualizarDeclaracion(detDeclaracion2);
                                    message += "| Información de depósito actualizado";
                                    continue;
                                }

                            // Written on every run, as in UpdateDeclarations, without checking the
                            // current code.
                            case "Negado":
                            case "Negada":
                            case "Rechazada":
                            case "Desistido":
                            case "Desistida":

                                var internalParam = new Dictionary<string, object>()
                                {
                                    {"@IdDeclaracion", idDeclaracion},
                                    {"@No_Documento", No_Documento},
                                    {"@Estatus_Declaracion", "07"}
                                };

                                SemaforoDevolucionDAL.ActualizarDeclaracion(internalParam);

                                message = message + "| Actualizado con estatus " + estatusTramite;
                                continue;

                            // Statuses not listed leave the declaration and the message unchanged.
                            default:

                                continue;
                        }
                    }
                    // One event per declaration row, sent only when some step added text; row
                    // advances either way to stay aligned with the grid.
                    if (!string.IsNullOrWhiteSpace(message))
                        CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "REFRESHROW", IntValue = row, StrValue = message });
                    row++;
                }

                // FINISHED and CLOSEFORM are sent only after every declaration was processed; an
                // exception skips both.
                CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "FINISHED", StrValue = "Proceso terminado correctamente" });
                CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "CLOSEFORM" });

                #endregion
               
            }
            catch (Exception Ex)
            {
                // The exception is consumed here; callers learn of it only through the ERROR
                // event.
                CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "ERROR", MssgError = string.Format("SyncDeclarations: {0}", Ex.Message) });
            }
        }



        private string getStatus(string status)
        {
            try
            {
                if (status == "")
                    return "";
                return "";
            }
            catch (Exception Ex)
            {
                return "";
            }
        }

        /// <summary>
        /// Returns the first Monday-to-Friday date of the given month; holidays are not considered.
        /// Example: if the 1st falls on a Saturday, days 1 and 2 are skipped and the 3rd, a Monday,
        /// is returned.
        /// </summary>
        private DateTime GetBusinessDay(int month, int year)
        {
            DateTime firstDayOfMonth;
            DateTime firstDayFollowingMonth;
            DateTime lastDayOfMonth;

            try
            {
                // A month outside 1 to 12 makes the DateTime constructor throw, which is rethrown
                // with the GetBusinessDay prefix; that is why callers skip a month of 0.
                firstDayOfMonth = new DateTime(year, month, 1);

                firstDayFollowingMonth = firstDayOfMonth.AddMonths(1);

                lastDayOfMonth = firstDayFollowingMonth.AddDays(-1);


                // The bound is the day count minus one (29 passes for a 30-day month), which is
                // enough because a weekday always occurs within the first three days.
                for (int index = 0; index < (lastDayOfMonth - firstDayOfMonth).Days; index++)
                {
                    var date = new DateTime(year, month, index + 1);
                    // Only Saturday and Sunday are excluded.
                    if (date.DayOfWeek != DayOfWeek.Saturday && date.DayOfWeek != DayOfWeek.Sunday)
                        return date;
                }

                return default(DateTime);

            }
            catch (Exception Ex)
            {
                throw new Exception("GetBusinessDay: " + Ex.Message);
            }
        }

        /// <summary>
        /// Builds a two-column table (Id, Name) of the configured projects, suitable as a list
        /// source. When the configuration lists none, an empty table with both columns is returned.
        /// </summary>
        public DataTable GetProjects()
        {
            try
            {
                CLS_Function _bslFunction = new CLS_Function();
                // Projects come from the configuration held by the DAL; each entry's IdEmpresa is
                // used both as the row Id and as the key for looking up the project.
                List<CLS_ConfigurationIVA_Info.CLS_Proyectos_Info> ListProjects = SemaforoDevolucionDAL.ConfigurationIVAInfo.Proyectos;
                DataTable Projects = new DataTable();
                Projects.Columns.Add("Id", typeof(int));
                Projects.Columns.Add("Name", typeof(string));

                if (ListProjects != null && ListProjects.Count > 0)
                {
                    foreach (CLS_ConfigurationIVA_Info.CLS_Proyectos_Info listProject in ListProjects)
                    {
                        // One lookup per configured project; the Name column takes
                        // ConfigurationName from the returned project info.
                        CLS_ProjectInfo ProjectInfo = _bslFunction.GetProject(listProject.IdEmpresa);
                        Projects.Rows.Add(listProject.IdEmpresa, ProjectInfo.ConfigurationName);
                    }
                }
                // Rows keep the order of the configuration list.
                return Projects;
            }
            catch (Exception Ex)
            {
                throw new Exception("GetProjects: " + Ex.Message);
            }
        }






        #endregion

    }

}
