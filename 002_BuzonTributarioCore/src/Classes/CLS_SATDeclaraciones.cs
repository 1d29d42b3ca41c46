using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using BuzonTributarioCore.BusinessLayer;
using BuzonTributarioCore.EntityObjects;
using EO.Base;
using EO.WebBrowser;
using HtmlAgilityPack;

namespace BuzonTributarioCore.Classes
{
    /// <summary>
    /// Members used below but not declared here, such as HideWebBrowser, Wait, WaitForLoad,
    /// ProgressChanged, ProcessError, ProcessFinished, DownloadCerKey, EFirmaLogin, FielConfig,
    /// OnlySearch and IsFinished, come from CLS_SatWebBase.
    /// </summary>
    public class CLS_SATDeclaraciones : CLS_SatWebBase
    {
        /// <summary>
        /// Numbered from 1, so default(Process) matches no member; assigning that value through
        /// CurrentProcess leaves SyncProcess unchanged, and PerformInitialStep then navigates
        /// nowhere.
        /// </summary>
        public enum Process
        {
            Declaraciones = 0x1,
            Tramites = 0x2,
            Acuses = 0x3,
            Pagadas = 0x4,
            Obligaciones = 0x5,
        }

        /// <summary>
        /// The value is what SATWebBrowser_DocumentCompleted switches on for every page load; no
        /// members exist between OnObligaciones (6) and LogOut (10).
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
            LogOut = 10,
        }

        /// <summary>
        /// Element ids of the portal pages, grouped by page; ids ending in an underscore get a
        /// 0-based row index appended, and "Index" in the obligation ids is a placeholder replaced
        /// at run time.
        /// </summary>
        private struct Controls
        {
            public struct Declaraciones
            {
                public const string DocumentTxt = "MainContent_wucConsultasDeclaracion_txtDocumento";
                public const string RFCTxt = "MainContent_wucConsultasDeclaracion_txtRFC";
                public const string DeclarationCombo = "MainContent_wucConsultasDeclaracion_wucDdlDeclaracion_ddlCatalogo";
                public const string PeriodCombo = "MainContent_wucConsultasDeclaracion_wucDdlEjercicioFiscal_ddlCatalogo";
                public const string SearchBtn = "MainContent_btnBuscar";
                public const string CancelBtn = "MainContent_btnCacelar";
                public const string ReturBtn = "btnBack";
                public const string ResultLbl = "MainContent_lblResultado";
                public const string DeclaracionTable = "MainContent_wucConsultasDeclaracion_gvDeclaraciones";
                /// <summary>
                /// PerformDeclaraciones appends 0, 1, 2 and so on to this prefix and stops at the
                /// first index with no element.
                /// </summary>
                public const string DeclaracionLinkPrefix = "MainContent_wucConsultasDeclaracion_gvDeclaraciones_lbtnNumOp_";
                /// <summary>
                /// Id of the frame whose src attribute GetFrameUrl polls to find the relative
                /// address of a PDF.
                /// </summary>
                public const string PDFFrame = "frameDyP";
                /// <summary>
                /// FindDeclarations reads this label's text, minus its first 15 characters, as
                /// RazonSocial.
                /// </summary>
                public const string RazonSocialLbl = "lblUsuario";

            }
            public struct Obligatorias
            {
                public const string DeclarationTypeCombo = "MainContent_wucDdlClaseDeclaracion";
                public const string TaxesTypeCombo = "MainContent_DDLImpuesto";
                public const string CheckAllCheck = "MainContent_ChkTodos";
                public const string YearDeclarationCombo = "MainContent_DDLEjercicio";
                /// <summary>
                /// ExtractObligaciones appends the concept index, starting at 0, to this prefix.
                /// </summary>
                public const string SpanConcept = "MainContent_DLDetalleOperaciones_LblObligacionDescripcion_";
                /// <summary>
                /// Contains "Index" twice, and ExtractObligaciones replaces both with the same
                /// concept index before appending the period index.
                /// </summary>
                public const string SpanPeriod = "MainContent_DLDetalleOperaciones_ItemObligacionesPresentadas_Index_DLDetalles_Index_LblPeriodoDescripcion_";
                /// <summary>
                /// Built the same way as SpanPeriod, so each concept/period pair points to its own
                /// declarations table.
                /// </summary>
                public const string TableDeclarations = "MainContent_DLDetalleOperaciones_ItemObligacionesPresentadas_Index_DLDetalles_Index_GVDeclaraciones_";
                public const string SearchButton = "MainContent_BtnConsultar";
                public const string BackButton = "MainContent_BtnAtras";
                public const string SpanResult = "MainContent_LblSinResultados";
                public const string TableConcepts = "MainContent_GVConceptos";
            }

            public struct Tramites
            {
                /// <summary>
                /// These ids contain colons and end in "_panel"; the scripts in PerformTramites
                /// read the options as children of the panel's first child's first child.
                /// </summary>
                public const string TypeRequestCombo = "idConsultaDevautisr:tipoSolicitudId_panel";
                public const string YearCombo = "idConsultaDevautisr:ejercicioId_panel";
                public const string StatusCombo = "idConsultaDevautisr:mostrarSolicitudId_panel";
                /// <summary>
                /// When an element with this id exists, PerformTramites reads statuses from
                /// DivStatusCombo instead of StatusCombo.
                /// </summary>
                public const string LabelStatusCombo = "idConsultaDevautisr:mostrarSolicitudIdEdosComps_label";
                public const string DivStatusCombo = "idConsultaDevautisr:mostrarSolicitudIdEdosComps_panel";
                public const string SearchBtn = "idConsultaDevautisr:btnBuscar";
                public const string DocumentsGrid = "idConsultaDevautisr:dtlDocumentos_data";
                /// <summary>
                /// GetTramites reads paginator child 3 for the "of N" page count, clicks child 4 to
                /// move forward and clicks child 1 before reading a paginated grid after the first
                /// one.
                /// </summary>
                public const string GridHeader = "idConsultaDevautisr:dtlDocumentos_paginator_top";
            }

        }

        /// <summary>
        /// Most methods repeat these addresses as string literals; only DeclarationPagesBaseUrl and
        /// the Tramites query and logout addresses are read through the constants, so editing a
        /// constant alone changes only those uses.
        /// </summary>
        private struct Links
        {
            public struct Declaraciones
            {
                public const string DeclarationMainPage = "https://ptscdecprov.clouda.sat.gob.mx";
                public const string LoginCiecPage = "https://loginda.siat.sat.gob.mx/nidp/wsfed/ep?id=ciec&sid=0&option=credential&sid=0";
                public const string LoginFielPage = "https://loginda.siat.sat.gob.mx/nidp/app/login?id=fiel&sid=0&option=credential&sid=0";
                public const string ConsultaDeclaracionPage = "https://ptscdecprov.clouda.sat.gob.mx/Paginas/ConsultaDeclaracion.aspx";
                /// <summary>
                /// Prefix for the relative frame src returned by GetFrameUrl when building the
                /// download address of a PDF.
                /// </summary>
                public const string DeclarationPagesBaseUrl = "https://ptscdecprov.clouda.sat.gob.mx/Paginas/";
                public const string LogOut = "https://loginda.siat.sat.gob.mx/nidp/app/plogout";
            }

            public struct Acuses
            {
                public const string AcusePage = "https://ptscdecprov.clouda.sat.gob.mx/Paginas/ReimpresionAcuse.aspx";
            }

            public struct Pagadas
            {
                public const string PagadaPage = "https://ptscdecprov.clouda.sat.gob.mx/Paginas/ConsultaDeclaracionesPagadas.aspx";
            }

            public struct Tramites
            {
                /// <summary>
                /// PerformInitialStep navigates here for the Tramites process instead of injecting
                /// the e.firma script used by the other processes.
                /// </summary>
                public const string LoginFielPage = "https://login.siat.sat.gob.mx/nidp/idff/sso?id=fiel_Aviso&sid=0";
                public const string ConsultaTramitesPage = "https://agaff.siat.sat.gob.mx/app/seg/SessionBroker?url=/PTSC/devoluciones/faces/resources/pages/gestionsol/consultarDevCont.jsf?showMessages=false&parametro=c&idSessionBit=null";
                public const string LogOut = "https://login.siat.sat.gob.mx/nidp/app/plogout";
            }

            public struct Obligatorias
            {
                public const string ObligatoriaPage = "https://ptscdecprov.clouda.sat.gob.mx/Paginas/PaginaObligacionesPresentadas.aspx";
            }

        }

