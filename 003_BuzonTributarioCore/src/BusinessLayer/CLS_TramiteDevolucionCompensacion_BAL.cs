/*
 * Keeps the refund and compensation procedure records held in an eBook named by BookName, and
 * attaches their resolution PDFs. The constructors resolve the book once into bookInfo, and the
 * file methods key every attachment on that book's Id. GetBookStructure and GetTemplateFields
 * describe the book's layout. CalculateKpis and the report and dashboard methods feed status
 * screens, while the CRUD methods pass straight through to the DAL. FixTramites and
 * AppendAcuseFromFileData send PDFs to AppendAcuseFromFile, which reads a control number from the
 * text, finds the matching record, sets its Acuse name, stores the file through SaveFile and then
 * deletes the local copy.
 */
using BuzonTributarioCore.DataLayer;
using BuzonTributarioCore.EntityObjects;
using DevExpress.Pdf;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.EVRERA.BusinessLayer;
using static LORVAVEX.EVRERA.GLOBAL;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace BuzonTributarioCore.BusinessLayer
{
    public class CLS_TramiteDevolucionCompensacion_BAL
    {
        /// <summary>
        /// Data access object that every CRUD method delegates to; it is built with or without a
        /// connection string depending on the constructor.
        /// </summary>
        CLS_TramiteDevolucionCompensacion_DAL tramiteDevolucionCompensacionDAL;
        /// <summary>
        /// Stamped on the template built in GetBookStructure.
        /// </summary>
        public const string TemplateVersion = "1.0.0.6";
        /// <summary>
        /// Book key, used to look the book up in both constructors, to name the structure in
        /// GetBookStructure and to ask CLS_MAESTRA for the header table.
        /// </summary>
        public const string BookName = "BTTramiteDevolucionCompensacion";
        CLS_Book bookBAL;
        /// <summary>
        /// Resolved once at construction and never reassigned. SaveFile does nothing when it is
        /// null, and DownloadFile reads its Id.
        /// </summary>
        readonly CLS_BookInfo bookInfo;
        #region Reportes
        /// <summary>
        /// Lookup name for the report record, so repeated calls to GetOrCreateReportTramites find
        /// and refresh the same record instead of adding another.
        /// </summary>
        public const string _TramiteReportName = "Report_EstadisticasTramitesDevolucion";
        /// <summary>
        /// Lookup name for the dashboard record, used the same way by GetOrCreateDashboardTramites.
        /// </summary>
        public const string _TramiteDashboardName = "eDash_EstadisticasTramitesDevolucion";
        #endregion
        /// <summary>
        /// Section label given to both KPI indicators and passed to the progress callback.
        /// </summary>
        public const string _sectionName = "Devoluciones";

        /// <summary>
        /// Passed to the file attachment objects in SaveFile and DownloadFile. The parameterless
        /// constructor leaves it unset.
        /// </summary>
        public string ConnectionString { get; set; }

        /// <summary>
        /// Builds the DAL and the book object without a connection string, then looks up the book
        /// by BookName.
        /// </summary>
        public CLS_TramiteDevolucionCompensacion_BAL()
        {
            tramiteDevolucionCompensacionDAL = new CLS_TramiteDevolucionCompensacion_DAL();
            bookBAL = new CLS_Book();
            bookInfo = bookBAL.GetBook(BookName);
        }
        /// <summary>
        /// Sets the same connection string on the property, the DAL and the book object before the
        /// book lookup, so all of them use one database.
        /// </summary>
        public CLS_TramiteDevolucionCompensacion_BAL(string connectionString)
        {
            this.ConnectionString = connectionString;
            this.tramiteDevolucionCompensacionDAL = new CLS_TramiteDevolucionCompensacion_DAL(connectionString);
            this.bookBAL = new CLS_Book() { ConnectionString = connectionString };
            bookInfo = bookBAL.GetBook(BookName);
        }

        /// <summary>
        /// Builds the book definition from the fixed name, description and Active status plus the
        /// template fields. Any failure is rethrown as a new Exception that keeps only the message,
        /// prefixed with the method name.
        /// </summary>
        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            try
            {
                // This local shadows the bookInfo field; the definition built here is independent
                // of the book loaded at construction.
                var bookInfo = new CLS_BookInfo
                {
                    Name = BookName,
                    Description = "Almacena información de tramites de devoluciones y compensaciones.",
                    Status = CLS_BookInfo.eStatus.Active,
                };
                var template = new CLS_Template()
                {
                    Version = TemplateVersion,
                    Description = BookName,
                    Fields = GetTemplateFields()
                };
                return new CLS_BookStructure(AssemblyName, bookInfo, "Book", template);
            }
            catch (Exception ex)
            {
                throw new Exception($"GetBookStructure: {ex.Message}");
            }
        }
        /// <summary>
        /// Returns 17 fields: 16 in header section 'E' and 1 in section 'D'. Header fields share
        /// X=5 and width 112 and stack 20 units apart, from Y=26 to Y=326 (26 + 15×20). Their
        /// TabIndex rises in steps of 4, from 4 to 64.
        /// </summary>
        public CLS_Template_Field_Collection GetTemplateFields()
        {
            var fieldsCollection = new CLS_Template_Field_Collection();
            // NumeroControl is the value InsertIfNotExists and AppendAcuseFromFile use to find an
            // existing record.
            var item = new CLS_Template_Fields()
            {
                SectionType = 'E',
                FieldType = "TEXTO",
                FieldName = "NumeroControl",
                Description = "Numero de control",
                Coord_X = 5,
                Coord_Y = 26,
                Width = 112,
                TabIndex = 4,
                ActualizaChecka = true
            };

            fieldsCollection.Add(item);

            // A new object is created before each Add, so every entry in the collection is a
            // separate instance rather than one reused reference.
            item = new CLS_Template_Fields()
            {
                SectionType = 'E',
                FieldType = "TEXTO",
                FieldName = "TipoSolicitud",
                Description = "Tipo de solicitud",
                Coord_X = 5,
                Coord_Y = 46,
                Width = 112,
                TabIndex = 8,
                ActualizaChecka = true
            };

            fieldsCollection.Add(item);

            item = new CLS_Template_Fields()
            {
                SectionType = 'E',
                FieldType = "TEXTO",
                FieldName = "Estatus",
                Description = "Estatus",
                Coord_X = 5,
                Coord_Y = 66,
                Width = 112,
                TabIndex = 12,
                ActualizaChecka = true
            };

            fieldsCollection.Add(item);

            item = new CLS_Template_Fields()
            {
                SectionType = 'E',
                FieldType = "TEXTO",
                FieldName = "TipoTramite",
                Description = "Tipo de tramite",
                Coord_X = 5,
                Coord_Y = 86,
                Width = 112,
                TabIndex = 16,
                ActualizaChecka = true
            };

            fieldsCollection.Add(item);

            item = new CLS_Template_Fields()
            {
                SectionType = 'E',
                FieldType = "TEXTO",
                FieldName = "Impuesto",
                Description = "Impuesto",
                Coord_X = 5,
                Coord_Y = 106,
                Width = 112,
                TabIndex = 20,
                ActualizaChecka = true
            };

            fieldsCollection.Add(item);

            item = new CLS_Template_Fields()
            {
                SectionType = 'E',
                FieldType = "TEXTO",
                FieldName = "Concepto",
                Description = "Concepto",
                Coord_X = 5,
                Coord_Y = 126,
                Width = 112,
                TabIndex = 24,
                ActualizaChecka = true
            };

            fieldsCollection.Add(item);

            // Ejercicio is numeric here, matching the int parameter of
            // GetEntityObjectsByEjercicio.
            item = new CLS_Template_Fields()
            {
                SectionType = 'E',
                FieldType = "NUMERO",
                FieldName = "Ejercicio",
                Description = "Ejercicio",
                Coord_X = 5,
                Coord_Y = 146,
                Width = 112,
                TabIndex = 28,
                ActualizaChecka = true
            };

            fieldsCollection.Add(item);

            item = new CLS_Template_Fields()
            {
                SectionType = 'E',
                FieldType = "TEXTO",
                FieldName = "Periodo",
                Description = "Periodo",
                Coord_X = 5,
                Coord_Y = 166,
                Width = 112,
                TabIndex = 32,
                ActualizaChecka = true
            };

            fieldsCollection.Add(item);

            // Date fields use type FECHA; FechaPago below does the same.
            item = new CLS_Template_Fields()
            {
                SectionType = 'E',
                FieldType = "FECHA",
                FieldName = "FechaPresentacion",
                Description = "Fecha de presentacion",
                Coord_X = 5,
                Coord_Y = 186,
                Width = 112,
                TabIndex = 36,
                ActualizaChecka = true
            };

            fieldsCollection.Add(item);

            item = new CLS_Template_Fields()
            {
                SectionType = 'E',
                FieldType = "NUMERO",
                FieldName = "MontoDevolver",
                Description = "Monto a devolver",
                Coord_X = 5,
                Coord_Y = 206,
                Width = 112,
                TabIndex = 40,
                ActualizaChecka = true
            };

            fieldsCollection.Add(item);

            item = new CLS_Template_Fields()
            {
                SectionType = 'E',
                FieldType = "FECHA",
                FieldName = "FechaPago",
                Description = "Fecha de pago",
                Coord_X = 5,
                Coord_Y = 226,
                Width = 112,
                TabIndex = 44,
                ActualizaChecka = true
            };

            fieldsCollection.Add(item);

            item = new CLS_Template_Fields()
            {
                SectionType = 'E',
                FieldType = "NUMERO",
                FieldName = "MontoPagado",
                Description = "Monto pagado",
                Coord_X = 5,
                Coord_Y = 246,
                Width = 112,
                TabIndex = 48,
                ActualizaChecka = true
            };

            fieldsCollection.Add(item);

            // The only field with an explicit Length (9000) and MultiLine enabled.
            item = new CLS_Template_Fields()
            {
                SectionType = 'E',
                FieldType = "TEXTO",
                FieldName = "Observaciones",
                Description = "Observaciones",
                Coord_X = 5,
                Coord_Y = 266,
                Length = 9000,
                Width = 112,
                TabIndex = 52,
                MultiLine = true,
                ActualizaChecka = true
            };

            fieldsCollection.Add(item);

            // The field name "Acuse" is the same string AppendAcuseFromFile passes to SaveFile, so
            // uploaded resolutions attach to this field.
            item = new CLS_Template_Fields()
            {
                SectionType = 'E',
                FieldType = "TEXTO",
                FieldName = "Acuse",
                Description = "Acuse",
                Coord_X = 5,
                Coord_Y = 286,
                Width = 112,
                TabIndex = 56,
                ActualizaChecka = true
            };

            fieldsCollection.Add(item);

            item = new CLS_Template_Fields()
            {
                SectionType = 'E',
                FieldType = "TEXTO",
                FieldName = "NoDeclaracion",
                Description = "NoDeclaracion",
                Coord_X = 5,
                Coord_Y = 306,
                Width = 112,
                TabIndex = 60,
                ActualizaChecka = true
            };

            fieldsCollection.Add(item);

            item = new CLS_Template_Fields()
            {
                SectionType = 'E',
                FieldType = "TEXTO",
                FieldName = "AcuseRecibo",
                Description = "AcuseRecibo",
                Coord_X = 5,
                Coord_Y = 326,
                Width = 112,
                TabIndex = 64,
                ActualizaChecka = true
            };

            fieldsCollection.Add(item);

            // The single section 'D' field restarts at Y=26 and TabIndex 4 because it belongs to
            // its own section. InsertIfNotExists fills it with the Id of the previous status from
            // the status catalog.
            item = new CLS_Template_Fields()
            {
                SectionType = 'D',
                FieldType = "CLAVE",
                FieldName = "EstatusAnterior",
                Description = "Clave Estatus",
                Coord_X = 5,
                Coord_Y = 26,
                Width = 112,
                TabIndex = 4,
                ActualizaChecka = true
            };

            fieldsCollection.Add(item);
            return fieldsCollection;
        }

        /// <summary>
        /// Returns two indicators in a fixed order: data freshness first ("Devolution_0"), then
        /// pending information requests ("Devolution_1"). progressFunction is called once at the
        /// start and must not be null.
        /// </summary>
        public List<CLS_Indicador_Info> CalculateKpis(Action<string, string> progressFunction)
        {
            try
            {
                var indicadores = new List<CLS_Indicador_Info>();
                progressFunction(_sectionName, "Actualizando Indicadores");

                // Verificando que exista una actualización del dia de hoy
                CLS_Indicador_Info indicadorHoy;
                // Gets the last successful sync log record for the TramiteDevolucion process type,
                // or null when there is none.
                var bitacora = new CLS_Bitacora_BAL().GetLastSucessOrDefaultRecordByProcessType(CLS_Bitacora_Info.SyncProcessType.TramiteDevolucion);
                // Compares only the date parts as short-date strings in the current culture.
                // Example: a sync that started at 23:50 yesterday gives false today, and one that
                // started at 00:05 today gives true.
                var todayOk = bitacora != null && (bitacora.InitialDate.ToShortDateString() == DateTime.Now.ToShortDateString());
                // The observation uses the es-MX long date format ("D") plus the log record's own
                // observation text.
                indicadorHoy = new CLS_Indicador_Info
                {
                    Clave = "Devolution_0",
                    Seccion = _sectionName,
                    Nombre = "Actualización de datos",
                    Ok = todayOk,
                    Observacion = bitacora == null ? "Se requiere sincronizar la información" : ($"Ultima sincronización {bitacora.InitialDate.ToString("D", new CultureInfo("es-MX"))} {bitacora?.Observation}"),
                    UltimaVerificacion = DateTime.Now
                };

                indicadores.Add(indicadorHoy);

                // Verificar si existen tramites que requieran mayor información
                var tramitesMayorInformacion = tramiteDevolucionCompensacionDAL.GetEntityObjectsWithStatusRequired();
                // Ok for the second indicator is true only when the DAL returns null. Otherwise
                // the observation reports the Count of the returned list.
                var hayMayoresSolicitudes = tramitesMayorInformacion != null;
                indicadorHoy = new CLS_Indicador_Info
                {
                    Clave = "Devolution_1",
                    Seccion = _sectionName,
                    Nombre = "Solicitudes de información en tramites.",
                    Ok = !hayMayoresSolicitudes,
                    Observacion = (hayMayoresSolicitudes) ? $"Existen {tramitesMayorInformacion.Count} tramites que requieren mayor información o documentación." : "",
                    UltimaVerificacion = DateTime.Now
                };

                indicadores.Add(indicadorHoy);

                return indicadores;
            }
            catch (Exception ex)
            {
                throw new Exception("CalculateKpis: " + ex.Message);
            }
        }

        /// <summary>
        /// Refreshes the report first, then loads the dashboard by name or creates a new one, and
        /// overwrites its name, description, XML and type. It saves only when UpdateByChk is set.
        /// An existing positive Id takes precedence over the Save result. Example: an existing
        /// dashboard with Id 7 returns 7 whether or not it was saved; a new one returns the Save
        /// result when UpdateByChk is set, and 0 otherwise.
        /// </summary>
        public int GetOrCreateDashboardTramites()
        {
            try
            {
                // Verificar que exista al reporte y actualizarlo si es necesario
                var m_IdReporte = GetOrCreateReportTramites();

                var dashBAL = new CLS_DashboardBAL();
                CLS_DashboardInfo dashboardInfo = null;

                var dashId = dashBAL.GetId(_TramiteDashboardName);
                dashboardInfo = dashBAL.GetEntityObject(dashId);

                // GetEntityObject returns null when no dashboard exists under that name, so a
                // fresh info object is filled in instead.
                if (dashboardInfo == null)
                    dashboardInfo = new CLS_DashboardInfo();

                dashboardInfo.Name = _TramiteDashboardName;
                dashboardInfo.Description = "Dashboard Estadísticas Tramite de Devoluciones y Compensaciones";
                dashboardInfo.XMLName = "Dash_HistorialTramites.xml";
                // The layout is reloaded from the embedded resource on every call, so a saved
                // dashboard always carries the resource's current XML.
                dashboardInfo.XMLContent = Properties.Resources.HistorialTramites;
                dashboardInfo.DashboardType = CLS_DashboardInfo.eDashboardType.Consulta;

                int m_IdDashboard = 0;
                if (dashboardInfo.UpdateByChk)
                {
                    m_IdDashboard = dashBAL.Save(dashboardInfo, null);
                }

                if (dashboardInfo.Id > 0)
                {
                    m_IdDashboard = dashboardInfo.Id;
                }

                return m_IdDashboard;
            }
            catch (Exception ex)
            {
                throw new Exception($"GetOrCreateDashboardDeclaraciones: {ex.Message}");
            }
        }
        /// <summary>
        /// Follows the same find-or-create pattern as the dashboard method. The SQL text comes from
        /// the DAL's GetTramiteReportScript, and saving is gated by ActualizarPorChk.
        /// </summary>
        private int GetOrCreateReportTramites()
        {
            try
            {
                // Verificar que exista al reporte y actualizarlo si es necesario
                int m_IdReporte = 0;

                var maestraBAL = new CLS_MAESTRA();
                var headerTable = maestraBAL.GetHeaderTableName(BookName);
                var tramiteDAL = new CLS_TramiteDevolucionCompensacion_DAL();
                var scriptMagistral = tramiteDAL.GetTramiteReportScript();

                var reportBAL = new CLS_ReportBAL();

                var reportInfo = reportBAL.GetReport(_TramiteReportName);

                if (reportInfo == null)
                    reportInfo = new CLS_ReportInfo();

                reportInfo.Name = _TramiteReportName;
                reportInfo.Description = "Reporte de estadisticas de Tramites de Devolución y Compensaciones";
                reportInfo.ReportType = CLS_ReportInfo.eReportType.Query;
                // The SQL is reassigned on each call, so a saved report picks up the current
                // script.
                reportInfo.SQLStatement = scriptMagistral;

                if (reportInfo.ActualizarPorChk)
                {
                    m_IdReporte = reportBAL.Save(reportInfo, null);
                }

                if (reportInfo.Id > 0)
                {
                    m_IdReporte = reportInfo.Id;
                }
                return m_IdReporte;

            }
            catch (Exception ex)
            {
                throw new Exception($"GetOrCreateReportTramites: {ex.Message}");
            }
        }

        #region Interacción con la capa de datos
        /// <summary>
        /// Chooses insert or update by Id: 0 means a new record. It returns the DAL's result, which
        /// AppendAcuseFromFile treats as success when greater than 0.
        /// </summary>
        public int Save(CLS_TramiteDevolucionCompensacion_Info TramiteDevolucionCompensacionInfo)
        {
            try
            {
                if (TramiteDevolucionCompensacionInfo.Id == 0)
                {
                    return tramiteDevolucionCompensacionDAL.Insert(TramiteDevolucionCompensacionInfo);
                }
                else
                {
                    return tramiteDevolucionCompensacionDAL.Update(TramiteDevolucionCompensacionInfo);
                }

            }
            catch (Exception ex)
            {
                throw new Exception("Save: " + ex.Message);
            }
        }
        /// <summary>
        /// Upserts by NumeroControl. A missing record is inserted. An existing one is updated only
        /// when its status differs, ignoring case, and a history detail recording the old status is
        /// added. Example: stored "EN PROCESO" against incoming "en proceso" returns 0 with no
        /// write; incoming "AUTORIZADA" triggers the update. It also returns 0 when the found
        /// record's Id is not positive.
        /// </summary>
        public int InsertIfNotExists(CLS_TramiteDevolucionCompensacion_Info devolucionInfo)
        {
            try
            {
                var estalusBAL = new CLS_EstatusTramites_BAL();
                // Adds the incoming status to the status catalog before any record that references
                // it is written.
                estalusBAL.InsertIfNotExists(devolucionInfo.Estatus);

                var entity = tramiteDevolucionCompensacionDAL.GetEntityObject(devolucionInfo.NumeroControl);
                if (entity == null)
                {
                    return tramiteDevolucionCompensacionDAL.Insert(devolucionInfo);
                }
                else if (entity.Id > 0)
                {
                    // A stored null status counts as a change, so it is replaced.
                    if (entity.Estatus == null || !entity.Estatus.Equals(devolucionInfo.Estatus, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Copying the stored Id makes Update target the existing row instead of
                        // the incoming object's Id.
                        devolucionInfo.Id = entity.Id;

                        if (devolucionInfo.Detalles == null)
                            devolucionInfo.Detalles = new List<CLS_TramiteDevolucionCompensacionDET_Info>();

                        // Adds the old status to the catalog too, so the lookup by name on the
                        // next line can find its Id.
                        estalusBAL.InsertIfNotExists(entity.Estatus);
                        var tramiteEstado = estalusBAL.GetEntityObjectByName(entity.Estatus);
                        // The detail row holds the catalog Id of the previous status, building one
                        // history entry per status change.
                        devolucionInfo.Detalles.Add(new CLS_TramiteDevolucionCompensacionDET_Info { EstatusAnterior = tramiteEstado.Id});

                        return tramiteDevolucionCompensacionDAL.Update(devolucionInfo);
                    }
                }
                return 0;
            }
            catch (Exception ex)
            {
                throw new Exception($"Save:{ex.Message}");
            }
        }
        /// <summary>
        /// The remaining data methods pass their arguments unchanged to the DAL and only add the
        /// method name to the message of any error.
        /// </summary>
        public int DeleteLogic(int Id)
        {
            try
            {
                return tramiteDevolucionCompensacionDAL.DeleteLogic(Id);
            }
            catch (Exception ex)
            {
                throw new Exception($"DeleteLogic: {ex.Message}");
            }
        }
        public CLS_TramiteDevolucionCompensacion_Info GetEntityObject(int Id)
        {
            try
            {
                return tramiteDevolucionCompensacionDAL.GetEntityObject(Id);
            }
            catch (Exception ex)
            {
                throw new Exception($"GetEntityObject: {ex.Message}");
            }
        }
        /// <summary>
        /// Lookup by control number, used by AppendAcuseFromFile once the number has been read from
        /// a PDF.
        /// </summary>
        public CLS_TramiteDevolucionCompensacion_Info GetEntityObject(string NumeroControl)
        {
            try
            {
                return tramiteDevolucionCompensacionDAL.GetEntityObject(NumeroControl);
            }
            catch (Exception ex)
            {
                throw new Exception($"GetEntityObject: {ex.Message}");
            }
        }
        public List<CLS_TramiteDevolucionCompensacion_Info> GetEntityObjects()
        {
            try
            {
                return tramiteDevolucionCompensacionDAL.GetEntityObjects();
            }
            catch (Exception ex)
            {
                throw new Exception($"GetEntityObjects: {ex.Message}");
            }
        }
        public List<CLS_TramiteDevolucionCompensacion_Info> GetEntityObjectsByEjercicio(int Ejercicio)
        {
            try
            {
                return tramiteDevolucionCompensacionDAL.GetEntityObjectsByEjercicio(Ejercicio);
            }
            catch (Exception ex)
            {
                throw new Exception($"GetEntityObjectsByEjercicio: {ex.Message}");
            }
        }
        /// <summary>
        /// Both lists are handed to the DAL as strings; this layer does not parse or check them.
        /// </summary>
        public List<CLS_TramiteDevolucionCompensacion_Info> GetEntityObjectsByEjercicioPeriodoRangos(List<string> Ejercicio, List<string> Periodo)
        {
            try
            {
                return tramiteDevolucionCompensacionDAL.GetEntityObjectsByEjerciciPeriodoRangos(Ejercicio, Periodo);
            }
            catch(Exception ex)
            {
                throw new Exception($"GetEntityObjectsByEjercicioPeriodoRangos: {ex.Message}");
            }
        }
        #endregion
        #region Funciones para corrección de datos
        /// <summary>
        /// With a parameter, the first item is parsed as one notification Id; a non-numeric value
        /// makes Convert.ToInt32 throw, which surfaces wrapped. Without one, all notifications are
        /// loaded. An empty or null result throws. Otherwise only authorized refund notifications
        /// are processed. If the filter leaves none, the method returns without error.
        /// </summary>
        public void FixTramites(List<string> m_ParameterList)
        {
            try
            {
                var notificacionBAL = new CLS_Notificacion_BAL();
                List<CLS_Notificacion_Info> notificaciones = null;
                // Verificar si la accion de actualizar indicadores viene desde el programador de tareas
                if (m_ParameterList != null && m_ParameterList.Count > 0)
                {
                    var notificationId = Convert.ToInt32(m_ParameterList[0]);
                    var notificationInfo = notificacionBAL.GetEntityObject(notificationId);
                    if (notificationInfo == null)
                        throw new Exception($"No existe la notificación con id {notificationId}");

                    notificaciones = new List<CLS_Notificacion_Info> { notificationInfo };
                }
                else
                {
                    notificaciones = notificacionBAL.GetEntityObjects();
                }
                if(notificaciones != null && notificaciones.Count > 0)
                {
                    // Uses exact, case-sensitive string equality, so an ActoAdministrativo value
                    // that differs in case or punctuation from these two literals is skipped.
                    notificaciones = notificaciones.Where( notificacion => notificacion.ActoAdministrativo == "DEVOLUCION AUTORIZADA TOTAL" || notificacion.ActoAdministrativo == "DEVOLUCION AUTORIZADA PARCIAL.").ToList();

                    foreach (var notificacion in notificaciones)
                    {
                        // Each downloaded path goes to AppendAcuseFromFile, which ignores an empty
                        // path and deletes the file after processing it.
                        var fileName = notificacionBAL.DownloadLocalActoAdministrativo(notificacion);
                        AppendAcuseFromFile(fileName);
                    }
                }
                else
                {
                    throw new Exception("No se encontraron notificaciones disponibles para poder realizar el proceso.");
                }
            }
            catch (Exception ex)
            {
                throw new Exception("FixTramites: " + ex.Message);
            }
        }
        /// <summary>
        /// Writes the bytes to Temp\TempFile.pdf under the current directory, creating the folder
        /// if needed. It then processes that file, and AppendAcuseFromFile deletes it afterwards.
        /// </summary>
        public void AppendAcuseFromFileData(byte[] FileData)
        {
            try
            {
                var tempFolder = Path.Combine(Environment.CurrentDirectory, "Temp");
                var tempFilePath = Path.Combine(tempFolder, "TempFile.pdf");
                if (!Directory.Exists(tempFolder))
                {
                    Directory.CreateDirectory(tempFolder);
                }

                CLS_FileAccess.WriteFile(tempFilePath, FileData);

                AppendAcuseFromFile(tempFilePath);
            }
            catch (Exception ex)
            {
                throw new Exception("AppendAcuse: " + ex.Message);
            }
        }
        /// <summary>
        /// Extracts the PDF text, takes the first control-number match, and loads that record. Only
        /// when the record has no Acuse yet does it name the file, save the record and attach the
        /// bytes. The file is deleted whether or not a number or record was found.
        /// </summary>
        private void AppendAcuseFromFile(string FilePath)
        {
            try
            {
                if (!string.IsNullOrEmpty(FilePath))
                {
                    var text = PDFToRAWText(FilePath);

                    // Obtener numero de control
                    var numeroControlReg = new Regex(@"([DC]+[\d@]+[\w@]*|[\d@][0-9]{12}[\w@]*)");
                    // Match never returns null and gives an empty Value when nothing matches, so
                    // the empty-string check below covers the not-found case.
                    var numeroControl = numeroControlReg.Match(text)?.Value?.Trim();


                    if (!string.IsNullOrEmpty(numeroControl))
                    {
                        // Obtener la solicitud del tramite
                        var tramite = GetEntityObject(numeroControl);
                        if (tramite != null)
                        {
                            // Subir el acuse-resolucion
                            if (string.IsNullOrEmpty(tramite.Acuse))
                            {
                                // Example: control number "D123" gives
                                // "ResolucionTramite_D123.pdf", which becomes both the record's
                                // Acuse and the attachment's FileName.
                                tramite.Acuse = $"ResolucionTramite_{numeroControl}.pdf";

                                // The attachment is stored only after the record update reports
                                // success. It uses tramite.Id as the row key, with field name
                                // "Acuse".
                                if (Save(tramite) > 0)
                                {
                                    var FileData = File.ReadAllBytes(FilePath);
                                    SaveFile(tramite.Id, tramite.Acuse, "Acuse", FileData);
                                }
                            }
                        }
                    }
                    File.Delete(FilePath);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("AppendAcuseFromFile: " + ex.Message);
            }
        }
        /// <summary>
        /// Cleans the PDF text, then returns the first line made up only of 7 to 10 digits, or an
        /// empty string. Example: a line "1234567" matches; "12345678901" (11 digits) and "Folio
        /// 1234567" do not.
        /// </summary>
        public string GetNoOperacionFromAcuseReciboFile(string FilePath)
        {
            try
            {
                var actualText = PDFToRAWText(FilePath);
                // Carriage returns must be removed first: in .NET multiline mode $ matches only
                // before \n, so a trailing \r would stop a digits-only line from matching.
                actualText = DeleteFormatTexts(actualText);
                var noOperacionReg = new Regex(@"^\d{7,10}$", RegexOptions.Multiline);
                return noOperacionReg.Match(actualText)?.Value?.Trim() ?? string.Empty;
            }
            catch (Exception ex)
            {
                throw new Exception("GetNoOperacionFromAcuseReciboFile: " + ex.Message);
            }
        }
        /// <summary>
        /// Loads the PDF with DevExpress PdfDocumentProcessor and returns its whole extracted text.
        /// The using block disposes the processor before returning, so callers can delete the file
        /// afterwards.
        /// </summary>
        private string PDFToRAWText(string filePath)
        {
            var text = "";
            try
            {
                using (var documentProcessor = new PdfDocumentProcessor())
                {
                    documentProcessor.LoadDocument(filePath);
                    text = documentProcessor.Text;
                }
                return text;
            }
            catch (Exception ex)
            {
                throw new Exception($"PDFToRAWText: {ex.Message}");
            }
        }
        private string DeleteFormatTexts(string Text)
        {
            Text = Regex.Replace(Text, "\r", "");
            // Removes runs of two or more dots, such as leader dots in "Folio..........", so a
            // number on such a line can stand alone for the anchored pattern.
            Text = Regex.Replace(Text, "\\.{2,}", "");
            return Text.Trim();
        }
        #endregion

        #region Document Management default methods
        /// <summary>
        /// Builds an attachment record keyed by book Id, section "E", field name and row Id, with
        /// fixed content type ".pdf", the current user's initials from gUsuario and the current
        /// time. Nothing is stored when bookInfo is null. FileData must not be null, because its
        /// Length is read.
        /// </summary>
        public void SaveFile(int TramiteId, string FileName, string FieldName, byte[] FileData)
        {
            try
            {
                if (bookInfo != null)
                {
                    CLS_FileFieldAttachInfo fileInfo = new CLS_FileFieldAttachInfo
                    {
                        FileName = FileName,
                        FileSize = FileData.Length,
                        FileData = FileData,
                        ContentType = ".pdf",
                        BookId = bookInfo.Id,
                        SectionType = "E",
                        FieldName = FieldName,
                        RowId = TramiteId,
                        UserInitials = gUsuario.Iniciales,
                        UploadDate = DateTime.Now
                    };

                    // A new attachment object is created per call and uses this instance's
                    // ConnectionString.
                    var eBookFileBAL = new CLS_FileFieldAttachmentBAL { ConnectionString = ConnectionString };
                    eBookFileBAL.Save(fileInfo);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("SaveFile: " + ex.Message);
            }
        }
        /// <summary>
        /// Downloads the attachment to the temp folder and, if a path comes back, hands it to
        /// Process.Start so the system opens the file. When there is no attachment, nothing is
        /// opened.
        /// </summary>
        public void DownloadAndOpenFile(int Id, string FieldName)
        {
            try
            {
                var filePath = DownloadFile(Id, FieldName);
                if (!string.IsNullOrEmpty(filePath))
                {
                    System.Diagnostics.Process.Start(filePath);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("DownloadAndOpenFile: " + ex.Message);
            }
        }
        /// <summary>
        /// Looks up the stored file name first, and returns null without fetching data when there
        /// is none. Otherwise it writes the data to Temp under the current directory with the
        /// stored name and returns that path. It uses the same book Id, "E" section and field-name
        /// key that SaveFile writes.
        /// </summary>
        public string DownloadFile(int Id, string FieldName)
        {
            try
            {
                var bookFileBAL = new CLS_FileFieldAttachmentBAL { ConnectionString = ConnectionString };
                var fileTempName = bookFileBAL.GetFileName(bookInfo.Id, "E", Id, FieldName);
                if (!string.IsNullOrEmpty(fileTempName))
                {
                    var fileTempData = bookFileBAL.GetFileData(bookInfo.Id, "E", Id, FieldName);
                    var tempFolder = Path.Combine(Environment.CurrentDirectory, "Temp");
                    var tempFilePath = Path.Combine(tempFolder, fileTempName);
                    if (!Directory.Exists(tempFolder))
                    {
                        Directory.CreateDirectory(tempFolder);
                    }
                    CLS_FileAccess.WriteFile(tempFilePath, fileTempData);
                    return tempFilePath;
                }
                return null;
            }
            catch (Exception ex)
            {
                throw new Exception($"DownloadFile:{ex.Message}");
            }
        }
        #endregion

    }
}
