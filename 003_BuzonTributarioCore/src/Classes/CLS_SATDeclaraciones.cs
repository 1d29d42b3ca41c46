/*
 * Drives a hidden WinForms browser through the SAT portal. It logs in with the Fiel files and
 * stores declarations, acknowledgements, paid declarations, filed obligations or refund requests
 * in the database through the business-layer classes. Start downloads the certificate and key,
 * sets the step to InitialPage and navigates; after that, every completed page load lands in
 * SATWebBrowser_DocumentCompleted, which dispatches on the static CurrentStep. Each step method
 * works on the loaded page, sets the next step and navigates, so setting CurrentStep before each
 * Navigate is what carries the flow forward. The refund-request branch instead runs its whole
 * search loop in an EO WebView through script calls, and any exception in a step sends the browser
 * to logout and reports through ProcessError.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using BuzonTributarioCore.BusinessLayer;
using System.Text.RegularExpressions;
using EO.WebBrowser.DOM;
using BuzonTributarioCore.EntityObjects;
using HtmlAgilityPack;

namespace BuzonTributarioCore.Classes
{
    /// <summary>
    /// Builds on CLS_SatWebBase for the hidden browser, progress and finish reporting.
    /// CurrentProcess must be set before Start, because PerformInitialStep and PerformLoginByFiel
    /// branch on it, and its default of zero matches no Process member.
    /// </summary>
    public class CLS_SATDeclaraciones : CLS_SatWebBase
    {
        /// <summary>
        /// Static, so all instances share one step value. The step names the page the next
        /// DocumentCompleted expects and picks which handler runs there.
        /// </summary>
        public static Steps CurrentStep;

        /// <summary>
        /// Counts refund searches whose result had a paginator. The shown code only increments it,
        /// so once it is above zero every later paginated search first clicks the paginator's
        /// first-page control.
        /// </summary>
        private int paginationGridFouded = 0;
        /// <summary>
        /// Consecutive error pages seen at the login step. Success resets it to zero.
        /// </summary>
        private int loginAttempts = 0;

        private BuzonTributarioCore.BusinessLayer.CLS_TramiteDevolucionCompensacion_BAL tramiteDevolucionCompensacionBAL;

        /// <summary>
        /// Rows scraped by FindDeclarations across every search of the run. PerformDeclaraciones
        /// matches grid links against them by operation number, and entries are only ever added.
        /// </summary>
        List<CLS_Declaracion_Info> declarationsList;
        CLS_Declaracion_BAL declaracionBAL;
        CLS_DeclaracionObligacion_BAL obligacionBAL;

        Process currentProcess;
        /// <summary>
        /// Setting the process also picks the SyncProcess sent to the base class, one mapping per
        /// Process member. A value outside the enum leaves SyncProcess unchanged.
        /// </summary>
        public CLS_SATDeclaraciones.Process CurrentProcess
        {
            get { return currentProcess; }
            set
            {
                currentProcess = value;

                switch (CurrentProcess)
                {
                    case Process.Declaraciones:
                        SyncProcess = CLS_Bitacora_Info.SyncProcessType.DeclaracionProvisional;
                        break;
                    case CLS_SATDeclaraciones.Process.Tramites:
                        SyncProcess = CLS_Bitacora_Info.SyncProcessType.TramiteDevolucion;
                        break;
                    case CLS_SATDeclaraciones.Process.Acuses:
                        SyncProcess = CLS_Bitacora_Info.SyncProcessType.DeclaracionAcuse;
                        break;
                    case Process.Pagadas:
                        SyncProcess = CLS_Bitacora_Info.SyncProcessType.DeclaracionPago;
                        break;
                    case Process.Obligaciones:
                        SyncProcess = CLS_Bitacora_Info.SyncProcessType.DeclaracionObligacion;
                        break;
                }
            }
        }
        /// <summary>
        /// When true, the declaration loop moves Ejercicio up one year after using up the
        /// declaration types, and the obligations loop moves it down one year after using up the
        /// classes. Each loop stops once the year is missing from the page's year dropdown.
        /// </summary>
        public bool IsHistoric { get; set; }

        /// <summary>
        /// Created on the first PerformTramites call from the browser's current Url and reused by
        /// later calls through the null-coalescing assignment.
        /// </summary>
        private EO.WebBrowser.WebView _satWebView;

        /// <summary>
        /// One-based positions in the request type, year and status lists of the refund search.
        /// DocumentCompleted resets all three to 1 before each PerformTramites call.
        /// </summary>
        private int _currentRequestTypeIndex;
        private int _currentYearIndex;
        private int _currentStatusIndex;

        /// <summary>
        /// True at the start so the first SelectOptions picks a declaration type. It is set again
        /// whenever a result grid is used up or comes back empty.
        /// </summary>
        private bool needChangeDeclaration = true;

        /// <summary>
        /// Both start at -1 and are pre-incremented, so the first declaration option and the first
        /// grid link used are index 0.
        /// </summary>
        private int currentDeclarationIndex = -1;
        private int currentDocumentIndex = -1;

        protected override CLS_Bitacora_Info.SyncProcessType SyncProcess { get; set; }
        /// <summary>
        /// Fiscal year compared as text with the year options. For example, 2002 selects the option
        /// whose trimmed text is exactly "2002"; historic runs change it as they go.
        /// </summary>
        public int Ejercicio { get; set; } = 2002;

        public CLS_SATDeclaraciones() : base()
        {
        }
        public CLS_SATDeclaraciones(WebBrowser webBrowser) : base(webBrowser)
        {
        }

        public override void Start(CLS_FielTemporalInfo fielConfig)
        {
            try
            {
                // The list and business-layer objects are rebuilt on each Start, all bound to the
                // ConnectionString in effect at that moment.
                declarationsList = new List<CLS_Declaracion_Info>();
                declaracionBAL = new CLS_Declaracion_BAL(ConnectionString);
                obligacionBAL = new CLS_DeclaracionObligacion_BAL(ConnectionString);
                tramiteDevolucionCompensacionBAL = new CLS_TramiteDevolucionCompensacion_BAL(ConnectionString);

                FielConfig = fielConfig;

                // Nothing is navigated unless DownloadCerKey succeeds; a failure is reported
                // through ProcessError and the steps never begin.
                if (DownloadCerKey(FielConfig))
                {
                    IsFinished = false;
                    // The step is set before the navigation so the first completed load runs
                    // PerformInitialStep.
                    CurrentStep = CLS_SATDeclaraciones.Steps.InitialPage;
                    HideWebBrowser.Navigate("https://ptscdecprov.clouda.sat.gob.mx");

                    // With WaitForFinish the call blocks while the page-driven steps run.
                    // Otherwise Start returns right after the first navigation and the steps
                    // continue on later page loads.
                    if (WaitForFinish)
                    {
                        // A positive TimeOut bounds the wait. If the steps have not finished by
                        // then, the run is reported as a timeout error.
                        if (this.TimeOut > 0)
                        {
                            WaitToComplete(TimeOut);
                            if (!IsFinished) { ProcessError("Tiempo de espera finalizado."); }
                        }
                        else
                        {
                            WaitToComplete();
                        }

                        // Errors reported during the steps reach a blocking caller as an exception
                        // carrying the stored ErrorMessage.
                        if (!string.IsNullOrEmpty(ErrorMessage))
                        {
                            throw new Exception(ErrorMessage);
                        }
                    }
                }
                else
                {
                    ProcessError("No se pudieron descargar correctamente los archivos de la Fiel.");
                }
            }
            catch (Exception ex)
            {
                // Rewraps any failure, keeping only its message.
                throw new Exception(ex.Message);
            }
        }

        private void PerformInitialStep()
        {
            // For the four declaration-portal processes, the login is reached by injecting a
            // script function that sets document.location and invoking it. The navigation
            // therefore happens inside the loaded page rather than through Navigate.
            if (CurrentProcess == Process.Declaraciones || CurrentProcess == Process.Acuses || CurrentProcess == Process.Pagadas || CurrentProcess == Process.Obligaciones)
            {
                HtmlElement scriptElement = HideWebBrowser.Document.CreateElement("script");
                mshtml.IHTMLScriptElement element = (mshtml.IHTMLScriptElement)scriptElement.DomElement;
                element.type = "text/javascript";
                element.text = "function OpenEFirma() {document.location.href='/nidp/app/login?id=fiel&sid=0&option=credential&sid=0'}";
                HideWebBrowser.Document.GetElementsByTagName("head")[0].AppendChild(scriptElement);
                HideWebBrowser.Document.InvokeScript("OpenEFirma");
            }
            else if (CurrentProcess == Process.Tramites)
            {
                // Refund requests use a separate login entry on a different host.
                HideWebBrowser.Navigate("https://login.siat.sat.gob.mx/nidp/idff/sso?id=fiel_Aviso&sid=0");
            }

            // Set for every process, including an unset CurrentProcess that took neither branch,
            // so the next page load runs PerformLoginByFiel.
            CurrentStep = Steps.FielLogin;
        }
        private void PerformLoginByFiel()
        {
            try
            {
                // An error page instead of the login form restarts from the portal entry. The
                // counter allows three restarts: with error pages in a row it goes 0 to 1, 1 to 2
                // and 2 to 3, and the fourth error page sees 3 and throws.
                if (HideWebBrowser.Document.Body.InnerText.Contains("File or directory not found.") ||
                    HideWebBrowser.Document.Body.InnerText.Contains("Can’t reach this page"))
                {
                    if (loginAttempts >= 3)
                    {
                        throw new Exception("No se logro iniciar sesión, el portal del sat no responde.");
                    }

                    loginAttempts++;

                    HideWebBrowser.Navigate("https://ptscdecprov.clouda.sat.gob.mx");
                    CurrentStep = Steps.InitialPage;
                    return;
                }
                else
                {
                    // A successful load clears the count, so a later error gets a fresh budget of
                    // three restarts.
                    loginAttempts = 0;
                }

                ProgressChanged("Iniciando por eFirma.", "");

                // EFirmaLogin runs on the loaded login page before a destination is chosen. If it
                // throws, the message is wrapped with this method's name and DocumentCompleted
                // sends the browser to logout.
                EFirmaLogin();

                // Each branch sets the step before navigating so the destination's
                // DocumentCompleted runs the matching handler. Acuses and Pagadas later route to
                // PerformDeclaraciones, like Declaraciones.
                if (CurrentProcess == Process.Declaraciones)
                {
                    CurrentStep = Steps.OnDeclaraciones;
                    HideWebBrowser.Navigate("https://ptscdecprov.clouda.sat.gob.mx/Paginas/ConsultaDeclaracion.aspx");
                }
                else if (CurrentProcess == Process.Tramites)
                {
                    CurrentStep = Steps.OnTramites;
                    HideWebBrowser.Navigate("https://agaff.siat.sat.gob.mx/app/seg/SessionBroker?url=/PTSC/devoluciones/faces/resources/pages/gestionsol/consultarDevCont.jsf?showMessages=false&parametro=c&idSessionBit=null");
                }
                else if (CurrentProcess == Process.Acuses)
                {
                    CurrentStep = Steps.OnAcuses;
                    HideWebBrowser.Navigate("https://ptscdecprov.clouda.sat.gob.mx/Paginas/ReimpresionAcuse.aspx");
                }
                else if (CurrentProcess == Process.Pagadas)
                {
                    CurrentStep = Steps.OnPagadas;
                    HideWebBrowser.Navigate("https://ptscdecprov.clouda.sat.gob.mx/Paginas/ConsultaDeclaracionesPagadas.aspx");
                }
                else if (CurrentProcess == Process.Obligaciones)
                {
                    CurrentStep = Steps.OnObligaciones;
                    HideWebBrowser.Navigate("https://ptscdecprov.clouda.sat.gob.mx/Paginas/PaginaObligacionesPresentadas.aspx");
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("PerformLoginByFiel: {0}", ex.Message));
            }
        }
        private void PerformDeclaraciones()
        {
            try
            {
                // Being sent to this login address instead of the query page sends the run back
                // through the Fiel login step.
                if (HideWebBrowser.Url.AbsoluteUri.StartsWith("https://loginda.siat.sat.gob.mx/nidp/wsfed/ep?id=ciec&sid=8&option=credential&sid="))
                {
                    HideWebBrowser.Navigate("https://loginda.siat.sat.gob.mx/nidp/app/login?id=fiel&sid=0&option=credential&sid=0");

                    CurrentStep = Steps.FielLogin;
                    return;
                }

                ProgressChanged($"{CurrentProcess.ToString()} {Ejercicio}", "Recuperando declaraciones.");

                // SelectOptions and FindDeclarations return false only after navigating away
                // themselves, so this method just returns and the next page load carries on.
                if (!SelectOptions())
                {
                    return;
                }

                if (!FindDeclarations())
                {
                    return;
                }

                // Walks the grid links by position. The id suffix goes 0, 1, 2 and so on until no
                // element has that id.
                while (true)
                {
                    currentDocumentIndex++;
                    var declarationNextLink = HideWebBrowser.Document.GetElementById($"MainContent_wucConsultasDeclaracion_gvDeclaraciones_lbtnNumOp_{currentDocumentIndex}");
                    // A missing link yields 0 here and is handled just below. Link text that is
                    // not a number throws, and the run ends through the catch.
                    var NoOperation = Convert.ToInt64(declarationNextLink?.InnerText?.Trim() ?? "0");

                    // End of the grid: the flag and index are reset and the current step's page is
                    // reloaded. The handler for that load starts in SelectOptions again and moves
                    // to the next declaration type.
                    if (declarationNextLink == null)
                    {
                        needChangeDeclaration = true;
                        currentDocumentIndex = -1;

                        if (CurrentStep == Steps.OnDeclaraciones) { HideWebBrowser.Navigate("https://ptscdecprov.clouda.sat.gob.mx/Paginas/ConsultaDeclaracion.aspx"); }
                        if (CurrentStep == Steps.OnAcuses) { HideWebBrowser.Navigate("https://ptscdecprov.clouda.sat.gob.mx/Paginas/ReimpresionAcuse.aspx"); }
                        if (CurrentStep == Steps.OnPagadas) { HideWebBrowser.Navigate("https://ptscdecprov.clouda.sat.gob.mx/Paginas/ConsultaDeclaracionesPagadas.aspx"); }
                        return;
                    }

                    // Only rows captured by FindDeclarations are opened. A link whose number is
                    // not in the list is passed over and the loop moves to the next index.
                    if (declarationsList.Exists(Declaration => Declaration.NoOperacion == NoOperation))
                    {
                        ProgressChanged($"{CurrentProcess.ToString()} {Ejercicio}", $"Revisando Operación: {NoOperation}.");

                        // The click opens the detail view; DownloadAndSaveDeclaration then polls
                        // for its PDF frame.
                        declarationNextLink.InvokeMember("Click");

                        CLS_Declaracion_Info declaracionInfo = declarationsList.Find(item => item.NoOperacion == NoOperation);

                        // Find returns the first entry with this operation number, so if a number
                        // was scraped more than once, that earlier entry is the one saved.
                        DownloadAndSaveDeclaration(declaracionInfo);

                        // btnBack returns to the grid so the next link id can be found. If the
                        // button is missing, the null reference ends the run through the catch.
                        HideWebBrowser.Document.GetElementById("btnBack").InvokeMember("Click");
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("PerformDeclaraciones: {0}", ex.Message));
            }
        }
        private void PerformObligaciones()
        {
            try
            {
                // Option 0 of the class dropdown is skipped. The walk starts at 1 and ends when
                // the dropdown or the option at the index is missing.
                int currentClaseDeclaracionIndex = 1;
                while (true)
                {
                    var selectClaseDeclaracion = HideWebBrowser.Document.GetElementById("MainContent_wucDdlClaseDeclaracion");
                    if (selectClaseDeclaracion == null || selectClaseDeclaracion.Children == null || selectClaseDeclaracion.Children.Count <= currentClaseDeclaracionIndex)
                    {
                        break;
                    }

                    var claseDeclaracion = selectClaseDeclaracion.Children[currentClaseDeclaracionIndex];
                    if (claseDeclaracion == null)
                    {
                        break;
                    }

                    // A class whose trimmed text is exactly "Otros Conceptos" is skipped without
                    // being selected.
                    if (claseDeclaracion.InnerText.Trim() == "Otros Conceptos")
                    {
                        currentClaseDeclaracionIndex++;
                        continue;
                    }

                    // Marks the option and fires onchange so the page applies the new class, then
                    // waits before checking the year dropdown.
                    claseDeclaracion.SetAttribute("selected", "selected");
                    selectClaseDeclaracion.InvokeMember("onchange");

                    Wait(3);

                    // When the year is not offered, CheckForCurrentExercise has already navigated
                    // to logout, so the method returns without navigating again.
                    if (!CheckForCurrentExercise())
                    {
                        return;
                    }

                    // Tax types also start at option 1. The inner walk ends when the dropdown or
                    // the option at the index is missing.
                    int currentTaxTypeIndex = 1;

                    while (true)
                    {
                        var selectTaxType = HideWebBrowser.Document.GetElementById("MainContent_DDLImpuesto");
                        if (selectTaxType == null || selectTaxType.Children == null || selectTaxType.Children.Count <= currentTaxTypeIndex)
                        {
                            break;
                        }

                        var taxType = selectTaxType.Children[currentTaxTypeIndex];
                        if (taxType == null)
                        {
                            break;
                        }

                        taxType.SetAttribute("selected", "selected");
                        selectTaxType.InvokeMember("onchange");

                        Wait(3);

                        // ChkTodos is clicked before Consultar, and the results are then read by
                        // ExtractObligaciones. Each click is followed by a wait so the page can
                        // respond before the next element is read.
                        HideWebBrowser.Document.GetElementById("MainContent_ChkTodos").InvokeMember("Click");

                        Wait(1);

                        HideWebBrowser.Document.GetElementById("MainContent_BtnConsultar").InvokeMember("Click");

                        Wait(3);

                        ExtractObligaciones();

                        var backButton = HideWebBrowser.Document.GetElementById("MainContent_BtnAtras");

                        // BtnAtras is clicked only when present; the wait and the move to the next
                        // tax type happen either way.
                        if (backButton != null)
                        {
                            backButton.InvokeMember("Click");
                        }

                        Wait(2);

                        currentTaxTypeIndex++;
                    }

                    currentClaseDeclaracionIndex++;

                }

               
                // Reached after every class. Historic runs step one year back and restart the walk
                // by recursion, which ends when CheckForCurrentExercise finds no matching year and
                // has navigated to logout. Otherwise the run logs out here.
                if (IsHistoric)
                {
                    Ejercicio--;
                    PerformObligaciones();
                }
                else
                {
                    CurrentStep = Steps.LogOut;
                    HideWebBrowser.Navigate("https://loginda.siat.sat.gob.mx/nidp/app/plogout");
                }
            }
            catch (Exception ex)
            {
                throw new Exception("PerformObligaciones: " + ex.Message);
            }
        }

        /// <summary>
        /// Selects the year option whose trimmed text equals Ejercicio; for example, Ejercicio 2020
        /// matches an option reading " 2020 ". When nothing matches it sets LogOut, navigates to
        /// logout and returns false. A missing year dropdown throws and is rewrapped.
        /// </summary>
        private bool CheckForCurrentExercise()
        {
            try
            {
                var selectYearExercise = HideWebBrowser.Document.GetElementById("MainContent_DDLEjercicio");
                bool exerciseFound = false;
                foreach (HtmlElement yearExercise in selectYearExercise.Children)
                {
                    if (yearExercise.InnerText.Trim() == Ejercicio.ToString())
                    {
                        exerciseFound = true;
                        // Only the selected attribute is set; no onchange is fired for the year.
                        yearExercise.SetAttribute("selected", "true");
                        Wait(1);
                        break;
                    }
                }

                if (!exerciseFound)
                {
                    CurrentStep = Steps.LogOut;
                    HideWebBrowser.Navigate("https://loginda.siat.sat.gob.mx/nidp/app/plogout");
                }

                return exerciseFound;
            }
            catch (Exception ex)
            {
                throw new Exception("CheckForCurrentExercise: " + ex.Message);
            }
        }

        private void ExtractObligaciones()
        {
            try
            {
                // Any text in the no-results label means there is nothing to read for this class
                // and tax type.
                var noResultsMessage = HideWebBrowser.Document.GetElementById("MainContent_LblSinResultados")?.InnerText ?? string.Empty;

                if (!string.IsNullOrEmpty(noResultsMessage))
                {
                    return;
                }

                // Concept spans are numbered from 0, and the first missing or empty span ends the
                // walk.
                var ConceptIndex = 0;
                while (true)
                {
                    var conceptSpan = HideWebBrowser.Document.GetElementById($"MainContent_DLDetalleOperaciones_LblObligacionDescripcion_{ConceptIndex}")?.InnerText?.Trim() ?? string.Empty;
                    if (string.IsNullOrEmpty(conceptSpan))
                    {
                        break;
                    }
                    ProgressChanged("Obligaciones", $"Revisando {conceptSpan}");

                    var PeriodsSpanIndex = 0;
                    while (true)
                    {
                        // Both Index placeholders take the concept index, and the period index is
                        // appended. For example, concept 2 and period 0 give
                        // ..._ItemObligacionesPresentadas_2_DLDetalles_2_LblPeriodoDescripcion_0.
                        // The first empty period ends the inner loop.
                        var PeriodSpanText = HideWebBrowser.Document.GetElementById("MainContent_DLDetalleOperaciones_ItemObligacionesPresentadas_Index_DLDetalles_Index_LblPeriodoDescripcion_".Replace("Index", ConceptIndex.ToString()) + $"{PeriodsSpanIndex}")?.InnerText?.Trim() ?? string.Empty;

                        if (string.IsNullOrEmpty(PeriodSpanText))
                        {
                            break;
                        }

                        // The table id follows the same pattern. A missing table reaches
                        // GetObligacionesFromHtmlTable as null and throws there.
                        var TableObligaciones = HideWebBrowser.Document.GetElementById("MainContent_DLDetalleOperaciones_ItemObligacionesPresentadas_Index_DLDetalles_Index_GVDeclaraciones_".Replace("Index", ConceptIndex.ToString()) + $"{PeriodsSpanIndex}");
                        GetObligacionesFromHtmlTable(TableObligaciones, conceptSpan);
                        PeriodsSpanIndex++;
                    }

                    ConceptIndex++;
                }

            }
            catch (Exception ex)
            {
                throw new Exception("ExtractObligatorias: " + ex.Message);
            }

        }
        /// <summary>
        /// Stores one obligation per data row of a period table, keyed by operation number and
        /// concept, and downloads its PDF only for pairs not already stored.
        /// </summary>
        private void GetObligacionesFromHtmlTable(HtmlElement Table, string Concept)
        {
            try
            {
                var rows = Table.GetElementsByTagName("tr");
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

                    // Header rows are recognised by the text of their first cell and skipped.
                    if (row.Children[0]?.InnerText?.Trim() == "No. de Operación")
                    {
                        continue;
                    }

                    // The first cell holds the operation number. Empty or non-numeric text throws,
                    // and the run ends through the callers' catches.
                    var noOperation = Convert.ToInt64(row.Children[0]?.InnerText?.Trim() ?? "0");
                    var obligacionInfo = obligacionBAL.GetEntityObject((long)noOperation,Concept);
                    // Pairs already in the database are left untouched, so scanning the same year
                    // again only adds new rows.
                    if (obligacionInfo == null)
                    {
                        // The file name drops the spaces from the concept; for example, concept
                        // "ISR Personas" with operation 123 gives ISRPersonas_123.pdf.
                        obligacionInfo = new CLS_DeclaracionObligacion_Info
                        {
                            NoOperacion = noOperation,
                            Concepto = Concept,
                            Archivo = $"{Concept.Replace(" ", "")}_{noOperation}.pdf"
                        };
                        // The download link is the first anchor in the operation-number cell.
                        var link = row.Children[0]?.GetElementsByTagName("a")?[0];
                        ProgressChanged("Descargando documento", Concept ?? "");
                        DownloadAndSaveDeclarationDetail(obligacionInfo, link);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("GetObligatoriasFromTable: " + ex.Message);
            }
        }


        /// <summary>
        /// Polls the frameDyP element's src up to 60 times, calling Wait(1) between tries, and
        /// returns the first non-empty value. The value is relative, so callers prefix the Paginas
        /// base. After 60 misses it returns null or empty, which both callers test with
        /// IsNullOrEmpty.
        /// </summary>
        private string GetFrameUrl()
        {
            string frameUrl = string.Empty;
            for (int i = 60; i > 0; i--)
            {
                frameUrl = HideWebBrowser.Document.GetElementById("frameDyP")?.GetAttribute("src");

                if (!string.IsNullOrEmpty(frameUrl))
                {
                    break;
                }

                Wait(1);
            }

            return frameUrl;
        }
        private void DownloadAndSaveDeclaration(CLS_Declaracion_Info declaracionInfo)
        {
            try
            {
                // A stored record replaces the scraped one and keeps only a non-blank scraped
                // LineaCaptura, so the stored Id and fields carry through the rest of the method.
                var declaracionFromDB = declaracionBAL.GetEntityObjectByOperationNumber(declaracionInfo.NoOperacion);
                if (declaracionFromDB != null)
                {
                    declaracionFromDB.LineaCaptura = !string.IsNullOrWhiteSpace(declaracionInfo.LineaCaptura) ? declaracionInfo.LineaCaptura : declaracionFromDB.LineaCaptura;
                    declaracionInfo = declaracionFromDB;
                }

                // The type name follows the step: Declaracion, Acuse or Pago. It names the stored
                // file and tells HasFile and SaveFileDeclaration which file slot is meant.
                var declarationTypeName = (CurrentStep == Steps.OnDeclaraciones) ? "Declaracion" :
                    (CurrentStep == Steps.OnAcuses) ? "Acuse" : (CurrentStep == Steps.OnPagadas) ? "Pago" : "";

                // A record that already has a file of this type is not downloaded again. Only a
                // missing OrigenDeclaracion is filled in and saved.
                if (declaracionInfo.Id > 0 && declaracionBAL.HasFile(declaracionInfo.Id, declarationTypeName))
                {
                    if (declaracionInfo.OrigenDeclaracion == null)
                    {
                        declaracionInfo.OrigenDeclaracion = "Provisional";
                        declaracionBAL.Save(declaracionInfo);
                    }
                    return;
                }

                string frameUrl = string.Empty;
                var pdfFile = string.Empty;
                frameUrl = GetFrameUrl();

                bool needUpdate = false;
                // OnlySearch skips the download, but the record is still saved below without a
                // file.
                if (!string.IsNullOrEmpty(frameUrl) && !this.OnlySearch)
                {
                    frameUrl = "https://ptscdecprov.clouda.sat.gob.mx/Paginas/" + frameUrl;
                    // The PDF is downloaded to a temporary file named after the operation number.
                    // Only an existing file marks the record for a file update.
                    pdfFile = CLS_EOWebView.DownloadFile(frameUrl, declaracionInfo.NoOperacion.ToString());
                    if (File.Exists(pdfFile))
                    {
                        needUpdate = true;

                        if (CurrentStep == Steps.OnDeclaraciones)
                        {
                            declaracionInfo.Declaracion = $"{declarationTypeName}_{declaracionInfo.NoOperacion}.pdf";
                            // Declarations are also converted to JSON from the PDF and kept with
                            // the record.
                            declaracionInfo.DeclaracionJSON = declaracionBAL.DeclarationToJSON(pdfFile);
                        }
                        else if (CurrentStep == Steps.OnAcuses)
                        {
                            declaracionInfo.Acuse = $"{declarationTypeName}_{declaracionInfo.NoOperacion}.pdf";

                            // Acuse PDFs are parsed into obligation detail rows that are saved on
                            // their own and also summed into the declaration's balances.
                            var detaillist = declaracionBAL.AcuseToList(pdfFile);

                            if (detaillist != null && detaillist.Count > 0)
                            {
                                decimal saldoCargo = 0;
                                decimal saldoFavor = 0;

                                foreach (var item in detaillist)
                                {
                                    // Each detail row is tied to this operation. When an
                                    // obligation with the same operation and concept exists, the
                                    // row takes its Id and Archivo, so the saved row carries the
                                    // stored identity and file name.
                                    item.NoOperacion = declaracionInfo.NoOperacion;
                                    
                                    var detailsFromDB = obligacionBAL.GetEntityObject(item.NoOperacion,item.Concepto);
                                    if (detailsFromDB != null)
                                    {
                                        item.Id = detailsFromDB.Id;
                                        item.Archivo = detailsFromDB.Archivo;
                                    }

                                    // Rows with an empty Concepto are not saved but still count
                                    // toward the totals; for example, charges of 100 and 50 give
                                    // SaldoCargo 150.
                                    if (!string.IsNullOrEmpty(item.Concepto))
                                    {
                                        obligacionBAL.Save(item);
                                    }

                                    saldoCargo += item.SaldoCargo;
                                    saldoFavor += item.SaldoFavor;
                                }

                                // The totals replace the record's balances only when the parsed
                                // list has rows.
                                declaracionInfo.SaldoFavor = saldoFavor;
                                declaracionInfo.SaldoCargo = saldoCargo;
                            }
                        }
                        else if (CurrentStep == Steps.OnPagadas)
                        {
                            declaracionInfo.Pago = $"{declarationTypeName}_{declaracionInfo.NoOperacion}.pdf";
                        }
                    }
                }

                // Every path that reaches here saves the record, with or without a file. The
                // returned Id is needed for the file step that follows.
                declaracionInfo.OrigenDeclaracion = "Provisional";

                declaracionInfo.Id = declaracionBAL.Save(declaracionInfo);

                // The file is attached after Save because it is keyed by the record's Id. The
                // temporary PDF is deleted once its bytes are stored.
                if (needUpdate)
                {
                    byte[] file = File.ReadAllBytes(pdfFile);

                    declaracionBAL.SaveFileDeclaration(declaracionInfo.Id, $"{declarationTypeName}_{declaracionInfo.NoOperacion}.pdf", file, declarationTypeName);
                    File.Delete(pdfFile);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("DownloadAndSaveDeclaration: {0}", ex.Message));
            }
        }
        private void DownloadAndSaveDeclarationDetail(CLS_DeclaracionObligacion_Info declaracionDETInfo, HtmlElement Link)
        {
            try
            {

                // The obligation row is saved first because its id keys the file. A non-positive
                // id, a missing link or OnlySearch leaves the row without a file.
                var id = obligacionBAL.Save(declaracionDETInfo);

                if (id > 0 && Link != null && !OnlySearch)
                {
                    // The click opens the PDF view. After a short wait, GetFrameUrl polls for the
                    // frame holding the document.
                    Link.InvokeMember("Click");
                    Wait(1);
                    string frameUrl = GetFrameUrl();

                    if (!string.IsNullOrEmpty(frameUrl))
                    {
                        frameUrl = "https://ptscdecprov.clouda.sat.gob.mx/Paginas/" + frameUrl;
                        // The temporary download is named after Archivo without the .pdf
                        // extension, and the bytes are stored under the "Archivo" file type.
                        var pdfFile = CLS_EOWebView.DownloadFile(frameUrl, declaracionDETInfo.Archivo.Replace(".pdf", ""));

                        if (File.Exists(pdfFile))
                        {
                            byte[] file = File.ReadAllBytes(pdfFile);

                            obligacionBAL.SaveFileDeclaration(id, declaracionDETInfo.Archivo, file, "Archivo");
                            File.Delete(pdfFile);
                        }
                    }

                    // The back button is optional here; when it is missing, the page is left as it
                    // is and the wait still runs.
                    HideWebBrowser.Document.GetElementById("btnBack")?.InvokeMember("Click");
                    Wait(2);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("DownloadAndSaveDeclarationDetail: " + ex.Message);
            }
        }
        private bool SelectOptions()
        {
            try
            {
                // The declaration type changes only after the previous grid was used up or came
                // back empty. Otherwise the same type is kept and only the year is selected again.
                if (needChangeDeclaration)
                {
                    currentDeclarationIndex++;

                    var selectDeclaracion = HideWebBrowser.Document.GetElementById("MainContent_wucConsultasDeclaracion_wucDdlDeclaracion_ddlCatalogo");
                    // Past-the-end check: with 3 options, index 3 gives 3 < 4 and no option is
                    // taken.
                    HtmlElement nextDeclaration = (selectDeclaracion?.Children?.Count ?? 0) < currentDeclarationIndex + 1 ? null : selectDeclaracion.Children[currentDeclarationIndex];
                    if (nextDeclaration == null)
                    {
                        // Historic runs move to the next year and restart from option 0 by
                        // recursion. The year check below ends this once the new year is not
                        // offered.
                        if (IsHistoric)
                        {
                            Ejercicio++;
                            currentDeclarationIndex = -1;
                            return SelectOptions();
                        }

                        ProgressChanged($"{CurrentProcess.ToString()} {Ejercicio}", "Cerrando sesión.");

                        CurrentStep = Steps.LogOut;
                        HideWebBrowser.Navigate("https://loginda.siat.sat.gob.mx/nidp/app/plogout");
                        return false;
                    }

                    ProgressChanged($"{CurrentProcess.ToString()} {Ejercicio}", nextDeclaration.InnerText.Trim());

                    // Selecting the option and firing onchange applies the type in the page. The
                    // flag is then cleared, so later loads keep this type until its grid is used
                    // up.
                    nextDeclaration.SetAttribute("selected", "true");
                    selectDeclaracion.InvokeMember("onchange");

                    Wait(3);
                    needChangeDeclaration = false;
                }


                // A missing year dropdown throws and is rewrapped. The matching year option is
                // marked selected without firing onchange.
                var selectYearDeclaration = HideWebBrowser.Document.GetElementById("MainContent_wucConsultasDeclaracion_wucDdlEjercicioFiscal_ddlCatalogo");
                var thisYearDeclaration = false;

                foreach (HtmlElement yearDeclaration in selectYearDeclaration.Children)
                {
                    if (yearDeclaration.InnerText.Trim() == Ejercicio.ToString())
                    {
                        thisYearDeclaration = true;
                        yearDeclaration.SetAttribute("selected", "true");
                        Wait(3);
                        break;
                    }
                }

                // A year that is not offered for this type ends the whole run with logout, not
                // just this type.
                if (!thisYearDeclaration)
                {
                    ProgressChanged($"{CurrentProcess.ToString()} {Ejercicio}", "Cerrando sesión.");

                    CurrentStep = Steps.LogOut;
                    HideWebBrowser.Navigate("https://loginda.siat.sat.gob.mx/nidp/app/plogout");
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
        /// Clicks search and turns the result grid into CLS_Declaracion_Info entries added to
        /// declarationsList. It returns false only when the result label has text, after setting
        /// needChangeDeclaration and reloading the current step's page.
        /// </summary>
        private bool FindDeclarations()
        {
            HideWebBrowser.Document.GetElementById("MainContent_btnBuscar")?.InvokeMember("Click");

            var tableDeclarations = HideWebBrowser.Document.GetElementById("MainContent_wucConsultasDeclaracion_gvDeclaraciones");
            var noResultsMessage = HideWebBrowser.Document.GetElementById("MainContent_lblResultado")?.InnerText ?? string.Empty;

            // When neither the grid nor the label is present yet, it waits for the grid, with 10
            // passed to WaitForLoad, and reads the grid once more. The label is not read again.
            if (string.IsNullOrEmpty(noResultsMessage) && tableDeclarations == null)
            {
                WaitForLoad("MainContent_wucConsultasDeclaracion_gvDeclaraciones", 10);
                tableDeclarations = HideWebBrowser.Document.GetElementById("MainContent_wucConsultasDeclaracion_gvDeclaraciones");
            }

            if (tableDeclarations != null && string.IsNullOrEmpty(noResultsMessage))
            {
                var rows = tableDeclarations.GetElementsByTagName("tr");
                // Drops the first 15 characters of the user label before trimming. Text shorter
                // than that throws ArgumentOutOfRangeException, which ends the run through
                // PerformDeclaraciones.
                var razonSocial = HideWebBrowser.Document.GetElementById("lblUsuario")?.InnerText?.Substring(15)?.Trim();

                // Cells are read by position: 0 operation number, 1 type, 2 complementary type, 3
                // capture line, 4 filing date in dd/MM/yyyy, 5 period. A date in any other format
                // or a non-numeric operation throws.
                foreach (HtmlElement rowsElement in rows)
                {
                    if (rowsElement.Children[0].InnerText == "No. de Operación")
                    {
                        continue;
                    }

                    declarationsList.Add(new CLS_Declaracion_Info
                    {
                        RFC = FielConfig.RFC,
                        TipoDeclaracion = rowsElement.Children[1]?.InnerText?.Trim(),
                        TipoComplementaria = rowsElement.Children[2]?.InnerText?.Trim(),
                        LineaCaptura = rowsElement.Children[3]?.InnerText?.Trim(),
                        Ejercicio = Ejercicio,
                        Periodo = rowsElement.Children[5]?.InnerText?.Trim(),
                        FechaPresentacion = DateTime.ParseExact(rowsElement.Children[4]?.InnerText?.Trim(), "dd/MM/yyyy", CultureInfo.InvariantCulture),
                        NoOperacion = Convert.ToInt64(rowsElement.Children[0]?.InnerText?.Trim() ?? "0"),
                        RazonSocial = razonSocial
                    });
                }
            }

            if (!string.IsNullOrEmpty(noResultsMessage))
            {
                needChangeDeclaration = true;

                if (CurrentStep == Steps.OnDeclaraciones) { HideWebBrowser.Navigate("https://ptscdecprov.clouda.sat.gob.mx/Paginas/ConsultaDeclaracion.aspx"); }
                else if (CurrentStep == Steps.OnAcuses) { HideWebBrowser.Navigate("https://ptscdecprov.clouda.sat.gob.mx/Paginas/ReimpresionAcuse.aspx"); }
                else if (CurrentStep == Steps.OnPagadas) { HideWebBrowser.Navigate("https://ptscdecprov.clouda.sat.gob.mx/Paginas/ConsultaDeclaracionesPagadas.aspx"); }

                return false;
            }

            // Also true when no grid appeared at all. PerformDeclaraciones then finds no link and
            // moves on to the next type.
            return true;
        }
        /// <summary>
        /// The LogOut step only reports completion. The logout page itself was already requested by
        /// the step that set LogOut, or loaded in the WebView for refund requests.
        /// </summary>
        private void PerformLogOut()
        {
            ProcessFinished();
        }

        protected override void SATWebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            try
            {
                // Loads with no document are ignored, and the step stays as it is for the next
                // load.
                if (HideWebBrowser.Document == null)
                {
                    return;
                }

                // Ignores loads that are not the top page or not fully loaded: a completed frame
                // reports its own Url, whose path differs from the browser's.
                if (HideWebBrowser.ReadyState != WebBrowserReadyState.Complete || e.Url.AbsolutePath != (sender as WebBrowser).Url.AbsolutePath)
                {
                    return;
                }

                // A refund page whose first body child is a NOSCRIPT element is ignored until a
                // later load.
                if (CurrentStep == Steps.OnTramites && HideWebBrowser.Document.Body.Children[0].TagName == "NOSCRIPT")
                {
                    return;
                }

                if (e.Url.AbsoluteUri.StartsWith("res://ieframe.dll/dnserrordiagoff.htm"))
                {
                    throw new Exception("Error interno de IE");
                }
                // For each portal step, landing on this login address means the session was not
                // accepted, and the run ends through the catch.
                if (CurrentStep == Steps.OnDeclaraciones && e.Url.AbsoluteUri.Equals("https://loginda.siat.sat.gob.mx/nidp/wsfed/ep?id=ciec&sid=3&option=credential&sid=3"))
                {
                    throw new Exception("No se logro iniciar sesión en el portal del SAT.");
                }
                // If the step's dropdown is missing, this load is not the query page, so the page
                // is requested again and the handler waits for that load.
                if (CurrentStep == Steps.OnDeclaraciones && HideWebBrowser.Document.GetElementById("MainContent_wucConsultasDeclaracion_wucDdlDeclaracion_ddlCatalogo") == null)
                {
                    HideWebBrowser.Navigate("https://ptscdecprov.clouda.sat.gob.mx/Paginas/ConsultaDeclaracion.aspx");
                    return;
                }

                if (CurrentStep == Steps.OnAcuses && e.Url.AbsoluteUri.Equals("https://loginda.siat.sat.gob.mx/nidp/wsfed/ep?id=ciec&sid=3&option=credential&sid=3"))
                {
                    throw new Exception("No se logro iniciar sesión en el portal del SAT.");
                }
                if (CurrentStep == Steps.OnAcuses && HideWebBrowser.Document.GetElementById("MainContent_wucConsultasDeclaracion_wucDdlDeclaracion_ddlCatalogo") == null)
                {
                    HideWebBrowser.Navigate("https://ptscdecprov.clouda.sat.gob.mx/Paginas/ReimpresionAcuse.aspx");
                    return;
                }


                if (CurrentStep == Steps.OnPagadas && e.Url.AbsoluteUri.Equals("https://loginda.siat.sat.gob.mx/nidp/wsfed/ep?id=ciec&sid=3&option=credential&sid=3"))
                {
                    throw new Exception("No se logro iniciar sesión en el portal del SAT.");
                }
                if (CurrentStep == Steps.OnPagadas && HideWebBrowser.Document.GetElementById("MainContent_wucConsultasDeclaracion_wucDdlDeclaracion_ddlCatalogo") == null)
                {
                    HideWebBrowser.Navigate("https://ptscdecprov.clouda.sat.gob.mx/Paginas/ConsultaDeclaracionesPagadas.aspx");
                    return;
                }

                if (CurrentStep == Steps.OnObligaciones && e.Url.AbsoluteUri.Equals("https://loginda.siat.sat.gob.mx/nidp/wsfed/ep?id=ciec&sid=3&option=credential&sid=3"))
                {
                    throw new Exception("No se logro iniciar sesión en el portal del SAT.");
                }
                // The obligations page is checked for its class dropdown rather than the
                // declaration dropdown used by the other three steps.
                if (CurrentStep == Steps.OnObligaciones && HideWebBrowser.Document.GetElementById("MainContent_wucDdlClaseDeclaracion") == null)
                {
                    HideWebBrowser.Navigate("https://ptscdecprov.clouda.sat.gob.mx/Paginas/PaginaObligacionesPresentadas.aspx");
                    return;
                }

                // A short wait before dispatching gives the loaded page time to settle before its
                // elements are read.
                Wait(1);
                switch (CurrentStep)
                {
                    case Steps.InitialPage:
                        PerformInitialStep();
                        break;
                    case Steps.FielLogin:
                        PerformLoginByFiel();
                        break;
                    case Steps.OnDeclaraciones:
                    case Steps.OnAcuses:
                    case Steps.OnPagadas:
                        PerformDeclaraciones();
                        break;
                    case Steps.OnObligaciones:
                        PerformObligaciones();
                        break;
                    case Steps.OnTramites:
                        // All three refund indices return to 1 on each OnTramites load before
                        // PerformTramites runs.
                        _currentRequestTypeIndex = _currentYearIndex = _currentStatusIndex = 1;
                        PerformTramites();
                        break;
                    case Steps.LogOut:
                        PerformLogOut();
                        break;

                }
            }
            catch (Exception ex)
            {
                // On any failure, the browser is sent to logout unless it is already there, so the
                // logout load then ends the run through PerformLogOut. The error is reported in
                // every case.
                if (CurrentStep != Steps.LogOut)
                {
                    CurrentStep = Steps.LogOut;
                    HideWebBrowser.Navigate("https://loginda.siat.sat.gob.mx/nidp/app/plogout");
                }

                ProcessError(string.Format("SATWebBrowser_DocumentCompleted: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Consulta y guarda la informacion los tramites del contribuyente
        /// </summary>
        private void PerformTramites()
        {
            try
            {
                // Does nothing once the run has finished.
                if (IsFinished) { return; }

                ProgressChanged("Recuperando trámites.", "");

                // The WebView is created from the browser's current Url and the search page is
                // loaded in it, so all refund work happens outside the WinForms browser.
                _satWebView = _satWebView ?? CLS_EOWebView.Create(HideWebBrowser.Url);
                _satWebView.LoadUrlAndWait("https://agaff.siat.sat.gob.mx/app/seg/SessionBroker?url=/PTSC/devoluciones/faces/resources/pages/gestionsol/consultarDevCont.jsf?showMessages=false&parametro=c&idSessionBit=null");

                while (true)
                {
                    // Each script takes the list item at the current index inside the panel,
                    // clicks it and returns its text. It returns the string 'null' when the index
                    // is past the end, and that string is the loop's stop signal.
                    string TipoSolicitud = (string)_satWebView.EvalScript($@"var SolicitudIndex = document.getElementById('{Controls.Tramites.TypeRequestCombo}').children[0].children[0].children[{_currentRequestTypeIndex}];" +
                                                                            " if ( SolicitudIndex == null ) { 'null'; } else { SolicitudIndex.click(); SolicitudIndex.innerText; }");
                    Wait(3);
                    if (TipoSolicitud == "null") break;

                    while (true)
                    {
                        // The local Ejercicio holds the year text and hides the property inside
                        // this loop.
                        string Ejercicio = (string)_satWebView.EvalScript($@"var YearIndex = document.getElementById('{Controls.Tramites.YearCombo}').children[0].children[0].children[{_currentYearIndex}];" +
                                                                            " if ( YearIndex == null ) { 'null'; } else { YearIndex.click(); YearIndex.innerText; }");
                        Wait(3);
                        if (Ejercicio == "null") break;

                        ProgressChanged("Recuperando trámites.", $"{TipoSolicitud}-{Ejercicio}");
                        
                        while (true)
                        {
                            // There are two status lists: when the LabelStatusCombo element is
                            // present the items come from DivStatusCombo, otherwise from
                            // StatusCombo.
                            Element labelEstatus = _satWebView.GetDOMWindow().document.getElementById(Controls.Tramites.LabelStatusCombo);
                            Wait(3);
                            string Estatus = labelEstatus == null ?
                                (string)_satWebView.EvalScript($@"var typeIndex = document.getElementById('{Controls.Tramites.StatusCombo}').children[0].children[0].children[{_currentStatusIndex}];" + "if (typeIndex == null) { 'null'; } else { typeIndex.click(); typeIndex.innerText; }") :
                                (string)_satWebView.EvalScript($@"var typeIndex = document.getElementById('{Controls.Tramites.DivStatusCombo}').children[0].children[0].children[{_currentStatusIndex}];" + "if (typeIndex == null) { 'null'; } else { typeIndex.click(); typeIndex.innerText; }");
                            Wait(3);
                            if (Estatus == "null") break;

                            ProgressChanged("Recuperando trámites.", $"{TipoSolicitud}-{Ejercicio}-{Estatus}");
                            Console.WriteLine($"{TipoSolicitud}-{Ejercicio}-{Estatus}");

                            // Runs the search for the chosen type, year and status, then reads
                            // every result page before moving to the next status.
                            _satWebView.EvalScript($"document.getElementById(\"{Controls.Tramites.SearchBtn}\").click();");
                            Wait(3);
                            
                            GetTramites(_satWebView, TipoSolicitud, Estatus);
                            _currentStatusIndex++;
                        }

                        // Inner indices return to 1 before the outer one advances, so each request
                        // type walks all years and each year walks all statuses. For example, 2
                        // types, 3 years and 2 statuses run 12 searches.
                        _currentStatusIndex = 1;
                        _currentYearIndex++;
                    }
                    _currentRequestTypeIndex++;
                    _currentYearIndex = 1;
                    _currentStatusIndex = 1;
                }

                // After the last request type, the WebView loads the refund logout address, its
                // runner and the view are disposed, and PerformLogOut reports completion.
                _satWebView.LoadUrlAndWait(Links.Tramites.LogOut);
                _satWebView.ThreadRunner.Dispose();
                _satWebView.Dispose();

                ProgressChanged("Tramites", "Cerrando sesión.");
                PerformLogOut();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// Reads every page of the current search result into the database and returns whether a
        /// paginator was present. The caller does not use the result.
        /// </summary>
        private bool GetTramites(EO.WebBrowser.WebView IEView, string TipoSolicitud, string Estatus)
        { 
            try
            {
                // The paginator's fourth child holds the page-count text; the script returns
                // 'null' when there is no paginator.
                string paginationHeaderText = (string)IEView.EvalScript($@"var paginationHeader = document.getElementById('{Controls.Tramites.GridHeader}'); if ( paginationHeader == null ) {{ 'null'; }} else {{ paginationHeader.children[3].innerText; }}");

                // Without a paginator the grid is read once as a single page.
                if (paginationHeaderText == "null")
                {
                    string html = IEView.GetDOMWindow().document.getElementById(Controls.Tramites.DocumentsGrid).innerHTML;
                    Wait(3);
                    if (!string.IsNullOrEmpty(html))
                    {
                        GetTramites(html, TipoSolicitud, Estatus);
                    }
                    return false;
                }

                // The page count is the number after "of ", so "(1 of 4)" gives 4. Text without
                // that pattern leaves an empty group, and Convert.ToInt32 throws.
                int paginationNumbers = Convert.ToInt32(Regex.Match(paginationHeaderText, @"of\s(\d+)").Groups[1].Value);

                int currentIndex = 1;

                // From the second paginated search on, the button in the paginator's second child
                // is clicked before reading, since the loop below counts pages from 1.
                if (paginationGridFouded > 0)
                {
                    IEView.EvalScript($"document.getElementById('{Controls.Tramites.GridHeader}').children[1].children[0].click();");
                    Wait(3);
                }

                // Reads the current page, then clicks the paginator's fifth-child button until the
                // count is reached. For example, a count of 3 gives read, next, read, next, read,
                // stop.
                while (true)
                {
                    string html = IEView.GetDOMWindow().document.getElementById(Controls.Tramites.DocumentsGrid).innerHTML;

                    if (!string.IsNullOrEmpty(html))
                    {
                        GetTramites(html, TipoSolicitud, Estatus);
                    }

                    if (currentIndex == paginationNumbers) { break; }

                    IEView.EvalScript($"document.getElementById('{Controls.Tramites.GridHeader}').children[4].children[0].click();");
                    Wait(3);
                    currentIndex++;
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
        /// Parses the rows of one grid page and inserts each refund request unless it already
        /// exists.
        /// </summary>
        private void GetTramites(string HTML, string TipoSolicitud, string Estatus)
        {
            try
            {
                // The row fragment is wrapped in a div so it parses as one node whose children are
                // the rows.
                var tableDocument = HtmlNode.CreateNode("<div>" + HTML + "</div>");

                // The no-records text means the page holds no rows, so nothing is parsed or
                // inserted.
                if (HTML.Contains("No se encontraron registros"))
                {
                    return;
                }

                foreach (var row in tableDocument.ChildNodes)
                {
                    // Cells are read by position, 0 to 7. The filing date uses dd-MM-yyyy with
                    // dashes and throws on any other format. MontoDevolver comes from a nested
                    // node and is converted with the current culture.
                    var tramiteInfo = new CLS_TramiteDevolucionCompensacion_Info
                    {
                        NumeroControl = row?.ChildNodes[0]?.InnerText?.Trim() ?? "",
                        TipoSolicitud = TipoSolicitud,
                        Estatus = Estatus,
                        TipoTramite = row?.ChildNodes[1]?.InnerText?.Trim() ?? "",
                        Impuesto = row?.ChildNodes[2]?.InnerText?.Trim() ?? "",
                        Concepto = row?.ChildNodes[3]?.InnerText?.Trim() ?? "",
                        Periodo = row?.ChildNodes[4]?.InnerText?.Trim() ?? "",
                        Ejercicio = Convert.ToInt32(row?.ChildNodes[5]?.InnerText?.Trim() ?? "0"),
                        FechaPresentacion = DateTime.ParseExact(row?.ChildNodes[6]?.InnerText?.Trim(), "dd-MM-yyyy", CultureInfo.InvariantCulture),
                        MontoDevolver = Convert.ToDouble(row?.ChildNodes[7]?.ChildNodes[1]?.ChildNodes[0]?.InnerText?.Trim() ?? "0"),
                    };

                    // The extra payment cells are read only for a status equal to Pagada, ignoring
                    // case and padding. Each is read only if the row has that many cells; the
                    // payment date uses slashes and the amount uses the invariant culture.
                    if (Estatus.Trim().Equals("Pagada", StringComparison.InvariantCultureIgnoreCase)) {
                        if (row?.ChildNodes.Count > 8)
                        {
                            tramiteInfo.FechaPago = DateTime.ParseExact(row?.ChildNodes[8]?.InnerText?.Trim(), "dd/MM/yyyy", CultureInfo.InvariantCulture);
                        }

                        if (row?.ChildNodes.Count > 9)
                        {
                            tramiteInfo.MontoPagado = Convert.ToDouble(row?.ChildNodes[9]?.ChildNodes[1]?.InnerText?.Trim() ?? "0", CultureInfo.InvariantCulture);
                        }
                    }


                    // Inserts only when the request is not already stored, so repeated searches do
                    // not duplicate rows.
                    tramiteDevolucionCompensacionBAL.InsertIfNotExists(tramiteInfo);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("GetTramites: " + ex.Message);
            }
        }

        /// <summary>
        /// Element ids of the portal pages, grouped by process as named constants.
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
                public const string DeclaracionLinkPrefix = "MainContent_wucConsultasDeclaracion_gvDeclaraciones_lbtnNumOp_";
                public const string PDFFrame = "frameDyP";
                public const string RazonSocialLbl = "lblUsuario";
            }
            public struct Obligatorias
            {
                public const string DeclarationTypeCombo = "MainContent_wucDdlClaseDeclaracion";
                public const string TaxesTypeCombo = "MainContent_DDLImpuesto";
                public const string CheckAllCheck = "MainContent_ChkTodos";
                public const string YearDeclarationCombo = "MainContent_DDLEjercicio";
                public const string SpanConcept = "MainContent_DLDetalleOperaciones_LblObligacionDescripcion_";
                public const string SpanPeriod = "MainContent_DLDetalleOperaciones_ItemObligacionesPresentadas_Index_DLDetalles_Index_LblPeriodoDescripcion_";
                public const string TableDeclarations = "MainContent_DLDetalleOperaciones_ItemObligacionesPresentadas_Index_DLDetalles_Index_GVDeclaraciones_";
                public const string SearchButton = "MainContent_BtnConsultar";
                public const string BackButton = "MainContent_BtnAtras";
                public const string SpanResult = "MainContent_LblSinResultados";
                public const string TableConcepts = "MainContent_GVConceptos";
            }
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
        /// Portal addresses grouped by process, including the separate login and logout addresses
        /// used for refund requests.
        /// </summary>
        private struct Links
        {
            public struct Acuses
            {
                public const string AcusePage = "https://ptscdecprov.clouda.sat.gob.mx/Paginas/ReimpresionAcuse.aspx";
            }
            public struct Declaraciones
            {
                public const string DeclarationMainPage = "https://ptscdecprov.clouda.sat.gob.mx";
                public const string LoginCiecPage = "https://loginda.siat.sat.gob.mx/nidp/wsfed/ep?id=ciec&sid=0&option=credential&sid=0";
                public const string LoginFielPage = "https://loginda.siat.sat.gob.mx/nidp/app/login?id=fiel&sid=0&option=credential&sid=0";
                public const string ConsultaDeclaracionPage = "https://ptscdecprov.clouda.sat.gob.mx/Paginas/ConsultaDeclaracion.aspx";
                public const string DeclarationPagesBaseUrl = "https://ptscdecprov.clouda.sat.gob.mx/Paginas/";
                public const string LogOut = "https://loginda.siat.sat.gob.mx/nidp/app/plogout";
            }
            public struct Obligatorias
            {
                public const string ObligatoriaPage = "https://ptscdecprov.clouda.sat.gob.mx/Paginas/PaginaObligacionesPresentadas.aspx";
            }
            public struct Pagadas
            {
                public const string PagadaPage = "https://ptscdecprov.clouda.sat.gob.mx/Paginas/ConsultaDeclaracionesPagadas.aspx";
            }
            public struct Tramites
            {
                public const string LoginFielPage = "https://login.siat.sat.gob.mx/nidp/idff/sso?id=fiel_Aviso&sid=0";
                public const string ConsultaTramitesPage = "https://agaff.siat.sat.gob.mx/app/seg/SessionBroker?url=/PTSC/devoluciones/faces/resources/pages/gestionsol/consultarDevCont.jsf?showMessages=false&parametro=c&idSessionBit=null";
                public const string LogOut = "https://login.siat.sat.gob.mx/nidp/app/plogout";
            }
        }
        /// <summary>
        /// Values start at 1, so an unset CurrentProcess, which is 0, matches none of them and the
        /// CurrentProcess setter leaves SyncProcess unchanged.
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
        /// DocumentCompleted dispatches on these steps. InitialPage is 0, so it is also the value
        /// of the static CurrentStep before any Start sets it.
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
    }
}
