/*
 * Defines the KPI book and keeps it filled. GetBookStructure pairs a book description with a
 * six-field header template. UpdateIndicators gathers the KPIs computed by the communiqué,
 * declaration and refund-request sections and saves each one by its Clave through the DAL.
 * GetOrCreateDashboardIndicadores first creates or refreshes the SQL report over that book, then
 * the dashboard that presents it. The DAL is built once in the constructor and shared by these
 * methods, while the report and dashboard helpers are created with their parameterless
 * constructors, without this instance's ConnectionString.
 */
using System;
using System.Collections.Generic;
using BuzonTributarioCore.DataLayer;
using BuzonTributarioCore.EntityObjects;
using BuzonTributarioCore.Properties;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using static LORVAVEX.EVRERA.GLOBAL;
using Fields = BuzonTributarioCore.EntityObjects.CLS_Indicador_Info.FieldNames;

namespace BuzonTributarioCore.BusinessLayer
{
    /// <summary>
    /// The book of KPIs (one row per Clave) that the sections compute, and the general report dashboard that shows it.
    /// </summary>
    public class CLS_Indicador_BAL
    {
        /// <summary>
        /// Built once from the constructor's connection string; assigning ConnectionString later
        /// does not rebuild it, so in UpdateIndicators the section BALs would use the new string
        /// while the lookups and saves still use this DAL.
        /// </summary>
        private readonly CLS_Indicador_DAL indicadorDAL;
        public const string TemplateVersion = "1.0.0.0";
        public const string BookName = CLS_Indicador_DAL.BookName;
        /// <summary>
        /// Used both to find the dashboard and to name it when saving, so an existing dashboard
        /// with this name is reloaded and refreshed instead of a second one being created.
        /// </summary>
        public const string IndicadoresDashboardName = "eDash_Indicadores";
        /// <summary>
        /// Plays the same role for the report in GetOrCreateReportIndicadores.
        /// </summary>
        private const string _indicadoresReportName = "Report_Indicadores";
        /// <summary>
        /// Passed as the first argument to progressFunction while the KPIs are being saved.
        /// </summary>
        private const string _sectionName = "Indicadores";
        public string ConnectionString { get; set; }

        public CLS_Indicador_BAL() : this(CONFIG.SystemConnectionString)
        {
        }

        public CLS_Indicador_BAL(string connectionString)
        {
            ConnectionString = connectionString;
            indicadorDAL = new CLS_Indicador_DAL(connectionString);
        }

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            try
            {
                var book = new CLS_BookInfo
                {
                    Name = BookName,
                    Description = "Almacena los indicadores del buzón tributario y su última verificación.",
                    Status = CLS_BookInfo.eStatus.Active
                };
                var template = new CLS_Template { Version = TemplateVersion, Description = BookName, Fields = GetTemplateFields() };
                return new CLS_BookStructure(AssemblyName, book, "Book", template);
            }
            catch (Exception ex)
            {
                // Only the inner message is kept behind the method-name prefix; the original
                // exception type and stack trace are dropped.
                throw new Exception("GetBookStructure: " + ex.Message);
            }
        }

        /// <summary>
        /// Header fields stacked from Coord_Y 26 in steps of 20, TabIndex from 4 in steps of 4.
        /// </summary>
        private CLS_Template_Field_Collection GetTemplateFields()
        {
            // The order of this array fixes the on-screen order: entry i gets Coord_Y 26 + 20*i
            // and TabIndex 4*(i+1), so Observacion (i = 5) sits at Y 126 with TabIndex 24. Date
            // and number fields keep Length 0.
            var columns = new (string Name, string Type, string Description, int Length)[]
            {
                (Fields.Clave, "TEXTO", "Clave", 100),
                (Fields.Seccion, "TEXTO", "Seccion", 100),
                (Fields.Nombre, "TEXTO", "Indicador", 500),
                (Fields.UltimaVerificacion, "FECHA", "Ultima verificacion", 0),
                (Fields.Ok, "NUMERO", "Ok", 0),
                (Fields.Observacion, "TEXTO", "Observacion", 4000)
            };
            var fields = new CLS_Template_Field_Collection();
            for (int i = 0; i < columns.Length; i++)
                fields.Add(new CLS_Template_Fields
                {
                    SectionType = 'E',
                    FieldType = columns[i].Type,
                    FieldName = columns[i].Name,
                    Description = columns[i].Description,
                    Coord_X = 5,
                    Coord_Y = 26 + 20 * i,
                    Width = 112,
                    TabIndex = 4 * (i + 1),
                    Length = columns[i].Length,
                    ActualizaChecka = true
                });
            return fields;
        }