        /// <summary>
        /// Static, so every instance shares one step; it must be set before each Navigate call
        /// because the resulting page load dispatches on it.
        /// </summary>
        public static CLS_SATDeclaraciones.Steps CurrentStep;

        /// <summary>
        /// Created in Start; GetTramites(string, ...) inserts each parsed request row through it.
        /// </summary>
        private BuzonTributarioCore.BusinessLayer.CLS_TramiteDevolucionCompensacion_BAL tramiteDevolucionCompensacionBAL;
        /// <summary>
        /// Filled by FindDeclarations for each search and reset only in Start, so it holds the rows
        /// of every declaration type and year searched during a run; PerformDeclaraciones processes
        /// only grid links whose operation number appears in it.
        /// </summary>
        private List<BuzonTributarioCore.EntityObjects.CLS_Declaracion_Info> declarationsList;
        private BuzonTributarioCore.BusinessLayer.CLS_Declaracion_BAL declaracionBAL;
        /// <summary>
        /// Used both to check whether an obligation (operation number plus concept) is already
        /// stored and to save obligation details parsed from acknowledgments.
        /// </summary>
        private BuzonTributarioCore.BusinessLayer.CLS_DeclaracionObligacion_BAL obligacionBAL;
        private CLS_SATDeclaraciones.Process currentProcess;
        /// <summary>
        /// Created on first use in PerformTramites and disposed after the requests session logs
        /// out.
        /// </summary>
        private EO.WebBrowser.WebView _satWebView;
        /// <summary>
        /// These three indices start at 1, so the option at position 0 of each dropdown panel is
        /// never clicked; the event handler resets all three to 1 before each PerformTramites call.
        /// </summary>
        private int _currentRequestTypeIndex;
        private int _currentYearIndex;
        private int _currentStatusIndex;

        /// <summary>
        /// Fiscal year searched; historic runs move it one year at a time, upward in SelectOptions
        /// and downward in PerformObligaciones, until the year is missing from the page's year
        /// dropdown.
        /// </summary>
        public int Ejercicio { get; set; } = 2002;

        public CLS_SATDeclaraciones.Process CurrentProcess
        {
            get
            {
                return this.currentProcess;
            }
            // Besides storing the process, the setter picks the matching SyncProcess category; an
            // undefined value stores the process but keeps the previous SyncProcess.
            set
            {
                this.currentProcess = value;
                switch ( this.CurrentProcess )
                {
                    case CLS_SATDeclaraciones.Process.Declaraciones:
                        this.SyncProcess = BuzonTributarioCore.EntityObjects.CLS_Bitacora_Info.SyncProcessType.DeclaracionProvisional;
                        return;
                    case CLS_SATDeclaraciones.Process.Tramites:
                        this.SyncProcess = BuzonTributarioCore.EntityObjects.CLS_Bitacora_Info.SyncProcessType.TramiteDevolucion;
                        return;
                    default:
                        switch ( this.CurrentProcess )
                        {
                            case CLS_SATDeclaraciones.Process.Acuses:
                                this.SyncProcess = BuzonTributarioCore.EntityObjects.CLS_Bitacora_Info.SyncProcessType.DeclaracionAcuse;
                                return;
                            case CLS_SATDeclaraciones.Process.Pagadas:
                                this.SyncProcess = BuzonTributarioCore.EntityObjects.CLS_Bitacora_Info.SyncProcessType.DeclaracionPago;
                                return;
                            case CLS_SATDeclaraciones.Process.Obligaciones:
                                this.SyncProcess = BuzonTributarioCore.EntityObjects.CLS_Bitacora_Info.SyncProcessType.DeclaracionObligacion;
                                return;
                            default:
                                return;
                        }
                }
            }
        }

        /// <summary>
        /// When true, finishing all options for one year moves on to another year instead of
        /// logging out.
        /// </summary>
        public bool IsHistoric { get; set; }

        protected override BuzonTributarioCore.EntityObjects.CLS_Bitacora_Info.SyncProcessType SyncProcess { get; set; }

        /// <summary>
        /// True when SelectOptions must advance to the next declaration type before searching; set
        /// again when a result grid is exhausted or the search returns a message instead of rows.
        /// </summary>
        private bool needChangeDeclaration = true;
        /// <summary>
        /// Counts paginated grids handled by GetTramites; once it is above zero, each later
        /// paginated grid gets a paginator click before its first page is read.
        /// </summary>
        private int paginationGridFouded = 0;
        /// <summary>
        /// Starts at -1 because SelectOptions increments before reading, so the first option
        /// examined is index 0.
        /// </summary>
        private int currentDeclarationIndex = -1;
        /// <summary>
        /// Starts at -1 for the same reason; PerformDeclaraciones puts it back to -1 when a grid
        /// has no more links.
        /// </summary>
        private int currentDocumentIndex = -1;
        /// <summary>
        /// Counts reloads caused by an error page during the FIEL login step; reset to 0 as soon as
        /// a normal page arrives.
        /// </summary>
        private int loginAttempts = 0;

        public CLS_SATDeclaraciones()
        {
        }

        /// <summary>
        /// Hands the supplied browser to the base class, which exposes it as HideWebBrowser for all
        /// page work here.
        /// </summary>
        public CLS_SATDeclaraciones ( System.Windows.Forms.WebBrowser webBrowser ) : base ( webBrowser )
        {
        }

        /// <summary>
        /// Order matters: the lists and business-layer objects are created before the first
        /// navigation because the event handlers use them, and CurrentStep is set to InitialPage
        /// before Navigate so the first DocumentCompleted runs PerformInitialStep. With
        /// WaitForFinish set, the call blocks, using TimeOut when it is positive, and afterwards
        /// turns a non-empty ErrorMessage into an exception for the caller.
        /// </summary>
        public override void Start(BuzonTributarioCore.EntityObjects.CLS_FielTemporalInfo fielConfig )
        {
            try
            {
                // A fresh list per run keeps rows from a previous run from matching links in this
                // one.
                declarationsList = new List<BuzonTributarioCore.EntityObjects.CLS_Declaracion_Info>();
                declaracionBAL = new BuzonTributarioCore.BusinessLayer.CLS_Declaracion_BAL ( ConnectionString );
                obligacionBAL = new BuzonTributarioCore.BusinessLayer.CLS_DeclaracionObligacion_BAL ( ConnectionString );
                tramiteDevolucionCompensacionBAL = new BuzonTributarioCore.BusinessLayer.CLS_TramiteDevolucionCompensacion_BAL(ConnectionString);
                FielConfig = fielConfig;
                // Nothing is navigated unless the certificate and key download succeeds; otherwise
                // the failure goes to ProcessError.
                if ( DownloadCerKey ( FielConfig ) )
                {
                    IsFinished = false;
                    CurrentStep = CLS_SATDeclaraciones.Steps.InitialPage;
                    HideWebBrowser.Navigate ( "https://ptscdecprov.clouda.sat.gob.mx" );
                    if ( WaitForFinish )
                    {
                        if ( TimeOut > 0 )
                        {
                            WaitToComplete ( TimeOut );
                            // IsFinished still false after the timed wait means the page chain did
                            // not reach its end, which is reported as a timeout.
                            if ( !IsFinished )
                            {
                                ProcessError ( "Tiempo de espera finalizado." );
                            }
                        }
                        else
                        {
                            WaitToComplete ();
                        }

                        if ( !String.IsNullOrEmpty ( ErrorMessage ) )
                        {
                            throw new Exception ( ErrorMessage );
                        }
                    }
                }
                else
                {
                    ProcessError ( "No se pudieron descargar correctamente los archivos de la Fiel." );
                }
            }
            catch ( Exception ex )
            {
                // Only the message is carried into the new exception, so the original exception
                // type and stack trace are not kept.
                throw new Exception ( ex.Message );
            }
        }

        /// <summary>
        /// Starts the login that matches the process: the four portal processes inject a script
        /// function that sets document.location to the e.firma login path on the current host and
        /// invoke it, while Tramites navigates to its own login address. Either way the next page
        /// load runs as the FielLogin step.
        /// </summary>
        private void PerformInitialStep ()
        {
            if (
                CurrentProcess == CLS_SATDeclaraciones.Process.Declaraciones
                || CurrentProcess == CLS_SATDeclaraciones.Process.Acuses
                || CurrentProcess == CLS_SATDeclaraciones.Process.Pagadas
                || CurrentProcess == CLS_SATDeclaraciones.Process.Obligaciones 
            )
            {
                var scriptEl = HideWebBrowser.Document.CreateElement ( "script" );
                // The DOM element is cast to the mshtml script interface to set its type and text
                // before it is appended.
                var element = (mshtml.IHTMLScriptElement) scriptEl.DomElement;
                element.type = "text/javascript";
                element.text = "function OpenEFirma() {document.location.href='/nidp/app/login?id=fiel&sid=0&option=credential&sid=0'}";
                // Takes the first head element; a document without one makes this index fail, and
                // the event handler then switches to logout.
                var head = HideWebBrowser.Document.GetElementsByTagName ( "head" )[ 0 ];
                head.AppendChild  ( scriptEl );
                HideWebBrowser.Document.InvokeScript ( "OpenEFirma" );
            }
            else if ( CurrentProcess == CLS_SATDeclaraciones.Process.Tramites )
            {
                HideWebBrowser.Navigate ( "https://login.siat.sat.gob.mx/nidp/idff/sso?id=fiel_Aviso&sid=0" );
            }

            // Set for every process, also when neither branch above navigated.
            CurrentStep = CLS_SATDeclaraciones.Steps.FielLogin;
        }

