/*
 * Keeps tax declaration records in a book-style store and derives data from their attached PDF
 * files. The class builds the book's field template, reports sync-status indicators, and creates
 * or refreshes a history report and dashboard. It also wraps the data-layer CRUD calls and reads
 * and writes file attachments keyed by the book Id, section "E", row Id and field name. The two
 * maintenance routines follow one path: download an attachment to a Temp folder, parse it, save
 * the results, then delete the temporary file. Acuse PDFs become obligation rows with balances.
 * Declaration PDFs become sectioned text and then JSON, using a section/field catalog that is
 * loaded once into static fields. Every public method rethrows any failure as a new Exception
 * whose message is prefixed with a label.
 */
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.Utils;
using BuzonTributarioCore.DataLayer;
using BuzonTributarioCore.EntityObjects;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BuzonTributarioCore.Properties;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;
using DevExpress.Pdf;
using LORVAVEX.PROCNASA.BusinessLayer;

namespace BuzonTributarioCore.BusinessLayer
{
    /// <summary>
    /// Instance state is fixed at construction: the data-layer object, the book helper and the
    /// looked-up book record. Only the catalog fields are static and shared.
    /// </summary>
    public class CLS_Declaracion_BAL
    {
        #region PROPERTIES AND VARIABLES 
        /// <summary>
        /// Data-layer object used by every CRUD pass-through. It is built with or without a
        /// connection string, depending on the constructor.
        /// </summary>
        private CLS_Declaracion_DAL declaracionDAL;

        /// <summary>
        /// Version written into the template that GetBookStructure returns.
        /// </summary>
        public const string TemplateVersion = "1.0.1.0";

        /// <summary>
        /// Book name used to build the structure, to look up bookInfo in both constructors, and to
        /// ask for the header table name when the report is created.
        /// </summary>
        public const string BookName = "BTDeclaraciones";

        /// <summary>
        /// Dashboard name used both to find an existing dashboard by Id and to name the one that
        /// gets saved.
        /// </summary>
        public const string DeclaracionesDashboardName = "eDash_HistoricoDeclaraciones";

        /// <summary>
        /// Only the string-argument constructor sets this. It is copied into each attachment
        /// helper, so with the parameterless constructor those helpers get null.
        /// </summary>
        public string ConnectionString { get; set; }

        /// <summary>
        /// Book helper used only during construction, to fetch bookInfo.
        /// </summary>
        private CLS_Book bookBAL;

        /// <summary>
        /// Location of the section/field catalog: the process working directory at construction
        /// time plus a fixed name, joined with a backslash.
        /// </summary>
        private readonly string filePath = Environment.CurrentDirectory + "\\DeclarationStructure.json";

        /// <summary>
        /// Book record fetched in the constructor. Its Id keys every attachment call.
        /// SaveFileDeclaration does nothing when it is null, while HasFile and DownloadFile read
        /// its Id directly.
        /// </summary>
        private LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.CLS_BookInfo bookInfo;

        private const string _declaracionesReportName = "Report_HistoricoDeclaraciones";

        private const string _sectionName = "Declaraciones";

        /// <summary>
        /// Static catalog shared by all instances. Each top-level property name of the structure
        /// JSON maps to its array of field labels. FormatLines and FormatEmpresarialTax read it.
        /// </summary>
        private static Dictionary<string, string[]> _declarationDictionary;

        /// <summary>
        /// Top-level property names of the structure JSON. InitObjects checks this together with
        /// the dictionary to decide whether to reload.
        /// </summary>
        private static string[] _headers;

        #endregion

        #region CONSTRUCTORS
        /// <summary>
        /// Builds the data layer and book helper without a connection string, then looks up the
        /// book at once, so construction already queries the store.
        /// </summary>
        public CLS_Declaracion_BAL()
        {
            declaracionDAL = new CLS_Declaracion_DAL();
            bookBAL = new CLS_Book();
            bookInfo = bookBAL.GetBook(BookName);
        }

        /// <summary>
        /// Same steps as the parameterless constructor, but the connection string is passed to the
        /// data layer and book helper and kept for the attachment helpers.
        /// </summary>
        public CLS_Declaracion_BAL(string connectionString)
        {
            ConnectionString = connectionString;
            declaracionDAL = new CLS_Declaracion_DAL(connectionString);
            bookBAL = new CLS_Book { ConnectionString = connectionString };
            bookInfo = bookBAL.GetBook(BookName);
        }
        #endregion

        #region BOOK
        /// <summary>
        /// Packages the book's name, description and active status with a template made of the
        /// field list, under the given assembly name and the literal "Book".
        /// </summary>
        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            try
            {
                // This local bookInfo hides the field of the same name. Building the structure
                // never changes the instance's looked-up book.
                CLS_BookInfo bookInfo = new CLS_BookInfo
                {
                    Name = BookName,
                    Description = "Almacena información de las declaraciones de impuestos.",
                    Status = CLS_BookInfo.eStatus.Activo
                };
                CLS_Template Template = new CLS_Template
                {
                    Version = TemplateVersion,
                    Description = BookName,
                    Fields = GetTemplateFields()
                };
                return new CLS_BookStructure(AssemblyName, bookInfo, "Book", Template);
            }
            catch (Exception ex)
            {
                throw new Exception($"GetBookStructure: {ex.Message}");
            }
        }