        /// <summary>
        /// Computes the KPIs of communiqués, declarations and refund requests and stores each one by its Clave
        /// (updating the row that has it, inserting otherwise), stamped with the time of this check.
        /// </summary>
        public bool UpdateIndicators(Action<string, string> progressFunction)
        {
            try
            {
                // All three sections are computed before anything is written, so an exception in
                // any CalculateKpis aborts the whole update with no row saved.
                var kpis = new List<CLS_Indicador_Info>();
                kpis.AddRange(new CLS_Comunicado_BAL(ConnectionString).CalculateKpis(progressFunction));
                kpis.AddRange(new CLS_Declaracion_BAL(ConnectionString).CalculateKpis(progressFunction));
                kpis.AddRange(new CLS_TramiteDevolucionCompensacion_BAL(ConnectionString).CalculateKpis(progressFunction));

                progressFunction(_sectionName, "Guardando Indicadores");
                // Taken once before the loop, so every KPI saved in this run carries the same
                // UltimaVerificacion.
                var now = DateTime.Now;
                foreach (var kpi in kpis)
                {
                    // An existing row with this Clave lends its Id, so the KPI overwrites that
                    // row; when there is no match the Id becomes 0 and the KPI is inserted as a
                    // new row.
                    kpi.Id = indicadorDAL.GetEntityObjectByClave(kpi.Clave)?.Id ?? 0;
                    kpi.UltimaVerificacion = now;
                    if (kpi.Id == 0)
                        indicadorDAL.Insert(kpi);
                    else
                        indicadorDAL.Update(kpi);
                }
                // Never returns false; every failure surfaces as an exception instead.
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception("UpdateIndicators: " + ex.Message);
            }
        }

        /// <summary>
        /// Loads the dashboard by name, or starts a blank one when there is none. It then
        /// overwrites the name, description, XML file name, XML layout (taken from the embedded
        /// Indicadores resource) and type, and returns the dashboard's Id.
        /// </summary>
        public int GetOrCreateDashboardIndicadores()
        {
            try
            {
                // The report must exist before the dashboard that reads it; its returned Id is not
                // used here.
                GetOrCreateReportIndicadores();
                var dashboardBL = new CLS_DashboardBAL();
                var dashboardInfo = dashboardBL.GetEntityObject(dashboardBL.GetId(IndicadoresDashboardName)) ?? new CLS_DashboardInfo();
                dashboardInfo.Name = IndicadoresDashboardName;
                dashboardInfo.Description = "Dashboard Reporte General de Indicadores";
                dashboardInfo.XMLName = "Dash_Indicadores.xml";
                dashboardInfo.XMLContent = Resources.Indicadores;
                dashboardInfo.DashboardType = CLS_DashboardInfo.eDashboardType.Pizarron;

                // Saved only when UpdateByChk allows it; an existing record's Id wins.
                int dashboardId = 0;
                if (dashboardInfo.UpdateByChk)
                    dashboardId = dashboardBL.Save(dashboardInfo, null);
                if (dashboardInfo.Id > 0)
                    dashboardId = dashboardInfo.Id;

                // For a new dashboard (Id 0) whose UpdateByChk is false nothing is saved, and 0 is
                // returned.
                return dashboardId;
            }
            catch (Exception ex)
            {
                throw new Exception("GetOrCreateDashboardIndicadores: " + ex.Message);
            }
        }

        /// <summary>
        /// Loads the report by name or starts a new one, then refreshes its description, SQL Server
        /// type and statement. It is saved only when ActualizarPorChk is set, and an existing
        /// record's Id is preferred over the value Save returns.
        /// </summary>
        private int GetOrCreateReportIndicadores()
        {
            try
            {
                var reportBAL = new CLS_ReportBAL();
                var reporteInfo = reportBAL.GetReport(_indicadoresReportName) ?? new CLS_ReportInfo();
                reporteInfo.Name = _indicadoresReportName;
                reporteInfo.Description = "Reporte General de Indicadores";
                reporteInfo.ReportType = CLS_ReportInfo.eReportType.SQLServer;
                // Regenerated on every call, so each save replaces the stored statement with the
                // DAL's current script.
                reporteInfo.SQLStatement = indicadorDAL.GetIndicadoresReportScript();

                int reportId = 0;
                if (reporteInfo.ActualizarPorChk)
                    reportId = reportBAL.Save(reporteInfo, null);
                if (reporteInfo.Id > 0)
                    reportId = reporteInfo.Id;

                // 0 when the report is new and ActualizarPorChk is false.
                return reportId;
            }
            catch (Exception ex)
            {
                throw new Exception("GetOrCreateReportIndicadores: " + ex.Message);
            }
        }
    }
}