        /// <summary>
        /// Runs on the login page: first checks for an error page and retries from the main page,
        /// then signs in with e.firma and navigates to the query page of the current process,
        /// setting the step before each Navigate so the next load goes to the right handler.
        /// </summary>
        private void PerformLoginByFiel ()
        {
            try
            {
                // The error check is a plain substring match on the body text against the two
                // messages shown here.
                if ( HideWebBrowser.Document.Body.InnerText.Contains ( "File or directory not found." )
                     || HideWebBrowser.Document.Body.InnerText.Contains ( "Can’t reach this page" ) )
                {
                    // Trace: the first error moves loginAttempts from 0 to 1 and reloads, and the
                    // second and third errors reach 2 and 3; the fourth error sees 3 and throws,
                    // so three reloads are tried before giving up.
                    if ( loginAttempts >= 3 )
                    {
                        throw new Exception ( "No se logro iniciar sesión, el portal del sat no responde." );
                    }

                    loginAttempts++;
                    HideWebBrowser.Navigate ( "https://ptscdecprov.clouda.sat.gob.mx" );
                    // Sending the step back to InitialPage repeats the injected-script login on
                    // the reloaded page.
                    CurrentStep = CLS_SATDeclaraciones.Steps.InitialPage;
                    return;
                }

                loginAttempts = 0;
                ProgressChanged ( "Iniciando por eFirma.", "" );
                // EFirmaLogin comes from the base class and runs before the query page is
                // requested.
                EFirmaLogin ();

                if ( CurrentProcess == CLS_SATDeclaraciones.Process.Declaraciones )
                {
                    CurrentStep = CLS_SATDeclaraciones.Steps.OnDeclaraciones;
                    HideWebBrowser.Navigate ( "https://ptscdecprov.clouda.sat.gob.mx/Paginas/ConsultaDeclaracion.aspx" );
                }
                else if ( CurrentProcess == CLS_SATDeclaraciones.Process.Tramites )
                {
                    CurrentStep = CLS_SATDeclaraciones.Steps.OnTramites;
                    HideWebBrowser.Navigate ( "https://agaff.siat.sat.gob.mx/app/seg/SessionBroker?url=/PTSC/devoluciones/faces/resources/pages/gestionsol/consultarDevCont.jsf?showMessages=false&parametro=c&idSessionBit=null" );
                }
                else if ( CurrentProcess == CLS_SATDeclaraciones.Process.Acuses )
                {
                    CurrentStep = CLS_SATDeclaraciones.Steps.OnAcuses;
                    HideWebBrowser.Navigate ( "https://ptscdecprov.clouda.sat.gob.mx/Paginas/ReimpresionAcuse.aspx" );
                }
                else if ( CurrentProcess == CLS_SATDeclaraciones.Process.Pagadas )
                {
                    CurrentStep = CLS_SATDeclaraciones.Steps.OnPagadas;
                    HideWebBrowser.Navigate ( "https://ptscdecprov.clouda.sat.gob.mx/Paginas/ConsultaDeclaracionesPagadas.aspx" );
                }
                else if ( CurrentProcess == CLS_SATDeclaraciones.Process.Obligaciones )
                {
                    CurrentStep = CLS_SATDeclaraciones.Steps.OnObligaciones;
                    HideWebBrowser.Navigate ( "https://ptscdecprov.clouda.sat.gob.mx/Paginas/PaginaObligacionesPresentadas.aspx" );
                }

            }
            catch ( Exception ex )
            {
                throw new Exception ( "PerformLoginByFiel: " + ex.Message );
            }
        }