        /// <summary>
        /// Returns 17 field definitions, all in section "E" at X=5 with width 112. Y mostly steps
        /// by 20 and TabIndex mostly by 4. Three fields have type ARCHIVO (Declaracion, Acuse,
        /// Pago). The FieldName strings are the names that the attachment methods and
        /// FixAcuses/FixDeclarations pass as field names.
        /// </summary>
        public CLS_Template_Field_Collection GetTemplateFields()
        {
            CLS_Template_Field_Collection data = new CLS_Template_Field_Collection();
            // One variable is reused, but each block assigns a fresh object, so every Add stores a
            // distinct field.
            CLS_Template_Fields format = new CLS_Template_Fields
            {
                SectionType = char.Parse("E"),
                FieldType = "TEXTO",
                FieldName = "RFC",
                Description = "RFC",
                Coord_X = 5,
                Coord_Y = 26,
                Width = 112,
                TabIndex = 4,
                ActualizaChecka = true
            };
            data.Add(format);

            format = new CLS_Template_Fields
            {
                SectionType = char.Parse("E"),
                FieldType = "TEXTO",
                FieldName = "RazonSocial",
                Description = "Denominacion o razon social",
                Coord_X = 5,
                Coord_Y = 46,
                Width = 112,
                TabIndex = 8,
                ActualizaChecka = true
            };
            data.Add(format);

            format = new CLS_Template_Fields
            {
                SectionType = char.Parse("E"),
                FieldType = "TEXTO",
                FieldName = "TipoDeclaracion",
                Description = "Tipo de declaracion",
                Coord_X = 5,
                Coord_Y = 66,
                Width = 112,
                TabIndex = 12,
                ActualizaChecka = true
            };
            data.Add(format);

            format = new CLS_Template_Fields
            {
                SectionType = char.Parse("E"),
                FieldType = "TEXTO",
                FieldName = "TipoComplementaria",
                Description = "Tipo de complementaria",
                Coord_X = 5,
                Coord_Y = 86,
                Width = 112,
                TabIndex = 16,
                ActualizaChecka = true
            };
            data.Add(format);

            format = new CLS_Template_Fields
            {
                SectionType = char.Parse("E"),
                FieldType = "TEXTO",
                FieldName = "LineaCaptura",
                Description = "Linea de captura",
                Coord_X = 5,
                Coord_Y = 106,
                Width = 112,
                TabIndex = 20,
                ActualizaChecka = true
            };
            data.Add(format);

            format = new CLS_Template_Fields
            {
                SectionType = char.Parse("E"),
                FieldType = "NUMERO",
                FieldName = "Ejercicio",
                Description = "Ejercicio",
                Coord_X = 5,
                Coord_Y = 126,
                Width = 112,
                TabIndex = 24,
                ActualizaChecka = true
            };
            data.Add(format);

            format = new CLS_Template_Fields
            {
                SectionType = char.Parse("E"),
                FieldType = "TEXTO",
                FieldName = "Periodo",
                Description = "Periodo",
                Coord_X = 5,
                Coord_Y = 146,
                Width = 112,
                TabIndex = 28,
                ActualizaChecka = true
            };
            data.Add(format);

            // Y jumps from 146 to 186 here, leaving a 40-unit gap after Periodo.
            format = new CLS_Template_Fields
            {
                SectionType = char.Parse("E"),
                FieldType = "FECHA",
                FieldName = "FechaPresentacion",
                Description = "Fecha y hora de presentación",
                Coord_X = 5,
                Coord_Y = 186,
                Width = 112,
                TabIndex = 32,
                ActualizaChecka = true
            };
            data.Add(format);

            format = new CLS_Template_Fields
            {
                SectionType = char.Parse("E"),
                FieldType = "NUMERO",
                FieldName = "NoOperacion",
                Description = "Numero de operacion",
                Coord_X = 5,
                Coord_Y = 206,
                Width = 112,
                TabIndex = 36,
                ActualizaChecka = true
            };
            data.Add(format);

            // FixDeclarations downloads the attachment stored under this name.
            format = new CLS_Template_Fields
            {
                SectionType = char.Parse("E"),
                FieldType = "ARCHIVO",
                FieldName = "Declaracion",
                Description = "Archivo de declaracion",
                Coord_X = 5,
                Coord_Y = 226,
                Width = 112,
                TabIndex = 40,
                ActualizaChecka = true
            };
            data.Add(format);

            // Holds the JSON text that DeclarationToJSON produces. Its Length is 4000, larger than
            // the fields without a Length setting.
            format = new CLS_Template_Fields
            {
                SectionType = char.Parse("E"),
                FieldType = "TEXTO",
                FieldName = "DeclaracionJSON",
                Description = "Datos Estructurados",
                Coord_X = 5,
                Coord_Y = 246,
                Length = 4000,
                Width = 112,
                TabIndex = 44,
                ActualizaChecka = true
            };
            data.Add(format);

            // FixAcuses downloads the attachment stored under this name.
            format = new CLS_Template_Fields
            {
                SectionType = char.Parse("E"),
                FieldType = "ARCHIVO",
                FieldName = "Acuse",
                Description = "Archivo de acuse",
                Coord_X = 5,
                Coord_Y = 266,
                Width = 112,
                TabIndex = 48,
                ActualizaChecka = true
            };
            data.Add(format);

            // Y jumps from 266 to 306 and TabIndex from 48 to 56, leaving a gap between Acuse and
            // Pago.
            format = new CLS_Template_Fields
            {
                SectionType = char.Parse("E"),
                FieldType = "ARCHIVO",
                FieldName = "Pago",
                Description = "Archivo de pago",
                Coord_X = 5,
                Coord_Y = 306,
                Width = 112,
                TabIndex = 56,
                ActualizaChecka = true
            };
            data.Add(format);

            // FixAcuses overwrites this with the sum of the parsed obligations' favor balances.
            format = new CLS_Template_Fields
            {
                SectionType = char.Parse("E"),
                FieldType = "NUMERO",
                FieldName = "SaldoFavor",
                Description = "Saldo a Favor",
                Coord_X = 5,
                Coord_Y = 326,
                Width = 112,
                TabIndex = 60,
                ActualizaChecka = true
            };
            data.Add(format);

            format = new CLS_Template_Fields
            {
                SectionType = char.Parse("E"),
                FieldType = "NUMERO",
                FieldName = "SaldoCargo",
                Description = "Saldo a Cargo",
                Coord_X = 5,
                Coord_Y = 346,
                Width = 112,
                TabIndex = 64,
                ActualizaChecka = true
            };
            data.Add(format);

            // The only multi-line field, with a Length of 9000.
            format = new CLS_Template_Fields
            {
                SectionType = char.Parse("E"),
                FieldType = "TEXTO",
                FieldName = "Observaciones",
                Description = "Observaciones",
                Coord_X = 5,
                Coord_Y = 366,
                Length = 9000,
                Width = 112,
                TabIndex = 66,
                MultiLine = true,
                ActualizaChecka = true
            };
            data.Add(format);

            format = new CLS_Template_Fields
            {
                SectionType = char.Parse("E"),
                FieldType = "TEXTO",
                FieldName = "OrigenDeclaracion",
                Description = "Origen de declaración",
                Coord_X = 5,
                Coord_Y = 386,
                Length = 900,
                Width = 112,
                TabIndex = 69,
                ActualizaChecka = true
            };
            data.Add(format);

            return data;
        }

        #endregion

        #region Indicators

