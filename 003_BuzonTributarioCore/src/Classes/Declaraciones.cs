/*
 * Automates a hidden WebBrowser through the tax portal as a state machine: every DocumentCompleted
 * event reads the static CurrentStep, runs one step, and that step usually navigates and sets the
 * next step, so the following page load carries the flow on. Start downloads the e-signature
 * files, resets the step and opens the entry page. After the e-signature login, CurrentProcess
 * picks a branch: declaration, acknowledgement and payment listings share SelectOptions,
 * FindDeclarations and DownloadAndSaveDeclaration; obligations use PerformObligaciones; refund
 * procedures are read through a separate EO.WebBrowser view. Found records and downloaded PDFs are
 * stored through business-layer objects, and the LogOut step ends the run with ProcessFinished.
 */
using BuzonTributarioCore.BusinessLayer;
using BuzonTributarioCore.EntityObjects;
using HtmlAgilityPack;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace BuzonTributarioCore.Classes
{
    public class CLS_SATDeclaracionesv9 : CLS_SatWebBase
    {
        /// <summary>
        /// Static, so every instance of this class reads and writes the same step;
        /// DocumentCompleted dispatches on it, and each Perform method sets it before navigating so
        /// the next page load runs the right handler.
        /// </summary>
        public static Steps CurrentStep;
        /// <summary>
        /// OnDeclaraciones, OnAcuses and OnPagadas all go to PerformDeclaraciones; the step also
        /// chooses the file type and which listing page is reloaded.
        /// </summary>
        public enum Steps
        {
            InitialPage = 0,
            FielLogin = 1,
            OnDeclaraciones = 2,
            OnTramites = 3,
            OnAcuses = 4,
            OnPagadas = 5,
            OnObligaciones = 6,
            LogOut = 10
        }

        // Este numero se incrementa cuando se encuentra la tabla de tramites y se descargan los trámites
        private int paginationGridFouded = 0;
        /// <summary>
        /// Counts consecutive error pages seen at the FielLogin step and is reset to 0 on the first
        /// good page; values 0, 1 and 2 each allow one more retry from the entry page, and at 3 the
        /// login throws.
        /// </summary>
        private int loginAttempts = 0;
        /// <summary>
        /// Created in Start together with the other business-layer objects, all from
        /// ConnectionString, so Start must run before any step handler uses them.
        /// </summary>
        private CLS_TramiteDevolucionCompensacion_BAL tramiteDevolucionCompensacionBAL;

        /// <summary>
        /// Element ids looked up on the portal pages; the Declaraciones ids are also used on the
        /// acknowledgement and payment pages, whose type combo is checked with the same id in
        /// DocumentCompleted.
        /// </summary>
        private struct Controls
        {
            public struct Declaraciones
            {
                public const string DeclarationCombo = "IdDeclaracion";
                public const string PeriodCombo = "Ejercicio";
                public const string SearchBtn = "btnBuscar";
                public const string BtnClear = "btnLimpiar";
                public const string DeclaracionTable = "tableResult";
                public const string ResultLbl = "bootbox-body";
                public const string DocumentTxt = "MainContent_wucConsultasDeclaracion_txtDocumento";
                public const string RFCTxt = "MainContent_wucConsultasDeclaracion_txtRFC";
                public const string CancelBtn = "MainContent_btnCacelar";
                public const string ReturBtn = "btnBack";
                public const string DeclaracionLinkPrefix = "MainContent_wucConsultasDeclaracion_gvDeclaraciones_lbtnNumOp_";
                public const string PDFFrame = "frameDyP";
                public const string RazonSocialLbl = "lblUsuario";
            }

            public struct Obligatorias
            {
                public const string DeclarationTypeCombo = "IdDeclaracion";
                public const string YearDeclarationCombo = "Ejercicio";

                public const string BtnSearchConcepts = "btnBuscarOblig";
                public const string ContainerCheckConcepts = "lstConceptos";
                public const string TableDeclarations = "tableResult";

                public const string TaxesTypeCombo = "MainContent_DDLImpuesto";
                public const string CheckAllCheck = "MainContent_ChkTodos";

                public const string SpanConcept = "MainContent_DLDetalleOperaciones_LblObligacionDescripcion_";
                public const string SpanPeriod = "MainContent_DLDetalleOperaciones_ItemObligacionesPresentadas_Index_DLDetalles_Index_LblPeriodoDescripcion_";

                public const string SearchButton = "MainContent_BtnConsultar";
                public const string BackButton = "MainContent_BtnAtras";

                public const string SpanResult = "MainContent_LblSinResultados";
                public const string TableConcepts = "MainContent_GVConceptos";
            }

            /// <summary>
            /// Ids of the procedures page, used inside scripts run in the EO view; the three combo
            /// ids point at their dropdown panels, whose item lists are walked by index.
            /// </summary>
            public struct Tramites
            {
                public const string TypeRequestCombo = "idConsultaDevautisr:tipoSolicitudId_panel";
                public const string YearCombo = "idConsultaDevautisr:ejercicioId_panel";
                public const string StatusCombo = "idConsultaDevautisr:mostrarSolicitudId_panel";
                public const string LabelStatusCombo = "idConsultaDevautisr:mostrarSolicitudIdEdosComps_label";
                public const string DivStatusCombo = "idConsultaDevautisr:mostrarSolicitudIdEdosComps_panel";
                public const string SearchBtn = "idConsultaDevautisr:btnBuscar";
                public const string DocumentsGrid = "idConsultaDevautisr:dtlDocumentos_data";
                public const string GridHeader = "idConsultaDevautisr:dtlDocumentos_paginator_top";
            }
        }

        /// <summary>
        /// Page addresses per process; each DownloadLink is a format template where {0} takes the
        /// operation number and {1} the exercise year, filled in DownloadAndSaveDeclaration.
        /// </summary>
        private struct Links
        {
            public struct Declaraciones
            {
                public const string DeclarationMainPage = "https://pstcdypisr.clouda.sat.gob.mx";
                public const string ConsultaDeclaracionPage = "https://pstcdypisr.clouda.sat.gob.mx/Consulta/Consulta?tipoDocumento=1";
                public const string DownloadLink = "https://pstcdypisr.clouda.sat.gob.mx/Consulta/RecuperarArchivo?enLinea=0&tipoDocumento=1&numeroOperacion={0}&ejercicio={1}";
                public const string LoginCiecPage = "https://loginda.siat.sat.gob.mx/nidp/wsfed/ep?id=ciec&sid=0&option=credential&sid=0";
                public const string LoginFielPage = "https://loginda.siat.sat.gob.mx/nidp/app/login?id=fiel&sid=0&option=credential&sid=0";
                public const string DeclarationPagesBaseUrl = "https://ptscdecprov.clouda.sat.gob.mx/Paginas/";
                public const string LogOut = "https://loginda.siat.sat.gob.mx/nidp/app/plogout";
            }

            public struct Obligatorias
            {
                public const string ObligatoriaPage = "https://pstcdypisr.clouda.sat.gob.mx/Consulta/Consulta?tipoDocumento=4";
            }

            public struct Acuses
            {
                public const string AcusePage = "https://pstcdypisr.clouda.sat.gob.mx/Consulta/Consulta?tipoDocumento=3";
                public const string DownloadLink = "https://pstcdypisr.clouda.sat.gob.mx/Consulta/RecuperarArchivo?enLinea=0&tipoDocumento=3&numeroOperacion={0}&ejercicio={1}";
            }

            public struct Pagadas
            {
                public const string PagadaPage = "https://pstcdypisr.clouda.sat.gob.mx/Consulta/Consulta?tipoDocumento=2";
                public const string DownloadLink = "https://pstcdypisr.clouda.sat.gob.mx/Consulta/RecuperarArchivoPagadas?enLinea=0&tipoDocumento=2&numeroOperacion={0}&ejercicio={1}";
            }

            /// <summary>
            /// The procedures flow uses its own login and logout pages, separate from those of the
            /// listing processes.
            /// </summary>
            public struct Tramites
            {
                public const string LoginFielPage = "https://login.siat.sat.gob.mx/nidp/idff/sso?id=fiel_Aviso&sid=0";
                public const string ConsultaTramitesPage = "https://agaff.siat.sat.gob.mx/app/seg/SessionBroker?url=/PTSC/devoluciones/faces/resources/pages/gestionsol/consultarDevCont.jsf?showMessages=false&parametro=c&idSessionBit=null";
                public const string LogOut = "https://login.siat.sat.gob.mx/nidp/app/plogout";
            }
        }

        #region Properties

        /// <summary>
        /// Chooses which branch runs after the e-signature login; the same value also decides the
        /// download template and the sync type.
        /// </summary>
        public enum Process
        {
            Declaraciones = 1,
            Tramites = 2,
            Acuses = 3,
            Pagadas = 4,
            Obligaciones = 5
        }
        /// <summary>
        /// Must be set before Start, because PerformInitialStep and PerformLoginByFiel branch on
        /// it; with a value outside the enum neither branch navigates.
        /// </summary>
        public Process CurrentProcess
        {
            get { return currentProcess; }
            set
            {
                // The field is written first so the switch below reads the new value through the
                // getter and sets the matching SyncProcess.
                currentProcess = value;

                //Sync
                switch (CurrentProcess)
                {
                    case Process.Declaraciones:
                        SyncProcess = CLS_Bitacora_Info.SyncProcessType.DeclaracionProvisional;
                        break;

                    case Process.Tramites:
                        SyncProcess = CLS_Bitacora_Info.SyncProcessType.TramiteDevolucion;
                        break;

                    case Process.Acuses:
                        SyncProcess = CLS_Bitacora_Info.SyncProcessType.DeclaracionAcuse;
                        break;

                    case Process.Pagadas:
                        SyncProcess = CLS_Bitacora_Info.SyncProcessType.DeclaracionPago;
                        break;

                    case Process.Obligaciones:
                        SyncProcess = CLS_Bitacora_Info.SyncProcessType.DeclaracionObligacion;
                        break;

                    // Leaves SyncProcess unchanged, for example when the enum's default 0 is
                    // assigned.
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Exercise year being read; year options are matched by comparing their trimmed text to
        /// this number, so "2020" matches 2020. With IsHistoric, SelectOptions raises it by one
        /// when declaration types run out, while PerformObligaciones lowers it by one per pass.
        /// </summary>
        public int Ejercicio { get; set; } = 2002;
        /// <summary>
        /// When true, a finished year leads to another year instead of logging out; listings walk
        /// upward and obligations walk downward until the year combo lacks the year.
        /// </summary>
        public bool IsHistoric { get; set; }

        /// <summary>
        /// Set only through the CurrentProcess setter in this class.
        /// </summary>
        protected override CLS_Bitacora_Info.SyncProcessType SyncProcess { get; set; }
        private Process currentProcess;
        /// <summary>
        /// Created in Start and only appended to by FindDeclarations, so each later pass in
        /// PerformDeclaraciones also walks rows from earlier searches; DownloadAndSaveDeclaration
        /// returns early for those already stored with their file.
        /// </summary>
        private List<CLS_Declaracion_Info> declarationsList;
        private CLS_Declaracion_BAL declaracionBAL;
        private CLS_DeclaracionObligacion_BAL obligacionBAL;

        /// <summary>
        /// True makes the next SelectOptions move to the next declaration type; it is set false
        /// once a type is selected and set back to true after each search, whether rows were found
        /// or not.
        /// </summary>
        private bool needChangeDeclaration = true;
        /// <summary>
        /// Starts at -1 so the first increment in SelectOptions selects option 0.
        /// </summary>
        private int currentDeclarationIndex = -1;
        private int currentDocumentIndex = -1;
        #endregion

        public CLS_SATDeclaracionesv9()
        {

        }

        /// <summary>
        /// Passes the browser to the base class; the step handlers act on HideWebBrowser.
        /// </summary>
        public CLS_SATDeclaracionesv9(WebBrowser webBrowser) : base(webBrowser)
        {
        }

        /// <summary>
        /// Prepares the business-layer objects, stores the e-signature config, downloads its
        /// certificate and key, and on success opens the entry page at InitialPage; the rest runs
        /// from DocumentCompleted. When WaitForFinish is set it blocks until finished, or until
        /// TimeOut when positive, and throws when ErrorMessage is non-empty. Any exception is
        /// rethrown as a new one carrying only the message.
        /// </summary>
        public override void Start(CLS_FielTemporalInfo fielConfig)
        {
            try
            {
                this.declarationsList = new List<CLS_Declaracion_Info>();
                declaracionBAL = new CLS_Declaracion_BAL(this.ConnectionString);
                obligacionBAL = new CLS_DeclaracionObligacion_BAL(this.ConnectionString);
                tramiteDevolucionCompensacionBAL = new CLS_TramiteDevolucionCompensacion_BAL(this.ConnectionString);
                this.FielConfig = fielConfig;
                if (this.DownloadCerKey(this.FielConfig))
                {

                    this.IsFinished = false;
                    CurrentStep = Steps.InitialPage;

                    // This navigation's DocumentCompleted runs PerformInitialStep because
                    // CurrentStep was just set to InitialPage.
                    this.HideWebBrowser.Navigate(Links.Declaraciones.DeclarationMainPage);

                    if (this.WaitForFinish)
                    {
                        if (this.TimeOut > 0)
                        {
                            this.WaitToComplete(this.TimeOut);
                            // Reached when the wait ends on TimeOut before any handler marked the
                            // run finished.
                            if (!this.IsFinished)
                            {
                                this.ProcessError("Tiempo de espera finalizado.");
                            }
                        }
                        else
                        {
                            this.WaitToComplete();
                        }
                        if (!string.IsNullOrEmpty(this.ErrorMessage))
                        {
                            throw new Exception(this.ErrorMessage);
                        }
                    }
                }
                else
                {
                    // No navigation happens on this path, so no step handler ever runs.
                    ProcessError($"No se pudieron descargar correctamente los archivos de la Fiel.");
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Opens the e-signature login: the listing processes inject and invoke a script on the
        /// current page, the procedures process navigates to its own login page. In both cases the
        /// step becomes FielLogin so the next load runs PerformLoginByFiel.
        /// </summary>
        private void PerformInitialStep()
        {
            if (CurrentProcess == Process.Declaraciones ||
                CurrentProcess==Process.Acuses ||
                CurrentProcess == Process.Pagadas ||
                CurrentProcess == Process.Obligaciones)
            {
                var scriptElement = HideWebBrowser.Document.CreateElement("script");
                var element = (mshtml.IHTMLScriptElement)scriptElement.DomElement;
                element.type = "text/javascript";
                // The relative path resolves against the host of the page currently loaded, so the
                // login opens on that host.
                element.text = "function OpenEFirma() {document.location.href='/nidp/app/login?id=fiel&sid=0&option=credential&sid=0'}";
                HideWebBrowser.Document.GetElementsByTagName("head")[0].AppendChild(scriptElement);
                HideWebBrowser.Document.InvokeScript("OpenEFirma");
            }
            else if (CurrentProcess==Process.Tramites)
            {
                this.HideWebBrowser.Navigate(Links.Tramites.LoginFielPage);
            }
            CurrentStep = Steps.FielLogin;
        }

        /// <summary>
        /// Checks for a browser error page and retries from the entry page, otherwise signs in with
        /// the e-signature and sets the step from CurrentProcess. Any failure is rethrown with the
        /// method name prefixed.
        /// </summary>
        private void PerformLoginByFiel()
        {
            try
            {
                if (this.HideWebBrowser.Document.Body.InnerText.Contains("File or directory not found.") ||
                    this.HideWebBrowser.Document.Body.InnerText.Contains("Can’t reach this page"))
                {
                    // Trace: three error pages raise the count to 3 with a retry each; the fourth
                    // throws.
                    if (loginAttempts >= 3)
                    {
                        throw new Exception("No se logro iniciar sesión, el portal del sat no responde.");
                    }
                    else
                    {
                        loginAttempts++;
                        // Going back to InitialPage means the login script is injected again on
                        // the reloaded entry page.
                        this.HideWebBrowser.Navigate(Links.Declaraciones.DeclarationMainPage);
                        CurrentStep = Steps.InitialPage;
                        return;
                    }
                }
                else
                {
                    loginAttempts = 0;
                }
                this.ProgressChanged("Iniciando por eFirma.", "");
                // After EFirmaLogin returns, only the step is set; the page load that follows is
                // handled under that step.
                this.EFirmaLogin();
                if (CurrentProcess == Process.Declaraciones)
                {
                    CurrentStep = Steps.OnDeclaraciones;
                }
                else if (CurrentProcess == Process.Tramites)
                {
                    CurrentStep = Steps.OnTramites;
                    // Only the procedures process navigates here; the listing processes rely on
                    // DocumentCompleted, which opens the listing page when the expected combo is
                    // missing.
                    this.HideWebBrowser.Navigate(Links.Tramites.ConsultaTramitesPage);
                }
                else if (CurrentProcess == Process.Acuses)
                {
                    CurrentStep = Steps.OnAcuses;
                   
                }
                else if (CurrentProcess == Process.Pagadas)
                {
                    CurrentStep = Steps.OnPagadas;
                }
                else if (CurrentProcess == Process.Obligaciones)
                {
                    CurrentStep = Steps.OnObligaciones;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("PerformLoginByFiel: {0}", ex.Message));
            }
        }

        /// <summary>
        /// One pass per page load: pick the next declaration type and the year, search, store every
        /// collected row, then reload the listing page so the next load handles the next type.
        /// Either helper returning false means it already started a navigation, so the pass stops.
        /// </summary>
        private void PerformDeclaraciones()
        {
            try
            {
                // Landing on the password login page sends the flow back to the e-signature login
                // instead of reading the listing.
                if (this.HideWebBrowser.Url.AbsoluteUri.StartsWith("https://loginda.siat.sat.gob.mx/nidp/wsfed/ep?id=ciec&sid=8&option=credential&sid="))
                {
                    this.HideWebBrowser.Navigate(Links.Declaraciones.LoginFielPage);
                    CurrentStep = Steps.FielLogin;
                    return;
                }
                this.ProgressChanged($"{this.CurrentProcess.ToString()} {this.Ejercicio}", "Recuperando declaraciones.");
                // False means SelectOptions ran out of types or years and already navigated to
                // logout.
                if (!SelectOptions())
                {
                    return;
                }
                // False means the search showed a no-results message; FindDeclarations already
                // reloaded the listing page and flagged a type change.
                if (!FindDeclarations())
                {
                    return;
                }

                foreach (CLS_Declaracion_Info currentDeclaration in declarationsList)
                {
                    DownloadAndSaveDeclaration(currentDeclaration);
                }

                // Reloading the listing page for the current step triggers the next pass; with
                // needChangeDeclaration set below, that pass selects the next type.
                switch (CurrentStep)
                {
                    case Steps.OnDeclaraciones:
                        this.HideWebBrowser.Navigate(Links.Declaraciones.ConsultaDeclaracionPage);
                        break;
                    case Steps.OnPagadas:
                        this.HideWebBrowser.Navigate(Links.Pagadas.PagadaPage);
                        break;
                    case Steps.OnAcuses:
                        this.HideWebBrowser.Navigate(Links.Acuses.AcusePage);
                        break;
                }

                this.needChangeDeclaration = true;
                this.currentDocumentIndex = -1;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("PerformDeclaraciones: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Walks the declaration-type options by index, skipping "Otros Conceptos"; for each type
        /// it selects the year, lists the concepts and, for each concept checkbox, runs one search
        /// and stores the rows. Afterwards it moves to the previous year when IsHistoric and the
        /// year still exists, otherwise logs out.
        /// </summary>
        private void PerformObligaciones()
        {
            try
            {
                int index = 0;
                while (true)
                {
                    // The select is fetched again on every pass because the onchange and button
                    // clicks can rebuild the page.
                    var select = this.HideWebBrowser.Document.GetElementById(Controls.Obligatorias.DeclarationTypeCombo);
                    // The loop ends when the combo is missing or the index passes the last option,
                    // for example index 4 with four options.
                    if (select == null || select.Children == null || select.Children.Count <= index)
                    {
                        break;
                    }
                    var selectedOption=select.Children[index];
                    if (selectedOption == null)
                    {
                        break;
                    }
                    if (selectedOption.InnerText.Trim() == "Otros Conceptos")
                    {
                        index++;
                        continue;
                    }
                        selectedOption.SetAttribute("selected", "selected");
                        // Setting the attribute does not fire the page's change handler, so
                        // onchange is invoked by hand to load that type's data.
                        select.InvokeMember("onchange");
                        // False means the year is not offered and CheckForCurrentExercise has
                        // already navigated to logout.
                        if (!CheckForCurrentExercise())
                        {
                            break;
                        }
                        var btnBuscarConceptos = HideWebBrowser.Document.GetElementById(Controls.Obligatorias.BtnSearchConcepts);
                        btnBuscarConceptos?.InvokeMember("Click");
                        Wait(1);
                        var div = HideWebBrowser.Document.GetElementById(Controls.Obligatorias.ContainerCheckConcepts);
                        // An empty concept list skips only this type and moves on to the next
                        // one.
                        if (div.Children.Count > 0 == false)
                        {
                            index++;
                            continue;
                        }
                        var inputCollecion = div.GetElementsByTagName("input");
                        var labelCollection = div.GetElementsByTagName("label");
                        // Inputs and labels are paired by position, so label i names checkbox i
                        // and is used as the concept text.
                        for (int i = 0; i < inputCollecion.Count; i++)
                        {
                            var input = inputCollecion[i];

                            // Checking the box and pressing the declare button shows the result
                            // table for that one concept.
                            input.InvokeMember("Click");
                            Wait(1);
                            HideWebBrowser.Document.GetElementById("btnDeclaraConcepto").InvokeMember("Click");
                            Wait(2);
                            this.ExtractObligaciones(labelCollection[i].InnerText);

                            // Clicking the checkbox again toggles it off, so each search covers
                            // only one concept.
                            input.InvokeMember("Click");
                            Wait(1);
                        }
                        index++;

                }
                // CheckForCurrentExercise also selects the year option again; when IsHistoric is
                // off or the year is gone, the run heads to logout.
                if (IsHistoric && CheckForCurrentExercise())
                    {
                        Ejercicio--;
                        CurrentStep = Steps.OnObligaciones;
                        HideWebBrowser.Navigate(Links.Obligatorias.ObligatoriaPage);
                    }
                    else if (CurrentStep != Steps.LogOut)
                    {
                        CurrentStep = Steps.LogOut;
                        HideWebBrowser.Navigate(Links.Declaraciones.LogOut);
                    }
                
            }
            catch (Exception ex)
            {
                throw new Exception("PerformObligaciones: " + ex.Message);
            }
        }

        /// <summary>
        /// Selects the year option whose trimmed text equals Ejercicio; with no match it starts the
        /// logout and returns false, so a false result always comes with a navigation already under
        /// way.
        /// </summary>
        private bool CheckForCurrentExercise()
        {
            try
            {
                var selectExercise = this.HideWebBrowser.Document.GetElementById(Controls.Obligatorias.YearDeclarationCombo);
                bool selected = false;
                foreach (HtmlElement option in selectExercise.Children)
                {
                    if (option.InnerText.Trim() == this.Ejercicio.ToString())
                    {
                        selected = true;
                        option.SetAttribute("selected", "true");
                        Wait(1);
                        break;
                    }
                }
                if (!selected)
                {
                    CurrentStep = Steps.LogOut;
                    this.HideWebBrowser.Navigate(Links.Declaraciones.LogOut);
                }
                return selected;
            }
            catch (Exception ex)
            {
                throw new Exception("CheckForCurrentExercise: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns without reading when the concept text is empty, the no-results span has text, or
        /// the result table is missing; otherwise the table rows are stored under this concept.
        /// </summary>
        private void ExtractObligaciones(string concept)
        {
            try
            {
                if (string.IsNullOrEmpty(concept))
                {
                    return;
                }
                var noResults = this.HideWebBrowser.Document.GetElementById(Controls.Obligatorias.SpanResult)?.InnerText ?? string.Empty;
                if (!string.IsNullOrEmpty(noResults))
                {
                    return;
                }

                var groupTable = this.HideWebBrowser.Document.GetElementById(Controls.Obligatorias.TableDeclarations);
                ProgressChanged("Obligaciones", "Revisando " + concept);
                if (groupTable == null)
                {
                    return;
                }

                this.GetObligacionesFromHtmlTable(groupTable, concept);
            }
            catch (Exception ex)
            {
                throw new Exception("ExtractObligatorias: " + ex.Message);
            }
        }

        /// <summary>
        /// Each row is keyed by operation number and concept; rows already stored under that pair
        /// are skipped, new ones are saved and their linked PDF downloaded.
        /// </summary>
        private void GetObligacionesFromHtmlTable(HtmlElement Table, string Concept)
        {
            try
            {
                HtmlElementCollection rows = Table.GetElementsByTagName("tr");
                if (rows == null || rows.Count == 0)
                {
                    return;
                }
                foreach (HtmlElement row in rows)
                {
                    if (row.Children == null || row.Children.Count == 0)
                    {
                        continue;
                    }
                    // The header row carries "No. de Operación" in its second cell instead of a
                    // number.
                    if (row.Children[1]?.InnerText?.Trim() == "No. de Operación")
                    {
                        continue;
                    }
                    // Non-numeric text here makes Convert.ToInt64 throw, and the whole table read
                    // is wrapped and rethrown.
                    long noOperacion = Convert.ToInt64(row.Children[1]?.InnerText?.Trim() ?? "0");
                    var _entity = obligacionBAL.GetEntityObject(noOperacion, Concept);
                    if (_entity != null)
                    {
                        continue;
                    }

                    // The file name strips spaces from the concept: "Pago Provisional" with
                    // operation 123 gives "PagoProvisional_123.pdf".
                    _entity = new CLS_DeclaracionObligacion_Info()
                    {
                        NoOperacion = noOperacion,
                        Concepto = Concept,
                        Archivo = $"{Concept.Replace(" ", "")}_{noOperacion}.pdf"
                    };
                    // The download link is the first anchor in the row's first cell; when there is
                    // none, only the record is saved.
                    HtmlElement LinkElement = row.Children[0]?.GetElementsByTagName("a")?.Cast<HtmlElement>().FirstOrDefault();
                    ProgressChanged("Descargando documento", Concept ?? "");

                    this.DownloadAndSaveDeclarationDetail(_entity, LinkElement);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("GetObligatoriasFromTable: " + ex.Message);
            }
        }

  

        /// <summary>
        /// Polls the PDF frame's src up to 60 times with Wait(1) between tries and returns the
        /// first non-empty value, otherwise null or empty.
        /// </summary>
        private string GetFrameUrl()
        {
            var sourceUrl = string.Empty;
            for (int i = 60; i > 0; i--)
            {
                sourceUrl = this.HideWebBrowser.Document.GetElementById(Controls.Declaraciones.PDFFrame)?.GetAttribute("src");
                if (!string.IsNullOrEmpty(sourceUrl))
                {
                    break;
                }
                Wait(1);
            }
            return sourceUrl;
        }

        /// <summary>
        /// Merges the scraped row with any stored row of the same operation number, downloads the
        /// PDF for the current step unless it is already stored, parses it, saves the record and
        /// then stores the file bytes under that record's Id.
        /// </summary>
        private void DownloadAndSaveDeclaration(CLS_Declaracion_Info declaracionInfo)
        {
            try
            {
                CLS_Declaracion_Info _declaracion = declaracionBAL.GetEntityObjectByOperationNumber(declaracionInfo.NoOperacion);
                // The step gives the file type, used both in the stored file name and in HasFile;
                // for example OnAcuses with operation 123 gives "Acuse_123.pdf".
                string fileType = CurrentStep == Steps.OnDeclaraciones ? "Declaracion" :
                    CurrentStep == Steps.OnAcuses ? "Acuse" : CurrentStep == Steps.OnPagadas ? "Pago" :"";

                string sourceUrl = String.Empty;
                string filePath = string.Empty;

                // With no stored row the scraped object keeps its default Id, so the file check
                // below is skipped and the download path runs.
                if (_declaracion != null)
                {
                    // The stored row replaces the scraped one, but a non-blank capture line from
                    // the page wins over the stored value.
                    _declaracion.LineaCaptura = !string.IsNullOrWhiteSpace(declaracionInfo.LineaCaptura) ? declaracionInfo.LineaCaptura : _declaracion.LineaCaptura;
                    declaracionInfo = _declaracion;
                }

                //Si ya existe y ya cuenta con el archivo, solo marcamos OrigenDeclaracion y cerramos el metodo.
                if (declaracionInfo.Id > 0 && declaracionBAL.HasFile(declaracionInfo.Id, fileType))
                {
                    if (declaracionInfo.OrigenDeclaracion == null)
                    {
                        declaracionInfo.OrigenDeclaracion = "Provisional";
                        declaracionBAL.Save(declaracionInfo);
                    }
                    return;
                }


                // Only these three processes have a template; for any other the empty string
                // formats to empty and the download is skipped.
                switch (this.currentProcess)
                {
                    case Process.Declaraciones:
                        sourceUrl = Links.Declaraciones.DownloadLink;
                        break;

                    case Process.Acuses:
                        sourceUrl = Links.Acuses.DownloadLink;
                        break;

                    case Process.Pagadas:
                        sourceUrl = Links.Pagadas.DownloadLink;
                        break;
                }

                sourceUrl = string.Format(sourceUrl, declaracionInfo.NoOperacion, declaracionInfo.Ejercicio);
                bool wasSaved = false;
                // With OnlySearch set, the record is still saved, just without any file.
                if (!string.IsNullOrEmpty(sourceUrl) && !this.OnlySearch)
                {
                    // DownloadFile returns a local path; the file's existence, not the call,
                    // decides whether anything was downloaded.
                    filePath = CLS_EOWebView.DownloadFile(sourceUrl, declaracionInfo.NoOperacion.ToString());
                    if (System.IO.File.Exists(filePath))
                    {
                        wasSaved = true;
                        if (CurrentStep == Steps.OnDeclaraciones)
                        {
                            declaracionInfo.Declaracion = string.Format("{0}_{1}.pdf", fileType, declaracionInfo.NoOperacion);
                            //Obtener el json de la declaración
                            declaracionInfo.DeclaracionJSON = declaracionBAL.DeclarationToJSON(filePath);
                        }
                        else if (CurrentStep == Steps.OnAcuses)
                        {
                            declaracionInfo.Acuse = string.Format("{0}_{1}.pdf", fileType, declaracionInfo.NoOperacion);
                            // Each obligation read from the acknowledgement is linked to a stored
                            // one with the same operation number and concept, reusing its Id and
                            // file name so Save updates it.
                            var obligaciones = declaracionBAL.AcuseToList(filePath);
                            if(obligaciones != null && obligaciones.Count > 0)
                            {
                                // Trace: two obligations with charges 100 and 50 and credits 0 and
                                // 20 give SaldoCargo 150 and SaldoFavor 20; items without a
                                // concept are not saved but still count in the totals.
                                decimal _saldoCargo = 0;
                                decimal _saldoFavor = 0;
                                foreach (var item in obligaciones)
                                {
                                    item.NoOperacion = declaracionInfo.NoOperacion;
                                    var _entity = obligacionBAL.GetEntityObject(item.NoOperacion, item.Concepto);
                                    if(_entity != null)
                                    {
                                        item.Id = _entity.Id;
                                        item.Archivo = _entity.Archivo;
                                    }
                                    if (!string.IsNullOrEmpty(item.Concepto)) obligacionBAL.Save(item);
                                    _saldoCargo += item.SaldoCargo;
                                    _saldoFavor += item.SaldoFavor;
                                }
                                declaracionInfo.SaldoFavor = _saldoFavor;
                                declaracionInfo.SaldoCargo = _saldoCargo;
                            }
                           
                        }
                        else if (CurrentStep == Steps.OnPagadas)
                        {
                            declaracionInfo.Pago = string.Format("{0}_{1}.pdf", fileType, declaracionInfo.NoOperacion);
                        }
                    }
                }

                // Set on every save, including rows stored without a file.
                declaracionInfo.OrigenDeclaracion = "Provisional";

                // Save returns the row's Id, which the file record below needs, so the file can
                // only be stored after this call.
                declaracionInfo.Id = declaracionBAL.Save(declaracionInfo);
                if (wasSaved)
                {
                    // The temp file is read into memory, stored, then deleted, so nothing is left
                    // on disk after a successful store.
                    byte[] fileStream = System.IO.File.ReadAllBytes(filePath);
                    declaracionBAL.SaveFileDeclaration(declaracionInfo.Id, string.Format("{0}_{1}.pdf", fileType, declaracionInfo.NoOperacion), fileStream, fileType);
                    System.IO.File.Delete(filePath);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("DownloadAndSaveDeclaration: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Saves the obligation row first to get its Id, then, when that Id is positive, a link
        /// exists and OnlySearch is off, downloads the link target, stores its bytes under the
        /// "Archivo" type and deletes the temp file.
        /// </summary>
        private void DownloadAndSaveDeclarationDetail(CLS_DeclaracionObligacion_Info declaracionDETInfo, HtmlElement Link)
        {
            try
            {
                int id = obligacionBAL.Save(declaracionDETInfo);
                if (id > 0 && Link != null && !this.OnlySearch)
                {
                    string url = Link.GetAttribute("href");
                    if (!string.IsNullOrEmpty(url))
                    {
                        // The temp file name is the stored file name without its ".pdf" suffix.
                        var fileName = CLS_EOWebView.DownloadFile(url, declaracionDETInfo.Archivo.Replace(".pdf", ""));
                        if (System.IO.File.Exists(fileName))
                        {
                            byte[] fileStream = System.IO.File.ReadAllBytes(fileName);
                            obligacionBAL.SaveFileDeclaration(id, declaracionDETInfo.Archivo, fileStream, "Archivo");
                            System.IO.File.Delete(fileName);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("DownloadAndSaveDeclarationDetail: " + ex.Message);
            }
        }

        /// <summary>
        /// When a type change is due, moves to the next declaration-type option; past the last one
        /// it either restarts the types for the next year (IsHistoric) or logs out. Then it selects
        /// the year option matching Ejercicio and logs out when none matches.
        /// </summary>
        private bool SelectOptions()
        {
            try
            {
                if (this.needChangeDeclaration == true)
                {
                    this.currentDeclarationIndex++;
                    var selectTipoDeclaracion = this.HideWebBrowser.Document.GetElementById(Controls.Declaraciones.DeclarationCombo);
                    // Trace: with three options the index runs 0, 1, 2; at 3 the test 3 + 1 > 3
                    // yields null.
                    HtmlElement option = this.currentDeclarationIndex + 1 > selectTipoDeclaracion?.Children?.Count ? null : selectTipoDeclaracion.Children[this.currentDeclarationIndex];
                    if (option == null)
                    {
                        if (this.IsHistoric)
                        {
                            // The recursion restarts at type 0 for the next year; the year check
                            // below ends the walk once the combo no longer offers that year.
                            this.Ejercicio++;
                            this.currentDeclarationIndex = -1;
                            return this.SelectOptions();
                        }
                        ProgressChanged(this.CurrentProcess + " " + this.Ejercicio, "Cerrando sesión.");
                        CurrentStep = Steps.LogOut;
                        this.HideWebBrowser.Navigate(Links.Declaraciones.LogOut);
                        return false;
                    }
                    ProgressChanged(this.CurrentProcess + " " + this.Ejercicio, option.InnerText.Trim());
                    option.SetAttribute("selected", "true");
                    // The onchange call loads the page's data for the chosen type, and Wait(3)
                    // gives it time before the year combo is read.
                    selectTipoDeclaracion.InvokeMember("onchange");
                    Wait(3);
                    this.needChangeDeclaration = false;
                }
                var selectElement = this.HideWebBrowser.Document.GetElementById(Controls.Declaraciones.PeriodCombo);
                bool selected = false;
                foreach (HtmlElement option in selectElement.Children)
                {
                    if (option.InnerText.Trim() == this.Ejercicio.ToString())
                    {
                        selected = true;
                        option.SetAttribute("selected", "true");
                        Wait(3);
                        break;
                    }
                }

                if (!selected)
                {
                    ProgressChanged(this.CurrentProcess + " " + this.Ejercicio, "Cerrando sesión.");
                    CurrentStep = Steps.LogOut;
                    this.HideWebBrowser.Navigate(Links.Declaraciones.LogOut);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("SelectOptions: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Presses search, then reads either the result table or the no-results message. Table rows
        /// become declaration entries; a message flags a type change, reloads the listing page for
        /// the current step and returns false.
        /// </summary>
        private bool FindDeclarations()
        {
            var form = this.HideWebBrowser.Document.GetElementById(Controls.Declaraciones.SearchBtn);
            form?.InvokeMember("Click");
            Wait(3);

            var resultTableElement = HideWebBrowser.Document.GetElementById(Controls.Declaraciones.DeclaracionTable);
            var noResult = HideWebBrowser.Document.GetElementById(Controls.Declaraciones.ResultLbl)?.InnerText ?? string.Empty;

            // With neither the table nor a message present yet, the result may still be loading,
            // so it waits up to 10 for the table.
            if (string.IsNullOrEmpty(noResult) && resultTableElement == null)
            {
                this.WaitForLoad(Controls.Declaraciones.DeclaracionTable, 10);
                resultTableElement = this.HideWebBrowser.Document.GetElementById(Controls.Declaraciones.DeclaracionTable);
            }
            if (resultTableElement != null && string.IsNullOrEmpty(noResult))
            {
                var table = resultTableElement.GetElementsByTagName("tr");
                string RazonSocial = "";
                foreach (HtmlElement item in table)
                {
                    // Skips the header row, whose second cell is "No. de Operación".
                    if (item.Children[1].InnerText == "No. de Operación")
                    {
                        continue;
                    }
                    // Cells 1 to 7 map to operation number, type, complement type, capture line,
                    // date (dd/MM/yyyy, else ParseExact throws), and period at cell 7; cell 6 is
                    // not read.
                    this.declarationsList.Add(new CLS_Declaracion_Info()
                    {
                        RFC = FielConfig.RFC,
                        TipoDeclaracion = item.Children[2]?.InnerText?.Trim(),
                        TipoComplementaria = item.Children[3]?.InnerText?.Trim(),
                        LineaCaptura = item.Children[4]?.InnerText?.Trim(),
                        FechaPresentacion = DateTime.ParseExact(item.Children[5]?.InnerText?.Trim(), "dd/MM/yyyy", CultureInfo.InvariantCulture),
                        Periodo = item.Children[7]?.InnerText?.Trim(),
                        Ejercicio = this.Ejercicio,
                        NoOperacion = Convert.ToInt64(item.Children[1]?.InnerText?.Trim() ?? "0"),
                        RazonSocial = RazonSocial
                    });
                }
            }
            // The reload lets the next page load run PerformDeclaraciones again with the next type
            // selected.
            if (!string.IsNullOrEmpty(noResult))
            {
                this.needChangeDeclaration = true;
                if (CurrentStep == Steps.OnDeclaraciones)
                {
                    this.HideWebBrowser.Navigate(Links.Declaraciones.ConsultaDeclaracionPage);
                }
                else if (CurrentStep == Steps.OnAcuses)
                {
                    this.HideWebBrowser.Navigate(Links.Acuses.AcusePage);
                }
                else if (CurrentStep == Steps.OnPagadas)
                {
                    this.HideWebBrowser.Navigate(Links.Pagadas.PagadaPage);
                }
                return false;
            }
            return true;
        }
        /// <summary>
        /// Runs on the page load that follows the logout navigation, so the session has already
        /// been closed when the run is marked finished.
        /// </summary>
        private void PerformLogOut()
        {
            this.ProcessFinished();
        }

        /// <summary>
        /// Central dispatcher: skips partial and unwanted loads, rejects error pages and failed
        /// logins, redirects to the expected listing page when its combo is missing, then runs the
        /// handler for CurrentStep. Any exception starts the logout, unless already there, and is
        /// reported through ProcessError.
        /// </summary>
        protected override void SATWebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            try
            {
                if (this.HideWebBrowser.Document == null)
                {
                    return;
                }
                // Skips events whose URL path differs from the browser's current one, such as
                // those for frames, and loads not yet complete.
                if (!(HideWebBrowser.ReadyState == WebBrowserReadyState.Complete && e.Url.AbsolutePath == (sender as WebBrowser).Url.AbsolutePath))
                {
                    return;
                }
                // A procedures page whose first body element is NOSCRIPT is not handled; a later
                // load is awaited.
                if (CurrentStep == Steps.OnTramites && HideWebBrowser.Document.Body.Children[0].TagName == "NOSCRIPT")
                {
                    return;
                }

                if (e.Url.AbsoluteUri.StartsWith("res://ieframe.dll/dnserrordiagoff.htm"))
                {
                    throw new Exception("Error interno de IE");
                }
                // This password-login address after the e-signature step is treated as a failed
                // sign-in for each listing step.
                if (CurrentStep == Steps.OnDeclaraciones && e.Url.AbsoluteUri.Equals("https://loginda.siat.sat.gob.mx/nidp/wsfed/ep?id=ciec&sid=3&option=credential&sid=3"))
                {
                    throw new Exception("No se logro iniciar sesión en el portal del SAT.");
                }
                else if (CurrentStep == Steps.OnDeclaraciones && HideWebBrowser.Document.GetElementById(Controls.Declaraciones.DeclarationCombo) == null)
                {
                    this.HideWebBrowser.Navigate(Links.Declaraciones.ConsultaDeclaracionPage);
                    return;
                }

                else if (CurrentStep == Steps.OnAcuses && e.Url.AbsoluteUri.Equals("https://loginda.siat.sat.gob.mx/nidp/wsfed/ep?id=ciec&sid=3&option=credential&sid=3"))
                {
                    throw new Exception("No se logro iniciar sesión en el portal del SAT.");
                }
                else if (CurrentStep == Steps.OnAcuses && HideWebBrowser.Document.GetElementById(Controls.Declaraciones.DeclarationCombo) == null)
                {
                    this.HideWebBrowser.Navigate(Links.Acuses.AcusePage);
                    return;
                }

                else if (CurrentStep == Steps.OnPagadas && e.Url.AbsoluteUri.Equals("https://loginda.siat.sat.gob.mx/nidp/wsfed/ep?id=ciec&sid=3&option=credential&sid=3"))
                {
                    throw new Exception("No se logro iniciar sesión en el portal del SAT.");
                }
                else if (CurrentStep == Steps.OnPagadas && HideWebBrowser.Document.GetElementById(Controls.Declaraciones.DeclarationCombo) == null)
                {
                    this.HideWebBrowser.Navigate(Links.Pagadas.PagadaPage);
                    return;
                }

                else if (CurrentStep == Steps.OnObligaciones && e.Url.AbsoluteUri.Equals("https://loginda.siat.sat.gob.mx/nidp/wsfed/ep?id=ciec&sid=3&option=credential&sid=3"))
                {
                    throw new Exception("No se logro iniciar sesión en el portal del SAT.");
                }
                else if (CurrentStep == Steps.OnObligaciones && HideWebBrowser.Document.GetElementById(Controls.Obligatorias.DeclarationTypeCombo) == null)
                {
                    HideWebBrowser.Navigate(Links.Obligatorias.ObligatoriaPage);
                    return;
                }
                Wait(1);
                switch (CurrentStep)
                {
                    case Steps.InitialPage:
                        this.PerformInitialStep();
                        break;
                    case Steps.FielLogin:
                        this.PerformLoginByFiel();
                        break;
                    case Steps.OnDeclaraciones:
                    case Steps.OnAcuses:
                    case Steps.OnPagadas:
                        this.PerformDeclaraciones();
                        break;
                    case Steps.OnObligaciones:
                        this.PerformObligaciones();
                        break;
                    case Steps.OnTramites:
                        // The three cursors start at 1, so the item at index 0 of each dropdown
                        // list is never clicked.
                        _currentRequestTypeIndex = _currentYearIndex = _currentStatusIndex = 1;
                        this.PerformTramites();
                        break;
                    case Steps.LogOut:
                        this.PerformLogOut();
                        break;
                }
            }
            catch (Exception ex)
            {
                if (CurrentStep != Steps.LogOut)
                {
                    CurrentStep = Steps.LogOut;
                    this.HideWebBrowser.Navigate(Links.Declaraciones.LogOut);
                }
                this.ProcessError(string.Format("SATWebBrowser_DocumentCompleted: {0}", ex.Message));
            }
        }
        /// <summary>
        /// Cursors of the nested loops in PerformTramites over request type, year and status, each
        /// a child index in the matching dropdown list.
        /// </summary>
        private int _currentRequestTypeIndex;
        private int _currentYearIndex;
        private int _currentStatusIndex;
        /// <summary>
        /// The procedures are read through a separate EO.WebBrowser view that is created when
        /// needed and reused across calls. It is disposed only after the logout.
        /// </summary>
        private EO.WebBrowser.WebView _satWebView;

        /// <summary>
        /// Uses the EO view to walk every request type, then every year, then every status, running
        /// a search for each combination and storing the rows found. When the request types run out
        /// it logs out in the view, disposes it and finishes the run.
        /// </summary>
        private void PerformTramites()
        {
            try
            {
                // Once the run is finished no further search is started.
                if (this.IsFinished)
                {
                    // Evitar buscar cuando ya no tenemos un webbrowser
                    return;
                    
                }
                ProgressChanged("Recuperando trámites.", "");
                // Created once from the browser's current URL and reused until the logout below
                // disposes it.
                _satWebView = _satWebView ?? CLS_EOWebView.Create(HideWebBrowser.Url);
                _satWebView.LoadUrlAndWait(Links.Tramites.ConsultaTramitesPage);

                while (true)
                {


                    // The script clicks the list item at the cursor index and yields its text, or
                    // the string 'null' when no item exists there; that string ends this loop.
                    string tipoSolicitudTxt = (string)_satWebView.EvalScript($"var SolicitudIndex = document.getElementById('{Controls.Tramites.TypeRequestCombo}').children[0].children[0].children[{_currentRequestTypeIndex}];" +
                    $" if ( SolicitudIndex == null ) {{ 'null'; }} else {{ SolicitudIndex.click(); SolicitudIndex.innerText; }}");
                    Wait(3);
                    if (tipoSolicitudTxt == "null")
                    {
                        break;
                    }
                    while (true)
                    {
                        
                        // Trace: with years at list indexes 1 to 3, the cursor runs 1, 2, 3 and at
                        // 4 the script yields 'null', ending the year loop.
                        string ejercicioTxt = (string)_satWebView.EvalScript($"var YearIndex = document.getElementById('{Controls.Tramites.YearCombo}').children[0].children[0].children[{_currentYearIndex}];" +
                    $" if ( YearIndex == null ) {{ 'null'; }} else {{ YearIndex.click(); YearIndex.innerText; }}");
                        Wait(3);
                        if (ejercicioTxt == "null")
                        {
                            break;
                        }

                        ProgressChanged("Recuperando trámites.", $"{tipoSolicitudTxt}-{ejercicioTxt}");

                        while (true)
                        {
                            // When the label of the alternative status combo exists, that combo's
                            // panel is used instead of the default status panel.
                            var comboLabel = _satWebView.GetDOMWindow().document.getElementById(Controls.Tramites.LabelStatusCombo);
                            Wait(3);
                            string estatusCmb;
                            if (comboLabel != null)
                            {
                                estatusCmb = (string)_satWebView.EvalScript($"var typeIndex = document.getElementById('{Controls.Tramites.DivStatusCombo}').children[0].children[0].children[{_currentStatusIndex}];" +
                                $"if (typeIndex == null) {{ 'null'; }} else {{ typeIndex.click(); typeIndex.innerText; }}");

                            }
                            else
                            {
                                estatusCmb = (string)_satWebView.EvalScript($"var typeIndex = document.getElementById('{Controls.Tramites.StatusCombo}').children[0].children[0].children[{_currentStatusIndex}];" +
                                $"if (typeIndex == null) {{ 'null'; }} else {{ typeIndex.click(); typeIndex.innerText; }}");
                            }

                            Wait(3);
                            string estatusTxt = estatusCmb;
                            if (estatusTxt == "null")
                            {
                                break;
                            }

                            ProgressChanged("Recuperando trámites.", $"{tipoSolicitudTxt}-{ejercicioTxt}-{estatusTxt}");
                            Console.WriteLine($"{tipoSolicitudTxt}-{ejercicioTxt}-{estatusTxt}");
                            // The search runs with the type, year and status just clicked.
                            _satWebView.EvalScript($"document.getElementById(\"{Controls.Tramites.SearchBtn}\").click();");
                            Wait(3);
                            bool tramitesWasFouded = GetTramites(_satWebView, tipoSolicitudTxt, estatusTxt);
                            // The status cursor advances whatever GetTramites returned, so every
                            // status is searched once per year.
                            _currentStatusIndex++;
                            if (!tramitesWasFouded)
                            {
                                continue;
                            }
                        }
                        // The status cursor resets for the next year, and below the year and
                        // status cursors reset for the next request type.
                        _currentStatusIndex = 1;
                        _currentYearIndex++;
                    }
                    _currentRequestTypeIndex++;
                    _currentYearIndex = 1;
                    _currentStatusIndex = 1;
                }

                // Logout, then disposal of the thread runner and the view; clearing the field
                // makes a later call create a new view.
                _satWebView.LoadUrlAndWait(Links.Tramites.LogOut);
                _satWebView.ThreadRunner.Dispose();
                _satWebView.Dispose();
                _satWebView = null;
                ProgressChanged("Tramites", "Cerrando sesión.");
                //Logout finishes the process with ProcessFinished();
                this.PerformLogOut();
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(ex.Message));
            }
        }

        /// <summary>
        /// Reads the results grid for one search: without a paginator it reads the single grid and
        /// returns false; with one it reads every page, clicking the next-page control between
        /// pages, and returns true.
        /// </summary>
        private bool GetTramites(EO.WebBrowser.WebView IEView, string TipoSolicitud, string Estatus)
        {
            try
            {
                string paginationHeaderStr = (string)IEView.EvalScript($"var paginationHeader = document.getElementById('{Controls.Tramites.GridHeader}'); " +
                                                              $"if ( paginationHeader == null ) {{ 'null'; }} else {{ paginationHeader.children[3].innerText; }}");
                if (paginationHeaderStr == "null")
                {
                    var gridTable = IEView.GetDOMWindow().document.getElementById(Controls.Tramites.DocumentsGrid).innerHTML;
                    Wait(3);
                    if (!string.IsNullOrEmpty(gridTable))
                    {
                        this.GetTramites(gridTable, TipoSolicitud, Estatus);
                    }
                    return false;
                }
                // The regex takes the total page count from text such as "(1 of 4)", giving 4;
                // text without "of N" leaves the group empty and Convert.ToInt32 throws.
                int max = Convert.ToInt32(Regex.Match(paginationHeaderStr, @"of\s(\d+)").Groups[1].Value);
                int currentPage = 1;
                // After a paginated grid has been read once, the first control in the paginator's
                // second child is clicked before reading.
                if (paginationGridFouded > 0)
                {
                    IEView.EvalScript($"document.getElementById('{Controls.Tramites.GridHeader}').children[1].children[0].click();");
                    Wait(3);
                }
                while (true)
                {

                    var gridTable = IEView.GetDOMWindow().document.getElementById(Controls.Tramites.DocumentsGrid).innerHTML;
                    if (!string.IsNullOrEmpty(gridTable))
                    {
                        this.GetTramites(gridTable, TipoSolicitud, Estatus);
                    }
                    // Trace: with max 3 the grid is read on pages 1, 2 and 3, with two clicks in
                    // between.
                    if (currentPage == max)
                    {
                        break;
                    }

                    IEView.EvalScript($"document.getElementById('{Controls.Tramites.GridHeader}').children[4].children[0].click();");

                    Wait(3);

                    currentPage++;
                }
                paginationGridFouded++;
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception("GetTramites: " + ex.Message);
            }
        }

        /// <summary>
        /// Treats each child node of the grid HTML as one row and maps its cells to a procedure
        /// record, adding payment date and amount for the "Pagada" status, then inserts it unless
        /// it already exists.
        /// </summary>
        private void GetTramites(string HTML, string TipoSolicitud, string Estatus)
        {
            try
            {
                var pageNode = HtmlAgilityPack.HtmlNode.CreateNode("<div>" + HTML + "</div>");

                // The no-records text marks an empty grid, so nothing is stored.
                if (HTML.Contains("No se encontraron registros"))
                {
                    return;
                }

                foreach (var trNode in pageNode.ChildNodes)
                {
                    // Cells 0 to 7 map to control number, procedure type, tax, concept, period,
                    // year, filing date (dd-MM-yyyy) and the amount to refund, found inside cell
                    // 7.
                    var devolucion = new CLS_TramiteDevolucionCompensacion_Info()
                    {
                        NumeroControl = trNode?.ChildNodes[0]?.InnerText?.Trim() ?? "",
                        TipoSolicitud = TipoSolicitud,
                        Estatus = Estatus,
                        TipoTramite = trNode?.ChildNodes[1]?.InnerText?.Trim() ?? "",
                        Impuesto = trNode?.ChildNodes[2]?.InnerText?.Trim() ?? "",
                        Concepto = trNode?.ChildNodes[3]?.InnerText?.Trim() ?? "",
                        Periodo = trNode?.ChildNodes[4]?.InnerText?.Trim() ?? "",
                        Ejercicio = Convert.ToInt32(trNode?.ChildNodes[5]?.InnerText?.Trim() ?? "0"),
                        FechaPresentacion = DateTime.ParseExact(trNode?.ChildNodes[6]?.InnerText?.Trim(), "dd-MM-yyyy", CultureInfo.InvariantCulture),
                        MontoDevolver = Convert.ToDouble(trNode?.ChildNodes[7]?.ChildNodes[1]?.ChildNodes[0]?.InnerText?.Trim() ?? "0")
                    };

                    //Validar si un trámite se encuentra en estatus pagada
                    if (Estatus.Trim().Equals("Pagada", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The count checks keep indexes 8 and 9 from being read on rows without
                        // payment columns.
                        if(trNode?.ChildNodes.Count > 8)
                        {
                            devolucion.FechaPago = DateTime.ParseExact(trNode?.ChildNodes[8]?.InnerText?.Trim(), "dd/MM/yyyy", CultureInfo.InvariantCulture);
                        }

                        if (trNode?.ChildNodes.Count > 9)
                        {
                            devolucion.MontoPagado = Convert.ToDouble(trNode?.ChildNodes[9]?.ChildNodes[1]?.InnerText?.Trim() ?? "0", CultureInfo.InvariantCulture);
                        }

                    }
                    // InsertIfNotExists lets repeated searches over the same rows avoid duplicate
                    // records.
                    this.tramiteDevolucionCompensacionBAL.InsertIfNotExists(devolucion);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("GetTramites: " + ex.Message);
            }
        }
    }
}
