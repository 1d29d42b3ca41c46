/*
 * Manages tax declaration records kept in the "BTDeclaraciones" book, and turns the PDF files
 * attached to them into structured data. It defines the book's template fields and forwards record
 * reads and writes to CLS_Declaracion_DAL. It stores and fetches PDF attachments keyed by book,
 * section "E", row id and field name. It also builds freshness indicators from the sync log and
 * keeps a report and a dashboard definition up to date. Acknowledgment PDFs go through
 * PDFToRAWText, DeleteFormatTexts and ExtractTaxBalances to give one balance per tax concept.
 * Declaration PDFs go through FormatLines and TextToJSON, which rely on section headers and labels
 * loaded into static fields from a DeclarationStructure.json file shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using BuzonTributarioCore.DataLayer;
using BuzonTributarioCore.EntityObjects;
using BuzonTributarioCore.Properties;
using DevExpress.Pdf;
using Newtonsoft.Json.Linq;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.EVRERA.BusinessLayer;
using System.Diagnostics;

namespace BuzonTributarioCore.BusinessLayer
{
    /// <summary>
    /// Both constructors read the book record right away, so creating an instance already queries
    /// the data store. The bookInfo loaded there is reused by every attachment method.
    /// </summary>
    public class CLS_Declaracion_BAL
    {
        /// <summary>
        /// Every Save, DeleteLogic and Get* call goes through this data-access object, built with
        /// or without a connection string depending on the constructor.
        /// </summary>
        private CLS_Declaracion_DAL declaracionDAL;
        /// <summary>
        /// Set only by the connection-string constructor and passed to each
        /// CLS_FileFieldAttachmentBAL created here. With the parameterless constructor it stays
        /// null.
        /// </summary>
        public string ConnectionString { get; set; }
        /// <summary>
        /// Written into the template built by GetBookStructure.
        /// </summary>
        public const string TemplateVersion = "1.0.1.0";
        /// <summary>
        /// Used as the key to load bookInfo and as the book name in GetBookStructure.
        /// </summary>
        public const string BookName = "BTDeclaraciones";
        public const string DeclaracionesDashboardName = "eDash_HistoricoDeclaraciones";
        /// <summary>
        /// Kept only so the constructor can load bookInfo.
        /// </summary>
        private CLS_Book bookBAL;
        /// <summary>
        /// Its Id links attachments to this book. SaveFileDeclaration does nothing while it is
        /// null, but HasFile and DownloadFile read bookInfo.Id directly, so they need it loaded.
        /// </summary>
        private CLS_BookInfo bookInfo;

        /// <summary>
        /// Name used both to look up and to save the history report, so repeated calls find the
        /// same report.
        /// </summary>
        private const string _declaracionesReportName = "Report_HistoricoDeclaraciones";
        /// <summary>
        /// The DAL and the book helper are created without a connection string here.
        /// </summary>
        public CLS_Declaracion_BAL()
        {
            declaracionDAL = new CLS_Declaracion_DAL();
            bookBAL = new CLS_Book();
            bookInfo = bookBAL.GetBook(BookName);
        }

        /// <summary>
        /// The same connection string goes to the DAL and the book helper, and is kept for the
        /// attachment helpers created later.
        /// </summary>
        public CLS_Declaracion_BAL(string connectionString)
        {
            ConnectionString = connectionString;
            declaracionDAL = new CLS_Declaracion_DAL(connectionString);
            bookBAL = new CLS_Book { ConnectionString = connectionString };
            bookInfo = bookBAL.GetBook(BookName);
        }

        /// <summary>
        /// Builds the book definition in memory and saves nothing. The template fields come from
        /// GetTemplateFields, and the "Book" argument and AssemblyName are passed through
        /// unchanged.
        /// </summary>
        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            try
            {
                var NewBook = new CLS_BookInfo
                {
                    Name = BookName,
                    Description = "Almacena información de las declaraciones de impuestos.",
                    Status = CLS_BookInfo.eStatus.Normal
                };
                var Template = new CLS_Template
                {
                    Version = TemplateVersion,
                    Description = BookName,
                    Fields = GetTemplateFields()
                };
                var BookStructure = new CLS_BookStructure(AssemblyName, NewBook, "Book", Template);
                return BookStructure;
            }
            catch (Exception ex)
            {
                // Like the other catch blocks in this class, only the original message is kept,
                // behind a method-name prefix; the original exception is not attached as an inner
                // exception.
                throw new Exception(String.Format("GetBookStructure: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Builds the 17 header fields of the book in a fixed order. Each uses section type 'E',
        /// the same section string the attachment methods pass ("E"). Coord_Y and TabIndex grow
        /// from field to field, so the fields stack top to bottom in tab order.
        /// </summary>
        public CLS_Template_Field_Collection GetTemplateFields()
        {
            var templateCollection = new CLS_Template_Field_Collection();
            // char.Parse("E") yields the single character 'E'.
            var Field = new CLS_Template_Fields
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
            templateCollection.Add(Field);
            Field = new CLS_Template_Fields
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
            templateCollection.Add(Field);
            Field = new CLS_Template_Fields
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
            templateCollection.Add(Field);
            Field = new CLS_Template_Fields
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
            templateCollection.Add(Field);
            Field = new CLS_Template_Fields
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
            templateCollection.Add(Field);
            Field = new CLS_Template_Fields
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
            templateCollection.Add(Field);
            Field = new CLS_Template_Fields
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
            templateCollection.Add(Field);
            Field = new CLS_Template_Fields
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
            templateCollection.Add(Field);
            Field = new CLS_Template_Fields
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
            templateCollection.Add(Field);
            // The three ARCHIVO fields, "Declaracion", "Acuse" and "Pago", are the FieldName
            // values that FixDeclarations and FixAcuses pass to DownloadFile.
            Field = new CLS_Template_Fields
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
            templateCollection.Add(Field);
            // FixDeclarations writes the output of DeclarationToJSON into this field. Its Length
            // is set to 4000, while most other fields keep the default.
            Field = new CLS_Template_Fields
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
            templateCollection.Add(Field);
            Field = new CLS_Template_Fields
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
            templateCollection.Add(Field);
            Field = new CLS_Template_Fields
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
            templateCollection.Add(Field);
            Field = new CLS_Template_Fields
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
            templateCollection.Add(Field);
            Field = new CLS_Template_Fields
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
            templateCollection.Add(Field);
            // The only multi-line field, with the largest Length set in this template (9000).
            Field = new CLS_Template_Fields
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
            templateCollection.Add(Field);
            Field = new CLS_Template_Fields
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
            templateCollection.Add(Field);
            return templateCollection;
        }

        /// <summary>
        /// Returns five indicators keyed "Declaration_0" to "Declaration_4", always in that order.
        /// progressFunction is called once at the start and must not be null, or the call fails
        /// with a wrapped NullReferenceException.
        /// </summary>
        public List<CLS_Indicador_Info> CalculateKpis(Action<string, string> progressFunction)
        {
            try
            {
                var indicadorList = new List<CLS_Indicador_Info>();
                // Reports progress under the "Declaraciones" section label before any sync-log
                // lookup is made.
                progressFunction(_sectionName, "Actualizando Indicadores");

                /// DECLARACIONES
                var lastLayerInfo = new CLS_Bitacora_BAL().GetLastSucessOrDefaultRecordByProcessType(CLS_Bitacora_Info.SyncProcessType.DeclaracionProvisional);
                // Ok is true only when the last successful sync started on today's calendar date,
                // compared as short-date strings in the current culture. A sync started the day
                // before at 23:59 counts as not updated even if it finished minutes ago. A null
                // record also gives false.
                var updated = lastLayerInfo != null && lastLayerInfo.InitialDate.ToShortDateString() == DateTime.Now.ToShortDateString();
                // When a record exists, Observacion shows its start date as a long date in es-MX
                // format, followed by the record's own observation text.
                var indicadorInfo = new CLS_Indicador_Info
                {
                    Clave = "Declaration_0",
                    Seccion = _sectionName,
                    Nombre = "Actualización de declaraciones",
                    Ok = updated,
                    Observacion = lastLayerInfo == null ? "Se requiere sincronizar la información" : $"Ultima sincronización {lastLayerInfo.InitialDate.ToString("D", new CultureInfo("es-MX"))}. {lastLayerInfo?.Observation}",
                    UltimaVerificacion = DateTime.Now
                };
                indicadorList.Add(indicadorInfo);

                /// ACUSES
                lastLayerInfo = new CLS_Bitacora_BAL().GetLastSucessOrDefaultRecordByProcessType(CLS_Bitacora_Info.SyncProcessType.DeclaracionAcuse);
                updated = lastLayerInfo != null && lastLayerInfo.InitialDate.ToShortDateString() == DateTime.Now.ToShortDateString();
                indicadorInfo = new CLS_Indicador_Info
                {
                    Clave = "Declaration_1",
                    Seccion = _sectionName,
                    Nombre = "Actualización de acuses",
                    Ok = updated,
                    Observacion = lastLayerInfo == null ? "Se requiere sincronizar la información" : $"Ultima sincronización {lastLayerInfo.InitialDate.ToString("D", new CultureInfo("es-MX"))}. {lastLayerInfo?.Observation}",
                    UltimaVerificacion = DateTime.Now
                };
                indicadorList.Add(indicadorInfo);

                /// PAGOS
                lastLayerInfo = new CLS_Bitacora_BAL().GetLastSucessOrDefaultRecordByProcessType(CLS_Bitacora_Info.SyncProcessType.DeclaracionPago);
                updated = lastLayerInfo != null && lastLayerInfo.InitialDate.ToShortDateString() == DateTime.Now.ToShortDateString();
                indicadorInfo = new CLS_Indicador_Info
                {
                    Clave = "Declaration_2",
                    Seccion = _sectionName,
                    Nombre = "Actualización acuses de pago",
                    Ok = updated,
                    Observacion = lastLayerInfo == null ? "Se requiere sincronizar la información" : $"Ultima sincronización {lastLayerInfo.InitialDate.ToString("D", new CultureInfo("es-MX"))}. {lastLayerInfo?.Observation}",
                    UltimaVerificacion = DateTime.Now
                };
                indicadorList.Add(indicadorInfo);

                /// OBLIGACIONES
                lastLayerInfo = new CLS_Bitacora_BAL().GetLastSucessOrDefaultRecordByProcessType(CLS_Bitacora_Info.SyncProcessType.DeclaracionObligacion);
                updated = lastLayerInfo != null && lastLayerInfo.InitialDate.ToShortDateString() == DateTime.Now.ToShortDateString();
                indicadorInfo = new CLS_Indicador_Info
                {
                    Clave = "Declaration_3",
                    Seccion = _sectionName,
                    Nombre = "Actualización de acuses por obligación",
                    Ok = updated,
                    Observacion = lastLayerInfo == null ? "Se requiere sincronizar la información" : $"Ultima sincronización {lastLayerInfo.InitialDate.ToString("D", new CultureInfo("es-MX"))}. {lastLayerInfo?.Observation}",
                    UltimaVerificacion = DateTime.Now
                };
                indicadorList.Add(indicadorInfo);

                /// Tramite
                var declarationsWithoutTramite = GetEntityObjectsWithoutTramite();
                var withTramiteUpdate = declarationsWithoutTramite != null && declarationsWithoutTramite.Count > 0;
                indicadorInfo = new CLS_Indicador_Info
                {
                    Clave = "Declaration_4",
                    Seccion = _sectionName,
                    Nombre = "Devoluciones asociadas a saldos a favor.",
                    Ok = !withTramiteUpdate,
                    Observacion = withTramiteUpdate ? $"Existen {declarationsWithoutTramite.Count} declaraciones sin un tramite de devolución asociado." : "",
                    UltimaVerificacion = DateTime.Now
                };
                indicadorList.Add(indicadorInfo);

                return indicadorList;
            }
            catch (Exception ex)
            {
                throw new Exception("CalculateKpis: " + ex.Message);
            }
        }

        /// <summary>
        /// Ensures the history report exists first, then loads or creates the dashboard by name.
        /// Returns its id, or 0 when nothing was saved and no id is known.
        /// </summary>
        public int GetOrCreateDashboardDeclaraciones()
        {
            try
            {
                /// Obtener siempre el reporte de declaraciones
                var reportId = GetOrCreateReportDeclaraciones();
                var dashboardBL = new CLS_DashboardBAL();
                // Looks the id up by name and loads the dashboard by that id. When nothing comes
                // back, a fresh object is used, so the rest of the method always has an instance.
                var dashboardInfo = dashboardBL.GetEntityObject(dashboardBL.GetId(DeclaracionesDashboardName));
                if (dashboardInfo == null)
                    dashboardInfo = new CLS_DashboardInfo();
                // These values are overwritten on every call, so the stored dashboard XML is
                // replaced by the embedded HistorialDeclaraciones resource whenever a save
                // happens.
                dashboardInfo.Name = DeclaracionesDashboardName;
                dashboardInfo.Description = "Dashboard Histórico de Declaraciones";
                dashboardInfo.XMLName = "Dash_HistoricoDeclaraciones.xml";
                dashboardInfo.XMLContent = Resources.HistorialDeclaraciones;
                dashboardInfo.DashboardType = CLS_DashboardInfo.eDashboardType.Pizarron;

                int dashboardId = 0;
                // Saving is gated by the object's UpdateByChk flag. When it is false, an existing
                // dashboard keeps its stored content.
                if (dashboardInfo.UpdateByChk)
                    dashboardId = dashboardBL.Save(dashboardInfo, null);
                // An Id above zero on the loaded object wins over the value returned by Save. A
                // new object that was not saved returns 0.
                if (dashboardInfo.Id > 0)
                    dashboardId = dashboardInfo.Id;

                return dashboardId;
            }
            catch (Exception ex)
            {
                throw new Exception("GetOrCreateDashboardDeclaraciones: " + ex.Message);
            }
        }

        /// <summary>
        /// Same load-or-create pattern as the dashboard. The report is a SQL Server report whose
        /// SQL text comes from the DAL's script.
        /// </summary>
        private int GetOrCreateReportDeclaraciones()
        {
            try
            {
                var reportId = 0;
                var dalUnderControl = new CLS_MAESTRA();
                var tableHeaderName = dalUnderControl.GetHeaderTableName(BookName);

                var script = new CLS_Declaracion_DAL().GetDeclaracionesReportScript();

                var reportBAL = new CLS_ReportBAL();
                // Looked up by the fixed name, so the report is reused instead of duplicated.
                var reporteInfo = reportBAL.GetReport(_declaracionesReportName);

                if (reporteInfo == null)
                    reporteInfo = new CLS_ReportInfo();

                reporteInfo.Name = _declaracionesReportName;
                reporteInfo.Description = "Reporte de Historial de Declaraciones";
                reporteInfo.ReportType = CLS_ReportInfo.eReportType.SQLServer;
                reporteInfo.SQLStatement = script;


                // Saved only when the object's ActualizarPorChk flag is true. As with the
                // dashboard, a positive Id on the object overrides the Save result.
                if (reporteInfo.ActualizarPorChk)
                    reportId = reportBAL.Save(reporteInfo, null);
                if (reporteInfo.Id > 0)
                    reportId = reporteInfo.Id;

                return reportId;
            }
            catch (Exception ex)
            {
                throw new Exception($"GetOrCreateReportDeclaraciones: {ex.Message}");
            }
        }

        /// <summary>
        /// Used as the Seccion of every indicator and as the progress label.
        /// </summary>
        private const string _sectionName = "Declaraciones";
        /// <summary>
        /// Re-parses acknowledgment PDFs into obligation rows and refreshes each declaration's
        /// totals. A non-empty parameter list selects a single declaration by the numeric id in its
        /// first entry; a non-numeric entry fails in Convert.ToInt32. An empty or null list
        /// processes all declarations.
        /// </summary>
        public void FixAcuses(List<string> m_ParameterList)
        {
            try
            {
                var obligacionesBAL = new CLS_DeclaracionObligacion_BAL();
                List<CLS_Declaracion_Info> declarations;
                if (m_ParameterList != null && m_ParameterList.Count > 0)
                {
                    var mId = Convert.ToInt32(m_ParameterList[0]);
                    var declaracion = GetEntityObject(mId);
                    if (declaracion == null)
                        throw new Exception($"No existe la declaración con id {mId}");

                    declarations = new List<CLS_Declaracion_Info> { declaracion };

                }
                else
                {
                    // A null result from the DAL is treated as an empty list, so the loop simply
                    // does not run.
                    declarations = GetEntityObjects() ?? new List<CLS_Declaracion_Info>();
                }

                for (var i = 0; i < declarations.Count; i++)
                {
                    var declaration = declarations[i];
                    // Declarations without an Acuse value are skipped before any download is
                    // attempted.
                    if (string.IsNullOrWhiteSpace(declaration.Acuse))
                        continue;

                    var filePath = DownloadFile(declaration.Id, "Acuse");
                    // DownloadFile returns null when no attachment is stored, and
                    // File.Exists(null) is false, so those declarations are skipped too.
                    if (!File.Exists(filePath))
                        continue;

                    var obligaciones = AcuseToList(filePath);
                    if (obligaciones != null && obligaciones.Count > 0)
                    {
                        decimal saldoCargo = 0;
                        decimal saldoFavor = 0;
                        foreach (var obligacionInfo in obligaciones)
                        {
                            // Obligations are matched to existing rows by the declaration's
                            // NoOperacion plus the parsed Concepto. When a match is found, its Id
                            // and Archivo are copied over, so Save updates that row and keeps its
                            // file reference instead of inserting a duplicate.
                            obligacionInfo.NoOperacion = declaration.NoOperacion;
                            var oEntity = obligacionesBAL.GetEntityObject(obligacionInfo.NoOperacion, obligacionInfo.Concepto);
                            if (oEntity != null)
                            {
                                obligacionInfo.Id = oEntity.Id;
                                obligacionInfo.Archivo = oEntity.Archivo;
                            }
                            obligacionesBAL.Save(obligacionInfo);
                            // The totals are sums over all parsed concepts. For example, cargo
                            // 1500 and 0 with favor 0 and 320 give SaldoCargo 1500 and SaldoFavor
                            // 320 on the declaration.
                            saldoCargo += obligacionInfo.SaldoCargo;
                            saldoFavor += obligacionInfo.SaldoFavor;
                        }

                        // Declaration totals are overwritten only when at least one concept was
                        // parsed. Otherwise the stored values stay as they were.
                        declaration.SaldoFavor = saldoFavor;
                        declaration.SaldoCargo = saldoCargo;
                        Save(declaration);
                    }

                    // The temporary copy is deleted whether or not any concept was parsed. If an
                    // exception is thrown earlier in the iteration, the file stays in the Temp
                    // folder.
                    File.Delete(filePath);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("FixAcuses: " + ex.Message);
            }
        }

        /// <summary>
        /// Regenerates DeclaracionJSON from each declaration's attached PDF. Declarations are
        /// selected the same way as in FixAcuses: one id from the first parameter, or all
        /// declarations.
        /// </summary>
        public void FixDeclarations(List<string> m_ParameterList)
        {
            try
            {
                List<CLS_Declaracion_Info> declarations;
                if (m_ParameterList != null && m_ParameterList.Count > 0)
                {
                    var mId = Convert.ToInt32(m_ParameterList[0]);
                    var declaracion = GetEntityObject(mId);
                    if (declaracion == null)
                        throw new Exception($"No existe la declaración con id {mId}");

                    declarations = new List<CLS_Declaracion_Info> { declaracion };
                }
                else
                {
                    declarations = GetEntityObjects() ?? new List<CLS_Declaracion_Info>();
                }

                for (var i = 0; i < declarations.Count; i++)
                {
                    var declaration = declarations[i];
                    // Only declarations whose Declaracion field holds a value are processed.
                    if (string.IsNullOrWhiteSpace(declaration.Declaracion))
                        continue;

                    var filePath = DownloadFile(declaration.Id, "Declaracion");
                    if (!File.Exists(filePath))
                        continue;

                    declaration.DeclaracionJSON = DeclarationToJSON(filePath);
                    // The record is saved before the temporary PDF is deleted, so a failed save
                    // leaves the file in Temp.
                    Save(declaration);
                    File.Delete(filePath);
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"FixDeclarations: {ex.Message}");
            }
        }

        /// <summary>
        /// Inserta o actualiza un registro
        /// </summary>
        /// <returns></returns>
        public int Save(CLS_Declaracion_Info declaracionInfo)
        {
            try
            {
                // An Id of 0 marks a new record: the DAL insert returns the new id. Any other Id,
                // including a negative one, goes to Update and is returned unchanged.
                if (declaracionInfo.Id == 0)
                    return declaracionDAL.Insert(declaracionInfo);

                declaracionDAL.Update(declaracionInfo);
                return declaracionInfo.Id;
            }
            catch (Exception ex)
            {
                throw new Exception($"Save:{ex.Message}");
            }
        }

        /// <summary>
        /// Realiza el borrado lógico del registro
        /// </summary>
        /// <param name="Id">Id de registro previamente seleccionado</param>
        /// <returns></returns>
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

        /// <summary>
        /// Obtiene el registro filtrado por Id
        /// </summary>
        /// <param name="Id">Id de registro previamente seleccionado</param>
        /// <returns>Un registro con todos los campos pobladors</returns>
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
        /// Looks a declaration up by its operation number rather than its row id.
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
        /// CalculateKpis uses this list to build the "Declaration_4" indicator.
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

        /// <summary>
        /// Obtiene todos los registros sin filtros aplicados
        /// </summary>
        /// <returns>Una lista con cada uno de los objetos de este tipo</returns>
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
        /// Equivalent to calling the three-argument overload with soloSaldoFavor set to false.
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
        /// The year and period lists and the showsaldo flag are passed to the DAL exactly as
        /// received.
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

        /// <summary>
        /// Obtiene todos los registros o sólo los que tengan saldo a favor
        /// </summary>
        /// <param name="soloSaldoFavor">Si se configura en verdadero se optienen sólo los objetos que tengan saldo a favor</param>
        /// <returns>Una lista con cada uno de los objetos de este tipo</returns>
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
        /// Equivalent to the two-argument overload with soloSaldoFavor set to false.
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
        /// Stores a file against row Id and the given field name in section "E" of this book,
        /// stamped with the global user's initials and the current time. ContentType is always
        /// ".pdf" whatever the file is. Nothing happens when bookInfo was not loaded.
        /// </summary>
        public void SaveFileDeclaration(int Id, string FileName, byte[] FileData, string FieldName)
        {
            try
            {
                if (bookInfo != null)
                {
                    CLS_FileFieldAttachInfo fileFieldAttachInfo = new CLS_FileFieldAttachInfo
                    {
                        FileName = FileName,
                        FileSize = FileData.Length,
                        FileData = FileData,
                        ContentType = ".pdf",
                        BookId = bookInfo.Id,
                        SectionType = "E",
                        FieldName = FieldName,
                        RowId = Id,
                        UserInitials = LORVAVEX.EVRERA.GLOBAL.gUsuario.Iniciales,
                        UploadDate = DateTime.Now
                    };

                    new CLS_FileFieldAttachmentBAL { ConnectionString = ConnectionString }.Save(fileFieldAttachInfo);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("SaveFile: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns true when a non-empty file name is stored for the row and field. The file data
        /// itself is not read.
        /// </summary>
        public bool HasFile(int Id, string FieldName)
        {
            try
            {
                CLS_FileFieldAttachmentBAL fileFieldAttach = new CLS_FileFieldAttachmentBAL { ConnectionString = ConnectionString };
                var fileName = fileFieldAttach.GetFileName(bookInfo.Id, "E", Id, FieldName);
                return string.IsNullOrEmpty(fileName) ? false : true;
            }
            catch (Exception ex)
            {
                throw new Exception("HasFile: " + ex.Message);
            }
        }

        /// <summary>
        /// Writes the attachment to the Temp folder and opens it with the shell's default program
        /// through Process.Start. The copy is not deleted afterwards. Errors are reported with the
        /// prefix "DownloadAndOpenFile".
        /// </summary>
        public void OpenDocument(int id, string documentFieldName)
        {
            try
            {
                var filePath = DownloadFile(id, documentFieldName);
                if (!string.IsNullOrEmpty(filePath))
                {
                    Process.Start(filePath);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("DownloadAndOpenFile: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the path of a temporary copy of the attachment, or null when no file name is
        /// stored. The path is the process's current directory plus "Temp" plus the stored file
        /// name, so two attachments with the same name share one path.
        /// </summary>
        public string DownloadFile(int Id, string FieldName)
        {
            try
            {
                CLS_FileFieldAttachmentBAL fileFieldAttach = new CLS_FileFieldAttachmentBAL { ConnectionString = ConnectionString };

                var fileName = fileFieldAttach.GetFileName(bookInfo.Id, "E", Id, FieldName);
                if (!string.IsNullOrEmpty(fileName))
                {
                    var fileData = fileFieldAttach.GetFileData(bookInfo.Id, "E", Id, FieldName);
                    var tempFolderName = Path.Combine(Environment.CurrentDirectory, "Temp");
                    var tempPath = Path.Combine(tempFolderName, fileName);
                    // Creates the Temp folder on first use, so the write below has a directory to
                    // go into.
                    if (!Directory.Exists(tempFolderName)) Directory.CreateDirectory(tempFolderName);
                    CLS_FileAccess.WriteFile(tempPath, fileData);
                    return tempPath;
                }

                return null;
            }
            catch (Exception ex)
            {
                throw new Exception($"DownloadFile:{ex.Message}");
            }
        }

        /// <summary>
        /// Realiza la actualización del campo CONTENT de la tabla de la declaracion, cambia el tipo dato de ntext a nvarchar(MAX)
        /// </summary>
        /// <returns></returns>
        public bool ChangeContentColumnLength()
        {
            // Forwards to the DAL and returns its result.
            try
            {
                return declaracionDAL.ChangeContentColumnLength();
            }
            catch (Exception ex)
            {
                throw new Exception("ChangeContentColumnLenght: " + ex.Message);
            }
        }

        /// <summary>
        /// Fills the IVA, ISR and IEPS favor and cargo totals on each declaration in place and
        /// returns the same list. Declarations with null Obligaciones are left untouched, and a
        /// null list is returned as null.
        /// </summary>
        public List<CLS_Declaracion_Info> CalculateTaxes(List<CLS_Declaracion_Info> declarations)
        {
            try
            {
                if (declarations != null)
                {
                    foreach (var ObjectInfo in declarations)
                        if (ObjectInfo.Obligaciones != null)
                        {
                            // A concept counts toward a tax when it contains the short code or the
                            // full tax name. The match is case-sensitive, which fits the
                            // upper-cased Concepto values from ExtractTaxBalances. A concept that
                            // matches two filters is counted in both, and a null Concepto throws.
                            // For example, an "IVA…" row with cargo 1000 and an "ISR…" row with
                            // favor 200 give IvaCargo 1000, ISRFavor 200 and zeros elsewhere.
                            ObjectInfo.IvaFavor = ObjectInfo.Obligaciones.Where(item => item.Concepto.Contains("IVA") || item.Concepto.Contains("IMPUESTO AL VALOR AGREGADO")).Sum(item => item.SaldoFavor);
                            ObjectInfo.IvaCargo = ObjectInfo.Obligaciones.Where(item => item.Concepto.Contains("IVA") || item.Concepto.Contains("IMPUESTO AL VALOR AGREGADO")).Sum(item => item.SaldoCargo);
                            ObjectInfo.ISRFavor = ObjectInfo.Obligaciones.Where(item => item.Concepto.Contains("ISR") || item.Concepto.Contains("IMPUESTO SOBRE LA RENTA")).Sum(item => item.SaldoFavor);
                            ObjectInfo.ISRCargo = ObjectInfo.Obligaciones.Where(item => item.Concepto.Contains("ISR") || item.Concepto.Contains("IMPUESTO SOBRE LA RENTA")).Sum(item => item.SaldoCargo);
                            ObjectInfo.IEPSFavor = ObjectInfo.Obligaciones.Where(item => item.Concepto.Contains("IEPS") || item.Concepto.Contains("IMPUESTO ESPECIAL SOBRE PRODUCCIÓN Y SERVICIOS")).Sum(item => item.SaldoFavor);
                            ObjectInfo.IEPSCargo = ObjectInfo.Obligaciones.Where(item => item.Concepto.Contains("IEPS") || item.Concepto.Contains("IMPUESTO ESPECIAL SOBRE PRODUCCIÓN Y SERVICIOS")).Sum(item => item.SaldoCargo);
                        }
                }

                return declarations;
            }
            catch (Exception ex)
            {
                throw new Exception("CalculateTaxes: " + ex.Message);
            }
        }

        #region Parsing Logic

        /// <summary>
        /// Maps each top-level property name of the structure JSON (a section header) to its list
        /// of field labels. Being static, one copy is shared by all instances.
        /// </summary>
        private static Dictionary<string, string[]> _declarationDictionary;
        /// <summary>
        /// Section headers in the order they appear in the structure file. FormatLines processes
        /// the sections in the dictionary's enumeration order.
        /// </summary>
        private static string[] _headers;

        /// <summary>
        /// Fixed when the instance is created, from the current directory at that moment.
        /// AcuseToList and PDFToRAWText have parameters with the same name, which hide this field
        /// inside them.
        /// </summary>
        private readonly string filePath = $@"{Environment.CurrentDirectory}\DeclarationStructure.json";

        /// <summary>
        /// Loads the structure when either static collection is missing or empty. If the file has
        /// no properties, both stay empty and the file is read again on every call.
        /// </summary>
        private void InitObjects()
        {
            if (_headers == null || _headers.Length == 0 || _declarationDictionary == null || _declarationDictionary.Count == 0)
            {
                LoadDocumentStructure();
            }
        }

        /// <summary>
        /// Makes sure the file exists, then parses it as a JSON object. Each property becomes one
        /// entry: the property name is the key and its string values become the labels, with an
        /// empty array when it has none.
        /// </summary>
        private void LoadDocumentStructure()
        {
            try
            {
                DownloadStructureFile();
                var jsonObject = JObject.Parse(File.ReadAllText(filePath));
                _headers = jsonObject.Properties().Select(p => p.Name).ToArray();
                if (_headers == null)
                    return;

                _declarationDictionary = new Dictionary<string, string[]>();
                foreach (var header in _headers)
                {
                    var values = jsonObject[header]?.Values<string>()?.ToArray() ?? new string[] { };
                    _declarationDictionary.Add(header, values);
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"LoadDocumentsStructure: {ex.Message}");
            }
        }

        /// <summary>
        /// The embedded DeclarationStructure resource is written only when no file exists, so a
        /// file already on disk takes precedence and edits to it are kept. The second check raises
        /// an error if the write did not produce the file.
        /// </summary>
        private void DownloadStructureFile()
        {
            try
            {
                if (!File.Exists(filePath))
                {
                    CLS_FileAccess.WriteFile(filePath, Resources.DeclarationStructure);
                }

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
        /// Needs no structure file: acknowledgments are read only by their numbered payment-concept
        /// labels.
        /// </summary>
        public List<CLS_DeclaracionObligacion_Info> AcuseToList(string filePath)
        {
            try
            {
                var text = PDFToRAWText(filePath);
                text = DeleteFormatTexts(text);
                var obligaciones = ExtractTaxBalances(text);
                return obligaciones;
            }
            catch (Exception ex)
            {
                throw new Exception("AcuseToList: " + ex.Message);
            }
        }

        /// <summary>
        /// Reads the blocks labelled "Concepto de pago 1:", "Concepto de pago 2:" and so on. It
        /// stops at the first number that does not appear, so if 2 is missing only concept 1 is
        /// returned, and that block runs to the end of the text.
        /// </summary>
        private List<CLS_DeclaracionObligacion_Info> ExtractTaxBalances(string text)
        {
            try
            {
                var taxBalances = new List<CLS_DeclaracionObligacion_Info>();
                var numero = 1;
                while (true)
                {
                    var initIndex = text.IndexOf($"Concepto de pago {numero}:");
                    if (initIndex == -1)
                        break;

                    // A block ends where the next number's label starts, or at the end of the text
                    // for the last block.
                    var endIndex = text.IndexOf($"Concepto de pago {numero + 1}:");
                    if (endIndex == -1)
                        endIndex = text.Length;

                    var stingSection = text.Substring(initIndex, endIndex - initIndex);
                    // The capture holds word characters, spaces, newlines, '|' and parentheses,
                    // and must end just before the start of a line. Because of that it can span
                    // several lines; newlines then become spaces and the result is trimmed and
                    // upper-cased.
                    var concepto = Regex.Match(stingSection, @"Concepto\sde\spago\s\d{1,2}:\s([\w|\s|\(\)]+)^", RegexOptions.Multiline)?.Groups?[1]?.Value?.Replace("\n", " ")?.Trim()?.ToUpper();
                    // Amounts hold only digits and commas; the commas are removed before
                    // conversion, so "Cantidad a pagar: 12,345" gives 12345. A missing label gives
                    // 0.
                    var saldoFavor = Regex.Match(stingSection, @"Impuesto\sa\sfavor:\s([\d\,]+)", RegexOptions.Multiline)?.Groups?[1]?.Value?.Trim()?.Replace(",", "");
                    var saldoCargo = Regex.Match(stingSection, @"Cantidad\sa\spagar:\s([\d\,]+)", RegexOptions.Multiline)?.Groups?[1]?.Value?.Trim()?.Replace(",", "");
                    // The complementary-obligation suffix is removed from the concept so that it
                    // matches the concept of the original obligation when FixAcuses looks up
                    // existing rows.
                    taxBalances.Add(new CLS_DeclaracionObligacion_Info
                    {
                        Concepto = concepto?.Replace(" (COMPLEMENTARIA DE OBLIGACIÓN NO PRESENTADA)", ""),
                        SaldoFavor = string.IsNullOrEmpty(saldoFavor) ? 0 : Convert.ToDecimal(saldoFavor),
                        SaldoCargo = string.IsNullOrEmpty(saldoCargo) ? 0 : Convert.ToDecimal(saldoCargo)
                    });
                    numero++;
                }

                return taxBalances;
            }
            catch (Exception ex)
            {
                throw new Exception("ExtractTaxBalances: " + ex.Message);
            }
        }

        /// <summary>
        /// Runs the full pipeline: load the structure, extract the text, strip page furniture, mark
        /// sections and labels, then build the JSON. Errors carry the prefix "PDFToJSON".
        /// </summary>
        public string DeclarationToJSON(string FilePath)
        {
            try
            {
                InitObjects();
                var text = PDFToRAWText(FilePath);
                text = DeleteFormatTexts(text);
                text = FormatLines(text);
                text = TextToJSON(text);
                return text;
            }
            catch (Exception ex)
            {
                throw new Exception($"PDFToJSON: {ex.Message}");
            }
        }

        /// <summary>
        /// Returns the text of the whole document as DevExpress PdfDocumentProcessor extracts it.
        /// The processor is disposed after reading.
        /// </summary>
        private string PDFToRAWText(string filePath)
        {
            var text = "";
            try
            {
                using (PdfDocumentProcessor documentProcessor = new PdfDocumentProcessor())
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

        /// <summary>
        /// Removes carriage returns so that only '\n' separates lines, which later splitting and
        /// regexes depend on. It also removes dot leaders of two or more dots, page footers with
        /// one- or two-digit page numbers, and the form title, where each space may be any single
        /// whitespace character.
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
        /// Marks every section from the dictionary, starting each at index 0, and then reshapes the
        /// IETU section when its bracketed header appears. Finally it joins values split across
        /// lines.
        /// </summary>
        private string FormatLines(string Text)
        {
            try
            {
                foreach (KeyValuePair<string, string[]> group in _declarationDictionary)
                {
                    Text = FormatGroup(Text, group, 0);
                }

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
        /// Esta función se encarga de agregar saltos de línea y cambiar la línea por "=",
        /// usado para formatear campos con etiquetas separadas.
        /// <para>Emplea el método FormatTextPattern para hacer coincidir los saltos de línea en caso de que los hubiera,
        /// pero esta función no reemplaza los saltos de línea.</para>
        /// </summary>
        /// <param name="Text">El texto en RAW, tal y como lo regresa PdfDocumentProcessor</param>
        /// <param name="Group">Un par valor-llave donde el valor son las etiquetas que contiene una sección, y 
        /// la llave es la etiqueta identificadora de esta sección</param>
        /// <param name="StartIndex">El indice del caracter donde iniciar a buscar los valores y hacerles format</param>
        /// <returns></returns>
        private string FormatGroup(string Text, KeyValuePair<string, string[]> Group, int StartIndex)
        {
            // The method calls itself recursively: each call formats the next occurrence of the
            // header after StartIndex, so repeated sections such as several obligations are each
            // formatted. The recursion ends when the header is no longer found.
            try
            {
                /// En los títulos buscamos siempre los corchetes ^...[...]$
                Regex regex = new Regex(FormatTextPattern(Group.Key) + @"[^\]]", RegexOptions.Multiline);
                // Only the first match at or after StartIndex is replaced. The trailing [^\]]
                // requires a character other than ']' after the header, so headers already
                // bracketed are skipped; that one character is consumed and replaced along with
                // the header.
                Text = regex.Replace(Text, "\n[" + Group.Key + "]", 1, StartIndex);
                // StartIndex then moves past the header just marked, so labels are searched only
                // after it and the next recursive call looks for a later occurrence.
                var tagIndex = Text.IndexOf(Group.Key, StartIndex);
                /// Movemos el StartIndex al final del formato del tag que incluye los corchetes
                StartIndex = tagIndex >= 0 ? tagIndex + Group.Key.Length : StartIndex;

                /// Si no contiene el tag, nos regresamos, ya no hay nada que formatear
                if (tagIndex < 0)
                    return Text;

                /// Continuamos con el formateo de la siguiente sección
                if (Group.Key == "DETERMINACIÓN DEL IMPUESTO EMPRESARIAL A TASA ÚNICA")
                    return Text;

                /// Para los valores de los tags buscamos que al menos termine con un espacio, no nos importa si hay nuevas líneas en el medio
                /// como puede suceder
                foreach (string Valor in Group.Value)
                {
                    // Each label's first occurrence after the header becomes "\nLABEL=". The
                    // search is not limited to the current section, so a label missing here
                    // matches its next occurrence anywhere later in the text.
                    Regex regex1 = new Regex(FormatTextPattern(Valor) + @"[^\]]", RegexOptions.Multiline);
                    Text = regex1.Replace(Text, "\n" + Valor + "=", 1, StartIndex);
                }

                /// Continuamos a partir del caracter después del último elemento del grupo
                return FormatGroup(Text, Group, StartIndex);
            }
            catch (Exception ex)
            {
                throw new Exception($"FormatGroup: {ex.Message}");
            }
        }

        /// <summary>
        /// Esta función agrega un patrón que coincida también con los saltos de línea y espacios en blanco,
        /// para que se inserte el "=" después del salto de línea o espacios en blanco que pueda estar en medio
        /// </summary>
        /// <param name="Valor">El valor que se desea utilizar como selector</param>
        /// <returns></returns>
        private string FormatTextPattern(string Valor)
        {
            // Escapes parentheses and '?' and lets each space match "\r\n" or any one whitespace
            // character. Parentheses are escaped before spaces are replaced, so the group added
            // for spaces stays unescaped. For example, "SALDO (A FAVOR)" becomes
            // SALDO(\r\n|\s)\(A(\r\n|\s)FAVOR\).
            return Valor.Replace(")", @"\)").Replace("(", @"\(").Replace(" ", @"(\r\n|\s)").Replace("?", @"\?");
        }

        /// <summary>
        /// First collapses runs of newlines and runs of '='. Then, when a label is followed by a
        /// line containing neither '=' nor '[', that line is joined to it, so "TOTAL=\n1,500"
        /// becomes "TOTAL=1,500".
        /// </summary>
        private string DeleteExtraSpaces(string Text)
        {
            /// Resolvemos el problema cuando hay saltos de línea dobles
            Text = Regex.Replace(Text, "\n{2,}", "\n");
            /// Resolvemos el problema cuando hay signos de igual dobles
            Text = Regex.Replace(Text, "={2,}", "=");
            /// Resolvemos el problema cuando hay signos de igual entre líneas
            Text = Regex.Replace(Text, @"=\n^((((?!=|\[).)*))$", "=$1", RegexOptions.Multiline);
            return Text;
        }

        /// <summary>
        /// Esta función es convertir la sección DETERMINACIÓN DEL IMPUESTO EMPRESARIAL A TASA ÚNICA a formato de tabla
        /// </summary>
        /// <param name="Text">El texto que contiene la sección a convertir</param>
        /// <returns></returns>
        private string FormatEmpresarialTax(string Text)
        {
            // Only called when the bracketed IETU header is present, so initIndex is not negative
            // here.
            try
            {
                /// Extraer la sección e inicializar las variables
                string SectionTag = "DETERMINACIÓN DEL IMPUESTO EMPRESARIAL A TASA ÚNICA";
                int initIndex = Text.IndexOf("[" + SectionTag + "]");
                // The end of the section is the next "[" found at least 10 characters past the
                // closing bracket of the header. If there is no later "[", the section runs to the
                // end of the text.
                int endIndex = Text.IndexOf("[", Math.Min(initIndex + ("[" + SectionTag + "]").Length + 10, Text.Length));
                // When no later '[' exists, the section length runs from the header to the end of
                // the text.
                int length = (endIndex < 0 ? Text.Length : endIndex) - initIndex;
                // The structure file must have an entry for this header, or the dictionary lookup
                // below throws.
                string Formated = Text.Substring(initIndex, length);
                /// Cargar los campos de la tabla
                string[] Fields = _declarationDictionary[SectionTag];
                // Unlike FormatGroup, labels here are matched from the start of the extracted
                // section and need no trailing character after them.
                foreach (string Valor in Fields)
                {
                    Regex regex1 = new Regex(FormatTextPattern(Valor), RegexOptions.Multiline);
                    Formated = regex1.Replace(Formated, "\n" + Valor + "=", 1, 0);
                }

                /// Borrar espacios extras
                Formated = DeleteExtraSpaces(Formated);

                /// Formatear Tabla
                Formated = FormatTableTax(Formated, SectionTag, Fields);
                /// Sustituir la sección del texto original por la formateada
                Text = Text.Remove(initIndex, length);
                // The formatted block replaces the original span at the same position, followed by
                // a newline so the next section starts on its own line.
                Text = Text.Insert(initIndex, Formated + "\n");
                return Text;
            }
            catch (Exception ex)
            {
                throw new Exception($"FormatEmpresarialTax: {ex.Message}");
            }
        }

        /// <summary>
        /// Esta función formatea como tabla la sección DETERMINACIÓN DEL IMPUESTO EMPRESARIAL A TASA ÚNICA
        /// </summary>
        /// <param name="RawSection">El string que tiene la sección sin formato</param>
        /// <param name="HeaderTax">El Encabezado de la sección</param>
        /// <param name="Fields">Los campos de la sección</param>
        /// <returns></returns>
        private string FormatTableTax(string RawSection, string HeaderTax, string[] Fields)
        {
            // Rebuilds the section as the bracketed header followed by one line per field. The
            // first field is copied as found; later fields become three labelled columns joined by
            // '&' and '|', which TextToJSON turns into nested objects.
            try
            {
                var RawSplit = RawSection.Split('\n').ToList();
                string TaxSection = "\n[" + HeaderTax + "]";
                for (var i = 0; i < Fields.Length; i++)
                {
                    string Field = Fields[i];
                    // Takes the first line containing the label. A label that matches no line
                    // yields null: for the first field only a newline is added, and for later
                    // fields the field is skipped.
                    var Valor = RawSplit.Find(x => x.Contains(Field));
                    if (i == 0)
                    {
                        TaxSection += "\n" + Valor;
                    }
                    else
                    {
                        // The text after '=' is split on single spaces. "X=100 20 120" becomes
                        // "X=ACUMULADOS(AS) DE PERIODOS ANTERIORES&100|DEL PERIODO&20|TOTAL
                        // ACUMULADO&120". With two parts the middle column is left empty, and any
                        // other count drops the field.
                        string[] Split = Valor?.Split('=')?[1]?.Trim()?.Split(' ');
                        if (Split != null && Split.Length == 3)
                            TaxSection += "\n" + Field + "=ACUMULADOS(AS) DE PERIODOS ANTERIORES&" + Split[0] + "|DEL PERIODO&" + Split[1] + "|TOTAL ACUMULADO&" + Split[2];
                        else if (Split != null && Split.Length == 2)
                            TaxSection += "\n" + Field + "=ACUMULADOS(AS) DE PERIODOS ANTERIORES&" + Split[0] + "|DEL PERIODO&" + "|TOTAL ACUMULADO&" + Split[1];
                    }
                }

                return TaxSection;
            }
            catch (Exception ex)
            {
                throw new Exception($"FormatTableTax: {ex.Message}");
            }
        }

        /// <summary>
        /// Esta función convierte el texto formateado manualmente en algo entendible para computador
        /// son entendibles para el computador, y regresa un string json
        /// </summary>
        /// <param name="Text">the texto limpio</param>
        /// <returns></returns>
        private string TextToJSON(string Text)
        {
            try
            {
                // Maps each section title to its dictionary, or to a list of dictionaries when the
                // title repeats.
                Dictionary<string, object> Json = new Dictionary<string, object>();
                // The section currently being filled. A table or key line before the first header
                // finds it null and fails with a wrapped NullReferenceException.
                Dictionary<string, object> dicSection = null;
                foreach (string linea in Text.Split('\n'))
                {
                    /// Nos encargamos de cargar los encabezados
                    if (linea.Trim().StartsWith("["))
                    {
                        /// Se debe declarar una nueva seccion sin importar qué
                        var Titulo = linea.Replace("[", "").Replace("]", "").Trim();
                        // Every header starts a new dictionary, even when the title was seen
                        // before, so repeated sections keep their fields apart.
                        dicSection = new Dictionary<string, object>();
                        if (Json.ContainsKey(Titulo))
                        {
                            // On the second occurrence of a title, the first dictionary is moved
                            // into a new list. Later occurrences are appended to that list, so
                            // single sections serialize as an object and repeated ones as an
                            // array.
                            var legacy = Json[Titulo];
                            /// Si ya existe previamente, verificar que su tipo sea Dictionary para convertirlo en una lista
                            /// que contendrá las otras secciones de este tipo.
                            if (legacy is Dictionary<string, object>)
                            {
                                Json[Titulo] = new List<object>();
                                (Json[Titulo] as List<object>).Add(legacy);
                            }
                            (Json[Titulo] as List<object>).Add(dicSection);
                        }
                        else
                        {
                            Json.Add(Titulo, dicSection);
                        }
                        continue;
                    }
                    /// Para las tablas tomamos el valor y lo agregamos a un diccionario anidado 
                    if (linea.Contains("|"))
                    {
                        // Table lines have the form "KEY=col&val|col&val". Each "col&val" pair
                        // becomes one entry of a nested dictionary stored under KEY.
                        var lineaSplit = linea.Split('=');
                        var lineaSplit1 = lineaSplit[1].Split('|');
                        var dicTabla = new Dictionary<string, object>();
                        foreach (string tablaRow in lineaSplit1)
                        {
                            var tablaRowSplit = tablaRow.Split('&');
                            // A column without '&' fails on index [1], and a repeated column name
                            // throws from Dictionary.Add.
                            dicTabla.Add(tablaRowSplit[0].Trim(), tablaRowSplit[1].Trim());
                        }

                        dicSection.Add(lineaSplit[0].Trim(), dicTabla);
                        continue;
                    }
                    /// El resto se cargan como parte de la sección activa
                    if (linea.Contains("="))
                    {
                        // Only the text between the first and second '=' becomes the value. A key
                        // repeated inside one section throws from Dictionary.Add. Lines with
                        // neither '[', '|' nor '=' are ignored.
                        string[] lineaSplit = linea.Split('=');
                        dicSection.Add(lineaSplit[0].Trim(), lineaSplit[1]?.Trim());
                    }
                }

                // The whole section map is serialized with CLS_Json, and that string is what
                // DeclarationToJSON returns.
                return CLS_Json.SerializeObject(Json);
            }
            catch (Exception ex)
            {
                throw new Exception($"TextToJSON: {ex.Message}");
            }
        }

        #endregion
    }
}