        /// <summary>
        /// Produces five indicators for the Declaraciones section, keyed Declaration_0 to
        /// Declaration_4. The first four come from the last sync-log record of one process type
        /// each. The fifth counts declarations that have no refund procedure linked.
        /// progressFunction is called once, before any lookups; a null callback throws and is
        /// wrapped.
        /// </summary>
        public List<CLS_Indicador_Info> CalculateKpis(Action<string, string> progressFunction)
        {
            try
            {
                List<CLS_Indicador_Info> Indicadores = new List<CLS_Indicador_Info>();
                progressFunction(_sectionName, "Actualizando Indicadores");

                CLS_Indicador_Info datoInfo;

                // Indicador Actualización de declaraciones.
                CLS_Bitacora_Info bitacoraInfo = new CLS_Bitacora_BAL().GetLastSucessOrDefaultRecordByProcessType(CLS_Bitacora_Info.SyncProcessType.DeclaracionProvisional);
                // Ok is true only when a record exists and its InitialDate falls on today,
                // compared as short date strings in the current culture. Example: a last sync
                // yesterday makes Ok false even if it succeeded.
                bool Ok = (bitacoraInfo != null && bitacoraInfo.InitialDate.ToShortDateString() == DateTime.Now.ToShortDateString());
                // The observation shows the long date ("D" format) in es-MX culture, followed by
                // the log's own observation text. With no record it asks for a sync instead.
                datoInfo = new CLS_Indicador_Info
                {
                    Clave = $"Declaration_0",
                    Seccion = _sectionName,
                    Nombre = "Actualización de declaraciones",
                    Ok = Ok,
                    Observacion = bitacoraInfo == null ? "Se requiere sincronizar la información" : "Ultima sincronización " + bitacoraInfo.InitialDate.ToString("D", new CultureInfo("es-MX")) + ". " + bitacoraInfo?.Observation,
                    UltimaVerificacion = DateTime.Now
                };
                Indicadores.Add(datoInfo);

                // Indicador Actualización de acuses.
                bitacoraInfo = new CLS_Bitacora_BAL().GetLastSucessOrDefaultRecordByProcessType(CLS_Bitacora_Info.SyncProcessType.DeclaracionAcuse);
                Ok = (bitacoraInfo != null && bitacoraInfo.InitialDate.ToShortDateString() == DateTime.Now.ToShortDateString());
                datoInfo = new CLS_Indicador_Info
                {
                    Clave = $"Declaration_1",
                    Seccion = _sectionName,
                    Nombre = "Actualización de acuses",
                    Ok = Ok,
                    Observacion = bitacoraInfo == null ? "Se requiere sincronizar la información" : "Ultima sincronización " + bitacoraInfo.InitialDate.ToString("D", new CultureInfo("es-MX")) + ". " + bitacoraInfo?.Observation,
                    UltimaVerificacion = DateTime.Now
                };
                Indicadores.Add(datoInfo);

                // Indicador Actualización de acuses de pago.
                bitacoraInfo = new CLS_Bitacora_BAL().GetLastSucessOrDefaultRecordByProcessType(CLS_Bitacora_Info.SyncProcessType.DeclaracionPago);
                Ok = (bitacoraInfo != null && bitacoraInfo.InitialDate.ToShortDateString() == DateTime.Now.ToShortDateString());
                datoInfo = new CLS_Indicador_Info
                {
                    Clave = $"Declaration_2",
                    Seccion = _sectionName,
                    Nombre = "Actualización acuses de pago",
                    Ok = Ok,
                    Observacion = bitacoraInfo == null ? "Se requiere sincronizar la información" : "Ultima sincronización " + bitacoraInfo.InitialDate.ToString("D", new CultureInfo("es-MX")) + ". " + bitacoraInfo?.Observation,
                    UltimaVerificacion = DateTime.Now
                };
                Indicadores.Add(datoInfo);

                //Indicador Actualización de obligaciones.
                bitacoraInfo = new CLS_Bitacora_BAL().GetLastSucessOrDefaultRecordByProcessType(CLS_Bitacora_Info.SyncProcessType.DeclaracionObligacion);
                Ok = (bitacoraInfo != null && bitacoraInfo.InitialDate.ToShortDateString() == DateTime.Now.ToShortDateString());
                datoInfo = new CLS_Indicador_Info
                {
                    Clave = $"Declaration_3",
                    Seccion = _sectionName,
                    Nombre = "Actualización de acuses por obligación",
                    Ok = Ok,
                    Observacion = bitacoraInfo == null ? "Se requiere sincronizar la información" : "Ultima sincronización " + bitacoraInfo.InitialDate.ToString("D", new CultureInfo("es-MX")) + ". " + bitacoraInfo?.Observation,
                    UltimaVerificacion = DateTime.Now
                };
                Indicadores.Add(datoInfo);

                // Indicador de devoluciones relacionadas a declaraciones.
                List<CLS_Declaracion_Info> devolucionInfoList = GetEntityObjectsWithoutTramite();
                // Here ok means problems exist, so the indicator's Ok is its negation. Example:
                // three unlinked declarations give Ok=false and "Existen 3 ...". A null or empty
                // list gives Ok=true with an empty observation.
                bool ok = devolucionInfoList != null && devolucionInfoList.Count > 0;
                datoInfo = new CLS_Indicador_Info
                {
                    Clave = $"Declaration_4",
                    Seccion = _sectionName,
                    Nombre = "Devoluciones asociadas a saldos a favor.",
                    Ok = !ok,
                    Observacion = ok ? $"Existen {devolucionInfoList.Count} declaraciones sin un tramite de devolución asociado." : "",
                    UltimaVerificacion = DateTime.Now
                };
                Indicadores.Add(datoInfo);

                return Indicadores;
            }
            catch (Exception ex)
            {
                throw new Exception("CalculateKpis: " + ex.Message);
            }
        }
        #endregion

        #region Reports & Dashboards

        /// <summary>
        /// Returns a dashboard Id. The report step runs first. The dashboard is then loaded by
        /// name, or created new, and its name, description, XML file name, resource XML and type
        /// are always overwritten.
        /// </summary>
        public int GetOrCreateDashboardDeclaraciones()
        {
            try
            {
                // The report step runs before the dashboard lookup, so a report failure aborts the
                // whole call.
                int responseId = GetOrCreateReportDeclaraciones();

                CLS_DashboardBAL DashboardBAL = new CLS_DashboardBAL();
                CLS_DashboardInfo dashboardInfo = DashboardBAL.GetEntityObject(DashboardBAL.GetId(DeclaracionesDashboardName));
                if (dashboardInfo == null)
                {
                    dashboardInfo = new CLS_DashboardInfo();
                }
                dashboardInfo.Name = DeclaracionesDashboardName;
                dashboardInfo.Description = "Dashboard Histórico de Declaraciones";
                dashboardInfo.XMLName = "Dash_HistoricoDeclaraciones.xml";
                dashboardInfo.XMLContent = Resources.HistorialDeclaraciones;
                dashboardInfo.DashboardType = CLS_DashboardInfo.eDashboardType.Declaraciones;

                int result = 0;
                // Save is called only when the dashboard's UpdateByChk flag is set.
                if (dashboardInfo.UpdateByChk)
                {
                    result = DashboardBAL.Save(dashboardInfo, null);
                }
                // An Id already above zero takes precedence over Save's return value. Example: an
                // existing dashboard with Id 12 and UpdateByChk false returns 12 with no save. A
                // new dashboard that is not saved returns 0.
                if (dashboardInfo.Id > 0)
                {
                    result = dashboardInfo.Id;
                }

                return result;
            }
            catch (Exception ex)
            {
                throw new Exception("GetOrCreateDashboardDeclaraciones: " + ex.Message);
            }
        }

        /// <summary>
        /// Same pattern as the dashboard, for the report: look it up by name or create it,
        /// overwrite the name, description, type and SQL, save only when the record's
        /// ActualizarPorChk flag is set, and prefer an existing positive Id.
        /// </summary>
        private int GetOrCreateReportDeclaraciones()
        {
            try
            {
                int responseId = 0;

                CLS_MAESTRA master = new CLS_MAESTRA();
                string sHeaderTable = master.GetHeaderTableName(BookName);
                // The SQL comes from a new data-layer object built without the instance's
                // connection string.
                string sSql = new CLS_Declaracion_DAL().GetDeclaracionesReportScript();

                CLS_ReportBAL reportBAL = new CLS_ReportBAL();
                CLS_ReportInfo reportInfo = reportBAL.GetReport(_declaracionesReportName);
                if (reportInfo == null) reportInfo = new CLS_ReportInfo();
                reportInfo.Name = _declaracionesReportName;
                reportInfo.Description = "Reporte de Historial de Declaraciones";
                reportInfo.ReportType = CLS_ReportInfo.eReportType.Dashboard;
                reportInfo.SQLStatement = sSql;

                if (reportInfo.ActualizarPorChk) responseId = reportBAL.Save(reportInfo, null);
                if (reportInfo.Id > 0) responseId = reportInfo.Id;

                return responseId;
            }
            catch (Exception ex)
            {
                throw new Exception($"GetOrCreateReportDeclaraciones: {ex.Message}");
            }
        }
        #endregion