        /// <summary>
        /// Shared by the OnDeclaraciones, OnAcuses and OnPagadas steps. Each page load selects the
        /// next declaration type and the year, runs a search, then opens every grid row whose
        /// operation number is in declarationsList, saving its PDF before returning with the Back
        /// button. When no rows remain it reloads the query page, and that load calls this method
        /// again for the next declaration type.
        /// </summary>
        private void PerformDeclaraciones ()
        {
            try
            {
                // Landing on a CIEC credential page that matches this prefix sends the browser
                // back to the FIEL login, and the next load repeats PerformLoginByFiel.
                if ( HideWebBrowser.Url.AbsoluteUri.StartsWith ( "https://loginda.siat.sat.gob.mx/nidp/wsfed/ep?id=ciec&sid=8&option=credential&sid=" ) )
                {
                    HideWebBrowser.Navigate ( "https://loginda.siat.sat.gob.mx/nidp/app/login?id=fiel&sid=0&option=credential&sid=0" );
                    CurrentStep = CLS_SATDeclaraciones.Steps.FielLogin;
                    return;
                }

                ProgressChanged ( String.Format ( "{0} {1}", CurrentProcess.ToString (), Ejercicio ), "Recuperando declaraciones." );

                // A false result means SelectOptions has already navigated to logout, so nothing
                // else runs on this page.
                if ( !this.SelectOptions() )
                {
                    return;
                }

                // A false result means the search returned a message and FindDeclarations has
                // already reloaded the query page.
                if (!this.FindDeclarations())
                {
                    return;
                }

                // Walks the row links by index: index 0, 1, 2 and so on until GetElementById finds
                // no link with the next number.
                while (true)
                {
                    this.currentDocumentIndex++;
                    HtmlElement element = HideWebBrowser.Document.GetElementById("MainContent_wucConsultasDeclaracion_gvDeclaraciones_lbtnNumOp_" + this.currentDocumentIndex);
                    // A missing link yields 0 here, which the null check below handles; link text
                    // that is not a whole number makes Convert.ToInt64 throw.
                    long NoOperation = Convert.ToInt64(((element != null) ? element.InnerText : null) != null ? element.InnerText.Trim() : "0");
                    // End of the grid: flag a declaration type change, reset the row index and
                    // reload the query page for the current step, so the next load picks the next
                    // type or logs out.
                    if (element == null)
                    {
                        this.needChangeDeclaration = true;
                        this.currentDocumentIndex = -1;
                        if (CurrentStep == CLS_SATDeclaraciones.Steps.OnDeclaraciones)
                        {
                            HideWebBrowser.Navigate("https://ptscdecprov.clouda.sat.gob.mx/Paginas/ConsultaDeclaracion.aspx");
                        }
                        if (CurrentStep == CLS_SATDeclaraciones.Steps.OnAcuses)
                        {
                            HideWebBrowser.Navigate("https://ptscdecprov.clouda.sat.gob.mx/Paginas/ReimpresionAcuse.aspx");
                        }
                        if (CurrentStep == CLS_SATDeclaraciones.Steps.OnPagadas)
                        {
                            HideWebBrowser.Navigate("https://ptscdecprov.clouda.sat.gob.mx/Paginas/ConsultaDeclaracionesPagadas.aspx");
                        }
                        break;
                    }
                    // Links whose operation number was not gathered by FindDeclarations are
                    // skipped without being clicked.
                    if (this.declarationsList.Exists((BuzonTributarioCore.EntityObjects.CLS_Declaracion_Info Declaration) => Declaration.NoOperacion == NoOperation))
                    {
                        this.ProgressChanged(string.Format("{0} {1}", this.CurrentProcess.ToString(), this.Ejercicio), string.Format("Revisando Operación: {0}.", NoOperation));
                        // Clicking the link opens the detail page whose PDF frame
                        // DownloadAndSaveDeclaration waits on through GetFrameUrl.
                        element.InvokeMember("Click");
                        BuzonTributarioCore.EntityObjects.CLS_Declaracion_Info declarationInfo = this.declarationsList.Find((BuzonTributarioCore.EntityObjects.CLS_Declaracion_Info item) => item.NoOperacion == NoOperation);

                        DownloadAndSaveDeclaration(declarationInfo);
                        // The detail page must have a btnBack element; without one the Click call
                        // below fails, and the event handler switches to logout.
                        HtmlElement retElement = HideWebBrowser.Document.GetElementById("btnBack");
                        retElement.InvokeMember("Click");

                    }

                }
            }
            catch (System.Exception ex)
            {
                throw new System.Exception(string.Format("PerformDeclaraciones: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Walks every declaration type option from index 1, skipping the "Otros Conceptos" entry,
        /// and for each one selects the year and then every tax type from index 1. Each tax type is
        /// checked with MainContent_ChkTodos, searched, extracted with ExtractObligaciones and left
        /// with the Back button, using fixed waits between postbacks. After the last type it either
        /// repeats for the previous year (historic runs) or logs out.
        /// </summary>
        private void PerformObligaciones ()
        {
            try
            {
                int indexDeclarationType = 1;

                while ( true )
                {
                    HtmlElement typeCombo = HideWebBrowser.Document.GetElementById ( "MainContent_wucDdlClaseDeclaracion" );

                    // A missing combo or an index past the last option ends the outer loop.
                    if ( typeCombo == null || typeCombo.Children == null || typeCombo.Children.Count <= indexDeclarationType )
                    {
                        break;
                    }

                    HtmlElement currentDeclarationOption = typeCombo.Children[ indexDeclarationType ];
                    if (currentDeclarationOption == null )
                    {
                        break;
                    }

                    // Options are compared by trimmed text, so only an option whose text is
                    // exactly "Otros Conceptos" is skipped.
                    if ( currentDeclarationOption.InnerText.Trim () == "Otros Conceptos" )
                    {
                        indexDeclarationType++;
                        continue;
                    }
                    
                    // Setting the selected attribute alone does not post back; invoking onchange
                    // runs the page's change handler, and the three-second wait gives the postback
                    // time to finish.
                    currentDeclarationOption.SetAttribute ( "selected" , "selected" );
                    typeCombo.InvokeMember ( "onchange" );
                    Wait(3);

                    // A false result means the year is not offered and CheckForCurrentExercise has
                    // already navigated to logout, so the method stops without clicking anything
                    // else.
                    if ( !CheckForCurrentExercise () )
                    {
                        return;
                    }

                    // Tax types also start at 1 and are re-read from the document on each pass,
                    // because the page is rebuilt after every search and Back click.
                    int indexTaxType = 1;
                    while ( true)
                    {
                        HtmlElement taxType = HideWebBrowser.Document.GetElementById ( "MainContent_DDLImpuesto" );

                        if (taxType == null || taxType.Children == null || taxType.Children.Count <= indexTaxType)
                        {
                            break;
                        }

                        HtmlElement taxTypeOption = taxType.Children[ indexTaxType ];

                        if (taxTypeOption == null)
                        {
                            break;
                        }

                        taxTypeOption.SetAttribute ( "selected" , "selected" );
                        taxType.InvokeMember ( "onchange" );
                        Wait ( 3 );

                        HideWebBrowser.Document.GetElementById ( "MainContent_ChkTodos" ).InvokeMember ( "Click" );
                        Wait(1);
                        HideWebBrowser.Document.GetElementById ( "MainContent_BtnConsultar" ).InvokeMember ( "Click" );
                        Wait(3);

                        ExtractObligaciones ();

                        // The Back button is optional here; when it is missing the loop simply
                        // moves on to the next tax type.
                        var backElement = HideWebBrowser.Document.GetElementById ( "MainContent_BtnAtras" );
                        backElement?.InvokeMember ( "Click" );
                        Wait ( 2 );
                        indexTaxType++;
                    }
                    indexDeclarationType++;
                }

                // Historic runs step Ejercicio down by one and call this method again on the same
                // page; the recursion ends when CheckForCurrentExercise no longer finds the year
                // and logs out.
                if ( IsHistoric )
                {
                    Ejercicio--;
                    PerformObligaciones ();
                }
                else
                {
                    CurrentStep = CLS_SATDeclaraciones.Steps.LogOut;
                    HideWebBrowser.Navigate ( "https://loginda.siat.sat.gob.mx/nidp/app/plogout" );
                }
            }
            catch ( Exception ex )
            {
                throw new Exception ( "PerformObligaciones: " + ex.Message );
            }
        }

        /// <summary>
        /// Selects the option of MainContent_DDLEjercicio whose trimmed text equals Ejercicio, for
        /// example "2019" when Ejercicio is 2019. The option is marked selected without invoking
        /// onchange. When no option matches, it navigates to logout and returns false, so callers
        /// must stop on false.
        /// </summary>
        private bool CheckForCurrentExercise ()
        {
            try
            {
                var yearCombo = HideWebBrowser.Document.GetElementById ( "MainContent_DDLEjercicio" );
                bool found = false;
                
                // A missing year combo makes this loop throw, and the exception is rethrown with
                // this method's name.
                foreach ( HtmlElement item in yearCombo.Children )
                {
                    if ( item.InnerText.Trim () == Ejercicio.ToString () )
                    {
                        found = true;
                        item.SetAttribute ( "selected" , "true" );
                        Wait ( 1 );
                        break;
                    }
                }

                if (!found)
                {
                    CurrentStep = CLS_SATDeclaraciones.Steps.LogOut;
                    HideWebBrowser.Navigate ( "https://loginda.siat.sat.gob.mx/nidp/app/plogout" );
                    return false;
                }

                return true;
            }
            catch ( Exception ex)
            {
                throw new Exception ( "CheckForCurrentExercise: " + ex.Message );
            }
        }

        /// <summary>
        /// Reads the results page as concepts, each with periods, each period with one declarations
        /// table. Concept spans are numbered from 0 until one is missing or empty, and within each
        /// concept the period spans are numbered the same way. Any text in the no-results label
        /// ends the method before the loops start.
        /// </summary>
        private void ExtractObligaciones ()
        {
            try
            {
                var result = HideWebBrowser.Document.GetElementById ( "MainContent_LblSinResultados" )?.InnerText ?? string.Empty;

                if ( !string.IsNullOrEmpty ( result ) )
                {
                    return;
                }

                int index1 = 0;

                while ( true )
                {
                    // The concept's trimmed text both names the progress message and becomes the
                    // Concept key for the rows of its tables.
                    var conceptSpan = HideWebBrowser.Document.GetElementById ( $"{CLS_SATDeclaraciones.Controls.Obligatorias.SpanConcept}{index1}" );
                    var concept = conceptSpan?.InnerText?.Trim () ?? string.Empty;

                    if (string.IsNullOrEmpty(concept))
                    {
                        break;
                    }

                    ProgressChanged ( "Obligaciones", "Revisando " + concept );
                    int index2 = 0;

                    while ( true )
                    {
                        // Example: concept 1 and period 0 give the prefix with both "Index" parts
                        // replaced by 1 and a 0 appended, that is
                        // "..._ItemObligacionesPresentadas_1_DLDetalles_1_LblPeriodoDescripcion_0".
                        var periodSpan = HideWebBrowser.Document.GetElementById ( $"{CLS_SATDeclaraciones.Controls.Obligatorias.SpanPeriod.Replace ( "Index" , index1.ToString () )}{index2}" );
                        var period = periodSpan?.InnerText?.Trim () ?? string.Empty;

                        if ( string.IsNullOrEmpty ( period ) )
                        {
                            break;
                        }

                        var declarationsTable = HideWebBrowser.Document.GetElementById ( $"{CLS_SATDeclaraciones.Controls.Obligatorias.TableDeclarations.Replace ( "Index" , index1.ToString () )}{index2}" );
                        // The table id is built exactly like the period id, so each period reads
                        // its own table.
                        GetObligacionesFromHtmlTable ( declarationsTable , concept );

                        index2++;
                    }

                    index1++;
                }
            }
            catch ( Exception ex )
            {
                throw new Exception ( "ExtractObligatorias: " + ex.Message );
            }
        }

        /// <summary>
        /// Saves each new obligation row in the table and downloads its PDF. Header rows,
        /// identified by the first cell text "No. de Operación", and rows without cells are
        /// skipped. A row is new when obligacionBAL finds nothing for its operation number and
        /// concept; existing rows are left untouched. A null table makes GetElementsByTagName
        /// throw, and the exception is rethrown with a prefix.
        /// </summary>
        private void GetObligacionesFromHtmlTable(HtmlElement Table , string Concept )
        {
            try
            {
                var rows = Table.GetElementsByTagName ( "tr" );
                if ( rows == null || rows.Count == 0 )
                {
                    return;
                }
                foreach ( HtmlElement tableRow in rows )
                {
                    if ( tableRow.Children == null || tableRow.Children.Count == 0 )
                    {
                        continue;
                    }

                    if ( tableRow.Children[ 0 ]?.InnerText?.Trim () == "No. de Operación" )
                    {
                        continue;
                    }

                    // The first cell holds the operation number; text that is not a whole number
                    // makes Convert.ToInt64 throw and ends the whole table.
                    long noOperation = Convert.ToInt64 ( tableRow.Children[ 0 ]?.InnerText?.Trim () ?? "0" );
                    var existe = obligacionBAL.GetEntityObject ( noOperation , Concept );
                    
                    if ( existe == null )
                    {
                        var declaracion = new CLS_DeclaracionObligacion_Info
                        {
                            NoOperacion = noOperation
                            , Concepto = Concept
                            , Archivo = $"{Concept.Replace ( " " , "" )}_{noOperation}.pdf"
                        };

                        // The first anchor in the first cell opens the document; with no link the
                        // record is still saved, but nothing is downloaded.
                        var declaracionLink = tableRow.Children[ 0 ]?.GetElementsByTagName( "a" )?[ 0 ];
                        ProgressChanged ( "Descargando documento" , Concept ?? "" );
                        
                        DownloadAndSaveDeclarationDetail ( declaracion , declaracionLink );
                    }
                }
            }
            catch ( Exception ex )
            {
                throw new Exception ( "GetObligatoriasFromTable: " + ex.Message );
            }
        }

        /// <summary>
        /// Polls the frame's src attribute once per wait until it is non-empty, at most 60 times,
        /// so it gives up after roughly 60 one-second waits. It returns the relative address as the
        /// page wrote it, or null or empty when the frame never got a source; callers must check
        /// for that and add DeclarationPagesBaseUrl.
        /// </summary>
        private string GetFrameUrl ()
        {
            var srcAttribute = string.Empty;
            int timeOut = 60;

            while ( timeOut > 0 )
            {
                var frame = HideWebBrowser.Document.GetElementById ( CLS_SATDeclaraciones.Controls.Declaraciones.PDFFrame );
                srcAttribute = frame?.GetAttribute ( "src" );

                if ( !string.IsNullOrEmpty ( srcAttribute ) )
                {
                    break;
                }

                Wait ( 1 );

                timeOut--;
            }

            return srcAttribute;
        }

        /// <summary>
        /// Stores one row found by PerformDeclaraciones, together with the PDF open in the detail
        /// page. The current step picks the document kind: "Declaracion", "Acuse" or "Pago". A row
        /// already stored with a file of that kind is not downloaded again. Otherwise the PDF is
        /// downloaded, the field for its kind is filled, the record is saved, and the file bytes
        /// are stored under the saved Id before the temporary file is deleted.
        /// </summary>
        private void DownloadAndSaveDeclaration(BuzonTributarioCore.EntityObjects.CLS_Declaracion_Info declaracionInfo)
        {
            try
            {

                var localDeclaration = declaracionBAL.GetEntityObjectByOperationNumber(declaracionInfo.NoOperacion);
                // Any other step gives an empty document type; no file field is set below, but the
                // record is still saved.
                string documentType = CurrentStep == CLS_SATDeclaraciones.Steps.OnDeclaraciones ? "Declaracion" :
                                      CurrentStep == CLS_SATDeclaraciones.Steps.OnAcuses ? "Acuse" :
                                      CurrentStep == CLS_SATDeclaraciones.Steps.OnPagadas ? "Pago" : "";
                string fileUrl = string.Empty;
                string filePath = string.Empty;

                if(localDeclaration != null)
                {
                    // The stored record replaces the scraped one, except that a non-blank capture
                    // line from the grid overwrites the stored capture line.
                    localDeclaration.LineaCaptura = !string.IsNullOrWhiteSpace(declaracionInfo.LineaCaptura) ? declaracionInfo.LineaCaptura : localDeclaration.LineaCaptura;
                    declaracionInfo = localDeclaration;
                }
                // Only a record loaded from the database has an Id above 0, since rows built by
                // FindDeclarations do not set one; a stored record that already has this kind of
                // file only gets OrigenDeclaracion filled in when it is null, and then returns.
                if (declaracionInfo.Id > 0 && declaracionBAL.HasFile(declaracionInfo.Id, documentType))
                {
                    if(declaracionInfo.OrigenDeclaracion == null)
                    {
                        declaracionInfo.OrigenDeclaracion = "Provisional";
                        declaracionBAL.Save(declaracionInfo);
                    }
                    return;
                    
                }

                fileUrl = GetFrameUrl();
                bool saveFile = false;

                // With OnlySearch set, or when the frame never got a source, nothing is
                // downloaded, but the record is still saved below.
                if (!string.IsNullOrEmpty(fileUrl) && !OnlySearch)
                {
                    fileUrl = $"{Links.Declaraciones.DeclarationPagesBaseUrl}{fileUrl}";
                    // The operation number is passed to CLS_EOWebView.DownloadFile as the file
                    // name, and the returned path is checked for existence before it is used.
                    filePath = CLS_EOWebView.DownloadFile(fileUrl, declaracionInfo.NoOperacion.ToString());
                    
                    if (File.Exists(filePath))
                    {
                        saveFile = true;

                        if (CurrentStep == CLS_SATDeclaraciones.Steps.OnDeclaraciones)
                        {
                            declaracionInfo.Declaracion = $"{documentType}_{declaracionInfo.NoOperacion}.pdf";
                            // For declarations, the downloaded PDF is also turned into JSON by the
                            // business layer and kept on the record.
                            declaracionInfo.DeclaracionJSON = declaracionBAL.DeclarationToJSON(filePath);
                        }
                        else if (CurrentStep == CLS_SATDeclaraciones.Steps.OnAcuses)
                        {
                            declaracionInfo.Acuse = $"{documentType}_{declaracionInfo.NoOperacion}.pdf";
                            // For acknowledgments, the PDF is parsed into obligation lines that
                            // are saved one by one and summed into the record's totals.
                            var detailsAcuse = declaracionBAL.AcuseToList(filePath);

                            if (detailsAcuse != null && detailsAcuse.Count > 0)
                            {
                                decimal saldoCargo = 0, saldoAFavor = 0;

                                foreach (var item in detailsAcuse)
                                {
                                    item.NoOperacion = declaracionInfo.NoOperacion;
                                    // The operation number and concept identify an existing
                                    // obligation row; its Id and Archivo are copied onto the
                                    // parsed item so the save below works on the stored row.
                                    var detailDatabase = obligacionBAL.GetEntityObject(item.NoOperacion, item.Concepto);
                                    if (detailDatabase != null)
                                    {
                                        item.Id = detailDatabase.Id;
                                        item.Archivo = detailDatabase.Archivo;
                                    }
                                    // Lines without a concept are not saved, but their amounts
                                    // still count toward the totals.
                                    if(!string.IsNullOrEmpty(item.Concepto))
                                    {
                                        obligacionBAL.Save(item);
                                    }
                                    // Example: two lines with SaldoCargo 100 and 50 and SaldoFavor
                                    // 0 and 20 give a record with SaldoCargo 150 and SaldoFavor
                                    // 20.
                                    saldoCargo += item.SaldoCargo;
                                    saldoAFavor += item.SaldoFavor;

                                }
                                declaracionInfo.SaldoFavor = saldoAFavor;
                                declaracionInfo.SaldoCargo = saldoCargo;
                            }
                        }
                        else if (CurrentStep == CLS_SATDeclaraciones.Steps.OnPagadas)
                        {
                            declaracionInfo.Pago = $"{documentType}_{declaracionInfo.NoOperacion}.pdf";
                        }
                    }
                }
                // Every path that reaches this point saves the record, whether or not a file was
                // downloaded, and keeps the Id that Save returns for the file storage below.
                declaracionInfo.OrigenDeclaracion = "Provisional";
                declaracionInfo.Id = declaracionBAL.Save(declaracionInfo);


                if (saveFile)
                {
                    // File bytes are stored only after Save, because SaveFileDeclaration needs the
                    // record's Id; the temporary download is deleted afterwards.
                    var fileBuffer = File.ReadAllBytes(filePath);
                    declaracionBAL.SaveFileDeclaration(declaracionInfo.Id, $"{documentType}_{declaracionInfo.NoOperacion}.pdf", fileBuffer, documentType);
                    File.Delete(filePath);
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"DownloadAndSaveDeclaration: {ex.Message}");
            }
        }

        /// <summary>
        /// Saves the obligation record first and uses the Id that Save returns. Only when that Id
        /// is positive, a link was found and OnlySearch is off does it open the detail page,
        /// download the PDF named after Archivo without its ".pdf" ending, store the bytes under
        /// the "Archivo" kind and delete the temporary file. It then clicks Back, when present, and
        /// waits two seconds so the caller's table page is shown again.
        /// </summary>
        private void DownloadAndSaveDeclarationDetail(BuzonTributarioCore.EntityObjects.CLS_DeclaracionObligacion_Info declaracionDETInfo, HtmlElement Link)
        {
            try
            {
                var detailId = obligacionBAL.Save ( declaracionDETInfo );

                if ( detailId > 0 && Link != null && !OnlySearch )
                {
                    Link.InvokeMember ( "Click" );
                    Wait ( 1 );

                    var detailFileUrl = GetFrameUrl ();
                    if ( !string.IsNullOrEmpty( detailFileUrl) )
                    {
                        detailFileUrl = $"{Links.Declaraciones.DeclarationPagesBaseUrl}{detailFileUrl}";

                        var detailFilePath = CLS_EOWebView.DownloadFile ( detailFileUrl , declaracionDETInfo.Archivo.Replace(".pdf", "" ) );

                        if ( File.Exists ( detailFilePath ) )
                        {
                            var filebuffer = File.ReadAllBytes ( detailFilePath );

                            obligacionBAL.SaveFileDeclaration ( detailId , declaracionDETInfo.Archivo , filebuffer , "Archivo" );
                            File.Delete ( detailFilePath );
                        }
                    }

                    var backElement = HideWebBrowser.Document.GetElementById ( "btnBack" );
                    backElement?.InvokeMember ( "Click" );
                    Wait(2);

                }
            }
            catch ( Exception ex )
            {
                throw new Exception ( "DownloadAndSaveDeclarationDetail: " + ex.Message );
            }
        }

        /// <summary>
        /// Prepares the declaration search form. When needChangeDeclaration is set, it moves to the
        /// next declaration type option and fires onchange. On every call it selects the option in
        /// the fiscal-year combo whose text equals Ejercicio. It returns false after navigating to
        /// logout when no type or year is left, so the caller must stop on false.
        /// </summary>
        private bool SelectOptions()
        {
            try
            {
                if (this.needChangeDeclaration)
                {
                    this.currentDeclarationIndex++;
                    HtmlElement declarationCombo = HideWebBrowser.Document.GetElementById("MainContent_wucConsultasDeclaracion_wucDdlDeclaracion_ddlCatalogo");
                    // The option is null once the index passes the end: with 4 options, index 4
                    // gives 4 + 1 > 4, so null; a missing combo counts as 0 options.
                    HtmlElement declarationOption = (this.currentDeclarationIndex + 1 > (declarationCombo?.Children?.Count ?? 0)) ? null : declarationCombo.Children[this.currentDeclarationIndex];

                    if (declarationOption == null)
                    {
                        // Historic runs move Ejercicio up by one and start again at option 0 for
                        // the new year; the recursion ends when the year combo no longer lists
                        // Ejercicio.
                        if (this.IsHistoric)
                        {
                            this.Ejercicio++;
                            this.currentDeclarationIndex = -1;
                            return this.SelectOptions();
                        }
                        this.ProgressChanged(string.Format("{0} {1}", this.CurrentProcess.ToString(), this.Ejercicio), "Cerrando sesión.");
                        CLS_SATDeclaraciones.CurrentStep = CLS_SATDeclaraciones.Steps.LogOut;
                        HideWebBrowser.Navigate("https://loginda.siat.sat.gob.mx/nidp/app/plogout");
                        return false;
                    }
                    this.ProgressChanged(string.Format("{0} {1}", this.CurrentProcess.ToString(), this.Ejercicio), declarationOption.InnerText.Trim());
                    // Marking the option and invoking onchange triggers the page's postback, and
                    // the flag is cleared only after the three-second wait.
                    declarationOption.SetAttribute("selected", "true");
                    declarationCombo.InvokeMember("onchange");
                    this.Wait(3);
                    this.needChangeDeclaration = false;

                }
                // The year is selected on every call, also when the declaration type did not
                // change, and only the selected attribute is set.
                HtmlElement PeriodCombo = HideWebBrowser.Document.GetElementById("MainContent_wucConsultasDeclaracion_wucDdlEjercicioFiscal_ddlCatalogo");
                bool foundExercise = false;

                foreach (HtmlElement item2 in PeriodCombo.Children)
                {
                    if (item2.InnerText.Trim() == this.Ejercicio.ToString())
                    {
                        foundExercise = true;
                        item2.SetAttribute("selected", "true");
                        this.Wait(3);
                        break;
                    }
                }
                if (!foundExercise)
                {
                    this.ProgressChanged(string.Format("{0} {1}", this.CurrentProcess.ToString(), this.Ejercicio), "Cerrando sesión.");
                    CLS_SATDeclaraciones.CurrentStep = CLS_SATDeclaraciones.Steps.LogOut;
                    HideWebBrowser.Navigate("https://loginda.siat.sat.gob.mx/nidp/app/plogout");
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                throw new System.Exception(String.Format("SelectOptions: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Clicks search and collects the result rows into declarationsList, stamped with the FIEL
        /// RFC and the current Ejercicio. If neither the grid nor a result message is present at
        /// first, it waits for the grid with WaitForLoad. A result message means there are no rows,
        /// so it flags a type change, reloads the query page for the current step and returns
        /// false. When neither shows up it returns true with nothing added, and
        /// PerformDeclaraciones then finds no link at index 0 and reloads.
        /// </summary>
        private bool FindDeclarations()
        {
            HtmlElement searchBtn = HideWebBrowser.Document.GetElementById("MainContent_btnBuscar");
            searchBtn?.InvokeMember("Click");
            HtmlElement declarationGrid = HideWebBrowser.Document.GetElementById("MainContent_wucConsultasDeclaracion_gvDeclaraciones");
            HtmlElement infoMessage = HideWebBrowser.Document.GetElementById("MainContent_lblResultado");
            string result = infoMessage?.InnerText ?? string.Empty;

            if (string.IsNullOrEmpty(result) && declarationGrid == null)
            {
                WaitForLoad("MainContent_wucConsultasDeclaracion_gvDeclaraciones", 10);
                declarationGrid = HideWebBrowser.Document.GetElementById("MainContent_wucConsultasDeclaracion_gvDeclaraciones");
            }

            if (declarationGrid != null && string.IsNullOrEmpty(result))
            {
                var rows = declarationGrid.GetElementsByTagName("tr");
                // Keeps the label text after its first 15 characters, trimmed; a label shorter
                // than that makes Substring throw.
                string razonSocialStr = HideWebBrowser.Document.GetElementById("lblUsuario")?.InnerText?.Substring(15)?.Trim();

                foreach (HtmlElement AuxRow in rows)
                {
                    // Only the header row is skipped, by exact, untrimmed text of its first cell;
                    // every other row must have cells 0 to 5.
                    if (AuxRow.Children[0].InnerText != "No. de Operación")
                    {
                        declarationsList.Add(new CLS_Declaracion_Info()
                        {
                            RFC = FielConfig.RFC,
                            TipoDeclaracion = AuxRow.Children[1]?.InnerText?.Trim(),
                            TipoComplementaria = AuxRow.Children[2]?.InnerText?.Trim(),
                            LineaCaptura = AuxRow.Children[3]?.InnerText?.Trim(),
                            Ejercicio = Ejercicio,
                            Periodo = AuxRow.Children[5]?.InnerText?.Trim(),
                            FechaPresentacion = DateTime.ParseExact(AuxRow.Children[4]?.InnerText?.Trim(), "dd/MM/yyyy", CultureInfo.InvariantCulture),
                            NoOperacion = Convert.ToInt64(AuxRow.Children[0]?.InnerText?.Trim() ?? "0"),
                            RazonSocial = razonSocialStr
                        });
                    }

                }
            }

            if (!string.IsNullOrEmpty(result))
            {
                this.needChangeDeclaration = true;
                if (CurrentStep == CLS_SATDeclaraciones.Steps.OnDeclaraciones)
                {
                    HideWebBrowser.Navigate("https://ptscdecprov.clouda.sat.gob.mx/Paginas/ConsultaDeclaracion.aspx");
                }
                else if (CurrentStep == CLS_SATDeclaraciones.Steps.OnAcuses)
                {
                    HideWebBrowser.Navigate("https://ptscdecprov.clouda.sat.gob.mx/Paginas/ReimpresionAcuse.aspx");
                }
                else if (CurrentStep == CLS_SATDeclaraciones.Steps.OnPagadas)
                {
                    HideWebBrowser.Navigate("https://ptscdecprov.clouda.sat.gob.mx/Paginas/ConsultaDeclaracionesPagadas.aspx");
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs when the logout page finishes loading and ends the run through ProcessFinished.
        /// </summary>
        private void PerformLogOut ()
        {
            ProcessFinished ();
        }

        /// <summary>
        /// Every page load comes through here. Partial loads are filtered out, error and
        /// failed-login pages become exceptions, and a query page missing its expected control is
        /// reloaded. After a one-second wait the handler for CurrentStep runs. Any exception
        /// switches to logout, unless that is already the step, and is reported through
        /// ProcessError.
        /// </summary>
        protected override void SATWebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            
            try
            {
                if (HideWebBrowser.Document == null)
                {
                    return;
                }

                // Frames raise DocumentCompleted with their own URL, so comparing paths with the
                // browser's URL lets only the top-level document through.
                if (HideWebBrowser.ReadyState != WebBrowserReadyState.Complete || e.Url.AbsolutePath != (sender as System.Windows.Forms.WebBrowser).Url.AbsolutePath)
                {
                    return;
                }
                if (CurrentStep == Steps.OnTramites)
                {
                    // While on the requests step, a page whose body starts with a NOSCRIPT element
                    // is ignored, and only a later load is handled.
                    if (HideWebBrowser.Document.Body.Children[0].TagName == "NOSCRIPT") return;
                }

                if (e.Url.AbsoluteUri.StartsWith ( "res://ieframe.dll/dnserrordiagoff.htm" ) )
                {
                    throw new Exception("Error interno de IE");
                }

                // The CIEC credential page with this exact address, reached during a query step,
                // counts as a failed login.
                if ( CurrentStep == CLS_SATDeclaraciones.Steps.OnDeclaraciones &&
                     e.Url.AbsoluteUri.Equals ( "https://loginda.siat.sat.gob.mx/nidp/wsfed/ep?id=ciec&sid=3&option=credential&sid=3" ) )
                {
                    throw new Exception("No se logro iniciar sesión en el portal del SAT.");
                }

                if ( CurrentStep == CLS_SATDeclaraciones.Steps.OnDeclaraciones &&
                    HideWebBrowser.Document.GetElementById("MainContent_wucConsultasDeclaracion_wucDdlDeclaracion_ddlCatalogo") == null )
                {
                    HideWebBrowser.Navigate("https://ptscdecprov.clouda.sat.gob.mx/Paginas/ConsultaDeclaracion.aspx");
                    return;
                }

                if ( CurrentStep == CLS_SATDeclaraciones.Steps.OnAcuses &&
                     e.Url.AbsoluteUri.Equals ( "https://loginda.siat.sat.gob.mx/nidp/wsfed/ep?id=ciec&sid=3&option=credential&sid=3" ) )
                {
                    throw new Exception("No se logro iniciar sesión en el portal del SAT.");
                }

                // The acknowledgment and paid pages are checked for the same declaration combo id
                // as the declarations page, so those pages must carry that control too.
                if ( CurrentStep == CLS_SATDeclaraciones.Steps.OnAcuses &&
                    HideWebBrowser.Document.GetElementById("MainContent_wucConsultasDeclaracion_wucDdlDeclaracion_ddlCatalogo") == null )
                {
                    HideWebBrowser.Navigate("https://ptscdecprov.clouda.sat.gob.mx/Paginas/ReimpresionAcuse.aspx");
                    return;
                }

                if ( CurrentStep == CLS_SATDeclaraciones.Steps.OnPagadas &&
                     e.Url.AbsoluteUri.Equals ( "https://loginda.siat.sat.gob.mx/nidp/wsfed/ep?id=ciec&sid=3&option=credential&sid=3" ) )
                {
                    throw new Exception("No se logro iniciar sesión en el portal del SAT.");
                }

                if ( CurrentStep == CLS_SATDeclaraciones.Steps.OnPagadas &&
                    HideWebBrowser.Document.GetElementById("MainContent_wucConsultasDeclaracion_wucDdlDeclaracion_ddlCatalogo") == null )
                {
                    HideWebBrowser.Navigate("https://ptscdecprov.clouda.sat.gob.mx/Paginas/ConsultaDeclaracionesPagadas.aspx");
                    return;
                }

                if ( CurrentStep == CLS_SATDeclaraciones.Steps.OnObligaciones &&
                     e.Url.AbsoluteUri.Equals ( "https://loginda.siat.sat.gob.mx/nidp/wsfed/ep?id=ciec&sid=3&option=credential&sid=3" ) )
                {
                    throw new Exception("No se logro iniciar sesión en el portal del SAT.");
                }

                if ( CurrentStep == CLS_SATDeclaraciones.Steps.OnObligaciones &&
                     HideWebBrowser.Document.GetElementById("MainContent_wucDdlClaseDeclaracion") == null )
                {
                    HideWebBrowser.Navigate ( "https://ptscdecprov.clouda.sat.gob.mx/Paginas/PaginaObligacionesPresentadas.aspx" );
                    return;
                }
                Wait(1);
                switch ( CurrentStep )
                {
                    case CLS_SATDeclaraciones.Steps.InitialPage:
                        PerformInitialStep ();
                        break;
                    case CLS_SATDeclaraciones.Steps.FielLogin:
                        PerformLoginByFiel ();
                        break;
                    case CLS_SATDeclaraciones.Steps.OnDeclaraciones:
                    case CLS_SATDeclaraciones.Steps.OnAcuses:
                    case CLS_SATDeclaraciones.Steps.OnPagadas:
                        PerformDeclaraciones ();
                        break;
                    case CLS_SATDeclaraciones.Steps.OnObligaciones:
                        PerformObligaciones ();
                        break;
                    case CLS_SATDeclaraciones.Steps.OnTramites:
                        // All three dropdown indices are reset to 1 on each load handled for this
                        // step, so the requests walk starts from its first combination.
                        _currentRequestTypeIndex = _currentStatusIndex = _currentYearIndex = 1;
                        PerformTramites ();
                        break;
                    case CLS_SATDeclaraciones.Steps.LogOut:
                        PerformLogOut ();
                        break;
                }
            }
            catch ( Exception ex )
            {
                // Navigation to logout is skipped when the error happened on the logout step
                // itself, but the error is still reported.
                if ( CurrentStep != CLS_SATDeclaraciones.Steps.LogOut )
                {
                    CurrentStep = CLS_SATDeclaraciones.Steps.LogOut;
                    HideWebBrowser.Navigate ( "https://loginda.siat.sat.gob.mx/nidp/app/plogout" );
                }

                ProcessError(String.Format("SATWebBrowser_DocumentCompleted: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Walks every combination of request type, year and status in a separate EO WebView opened
        /// from the current address. Each script picks the option at the current index, clicks it
        /// and returns its text, or the string 'null' when no option is there, which ends that
        /// level. For each combination it clicks search and reads the grid with GetTramites. When
        /// all request types are done it logs out in the WebView, disposes it and calls
        /// PerformLogOut directly, without navigating the hidden browser.
        /// </summary>
        private void PerformTramites ()
        {
            try
            {
                if ( IsFinished ) return;

                ProgressChanged ( "Recuperando trámites." , "" );
                // The view is created only once per instance and reused on later calls.
                _satWebView = _satWebView ?? CLS_EOWebView.Create ( HideWebBrowser.Url );
                _satWebView.LoadUrlAndWait ( Links.Tramites.ConsultaTramitesPage );

                while ( true )
                {
                    // Tipo Solicitud
                    var statusTypeText = (string)_satWebView.EvalScript (
                        $"var SolicitudIndex = document.getElementById('{Controls.Tramites.TypeRequestCombo}').children[0].children[0].children[{_currentRequestTypeIndex}];" +
                        @" if ( SolicitudIndex == null ) { 'null'; } else { SolicitudIndex.click(); SolicitudIndex.innerText; }" );
                    Wait(3);

                    if ( statusTypeText == "null" )
                    {
                        break; // Termina
                    }
                    // Trace: with request type 1 and year 1, statuses 1, 2 and 3 are searched;
                    // status 4 returns 'null', so the status index returns to 1 and the year index
                    // moves to 2; when a year returns 'null', the request type index moves on and
                    // both inner indices return to 1.
                    do
                    {
                        // Año
                        var yearTypeText = (string)_satWebView.EvalScript (
                            $"var YearIndex = document.getElementById('{Controls.Tramites.YearCombo}').children[0].children[0].children[{_currentYearIndex}];" +
                            @" if ( YearIndex == null ) { 'null'; } else { YearIndex.click(); YearIndex.innerText; }" );
                        Wait(3);

                        if ( yearTypeText == "null" )
                        {
                            break;
                        }
                        ProgressChanged ( "Recuperando trámites.", $"{statusTypeText}-{yearTypeText}" );

                        do {
                            // Estatus solicitud

                            var isSimple = !( _satWebView.GetDOMWindow( ).document.getElementById( "idConsultaDevautisr:mostrarSolicitudIdEdosComps_label" ) is EO.WebBrowser.DOM.Element element );
                            Wait ( 3 );
                            // The same picking script runs against StatusCombo or DivStatusCombo,
                            // depending on which status control the page shows.
                            var simpleStatus = isSimple
                                ? (string)_satWebView.EvalScript (
                                    $"var typeIndex = document.getElementById('{Controls.Tramites.StatusCombo}').children[0].children[0].children[{_currentStatusIndex}];" +
                                    "if (typeIndex == null) { 'null'; } else { typeIndex.click(); typeIndex.innerText; }")
                                : (string)_satWebView.EvalScript (
                                    $"var typeIndex = document.getElementById('{Controls.Tramites.DivStatusCombo}').children[0].children[0].children[{_currentStatusIndex}];" +
                                    "if (typeIndex == null) { 'null'; } else { typeIndex.click(); typeIndex.innerText; }");
                            Wait(3);
                            var statusRequestText = simpleStatus;

                            if ( statusRequestText == "null" )
                            {
                                break; // Termina
                            }
                            ProgressChanged ( "Recuperando trámites.", $"{statusTypeText}-{yearTypeText}-{statusRequestText}" );
                            // The combination is also written to the console, apart from the
                            // progress report.
                            Console.WriteLine ( $"{statusTypeText}-{yearTypeText}-{statusRequestText}" );
                            // Buscar
                            _satWebView.EvalScript ( $"document.getElementById(\"{Controls.Tramites.SearchBtn}\").click();" );
                            Wait(3);

                            GetTramites ( _satWebView , statusTypeText , statusRequestText );

                            _currentStatusIndex++;
                        }
                        while ( true );

                        _currentStatusIndex = 1;
                        _currentYearIndex++;
                    }
                    while (true);

                    _currentRequestTypeIndex++;
                    _currentYearIndex = 1;
                    _currentStatusIndex = 1;
                }

                _satWebView.LoadUrlAndWait ( Links.Tramites.LogOut);
                // The view's thread runner is disposed before the view itself.
                _satWebView.ThreadRunner.Dispose ();
                _satWebView.Dispose ();

                ProgressChanged ( "Tramites" , "Cerrando sesión." );
                PerformLogOut ();
            }
            catch ( Exception ex )
            {
                // Only the message is kept, without a method prefix, unlike the other handlers.
                throw new Exception ( string.Format ( ex.Message ) );
            }
        }

        /// <summary>
        /// Reads the request grid for the current search. When there is no paginator, it parses the
        /// single grid and returns false. Otherwise it takes the page count from the paginator
        /// text, parses each page and clicks next until the last page, then increments
        /// paginationGridFouded and returns true. PerformTramites does not use the result.
        /// </summary>
        private bool GetTramites (EO.WebBrowser.WebView IEView, string TipoSolicitud , string Estatus )
        {
            try
            {

                // A returned 'null' means the paginator element is absent; otherwise the result is
                // the text of paginator child 3, which holds the page count.
                var isMultipage = (string)IEView.EvalScript ( $"var paginationHeader = document.getElementById('{CLS_SATDeclaraciones.Controls.Tramites.GridHeader}'); if ( paginationHeader == null ) {{ 'null'; }} else {{ paginationHeader.children[3].innerText; }}" );
                string documentGrid;

                if ( isMultipage == "null" )
                {
                    // Obtener
                    documentGrid = IEView.GetDOMWindow().document.getElementById( Controls.Tramites.DocumentsGrid ).innerHTML;
                    Wait(3);
                    if (!string.IsNullOrEmpty(documentGrid))
                    {
                        GetTramites(documentGrid, TipoSolicitud, Estatus);
                    }

                    return false;
                }

                // Example: text "(1 of 3)" matches "of 3" and gives pageCount 3; text without "of"
                // followed by digits leaves the group empty, and Convert.ToInt32 throws.
                var pageCount = Convert.ToInt32 ( Regex.Match ( isMultipage , "of\\s(\\d+)" ).Groups [ 1 ].Value );
                var currentPage = 1;

                // From the second paginated grid on, the first child of paginator child 1 is
                // clicked before the first page is read.
                if (paginationGridFouded > 0)
                {
                    IEView.EvalScript($"document.getElementById('{Controls.Tramites.GridHeader}').children[1].children[0].click();");
                    Wait(3);
                }

                do
                {
                    documentGrid = IEView.GetDOMWindow ().document.getElementById ( Controls.Tramites.DocumentsGrid ).innerHTML;
                    
                    if ( !string.IsNullOrEmpty ( documentGrid ) )
                    {
                        GetTramites(documentGrid, TipoSolicitud, Estatus);
                    }

                    // Stops once the page just read equals the page count, so with 3 pages the
                    // grid is read three times and the next control is clicked twice.
                    if ( currentPage == pageCount )
                    {
                        break;
                    }

                    // Nuevo Request
                    IEView.EvalScript($"document.getElementById('{Controls.Tramites.GridHeader}').children[4].children[0].click();");
                    Wait(3);                    
                    currentPage++;
                }
                while (true);

                paginationGridFouded++;
                return true;
            }
            catch ( Exception ex )
            {
                throw new Exception("GetTramites: " + ex.Message);
            }
        }

        /// <summary>
        /// Wraps the grid body HTML in a div so HtmlAgilityPack has one root, then treats each
        /// child of the div as a row and each row's child nodes as cells in a fixed order: control
        /// number, request kind, tax, concept, period, year, date filed, and the amount to refund.
        /// Each row is passed to InsertIfNotExists. Rows for the status "Pagada" may also carry a
        /// payment date and a paid amount.
        /// </summary>
        private void GetTramites(string HTML, string TipoSolicitud, string Estatus)
        {
            try
            {
                var rows = HtmlNode.CreateNode($"<div>{HTML}</div>");
                // A grid showing the no-records text produces no rows at all.
                if (HTML.Contains("No se encontraron registros")) return;

                foreach (HtmlNode columns in rows.ChildNodes)
                {
                    var TramiteDevolucion = new CLS_TramiteDevolucionCompensacion_Info()
                    {
                        NumeroControl = columns?.ChildNodes[0]?.InnerText?.Trim() ?? "",
                        TipoSolicitud = TipoSolicitud,
                        Estatus = Estatus,
                        TipoTramite = columns?.ChildNodes[1]?.InnerText?.Trim() ?? "",
                        Impuesto = columns?.ChildNodes[2]?.InnerText?.Trim() ?? "",
                        Concepto = columns?.ChildNodes[3]?.InnerText?.Trim() ?? "",
                        Periodo = columns?.ChildNodes[4]?.InnerText?.Trim() ?? "",
                        Ejercicio = Convert.ToInt32(columns?.ChildNodes[5]?.InnerText?.Trim() ?? "0"),
                        FechaPresentacion = DateTime.ParseExact(columns?.ChildNodes[6]?.InnerText?.Trim(), "dd-MM-yyyy", CultureInfo.InvariantCulture),
                        MontoDevolver = Convert.ToDouble(columns?.ChildNodes[7]?.ChildNodes[1]?.ChildNodes[0]?.InnerText?.Trim() ?? "0"),
                    };

                    // The status is compared after trimming and ignoring case, so " pagada " also
                    // matches.
                    if(Estatus.Trim().Equals("Pagada", StringComparison.InvariantCultureIgnoreCase))
                    {
                        if(columns?.ChildNodes.Count > 8) TramiteDevolucion.FechaPago = DateTime.ParseExact(columns?.ChildNodes[8]?.InnerText?.Trim(), "dd/MM/yyyy", CultureInfo.InvariantCulture);
                        // The paid amount is parsed with the invariant culture, so "1,234.50"
                        // becomes 1234.5.
                        if(columns?.ChildNodes.Count > 9) TramiteDevolucion.MontoPagado = Convert.ToDouble(columns?.ChildNodes[9]?.ChildNodes[1]?.InnerText?.Trim() ?? "0", CultureInfo.InvariantCulture);
                    }

                    tramiteDevolucionCompensacionBAL.InsertIfNotExists(TramiteDevolucion);
                }

            }
            catch (Exception ex)
            {
                throw new Exception("GetTramites: " + ex.Message);
            }
        }
    }
}