        #region Dynamichs
        /// <summary>
        /// Rebuilds obligation rows and balance totals from each declaration's acuse PDF. If the
        /// first parameter is given, it is parsed as one declaration Id and must exist. Otherwise
        /// every declaration is processed. Any exception stops the whole loop.
        /// </summary>
        public void FixAcuses(List<string> m_ParameterList)
        {
            try
            {
                List<CLS_Declaracion_Info> declaracionInfoList;
                CLS_DeclaracionObligacion_BAL acusesObligacionesBAL = new CLS_DeclaracionObligacion_BAL();
                if (m_ParameterList != null && m_ParameterList.Count > 0)
                {
                    // Convert.ToInt32 throws on non-numeric text, and that error is wrapped.
                    // Parameters after the first are ignored.
                    int id = Convert.ToInt32(m_ParameterList[0]);
                    CLS_Declaracion_Info declaracionInfo = GetEntityObject(id);
                    if (declaracionInfo == null)
                    {
                        throw new Exception($"No existe la declaración con id {id}");
                    }
                    declaracionInfoList = new List<CLS_Declaracion_Info> { declaracionInfo };
                }
                else
                {
                    declaracionInfoList = GetEntityObjects();
                }
                for (int i = 0; i < declaracionInfoList.Count; i++)
                {
                    CLS_Declaracion_Info declaracionInfo = declaracionInfoList[i];

                    // A blank Acuse value means no acuse is recorded, so the download is skipped.
                    if (string.IsNullOrWhiteSpace(declaracionInfo.Acuse)) continue;

                    string acusePath = DownloadFile(declaracionInfo.Id, "Acuse");
                    // DownloadFile returns null when no stored file name is found.
                    // File.Exists(null) is false, so such rows are skipped as well.
                    if (!File.Exists(acusePath)) continue;
                    List<CLS_DeclaracionObligacion_Info> acuseList = AcuseToList(acusePath);

                    if (acuseList != null && acuseList.Count > 0)
                    {
                        decimal saldoCargo = 0;
                        decimal saldoFavor = 0;

                        foreach (CLS_DeclaracionObligacion_Info acuseObligacion in acuseList)
                        {
                            // Parsed obligations carry no operation number. Copying it from the
                            // declaration provides half of the lookup key used on the next line.
                            acuseObligacion.NoOperacion = declaracionInfo.NoOperacion;

                            CLS_DeclaracionObligacion_Info acuseObligacion2 = acusesObligacionesBAL.GetEntityObject(acuseObligacion.NoOperacion, acuseObligacion.Concepto);

                            // If an obligation with this operation number and concept already
                            // exists, reusing its Id makes Save update it. Keeping its Archivo
                            // avoids losing the attachment reference, since the parsed object has
                            // none.
                            if (acuseObligacion2 != null)
                            {
                                acuseObligacion.Id = acuseObligacion2.Id;
                                acuseObligacion.Archivo = acuseObligacion2.Archivo;
                            }

                            acusesObligacionesBAL.Save(acuseObligacion);
                            // Balances are summed across all concepts. Example: favor 1500 and 0
                            // plus cargo 0 and 320 give SaldoFavor 1500 and SaldoCargo 320.
                            saldoCargo += acuseObligacion.SaldoCargo;
                            saldoFavor += acuseObligacion.SaldoFavor;
                        }

                        // The declaration's totals are replaced, not added to, and saved only when
                        // at least one obligation was parsed.
                        declaracionInfo.SaldoFavor = saldoFavor;
                        declaracionInfo.SaldoCargo = saldoCargo;
                        Save(declaracionInfo);
                    }

                    // The temporary file is removed whether or not obligations were found. If an
                    // exception occurs earlier in the iteration, it stays on disk.
                    File.Delete(acusePath);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("FixAcuses: " + ex.Message);
            }
        }

        /// <summary>
        /// Regenerates DeclaracionJSON from each declaration's PDF attachment. Selection by
        /// optional first-parameter Id, skipping and temporary-file cleanup work as in FixAcuses.
        /// </summary>
        public void FixDeclarations(List<string> m_ParameterList)
        {
            try
            {
                List<CLS_Declaracion_Info> declaracionInfoList;
                if (m_ParameterList != null && m_ParameterList.Count > 0)
                {
                    int id = Convert.ToInt32(m_ParameterList[0]);
                    CLS_Declaracion_Info declaracionInfo = GetEntityObject(id);
                    if (declaracionInfo == null)
                    {
                        throw new Exception($"No existe la declaración con id {id}");
                    }
                    declaracionInfoList = new List<CLS_Declaracion_Info> { declaracionInfo };
                }
                else
                {
                    declaracionInfoList = GetEntityObjects();
                }

                for (int i = 0; i < declaracionInfoList.Count; i++)
                {
                    CLS_Declaracion_Info declaracionInfo = declaracionInfoList[i];

                    if (string.IsNullOrWhiteSpace(declaracionInfo.Declaracion)) continue;

                    string declaracionPath = DownloadFile(declaracionInfo.Id, "Declaracion");

                    if (!File.Exists(declaracionPath)) continue;

                    // Any existing JSON is replaced by the newly parsed result, which is then
                    // saved.
                    declaracionInfo.DeclaracionJSON = DeclarationToJSON(declaracionPath);

                    Save(declaracionInfo);

                    File.Delete(declaracionPath);
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"FixDeclarations: {ex.Message}");
            }
        }

        #endregion

        #region CRUD

        /// <summary>
        /// An Id of 0 means a new record: the result of Insert is returned. Any other Id is
        /// updated, and that same Id is returned.
        /// </summary>
        public int Save(CLS_Declaracion_Info declaracionInfo)
        {
            try
            {
                if (declaracionInfo.Id == 0) return declaracionDAL.Insert(declaracionInfo);
                declaracionDAL.Update(declaracionInfo);
                return declaracionInfo.Id;
            }
            catch (Exception ex)
            {
                throw new Exception($"Save:{ex.Message}");
            }
        }

        /// <summary>
        /// Passes the Id to the data layer's logical delete and returns its result.
        /// </summary>
        public int DeleteLogic(int Id)
        {
            try
            {
                return declaracionDAL.DeleteLogic(Id);
            }
            catch (Exception ex)
            {
                throw new Exception($"DeleteLogic: {ex.Message}");
            }
        }

        public CLS_Declaracion_Info GetEntityObject(int Id)
        {
            try
            {
                return declaracionDAL.GetEntityObject(Id);
            }
            catch (Exception ex)
            {
                throw new Exception($"GetEntityObject: {ex.Message}");
            }
        }

        /// <summary>
        /// The operation number is a long. The lookup itself happens in the data layer.
        /// </summary>
        public CLS_Declaracion_Info GetEntityObjectByOperationNumber(long NumeroOperacion)
        {
            try
            {
                return declaracionDAL.GetEntityObjectByOperationNumber(NumeroOperacion);
            }
            catch (Exception ex)
            {
                throw new Exception($"GetEntityObjectByOperationNumber: {ex.Message}");
            }
        }

        /// <summary>
        /// CalculateKpis uses this list for its refund indicator.
        /// </summary>
        public List<CLS_Declaracion_Info> GetEntityObjectsWithoutTramite()
        {
            try
            {
                return declaracionDAL.GetEntityObjectsWithoutTramite();
            }
            catch (Exception ex)
            {
                throw new Exception($"GetEntityObjectsWithoutTramite: {ex.Message}");
            }
        }
        public List<CLS_Declaracion_Info> GetEntityObjects()
        {
            try
            {
                return declaracionDAL.GetEntityObjects();
            }
            catch (Exception ex)
            {
                throw new Exception($"GetEntityObjects: {ex.Message}");
            }
        }

        /// <summary>
        /// This overload always passes false for the data layer's saldo-favor filter flag.
        /// </summary>
        public List<CLS_Declaracion_Info> GetEntityObjectsByEjercicioPeriodo(int ejercicio, string periodo)
        {
            try
            {
                return declaracionDAL.GetEntityObjectsByEjercicioPeriodo(ejercicio, periodo, false);
            }
            catch (Exception ex)
            {
                throw new Exception($"GetEntityObjectsByEjercicioPeriodo: {ex.Message}");
            }
        }

        /// <summary>
        /// Years and periods arrive as string lists and, together with the flag, go to the data
        /// layer unchanged.
        /// </summary>
        public List<CLS_Declaracion_Info> GetEntityObjectsByEjercicioPeriodoRangos(List<string> ejercicio, List<string> periodo, bool showsaldo)
        {
            try
            {
                return declaracionDAL.GetEntityObjectsByEjercicioPeriodoRangos(ejercicio, periodo, showsaldo);
            }
            catch (Exception ex)
            {
                throw new Exception($"GetEntityObjectsByEjercicioPeriodoRangos: {ex.Message}");
            }
        }

        public List<CLS_Declaracion_Info> GetEntityObjectsByEjercicioPeriodo(int ejercicio, string periodo, bool soloSaldoFavor)
        {
            try
            {
                return declaracionDAL.GetEntityObjectsByEjercicioPeriodo(ejercicio, periodo, soloSaldoFavor);
            }
            catch (Exception ex)
            {
                throw new Exception($"GetEntityObjectsByEjercicioPeriodo: {ex.Message}");
            }
        }

        /// <summary>
        /// This overload always passes false for the saldo-favor filter flag.
        /// </summary>
        public List<CLS_Declaracion_Info> GetEntityObjectsByEjercicio(int ejercicio)
        {
            try
            {
                return declaracionDAL.GetEntityObjectsByEjercicio(ejercicio, false);
            }
            catch (Exception ex)
            {
                throw new Exception($"GetEntityObjectsByEjercicio: {ex.Message}");
            }
        }

        public List<CLS_Declaracion_Info> GetEntityObjectsByEjercicio(int ejercicio, bool soloSaldoFavor)
        {
            try
            {
                return declaracionDAL.GetEntityObjectsByEjercicio(ejercicio, soloSaldoFavor);
            }
            catch (Exception ex)
            {
                throw new Exception($"GetEntityObjectsByEjercicio: {ex.Message}");
            }
        }

        /// <summary>
        /// Stores a file as the attachment of one declaration field. It does nothing when the book
        /// was not found. ContentType is always ".pdf", the section is "E", the row is the
        /// declaration Id, and the uploader initials come from the global current user.
        /// </summary>
        public void SaveFileDeclaration(int Id, string FileName, byte[] FileData, string FieldName)
        {
            try
            {
                if (bookInfo != null)
                {
                    CLS_FileFieldAttachInfo FileAttachInfo = new CLS_FileFieldAttachInfo()
                    {
                        FileName = FileName,
                        FileSize = FileData.Length,
                        FileData = FileData,
                        ContentType = ".pdf",
                        BookId = bookInfo.Id,
                        SectionType = "E",
                        FieldName = FieldName,
                        RowId = Id,
                        UserInitials = LORVAVEX.PROCNASA.GLOBAL.gUsuario.Iniciales,
                        UploadDate = DateTime.Now
                    };
                    CLS_FileFieldAttachmentBAL fileFieldBAL = new CLS_FileFieldAttachmentBAL()
                    {
                        ConnectionString = ConnectionString
                    };
                    fileFieldBAL.Save(FileAttachInfo);
                }

            }
            catch (Exception ex)
            {
                throw new Exception("SaveFile: " + ex.Message);
            }
        }

        /// <summary>
        /// True when a non-empty file name is recorded for this row and field. The file data itself
        /// is not read.
        /// </summary>
        public bool HasFile(int Id, string FieldName)
        {
            try
            {
                CLS_FileFieldAttachmentBAL fileFieldBAL = new CLS_FileFieldAttachmentBAL()
                {
                    ConnectionString = ConnectionString
                };

                string filename = fileFieldBAL.GetFileName(bookInfo.Id, "E", Id, FieldName);
                return !string.IsNullOrEmpty(filename);
            }
            catch (Exception ex)
            {
                throw new Exception("HasFile: " + ex.Message);
            }
        }

        /// <summary>
        /// Downloads the attachment to the Temp folder and passes its path to Process.Start. When
        /// no attachment exists, nothing happens. The downloaded file is left on disk.
        /// </summary>
        public void OpenDocument(int id, string documentFieldName)
        {
            try
            {
                string file = DownloadFile(id, documentFieldName);

                if (!string.IsNullOrEmpty(file))
                {
                    System.Diagnostics.Process.Start(file);
                }

            }
            catch (Exception ex)
            {
                throw new Exception("DownloadAndOpenFile: " + ex.Message);
            }
        }

        /// <summary>
        /// Checks the stored file name first and fetches the bytes only if one exists. They are
        /// written to &lt;working directory&gt;\Temp\&lt;stored name&gt;, and the folder is created
        /// when missing. The path depends only on the stored name, so rows sharing a file name use
        /// the same temp path. Returns null when there is no attachment.
        /// </summary>
        public string DownloadFile(int Id, string FieldName)
        {
            try
            {
                CLS_FileFieldAttachmentBAL fileFieldBAL = new CLS_FileFieldAttachmentBAL()
                {
                    ConnectionString = ConnectionString
                };
                string filename = fileFieldBAL.GetFileName(bookInfo.Id, "E", Id, FieldName);

                if (!string.IsNullOrEmpty(filename))
                {
                    byte[] fileData = fileFieldBAL.GetFileData(bookInfo.Id, "E", Id, FieldName);

                    string tempFolder = Path.Combine(Environment.CurrentDirectory, "Temp");

                    string filepath = Path.Combine(tempFolder, filename);

                    if (!Directory.Exists(tempFolder))
                    {
                        Directory.CreateDirectory(tempFolder);
                    }

                    CLS_FileAccess.WriteFile(filepath, fileData);

                    return filepath;
                }

                return null;
            }
            catch (Exception ex)
            {
                throw new Exception($"DownloadFile:{ex.Message}");
            }
        }

        /// <summary>
        /// Passes through to the data layer and returns its boolean result.
        /// </summary>
        public bool ChangeContentColumnLength()
        {
            try
            {
                return declaracionDAL.ChangeContentColumnLength();
            }
            catch (Exception ex)
            {
                throw new Exception("ChangeContentColumnLenght: " + ex.Message);
            }
        }
        #endregion

        #region Calculations

        /// <summary>
        /// Fills IVA, ISR and IEPS favor/cargo totals on each declaration in place and returns the
        /// same list. A null list is returned as null, and declarations without Obligaciones are
        /// left unchanged.
        /// </summary>
        public List<CLS_Declaracion_Info> CalculateTaxes(List<CLS_Declaracion_Info> declarations)
        {
            try
            {
                if (declarations != null)
                {
                    foreach (CLS_Declaracion_Info declaration in declarations)
                    {
                        if (declaration.Obligaciones == null) continue;

                        // Concepts are matched by case-sensitive substring, either an abbreviation
                        // or the full tax name. ExtractTaxBalances upper-cases the concepts it
                        // parses, so those match. A concept containing several tax names counts
                        // toward each of them.
                        declaration.IvaFavor = declaration.Obligaciones
                            .Where(item => item.Concepto.Contains("IVA") || item.Concepto.Contains("IMPUESTO AL VALOR AGREGADO"))
                            .Sum(item => item.SaldoFavor);

                        declaration.IvaCargo = declaration.Obligaciones
                            .Where(item => item.Concepto.Contains("IVA") || item.Concepto.Contains("IMPUESTO AL VALOR AGREGADO"))
                            .Sum(item => item.SaldoCargo);

                        // Example: "ISR PERSONAS MORALES" with cargo 1200 plus another ISR concept
                        // with cargo 300 gives ISRCargo 1500. With no ISR concept, both ISR totals
                        // are 0.
                        declaration.ISRFavor = declaration.Obligaciones
                            .Where(item => item.Concepto.Contains("ISR") || item.Concepto.Contains("IMPUESTO SOBRE LA RENTA"))
                            .Sum(item => item.SaldoFavor);

                        declaration.ISRCargo = declaration.Obligaciones
                            .Where(item => item.Concepto.Contains("ISR") || item.Concepto.Contains("IMPUESTO SOBRE LA RENTA"))
                            .Sum(item => item.SaldoCargo);

                        declaration.IEPSFavor = declaration.Obligaciones
                            .Where(item => item.Concepto.Contains("IEPS") || item.Concepto.Contains("IMPUESTO ESPECIAL SOBRE PRODUCCIÓN Y SERVICIOS"))
                            .Sum(item => item.SaldoFavor);

                        declaration.IEPSCargo = declaration.Obligaciones
                            .Where(item => item.Concepto.Contains("IEPS") || item.Concepto.Contains("IMPUESTO ESPECIAL SOBRE PRODUCCIÓN Y SERVICIOS"))
                            .Sum(item => item.SaldoCargo);
                    }

                }
                return declarations;
            }
            catch (Exception ex)
            {
                throw new Exception("CalculateTaxes: " + ex.Message);
            }
        }
        #endregion

        #region PDF Processing
        /// <summary>
        /// Loads the catalog when either static field is null or empty. Once both are filled, later
        /// calls do nothing.
        /// </summary>
        private void InitObjects()
        {
            if (_headers == null || _headers.Length == 0 || _declarationDictionary == null || _declarationDictionary.Count == 0)
            {
                LoadDocumentStructure();
            }
        }

        /// <summary>
        /// Makes sure the structure file exists, parses it as a JSON object, and keeps its property
        /// names as headers. Each header maps to its values as strings. Example shape:
        /// {"SECTION":["FIELD A","FIELD B"]} gives "SECTION" -&gt; ["FIELD A","FIELD B"]. A
        /// property without values maps to an empty array.
        /// </summary>
        private void LoadDocumentStructure()
        {
            try
            {
                DownloadStructureFile();

                string jsonStructure = File.ReadAllText(filePath);

                JObject catalogJ = JObject.Parse(jsonStructure);

                _headers = catalogJ.Properties().Select(p => p.Name).ToArray();

                if (_headers != null)
                {
                    _declarationDictionary = new Dictionary<string, string[]>();
                    foreach (string header in _headers)
                    {
                        string[] values = catalogJ[header]?.Values<string>()?.ToArray() ?? new string[0];
                        _declarationDictionary.Add(header, values);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"LoadDocumentsStructure: {ex.Message}");
            }
        }

        /// <summary>
        /// The embedded resource is written out only when the file is missing. An existing file on
        /// disk is used as it is, even if it differs from the resource.
        /// </summary>
        private void DownloadStructureFile()
        {
            try
            {
                if (!File.Exists(filePath))
                {
                    CLS_FileAccess.WriteFile(filePath, Resources.DeclarationStructure);
                }
                // This second check turns a failed write into an explicit "not found" error.
                if (!File.Exists(filePath))
                {
                    throw new Exception("Archivo de estructura no encontrado.");
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"DownloadStructureFile: {ex.Message}");
            }
        }

        /// <summary>
        /// Reads the PDF text, strips page noise and splits it into per-concept balances. Unlike
        /// DeclarationToJSON it does not use the catalog. The parameter hides the filePath field.
        /// </summary>
        public List<CLS_DeclaracionObligacion_Info> AcuseToList(string filePath)
        {
            try
            {
                string RawText = PDFToRAWText(filePath);

                RawText = DeleteFormatTexts(RawText);

                List<CLS_DeclaracionObligacion_Info> declaracionObligacionInfoList = ExtractTaxBalances(RawText);

                return declaracionObligacionInfoList;
            }
            catch (Exception ex)
            {
                throw new Exception("AcuseToList: " + ex.Message);
            }
        }

        /// <summary>
        /// Walks markers "Concepto de pago 1:", "2:" and so on. Each segment runs from marker N to
        /// marker N+1, or to the end of the text. The scan stops at the first missing number.
        /// Example: markers at offsets 100 and 400 give segment 1 as characters 100 to 399, and
        /// segment 2 runs to the end.
        /// </summary>
        private List<CLS_DeclaracionObligacion_Info> ExtractTaxBalances(string text)
        {
            try
            {

                List<CLS_DeclaracionObligacion_Info> acuses = new List<CLS_DeclaracionObligacion_Info>();

                int i = 1;
                while (true)
                {
                    int idx = text.IndexOf($"Concepto de pago {i}:");
                    if (idx == -1) break;

                    int idx2 = text.IndexOf($"Concepto de pago {i + 1}:");
                    if (idx2 == -1) idx2 = text.Length;

                    string segment = text.Substring(idx, idx2 - idx);

                    // The capture allows only word characters, whitespace, '|' and parentheses.
                    // The trailing ^ in Multiline mode makes it end right after a line break, so a
                    // concept wrapped over lines is caught. Newlines then become spaces and the
                    // result is trimmed and upper-cased. Without a match the value is empty.
                    string concepto = Regex.Match(segment, @"Concepto\sde\spago\s\d{1,2}:\s([\w|\s|\(\)]+)^", RegexOptions.Multiline)?.Groups?[1]?.Value?.Replace("\n", " ")?.Trim()?.ToUpper();
                    // Amounts may contain only digits and commas, and the commas are removed
                    // before conversion. Example: "Impuesto a favor: 12,500" gives 12500. A
                    // missing amount becomes 0.
                    string favor = Regex.Match(segment, @"Impuesto\sa\sfavor:\s([\d\,]+)", RegexOptions.Multiline)?.Groups?[1]?.Value?.Trim()?.Replace(",", "");
                    string cargo = Regex.Match(segment, @"Cantidad\sa\spagar:\s([\d\,]+)", RegexOptions.Multiline)?.Groups?[1]?.Value?.Trim()?.Replace(",", "");

                    // Removing the complementary-obligation suffix gives such a concept the same
                    // Concepto, and therefore the same FixAcuses lookup key, as the plain concept.
                    acuses.Add(new CLS_DeclaracionObligacion_Info
                    {
                        Concepto = concepto?.Replace(" (COMPLEMENTARIA DE OBLIGACIÓN NO PRESENTADA)", ""),
                        SaldoFavor = string.IsNullOrEmpty(favor) ? 0 : Convert.ToDecimal(favor),
                        SaldoCargo = string.IsNullOrEmpty(cargo) ? 0 : Convert.ToDecimal(cargo)
                    });

                    i++;
                }

                return acuses;
            }
            catch (Exception ex)
            {
                throw new Exception("ExtractTaxBalances: " + ex.Message);
            }
        }

        /// <summary>
        /// The order matters. The catalog must be loaded before FormatLines reads it, and
        /// FormatLines expects text that has already had carriage returns and page noise removed.
        /// </summary>
        public string DeclarationToJSON(string FilePath)
        {
            try
            {
                InitObjects();

                string RawText = PDFToRAWText(FilePath);

                RawText = DeleteFormatTexts(RawText);

                RawText = FormatLines(RawText);

                RawText = TextToJSON(RawText);

                return RawText;
            }
            catch (Exception ex)
            {
                throw new Exception($"PDFToJSON: {ex.Message}");
            }
        }

        /// <summary>
        /// Uses the DevExpress PDF document processor to load the file and read its whole text. The
        /// processor is disposed when the using block ends.
        /// </summary>
        private string PDFToRAWText(string filePath)
        {
            string RawText = "";
            try
            {
                using (PdfDocumentProcessor PdfProcessor = new PdfDocumentProcessor())
                {
                    PdfProcessor.LoadDocument(filePath);
                    RawText = PdfProcessor.Text;
                }
                return RawText;
            }
            catch (Exception ex)
            {
                throw new Exception($"PDFToRAWText: {ex.Message}");
            }
        }

        /// <summary>
        /// Removing carriage returns lets later steps split lines on '\n' alone. Runs of two or
        /// more dots are deleted, as are page footers like "Declaraciones::Página 3 de 12" (numbers
        /// of one or two digits). The title is removed with each space allowed to be any
        /// whitespace, so a title broken across lines is removed as well.
        /// </summary>
        private string DeleteFormatTexts(string Text)
        {
            Text = Regex.Replace(Text, "\r", "");

            Text = Regex.Replace(Text, @"\.{2,}", "");

            Text = Regex.Replace(Text, @"Declaraciones::Página \d{1,2} de \d{1,2}", "");

            Text = Regex.Replace(Text, "DECLARACIÓN PROVISIONAL O DEFINITIVA DE IMPUESTOS FEDERALES".Replace(" ", @"\s"), "");

            return Text.Trim();
        }

        /// <summary>
        /// Each catalog section gets "[SECTION]" header lines and "Field=" markers through
        /// FormatGroup. The IETU section's table is then reshaped, and blank lines and split values
        /// are tidied for TextToJSON.
        /// </summary>
        private string FormatLines(string Text)
        {
            try
            {
                foreach (KeyValuePair<string, string[]> group in _declarationDictionary)
                {
                    Text = FormatGroup(Text, group, 0);
                }

                // FormatGroup adds this section's header but returns before placing its field
                // markers, so FormatEmpresarialTax does that work instead.
                if (Text.Contains("[DETERMINACIÓN DEL IMPUESTO EMPRESARIAL A TASA ÚNICA]"))
                {
                    Text = FormatEmpresarialTax(Text);
                }

                Text = DeleteExtraSpaces(Text);

                return Text.Trim();
            }
            catch (Exception ex)
            {
                throw new Exception($"FormatLines: {ex.Message}");
            }
        }

        /// <summary>
        /// Replaces the first occurrence of the section name at or after StartIndex with
        /// "\n[NAME]". The name must be followed by a character other than ']', so an already
        /// bracketed header is not matched again; that following character is consumed by the
        /// replacement.
        /// </summary>
        private string FormatGroup(string Text, KeyValuePair<string, string[]> Group, int StartIndex)
        {
            try
            {
                Regex regex = new Regex($@"{FormatTextPattern(Group.Key)}[^\]]", RegexOptions.Multiline);
                Text = regex.Replace(Text, $"\n[{Group.Key}]", 1, StartIndex);

                // The search position moves past this header, so field markers are placed only
                // after it. When the name no longer occurs, the recursion ends.
                int idx = Text.IndexOf(Group.Key, StartIndex);
                StartIndex = idx >= 0 ? idx + Group.Key.Length : StartIndex;

                if (idx < 0)
                {
                    return Text;
                }

                if (Group.Key == "DETERMINACIÓN DEL IMPUESTO EMPRESARIAL A TASA ÚNICA")
                {
                    return Text;
                }

                // The first occurrence of each label after the header becomes "\nLABEL=". The
                // character after the label is consumed, and a label followed by ']' is left
                // alone.
                foreach (string value in Group.Value)
                {
                    regex = new Regex($@"{FormatTextPattern(value)}[^\]]", RegexOptions.Multiline);
                    Text = regex.Replace(Text, $"\n{value}=", 1, StartIndex);
                }

                // The recursion repeats from just past this header, so a section that appears
                // several times gets a header and field markers for each occurrence.
                return FormatGroup(Text, Group, StartIndex);
            }
            catch (Exception ex)
            {
                throw new Exception($"FormatGroup: {ex.Message}");
            }
        }

        /// <summary>
        /// Escapes ')', '(' and '?', and lets each space match a line break or any whitespace, so
        /// labels wrapped across lines still match. Example: "SALDO (A FAVOR)" becomes
        /// SALDO(\r\n|\s)\(A(\r\n|\s)FAVOR\). No other characters are escaped, so other regex
        /// symbols in a label act as regex syntax.
        /// </summary>
        private string FormatTextPattern(string Valor)
        {
            return Valor.Replace(")", @"\)").Replace("(", @"\(").Replace(" ", @"(\r\n|\s)").Replace("?", @"\?");
        }

        /// <summary>
        /// Collapses runs of newlines and of '='. A line ending in "=" is then joined to the next
        /// line when that line contains neither '=' nor '['. Example: "TOTAL=\n1500" becomes
        /// "TOTAL=1500".
        /// </summary>
        private string DeleteExtraSpaces(string Text)
        {
            Text = Regex.Replace(Text, @"\n{2,}", "\n");

            Text = Regex.Replace(Text, "={2,}", "=");

            Text = Regex.Replace(Text, @"=\n^(((?!=|\[).)*)$", "=$1", RegexOptions.Multiline);

            return Text;
        }

        private string FormatEmpresarialTax(string Text)
        {
            try
            {
                string headerTax = "DETERMINACIÓN DEL IMPUESTO EMPRESARIAL A TASA ÚNICA";
                // Only called after FormatLines has confirmed that the bracketed header exists, so
                // this index is not negative.
                int startIndexHeader = Text.IndexOf($"[{headerTax}]");
                // The search for the next "[" skips 10 more characters past the bracketed header.
                // The section body is then taken from the header up to the next header. If no
                // later "[" exists, the section runs to the end of the text.
                int startIndexSeccion = Text.IndexOf("[", Math.Min(startIndexHeader + $"[{headerTax}]".Length + 10, Text.Length));
                if (startIndexSeccion < 0) startIndexSeccion = Text.Length;
                // Length of the section slice, from the header to the next bracket or to the end
                // of the text.
                int finalIndexSeccion = startIndexSeccion - startIndexHeader;
                string rawSeccion = Text.Substring(startIndexHeader, finalIndexSeccion);
                // Throws if the catalog has no entry for this section; the error is wrapped.
                string[] arrFields = _declarationDictionary[headerTax];

                foreach (string value in arrFields)
                {
                    // Unlike FormatGroup, this pattern has no guard character and searches from
                    // the start of the extracted section only.
                    Regex regex = new Regex($@"{FormatTextPattern(value)}", RegexOptions.Multiline);
                    rawSeccion = regex.Replace(rawSeccion, $"\n{value}=", 1, 0);
                }

                rawSeccion = DeleteExtraSpaces(rawSeccion);

                rawSeccion = FormatTableTax(rawSeccion, headerTax, arrFields);

                // The original slice is removed and the reformatted section, plus a newline, is
                // inserted at the same position.
                Text = Text.Remove(startIndexHeader, finalIndexSeccion);

                Text = Text.Insert(startIndexHeader, rawSeccion + "\n");

                return Text;
            }
            catch (Exception ex)
            {
                throw new Exception($"FormatEmpresarialTax: {ex.Message}");
            }
        }

        /// <summary>
        /// Builds a fresh section starting with the header. The line for the first field is copied
        /// as it is. For each other field, the first line containing it is split after '=' into
        /// space-separated numbers. Three numbers fill the accumulated-previous, period and total
        /// columns. Two numbers leave the period column empty. Any other count drops the field.
        /// </summary>
        private string FormatTableTax(string RawSection, string HeaderTax, string[] Fields)
        {
            try
            {
                List<string> taxFields = RawSection.Split('\n')?.ToList();

                string FormattedSection = $"\n[{HeaderTax}]";

                for (int i = 0; i < Fields.Length; i++)
                {
                    string Field = Fields[i];
                    string textField = taxFields.Find(x => x.Contains(Field));
                    if (i == 0)
                    {
                        FormattedSection = FormattedSection + $"\n{textField}"; continue;
                    }

                    string[] fieldValues = textField?.Split('=')?[1]?.Trim()?.Split(' ');

                    if (fieldValues?.Length == 3)
                    {
                        // Example: "X= 100 20 120" becomes "X=ACUMULADOS(AS) DE PERIODOS
                        // ANTERIORES&100|DEL PERIODO&20|TOTAL ACUMULADO&120", which TextToJSON
                        // reads as a table row.
                        FormattedSection = FormattedSection + $"\n{Field}=ACUMULADOS(AS) DE PERIODOS ANTERIORES&{fieldValues[0]}|DEL PERIODO&{fieldValues[1]}|TOTAL ACUMULADO&{fieldValues[2]}";
                    }
                    else if (fieldValues?.Length == 2)
                    {
                        FormattedSection = FormattedSection + $"\n{Field}=ACUMULADOS(AS) DE PERIODOS ANTERIORES&{fieldValues[0]}|DEL PERIODO&|TOTAL ACUMULADO&{fieldValues[1]}";
                    }
                }

                return FormattedSection;
            }
            catch (Exception ex)
            {
                throw new Exception($"FormatTableTax: {ex.Message}");
            }
        }

        /// <summary>
        /// Turns the formatted lines into a dictionary of sections. Lines starting with '[' open a
        /// section. Lines with '|' become nested table rows and lines with '=' become key/value
        /// pairs; other lines are ignored. A key/value or table line before any header throws,
        /// because no section is open. A duplicate key within a section also throws.
        /// </summary>
        private string TextToJSON(string Text)
        {
            try
            {
                Dictionary<string, object> jsonDocument = new Dictionary<string, object>();
                Dictionary<string, object> jsonDocSection = null;
                foreach (string line in Text.Split('\n'))
                {
                    if (line.Trim().StartsWith("["))
                    {
                        // The section key is the line with every bracket removed, then trimmed.
                        string sectionKey = line.Replace("[", "").Replace("]", "").Trim();
                        jsonDocSection = new Dictionary<string, object>();
                        if (jsonDocument.ContainsKey(sectionKey))
                        {
                            object jsonObject = jsonDocument[sectionKey];
                            // The first repeat of a section name turns its entry into a list that
                            // holds the earlier section, and each later occurrence is appended.
                            // Example: three occurrences give a list of three objects in text
                            // order.
                            if (jsonObject is Dictionary<string, object>)
                            {
                                jsonDocument[sectionKey] = new List<object>();
                                (jsonDocument[sectionKey] as List<object>).Add(jsonObject);
                            }
                            (jsonDocument[sectionKey] as List<object>).Add(jsonDocSection);
                        }
                        else
                        {
                            jsonDocument.Add(sectionKey, jsonDocSection);
                        }
                    }
                    else if (line.Contains("|"))
                    {
                        // Is table row
                        string[] lineDataItems = line.Split('=');
                        // Only the part between the first and second '=' is used. Example:
                        // "X=A&1|B&2" gives X -> {"A":"1","B":"2"}.
                        string[] rowItems = lineDataItems[1].Split('|');

                        Dictionary<string, object> jsonTableRow = new Dictionary<string, object>();
                        for (int j = 0; j < rowItems.Length; j++)
                        {
                            string[] rowItem = rowItems[j].Split('&');
                            // Each cell must contain '&'. Text after a second '&' is dropped, and
                            // a repeated column name throws.
                            jsonTableRow.Add(rowItem[0].Trim(), rowItem[1].Trim());
                        }

                        jsonDocSection.Add(lineDataItems[0].Trim(), jsonTableRow);
                    }
                    else if (line.Contains("="))
                    {
                        string[] lineDataItems = line.Split('=');

                        // Text after a second '=' on the line is dropped, and the value is
                        // trimmed.
                        jsonDocSection.Add(lineDataItems[0].Trim(), lineDataItems[1]?.Trim());
                    }
                }
                // The nested dictionaries and lists are serialized into the JSON text that
                // FixDeclarations stores in DeclaracionJSON.
                return CLS_Json.SerializeObject(jsonDocument);
            }
            catch (Exception ex)
            {
                throw new Exception($"TextToJSON: {ex.Message}");
            }
        }

        #endregion
    }
}
