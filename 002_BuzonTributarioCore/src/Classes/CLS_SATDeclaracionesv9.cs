/*
 * Automates a hidden WinForms browser through the SAT tax portal. It logs in with the taxpayer's
 * e-signature files, then walks the portal's search forms for provisional declarations,
 * acknowledgments, paid declarations, obligations or refund procedures, and stores the rows and
 * PDFs it finds through the business-layer objects. Start prepares those objects and navigates to
 * the first page. After that, every completed page load runs SATWebBrowser_DocumentCompleted,
 * which dispatches on the shared CurrentStep to one Perform method; that method acts on the loaded
 * page, sets the next step and navigates, so the work advances one page load at a time. The
 * procedures flow instead drives a separate EO WebView synchronously through nested loops. A run
 * ends when PerformLogOut calls ProcessFinished; on errors the handler navigates to logout and
 * records the message through ProcessError.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using BuzonTributarioCore.Classes;
using BuzonTributarioCore.BusinessLayer;
using BuzonTributarioCore.EntityObjects;
using EO.Base;
using EO.WebBrowser;
using HtmlAgilityPack;
using mshtml;
using static BuzonTributarioCore.EntityObjects.CLS_Bitacora_Info;

namespace BuzonTributarioCore.Classes
{
    /// <summary>
    /// Step-driven scraper built on CLS_SatWebBase: which pages it visits depends on
    /// CurrentProcess, and what it does on each page load depends on CurrentStep.
    /// </summary>
    public class CLS_SATDeclaracionesv9 : CLS_SatWebBase
    {
        //Contiene el proceso actual
        private CLS_SATDeclaracionesv9.Process currentProcess;
        //Obtiene o establece el proceso actual y su tipo de sincronización
        public CLS_SATDeclaracionesv9.Process CurrentProcess
        {
            // The getter returns the field; the setter assigns the field first, so the switch
            // below reads the new value through this property.
            get => currentProcess;
            // Setting the process also selects the SyncProcess value kept by the base class, for
            // example Pagadas gives DeclaracionPago. Each of the five Process values has its own
            // case.
            set
            {
                currentProcess = value;

                switch (CurrentProcess)
                {
                    case CLS_SATDeclaracionesv9.Process.Declaraciones:
                        SyncProcess = SyncProcessType.DeclaracionProvisional;
                        break;
                    case CLS_SATDeclaracionesv9.Process.Tramites:
                        SyncProcess = SyncProcessType.TramiteDevolucion;
                        break;
                    case CLS_SATDeclaracionesv9.Process.Acuses:
                        SyncProcess = SyncProcessType.DeclaracionAcuse;
                        break;
                    case CLS_SATDeclaracionesv9.Process.Pagadas:
                        SyncProcess = SyncProcessType.DeclaracionPago;
                        break;
                    case CLS_SATDeclaracionesv9.Process.Obligaciones:
                        SyncProcess = SyncProcessType.DeclaracionObligacion;
                        break;
                }
            }
        }

        /// <summary>
        /// EO WebView used only by the procedures flow. PerformTramites creates it from the hidden
        /// browser's current URL the first time, reuses it on later calls, and disposes it when
        /// that flow ends.
        /// </summary>
        private EO.WebBrowser.WebView _satWebView;
        /// <summary>
        /// These three indexes pick the option in the procedures page's request type, year and
        /// status lists. They start at 1, are set back to 1 each time OnTramites is dispatched, and
        /// are advanced by the nested loops in PerformTramites.
        /// </summary>
        private int _currentRequestTypeIndex;
        private int _currentYearIndex;
        private int _currentStatusIndex;

        /// <summary>
        /// Counts the paginated result grids GetTramites has walked. Once it is above zero, every
        /// later paginated grid starts with a click on the paginator header's second child before
        /// page 1 is read.
        /// </summary>
        private int paginationGridFouded = 0;

        /*Periodo de declaración del ejercicio, por default 2002*/
        public int Ejercicio { get; set; } = 2002;
        /// <summary>
        /// When true, the next SelectOptions call moves to the next declaration type. It becomes
        /// false once a type is selected, and true again after that type's results are processed or
        /// the search returns a message.
        /// </summary>
        private bool needChangeDeclaration = true;
        /// <summary>
        /// Zero-based position of the selected option in the declaration type combo. It starts at
        /// -1, so the first increment selects option 0.
        /// </summary>
        private int currentDeclarationIndex = -1;
        private int currentDocumentIndex = -1;

        /*Almacena el estado del paso en el que se encuentra el objeto*/
        public static CLS_SATDeclaracionesv9.Steps CurrentStep;
        //Contiene la cuenta de reintentos del proceso de iniciar sesión
        private int loginAttempts = 0;

        /*Obtiene o establece si el scrapper es para declaraciones historicas*/
        public bool IsHistoric { get; set; }

        /// <summary>
        /// Contiene el modelo de la clase para interactuar con los datos de trámite de devolución/compensación
        /// </summary>
        private BuzonTributarioCore.BusinessLayer.CLS_TramiteDevolucionCompensacion_BAL tramiteDevolucionCompensacionBAL;
        //Contiene la lista con los datos de las declaraciones recuperadas del SAT.
        private List<BuzonTributarioCore.EntityObjects.CLS_Declaracion_Info> declarationsList;
        //Objeto de negocio para interactuar con la información de las declaraciones
        private BuzonTributarioCore.BusinessLayer.CLS_Declaracion_BAL declaracionBAL;

        //Objeto de negocio para interactuar con la información de las obligaciones
        private BuzonTributarioCore.BusinessLayer.CLS_DeclaracionObligacion_BAL obligacionBAL;

        /// <summary>
        /// In the shown code this is set only through the CurrentProcess setter.
        /// </summary>
        protected override CLS_Bitacora_Info.SyncProcessType SyncProcess  { get; set; }

        /// <summary>
        /// Builds the scraper without passing a browser to the base constructor; the other
        /// constructor hands the given WinForms browser to the base.
        /// </summary>
        public CLS_SATDeclaracionesv9()
        {
        }

        public CLS_SATDeclaracionesv9(WebBrowser webBrowser) : base(webBrowser)
        {
        }

        /// <summary>
        /// Inicializa la clase y arranca el proceso
        /// </summary>
        /// <param name="fielConfig"></param>
        public override void Start(BuzonTributarioCore.EntityObjects.CLS_FielTemporalInfo fielConfig)
        {
            try
            {
                // A run gets a new result list and new business objects, each built with the base
                // class connection string. The list is filled by FindDeclarations and read by
                // PerformDeclaraciones across several page loads.
                declarationsList = new List<BuzonTributarioCore.EntityObjects.CLS_Declaracion_Info>();
                declaracionBAL = new BuzonTributarioCore.BusinessLayer.CLS_Declaracion_BAL(ConnectionString);
                obligacionBAL = new BuzonTributarioCore.BusinessLayer.CLS_DeclaracionObligacion_BAL(ConnectionString);
                tramiteDevolucionCompensacionBAL = new BuzonTributarioCore.BusinessLayer.CLS_TramiteDevolucionCompensacion_BAL(ConnectionString);
                FielConfig = fielConfig;
                // Work only starts when the e-signature files were fetched; otherwise the failure
                // is recorded through ProcessError and nothing is navigated.
                if (DownloadCerKey(FielConfig))
                {
                    //Recuperamos los certificados en un directorio temporal.
                    IsFinished = false;

                    // CurrentStep has to be InitialPage before the navigation, because the first
                    // DocumentCompleted event dispatches on it to PerformInitialStep.
                    CurrentStep = CLS_SATDeclaracionesv9.Steps.InitialPage;

                    // Navigate returns at once; everything else happens in the DocumentCompleted
                    // handler as pages load.
                    HideWebBrowser.Navigate("https://pstcdypisr.clouda.sat.gob.mx");

                    // With WaitForFinish set, Start blocks until the run ends. A positive TimeOut
                    // bounds the wait, and a run still unfinished after it is recorded as a
                    // timeout error; with TimeOut of zero or less it waits without limit.
                    if (WaitForFinish)
                    {
                        if (this.TimeOut > 0)
                        {
                            WaitToComplete(this.TimeOut);
                            if (!IsFinished)
                            {
                                this.ProcessError("Tiempo de espera finalizado.");
                            }
                        }
                        else
                        {
                            WaitToComplete();
                        }

                        // Any message recorded by ProcessError during the run, the timeout
                        // included, reaches the caller as an exception.
                        if (!string.IsNullOrEmpty(this.ErrorMessage))
                        {
                            throw new Exception(this.ErrorMessage);
                        }
                    }
                }
                else
                {
                    this.ProcessError("No se pudieron descargar correctamente los archivos de la Fiel.");
                }
            }
            catch (Exception ex)
            {
                // The caller receives a new exception that carries only the original message text.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Ejecuta el paso inicial del explorador, habilita el script javascript para ir a la página de Login por eFirma.
        /// </summary>
        private void PerformInitialStep()
        {
            // The four processes that use the declarations portal start from its landing page,
            // where a script is injected to move the browser to the e-signature login.
            if (CurrentProcess == CLS_SATDeclaracionesv9.Process.Declaraciones ||
                CurrentProcess == CLS_SATDeclaracionesv9.Process.Acuses ||
                CurrentProcess == CLS_SATDeclaracionesv9.Process.Pagadas ||
                CurrentProcess == CLS_SATDeclaracionesv9.Process.Obligaciones)
            {
                //Instanciamos un elemento tipo script
                HtmlElement element = HideWebBrowser.Document.CreateElement("script");
                // The DOM element is cast to the mshtml script interface because HtmlElement does
                // not expose a script's type and text.
                IHTMLScriptElement script = (IHTMLScriptElement)element.DomElement;
                script.type = "text/javascript";

                //Creamos la función para forzar logeo por eFirma.
                script.text = "function OpenEFirma() {document.location.href='/nidp/app/login?id=fiel&sid=0&option=credential&sid=0'}";

                // Appending the script to the first head element defines OpenEFirma in the page,
                // which lets InvokeScript call it by name. The page must have a head element at
                // this point.
                HtmlElement head = HideWebBrowser.Document.GetElementsByTagName("head")[0];
                head.AppendChild(element);

                //Invocamos la ejecución del Script.
                HideWebBrowser.Document.InvokeScript("OpenEFirma");
            }
            else if(CurrentProcess == CLS_SATDeclaracionesv9.Process.Tramites)
            {
                // Procedures use a different login, so this branch navigates straight to that
                // e-signature login page instead of injecting a script.
                HideWebBrowser.Navigate("https://login.siat.sat.gob.mx/nidp/idff/sso?id=fiel_Aviso&sid=0");
            }

            // Both branches move to FielLogin, so the next page load runs PerformLoginByFiel.
            CurrentStep = CLS_SATDeclaracionesv9.Steps.FielLogin;
        }

        /// <summary>
        /// Realiza el proceso de logeo por eFirma
        /// </summary>
        private void PerformLoginByFiel()
        {
            try
            {
                //Si no pudo ingresar a la página de logeo por efirma
                if (HideWebBrowser.Document.Body.InnerText.Contains("File or directory not found.")
                    || HideWebBrowser.Document.Body.InnerText.Contains("Can’t reach this page"))
                {
                    // Gives up to three retries. With loginAttempts at 0, 1 and 2 the counter is
                    // raised and the run restarts from the landing page; the fourth failed load
                    // finds it at 3 and throws, which the DocumentCompleted handler turns into a
                    // logout plus ProcessError.
                    if (loginAttempts < 3)
                    {
                        this.loginAttempts++;
                        HideWebBrowser.Navigate("https://pstcdypisr.clouda.sat.gob.mx");
                        CurrentStep = CLS_SATDeclaracionesv9.Steps.InitialPage;
                        return;
                    }
                    else
                    {
                        throw new Exception("No se logro iniciar sesión, el portal del sat no responde.");
                    }                    
                }
                else //en caso de que haya entrado a la página de logeo, entonces reinicio el numero de intentos
                {
                    // Reaching the login page resets the counter, so a later failure gets three
                    // fresh retries.
                    loginAttempts = 0;
                    this.ProgressChanged("Iniciando por eFirma.", "");
                    // EFirmaLogin belongs to the base class. The step chosen after it decides what
                    // the next page load does; only Tramites navigates here, the other processes
                    // act on whichever page loads next.
                    EFirmaLogin();
                    if (this.CurrentProcess == CLS_SATDeclaracionesv9.Process.Declaraciones)
                    {
                        CurrentStep = CLS_SATDeclaracionesv9.Steps.OnDeclaraciones;
                    }
                    else if (this.CurrentProcess == CLS_SATDeclaracionesv9.Process.Tramites)
                    {
                        CurrentStep = CLS_SATDeclaracionesv9.Steps.OnTramites;
                        HideWebBrowser.Navigate(Links.Tramites.ConsultaTramitesPage);
                    }
                    else if (this.CurrentProcess == CLS_SATDeclaracionesv9.Process.Acuses)
                    {
                        CurrentStep = CLS_SATDeclaracionesv9.Steps.OnAcuses;
                    }
                    else if (this.CurrentProcess == CLS_SATDeclaracionesv9.Process.Pagadas)
                    {
                        CurrentStep = CLS_SATDeclaracionesv9.Steps.OnPagadas;
                    }
                    else if (this.CurrentProcess == Process.Obligaciones)
                    {
                        CurrentStep = Steps.OnObligaciones;
                    }
                }                
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("PerformLoginByFiel: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Realiza el proceso en la página de declaraciones.
        /// </summary>
        private void PerformDeclaraciones()
        {
            try
            {
                // When the browser has ended up on the credential login page this prefix matches,
                // it is sent back to the e-signature login and the step returns to FielLogin, so
                // the login is repeated before any search.
                if (HideWebBrowser.Url.AbsoluteUri.StartsWith("https://loginda.siat.sat.gob.mx/nidp/wsfed/ep?id=ciec&sid=8&option=credential&sid="))
                {
                    this.HideWebBrowser.Navigate(Links.Declaraciones.LoginFielPage);
                    CurrentStep = Steps.FielLogin;
                    return;
                }
                // Progress shows the process and year, for example "Pagadas 2019".
                ProgressChanged(String.Format("{0} {1}", CurrentProcess.ToString(), this.Ejercicio), "Recuperando declaraciones.");
                // A false result means SelectOptions has already navigated to logout, so nothing
                // more is done on this page.
                if (SelectOptions() == false)
                {
                    return;
                }

                // A false result means the search returned a message instead of rows;
                // FindDeclarations has already flagged the next type and navigated back to the
                // query page.
                if (FindDeclarations() == false)
                {
                    return;
                }

                // Every collected row is looked up, downloaded where needed and saved.
                foreach(CLS_Declaracion_Info declaracionInfo in declarationsList)
                    this.DownloadAndSaveDeclaration(declaracionInfo);

                // Reloading the current step's query page makes the next DocumentCompleted come
                // back to this method, where SelectOptions moves to the next declaration type
                // because of the flag set below.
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
                needChangeDeclaration = true;
                currentDocumentIndex = -1;
            }
            catch(Exception ex)
            {
                throw new Exception(String.Format("PerformDeclaraciones: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Walks the declaration type combo of the obligations page by index, skipping "Otros
        /// Conceptos". For each type it selects the year, lists the concepts and, for each concept
        /// checkbox, checks it, runs the query, extracts the result table and unchecks it.
        /// Afterwards historic mode moves one year back and reloads the page; otherwise the run
        /// logs out.
        /// </summary>
        private void PerformObligaciones()
        {
            try
            {
                int currentIndex = 0;
                // The loop ends when the index passes the last option, when the option is null, or
                // when the year is not offered.
                while(true)
                {
                    HtmlElement declarationTypeCombo = HideWebBrowser.Document.GetElementById(Controls.Obligatorias.DeclarationTypeCombo);

                    if (declarationTypeCombo != null && declarationTypeCombo.Children != null && declarationTypeCombo.Children.Count > currentIndex)
                    {
                        HtmlElement ele = declarationTypeCombo.Children[currentIndex];

                        if (ele == null)
                            break;

                        // "Otros Conceptos" is skipped by advancing the index without selecting
                        // it.
                        if (ele.InnerText.Trim() == "Otros Conceptos")
                        {
                            currentIndex++;                          
                        }                            
                        else
                        {
                            // Setting the selected attribute and then firing onchange lets the
                            // page's own handler react as if the user had chosen the option.
                            ele.SetAttribute("selected", "selected");
                            declarationTypeCombo.InvokeMember("onchange");

                            // A false result means the year is missing and logout has already
                            // started, so the loop stops at once.
                            if (!CheckForCurrentExercise())
                                break;

                            // After the concept search, a fixed one-second wait is allowed for the
                            // concept list to fill before it is read.
                            HideWebBrowser.Document.GetElementById(Controls.Obligatorias.BtnSearchConcepts)?.InvokeMember("Click");
                            Wait(1);
                            HtmlElement checkConceptContainer = HideWebBrowser.Document.GetElementById(Controls.Obligatorias.ContainerCheckConcepts);

                            // A type with no concepts just moves on to the next type.
                            if (!(checkConceptContainer.Children.Count > 0))
                            {
                                currentIndex++;
                                continue;
                            }
                            HtmlElementCollection inputs = checkConceptContainer.GetElementsByTagName("input");
                            HtmlElementCollection labels = checkConceptContainer.GetElementsByTagName("label");

                            // Checkboxes and labels are paired by position, so label i names
                            // checkbox i. Each checkbox is clicked on before the query and off
                            // after it, so every query covers a single concept.
                            for (int i = 0; i < inputs.Count; i++)
                            {                               
                                inputs[i].InvokeMember("Click");
                                Wait(1);
                                // The query runs for the one checked concept, with a two-second
                                // wait before the result table is read.
                                HideWebBrowser.Document.GetElementById("btnDeclaraConcepto").InvokeMember("Click");
                                Wait(2);
                                ExtractObligaciones(labels[i].InnerText);
                                inputs[i].InvokeMember("Click");
                                Wait(1);
                            }
                            currentIndex++;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                // In historic mode CheckForCurrentExercise is called again. If the year is still
                // offered, Ejercicio drops by one, for example from 2021 to 2020, and the page
                // reloads at OnObligaciones to repeat this loop for the earlier year. If it is not
                // offered, the check itself starts the logout.
                if (IsHistoric && CheckForCurrentExercise())
                {
                    Ejercicio--;
                    CurrentStep = Steps.OnObligaciones;
                    HideWebBrowser.Navigate(Links.Obligatorias.ObligatoriaPage);
                }
                else if (!IsHistoric)
                {
                    // Outside historic mode a single pass over the current year is done, then the
                    // run logs out.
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
        /// Selects the option whose trimmed text equals Ejercicio, for example "2020", by setting
        /// only its selected attribute. When no option matches, it sets the LogOut step, navigates
        /// to logout and returns false, so callers only need to stop.
        /// </summary>
        private bool CheckForCurrentExercise()
        {
            try
            {
                HtmlElement yearCombo = HideWebBrowser.Document.GetElementById(Controls.Obligatorias.YearDeclarationCombo);

                bool isSelected = false;

                foreach (HtmlElement ele in yearCombo.Children)
                {
                    if (ele.InnerText.Trim() == Ejercicio.ToString())
                    {
                        isSelected = true;
                        ele.SetAttribute("selected", "true");
                        Wait(1);
                        break;
                    }
                }
                if (!isSelected)
                {
                    CurrentStep = Steps.LogOut;
                    HideWebBrowser.Navigate(Links.Declaraciones.LogOut);
                }                    
                return isSelected;
            }
            catch (Exception ex)
            {
                throw new Exception("CheckForCurrentExercise: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns without work for an empty concept name or when the no-results label has text.
        /// Otherwise it reads the result table and hands its rows to GetObligacionesFromHtmlTable
        /// under the concept name.
        /// </summary>
        private void ExtractObligaciones(string concept)
        {
            try
            {
                if (string.IsNullOrEmpty(concept))
                    return;
                
                // A missing no-results label counts as empty text, meaning results are expected.
                string result = HideWebBrowser.Document.GetElementById("MainContent_LblSinResultados")?.InnerText ?? string.Empty;

                if (!string.IsNullOrEmpty(result))
                {
                    return; 
                }                   
                else
                {
                    HtmlElement tableResult = HideWebBrowser.Document.GetElementById("tableResult");
                    ProgressChanged("Obligaciones", "Revisando " + concept);
                    HtmlElement tableConcepts = HideWebBrowser.Document.GetElementById(Controls.Obligatorias.TableDeclarations);

                    // Without the result table there is nothing to record for this concept.
                    if (tableConcepts == null)
                        return;

                    this.GetObligacionesFromHtmlTable(tableConcepts, concept);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("ExtractObligatorias: " + ex.Message);
            }
        }

        private void GetObligacionesFromHtmlTable(HtmlElement Table, string Concept)
        {
            try
            {
                // Column 1 of each row holds the operation number; the header row is recognised by
                // that column's text.
                HtmlElementCollection rows = Table.GetElementsByTagName("tr");

                if (rows == null || rows.Count == 0)
                    return;

                foreach (HtmlElement ele in rows)
                {
                    // Rows without cells are skipped before any column is read.
                    if(ele.Children == null || ele.Children.Count == 0)
                    {
                        continue;
                    }                      

                    if (ele.Children[1]?.InnerText?.Trim() == "No. de Operación")
                    {
                        continue;
                    }                        

                    // Convert.ToInt64 throws on text that is not a number, which ends the whole
                    // table with a wrapped exception.
                    long numeroOperacion = Convert.ToInt64(ele.Children[1]?.InnerText?.Trim() ?? "0");

                    // An obligation already stored for the same operation number and concept is
                    // skipped, so a repeated run only downloads new ones.
                    CLS_DeclaracionObligacion_Info obligacionDetalle = obligacionBAL.GetEntityObject(numeroOperacion, Concept);

                    if (obligacionDetalle == null)
                    {
                        // The file name strips the concept's spaces and appends the operation
                        // number: concept "Pago ISR" with operation 123 gives "PagoISR_123.pdf".
                        obligacionDetalle = new CLS_DeclaracionObligacion_Info()
                        {
                            NoOperacion = numeroOperacion,
                            Concepto = Concept,
                            Archivo = string.Format("{0}_{1}.pdf", Concept.Replace(" ", ""), numeroOperacion)
                        };
                        // The PDF link is the first anchor in the first cell. It can be null, in
                        // which case only the record is saved.
                        HtmlElement downloadPDFlink = ele.Children[0]?.GetElementsByTagName("a")?.Cast<HtmlElement>().FirstOrDefault();
                        ProgressChanged("Descargando documento", Concept ?? "");
                        this.DownloadAndSaveDeclarationDetail(obligacionDetalle, downloadPDFlink);
                    }                   
                }

            }
            catch (Exception ex)
            {
                throw new Exception("GetObligatoriasFromTable: " + ex.Message);
            }
        }

        /// <summary>
        /// Polls up to 60 times, one Wait(1) apart, for the src attribute of the frameDyP element.
        /// It returns as soon as a non-empty value appears; otherwise it returns whatever the last
        /// try read, null if the element was absent and empty if it had no src.
        /// </summary>
        private string GetFrameUrl()
        {
            string frameUrl = string.Empty;
            int timeout = 60;

            while (timeout > 0)
            {
                HtmlElement frameDyP = HideWebBrowser.Document.GetElementById("frameDyP");
                frameUrl = frameDyP?.GetAttribute("src");

                if (!string.IsNullOrEmpty(frameUrl))
                {
                    break;
                }
                this.Wait(1);
                timeout--;
            }
            return frameUrl;
        }

        /// <summary>
        /// Merges a scraped row with its stored record, skips the download when the stored record
        /// already has a file of the current kind, and otherwise downloads the PDF, derives extra
        /// data from it, saves the record and stores the file bytes under the record id.
        /// </summary>
        private void DownloadAndSaveDeclaration(CLS_Declaracion_Info declaracionInfo)
        {
            try
            {
                // When the operation number is already stored, the stored record replaces the
                // scraped one; the scraped capture line is kept only if it is not blank.
                CLS_Declaracion_Info infoDeclaracionLocal = this.declaracionBAL.GetEntityObjectByOperationNumber(declaracionInfo.NoOperacion);

                // The file kind follows the step, for example OnAcuses gives "Acuse". It is used
                // both for the HasFile check and for the stored file name.
                string tipoArchivo = CurrentStep == Steps.OnDeclaraciones ? "Declaracion" :
                                         CurrentStep == Steps.OnAcuses ? "Acuse" :
                                             CurrentStep == Steps.OnPagadas ? "Pago" : "";
                string downloadLink = string.Empty;

                string filePath = string.Empty;

                if(infoDeclaracionLocal != null)
                {
                    infoDeclaracionLocal.LineaCaptura = !string.IsNullOrWhiteSpace(declaracionInfo.LineaCaptura) ? declaracionInfo.LineaCaptura : infoDeclaracionLocal.LineaCaptura;
                    declaracionInfo = infoDeclaracionLocal;
                }

                // A stored record that already has this kind of file is not downloaded again; only
                // a missing origin is filled in and saved.
                if (declaracionInfo.Id > 0 && this.declaracionBAL.HasFile(declaracionInfo.Id, tipoArchivo))
                {

                    if(declaracionInfo.OrigenDeclaracion == null)
                    {
                        declaracionInfo.OrigenDeclaracion = "Provisional";
                        this.declaracionBAL.Save(declaracionInfo);
                    }
                    return;
                }

                // Only the three document processes have a download link. For the others the link
                // stays empty and the download below is skipped.
                switch (currentProcess)
                {
                    case Process.Declaraciones:
                        downloadLink = Links.Declaraciones.DownloadLink;
                        break;
                    case Process.Acuses:
                        downloadLink = Links.Acuses.DownloadLink;
                        break;
                    case Process.Pagadas:
                        downloadLink = Links.Pagadas.DownloadLink;
                        break;
                }

                // Placeholder 0 receives the operation number and placeholder 1 the year, for
                // example 123 and 2020.
                downloadLink = string.Format(downloadLink, declaracionInfo.NoOperacion, declaracionInfo.Ejercicio);

                bool hasFile = false;

                // In OnlySearch mode records are saved without downloading any file.
                if (!string.IsNullOrEmpty(downloadLink) && !this.OnlySearch)
                {
                    // The operation number is used as the download name, and the existence of the
                    // returned path decides whether the download counts.
                    filePath = CLS_EOWebView.DownloadFile(downloadLink, declaracionInfo.NoOperacion.ToString());

                    if (File.Exists(filePath))
                    {
                        hasFile = true;
                        if (CurrentStep == CLS_SATDeclaracionesv9.Steps.OnDeclaraciones)
                        {
                            declaracionInfo.Declaracion = string.Format("{0}_{1}.pdf", "Declaracion", declaracionInfo.NoOperacion);
                            // The declaration PDF is turned into JSON by the business layer and
                            // kept on the record.
                            declaracionInfo.DeclaracionJSON = this.declaracionBAL.DeclarationToJSON(filePath);
                        }
                        else if (CurrentStep == CLS_SATDeclaracionesv9.Steps.OnAcuses)
                        {
                            declaracionInfo.Acuse = string.Format("{0}_{1}.pdf", "Acuse", declaracionInfo.NoOperacion);
                            // The acknowledgment PDF is parsed into obligation rows. Each row gets
                            // the operation number, takes the id and file name of a stored match,
                            // is saved only when it has a concept, and adds its balances to the
                            // totals: rows with charges 100 and 50 give SaldoCargo 150. Rows
                            // without a concept still count toward the totals.
                            List<CLS_DeclaracionObligacion_Info> obligaciones = this.declaracionBAL.AcuseToList(filePath);

                            if (obligaciones != null && obligaciones.Count > 0)
                            {
                                decimal saldoCargo, saldoFavor;
                                saldoCargo = 0;
                                saldoFavor = 0;

                                foreach (CLS_DeclaracionObligacion_Info obligacion in obligaciones)
                                {
                                    obligacion.NoOperacion = declaracionInfo.NoOperacion;
                                    CLS_DeclaracionObligacion_Info objWithFile = obligacionBAL.GetEntityObject(obligacion.NoOperacion, obligacion.Concepto);

                                    if(objWithFile != null)
                                    {
                                        obligacion.Id = objWithFile.Id;
                                        obligacion.Archivo = objWithFile.Archivo;
                                    }

                                    if(!string.IsNullOrEmpty(obligacion.Concepto))
                                    {
                                        this.obligacionBAL.Save(obligacion);
                                    }
                                    
                                    saldoCargo += obligacion.SaldoCargo;
                                    saldoFavor += obligacion.SaldoFavor;
                                }
                                declaracionInfo.SaldoFavor = saldoFavor;
                                declaracionInfo.SaldoCargo = saldoCargo;
                            }
                        }
                        else if (CurrentStep == CLS_SATDeclaracionesv9.Steps.OnPagadas)
                        {
                            declaracionInfo.Pago = string.Format("{0}_{1}.pdf", "Pago", declaracionInfo.NoOperacion);
                        }
                    }
                    
                }

                // Every path that reaches this point saves the record as "Provisional" and keeps
                // the returned id, which the file save below needs.
                declaracionInfo.OrigenDeclaracion = "Provisional";
                declaracionInfo.Id = this.declaracionBAL.Save(declaracionInfo);

                if (hasFile)
                {
                    // The bytes are stored under a name such as "Acuse_123.pdf", then the
                    // downloaded copy is deleted.
                    byte[] fileData = File.ReadAllBytes(filePath);
                    this.declaracionBAL.SaveFileDeclaration(declaracionInfo.Id,
                        string.Format("{0}_{1}.pdf", tipoArchivo, declaracionInfo.NoOperacion), fileData, tipoArchivo);

                    File.Delete(filePath);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("DownloadAndSaveDeclaration: {0}", ex.Message));
            }
        }

        private void DownloadAndSaveDeclarationDetail(CLS_DeclaracionObligacion_Info declaracionDETInfo, HtmlElement Link)
        {
            try
            {
                // The record is saved first so the file can be attached to its id. An id of zero
                // or less, a missing link or OnlySearch mode stops after the record.
                int id = this.obligacionBAL.Save(declaracionDETInfo);

                if (id > 0 && Link != null && !OnlySearch)
                {
                    string src = Link.GetAttribute("href");

                    if (!string.IsNullOrEmpty(src))
                    {
                        // The download name is the record's file name without ".pdf"; the bytes
                        // are stored under the full name and the downloaded copy is deleted.
                        string filePath = CLS_EOWebView.DownloadFile(src, declaracionDETInfo.Archivo.Replace(".pdf", ""));

                        if (File.Exists(filePath))
                        {
                            byte[] fileData = File.ReadAllBytes(filePath);

                            this.obligacionBAL.SaveFileDeclaration(id, declaracionDETInfo.Archivo, fileData, "Archivo");
                            File.Delete(filePath);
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
        /// Indica los elementos sobre el DOM por elección de tipo de declaración, periodo y ejercicio.
        /// </summary>
        /// <returns></returns>
        private bool SelectOptions()
        {
            try
            {
                // The declaration type only changes when the previous type is done; otherwise only
                // the year is selected again.
                if (needChangeDeclaration)
                {
                    currentDeclarationIndex++;

                    var declarationTypeCombo = HideWebBrowser.Document.GetElementById("IdDeclaracion");
                    // An index past the last option yields null: with 3 options, index 3 gives 3 +
                    // 1 > 3, so null.
                    var element = currentDeclarationIndex + 1 > (declarationTypeCombo?.Children?.Count ?? 0) ? null : declarationTypeCombo.Children[currentDeclarationIndex];

                    if (element == null)
                    {
                        // In historic mode, running out of types moves to the next year: Ejercicio
                        // rises by one and the index restarts at -1, so the recursive call selects
                        // option 0 for the new year. Otherwise the run logs out and reports false.
                        if (IsHistoric)
                        {
                            this.Ejercicio++;
                            currentDeclarationIndex = -1;
                            return SelectOptions();
                        }
                        else
                        {
                            ProgressChanged(String.Format("{0} {1}", CurrentProcess.ToString(), this.Ejercicio), "Cerrando sesión.");
                            CurrentStep = Steps.LogOut;
                            HideWebBrowser.Navigate(Links.Declaraciones.LogOut);
                            return false;
                        }                        
                    }
                    ProgressChanged(String.Format("{0} {1}", CurrentProcess.ToString(), this.Ejercicio), element.InnerText.Trim());
                    element.SetAttribute("selected", "true");
                    // Firing onchange and waiting three seconds gives the page time to refresh the
                    // fields that depend on the type.
                    declarationTypeCombo.InvokeMember("onchange");
                    Wait(3);
                    needChangeDeclaration = false;
                }


                // The year is selected on every call, even when the type did not change.
                var eyearCombo = HideWebBrowser.Document.GetElementById("Ejercicio");
                bool found = false;

                foreach (HtmlElement ele in eyearCombo.Children)
                {
                    if (ele.InnerText.Trim() == this.Ejercicio.ToString())
                    {
                        found = true;
                        ele.SetAttribute("selected", "true");
                        Wait(3);
                        break;
                    }
                }

                // A year missing from the combo ends the run through logout.
                if (!found)
                {
                    ProgressChanged(String.Format("{0} {1}", CurrentProcess.ToString(), this.Ejercicio), "Cerrando sesión.");
                    CurrentStep = Steps.LogOut;
                    HideWebBrowser.Navigate(Links.Declaraciones.LogOut);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("SelectOptions: {0}", ex.Message));
            }            
        }

        /// <summary>
        /// Busca y obtiene los datos de las declaraciones en la paginá de consulta
        /// </summary>
        /// <returns></returns>
        private bool FindDeclarations()
        {            
            // Runs the search, then waits three seconds for the page to respond.
            HideWebBrowser.Document.GetElementById(Controls.Declaraciones.SearchBtn)?.InvokeMember("Click"); //"btnBuscar"
            Wait(3);

            HtmlElement resultLabel = HideWebBrowser.Document.GetElementById(Controls.Declaraciones.ResultLbl);
            HtmlElement tableResult = HideWebBrowser.Document.GetElementById(Controls.Declaraciones.DeclaracionTable); //"tableResult"
            // Text in the message box means the search returned a message instead of rows; a
            // missing box counts as no message.
            string result = resultLabel?.InnerText ?? string.Empty;

            // With neither a message nor a table yet, WaitForLoad gets up to 10 more units for the
            // table to appear before it is looked up again.
            if (string.IsNullOrEmpty(result) && tableResult == null)
            {
                WaitForLoad(Controls.Declaraciones.DeclaracionTable, 10);
                tableResult = HideWebBrowser.Document.GetElementById(Controls.Declaraciones.DeclaracionTable);
            }


            if (tableResult != null && string.IsNullOrEmpty(result))
            {
                HtmlElementCollection rows = tableResult.GetElementsByTagName("tr");
                string razonSocial = "";

                // Every row except the header becomes a record. Column 1 holds the operation
                // number, 2 the declaration type, 3 the complementary type, 4 the capture line, 5
                // the filing date in dd/MM/yyyy, which ParseExact rejects in any other format, and
                // 7 the period.
                foreach (HtmlElement ele in rows)
                {
                    if (ele.Children[1].InnerText != "No. de Operación")
                    {
                        this.declarationsList.Add(new BuzonTributarioCore.EntityObjects.CLS_Declaracion_Info()
                        {
                            RFC = FielConfig.RFC,
                            TipoDeclaracion = ele.Children[2]?.InnerText?.Trim(),
                            TipoComplementaria = ele.Children[3]?.InnerText?.Trim(),
                            LineaCaptura = ele.Children[4]?.InnerText?.Trim(),
                            FechaPresentacion = DateTime.ParseExact(ele.Children[5]?.InnerText?.Trim(), "dd/MM/yyyy", CultureInfo.InvariantCulture),
                            Periodo = ele.Children[7]?.InnerText?.Trim(),
                            Ejercicio = this.Ejercicio,
                            NoOperacion = Convert.ToInt64(ele.Children[1]?.InnerText?.Trim() ?? "0"),
                            RazonSocial = razonSocial
                        });
                    }
                }
            }

            // A message ends this type: the next type is flagged, the current step's query page
            // reloads, and false tells PerformDeclaraciones to stop.
            if (!string.IsNullOrEmpty(result))
            {
                needChangeDeclaration = true;
                if (CurrentStep == Steps.OnDeclaraciones)
                {
                    HideWebBrowser.Navigate(Links.Declaraciones.ConsultaDeclaracionPage);
                }
                else if (CurrentStep == Steps.OnAcuses)
                {
                    HideWebBrowser.Navigate(Links.Acuses.AcusePage);
                }
                else if (CurrentStep == Steps.OnPagadas)
                {
                    HideWebBrowser.Navigate(Links.Pagadas.PagadaPage);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Finaliza la operación por completo cuando ya no se encuentra sesión en el navegador
        /// </summary>
        private void PerformLogOut()
        {
            // Reached through the LogOut step or directly from PerformTramites; the base class
            // ends the run.
            this.ProcessFinished();
        }

        /// <summary>
        /// Captura el evento DocumentComplete del WebBrowser
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void SATWebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            try
            {
                // Loads without a document are ignored.
                if (HideWebBrowser.Document == null)
                {
                    return;
                }
                // Loads that are not complete are ignored, as are events whose path differs from
                // the browser's own URL, as happens for frames, so each page is handled once.
                if (HideWebBrowser.ReadyState != WebBrowserReadyState.Complete || e.Url.AbsolutePath != (sender as WebBrowser).Url.AbsolutePath)
                {
                    return;
                }
                // A procedures page whose body starts with a NOSCRIPT element is left alone to
                // wait for the next load.
                if (CurrentStep == CLS_SATDeclaracionesv9.Steps.OnTramites && HideWebBrowser.Document.Body.Children[0].TagName == "NOSCRIPT")
                {
                    return;
                }
                else if (e.Url.AbsoluteUri.StartsWith("res://ieframe.dll/dnserrordiagoff.htm"))
                {
                    // The browser's DNS error page is turned into an exception, which the handler
                    // converts into a logout plus ProcessError.
                    throw new Exception("Error interno de IE");
                }
                else if(CurrentStep == Steps.OnDeclaraciones && e.Url.AbsoluteUri.Equals("https://loginda.siat.sat.gob.mx/nidp/wsfed/ep?id=ciec&sid=3&option=credential&sid=3"))
                {
                    throw new Exception("No se logro iniciar sesión en el portal del SAT.");
                }
                else if (CurrentStep == Steps.OnDeclaraciones && HideWebBrowser.Document.GetElementById(Controls.Declaraciones.DeclarationCombo) == null)
                {
                    HideWebBrowser.Navigate(Links.Declaraciones.ConsultaDeclaracionPage);
                    return;
                }
                else if (CurrentStep == Steps.OnAcuses && e.Url.AbsoluteUri.Equals("https://loginda.siat.sat.gob.mx/nidp/wsfed/ep?id=ciec&sid=3&option=credential&sid=3"))
                {
                    throw new Exception("No se logro iniciar sesión en el portal del SAT.");
                }
                else if (CurrentStep == Steps.OnAcuses && HideWebBrowser.Document.GetElementById(Controls.Declaraciones.DeclarationCombo) == null)
                {
                    HideWebBrowser.Navigate(Links.Acuses.AcusePage);
                    return;
                }
                else if (CurrentStep == Steps.OnPagadas && e.Url.AbsoluteUri.Equals("https://loginda.siat.sat.gob.mx/nidp/wsfed/ep?id=ciec&sid=3&option=credential&sid=3"))
                {
                    throw new Exception("No se logro iniciar sesión en el portal del SAT.");
                }
                else if (CurrentStep == Steps.OnPagadas && HideWebBrowser.Document.GetElementById(Controls.Declaraciones.DeclarationCombo) == null)
                {
                    HideWebBrowser.Navigate(Links.Pagadas.PagadaPage);
                    return;
                }
                else if (CurrentStep == Steps.OnObligaciones && e.Url.AbsoluteUri.Equals("https://loginda.siat.sat.gob.mx/nidp/wsfed/ep?id=ciec&sid=3&option=credential&sid=3"))
                {
                    throw new Exception("No se logro iniciar sesión en el portal del SAT.");
                }
                else if (CurrentStep == Steps.OnObligaciones && HideWebBrowser.Document.GetElementById(Controls.Declaraciones.DeclarationCombo) == null)
                {
                    HideWebBrowser.Navigate(Links.Obligatorias.ObligatoriaPage);
                    return;
                }


                // One second of waiting comes before the step's work runs on the page.
                this.Wait(1);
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
                        // The procedure indexes restart at 1 every time this step is dispatched.
                        this._currentRequestTypeIndex = this._currentYearIndex = this._currentStatusIndex = 1;
                        PerformTramites();
                        break;
                    case Steps.LogOut:
                        this.PerformLogOut();
                        break;
                }
            }
            catch (Exception ex)
            {
                // On any error the run is sent to logout, unless it is already logging out, and
                // the message is recorded with the handler's name.
                if (!(CurrentStep == Steps.LogOut))
                {
                    this.HideWebBrowser.Navigate(Links.Declaraciones.LogOut);
                }

                ProcessError(String.Format("SATWebBrowser_DocumentCompleted: {0}", ex.Message));
            }
        }

        private void PerformTramites()
        {
            try
            {
                // A finished run ignores later calls.
                if (this.IsFinished)
                    return;

                ProgressChanged("Recuperando trámites.", "");
                // The WebView is created once from the hidden browser's current URL and reused,
                // then loads the procedures query page synchronously.
                _satWebView = _satWebView ?? CLS_EOWebView.Create(this.HideWebBrowser.Url);
                _satWebView.LoadUrlAndWait(Links.Tramites.ConsultaTramitesPage);

                // Three nested loops run over request type, year and status. Each selects the
                // option at its index through EvalScript; the script returns the text 'null' when
                // the index is past the end, otherwise it clicks the option and returns its text.
                while (true)
                {
                    string requestType = (string)_satWebView.EvalScript(
                        string.Format(
                            "var SolicitudIndex = document.getElementById('{0}').children[0].children[0].children[{1}];",
                            Controls.Tramites.TypeRequestCombo,
                            _currentRequestTypeIndex
                        ) +
                        " if ( SolicitudIndex == null ) { 'null'; } else { SolicitudIndex.click(); SolicitudIndex.innerText; }"
                    );

                    Wait(3);


                    // Running out of request types ends the whole walk.
                    if (requestType == "null")
                    {
                        break;
                    }

                    while (true)
                    {
                        string year = (string)_satWebView.EvalScript(
                            string.Format(
                                "var YearIndex = document.getElementById('{0}').children[0].children[0].children[{1}];",
                                Controls.Tramites.YearCombo,
                                _currentYearIndex
                            ) +
                            " if ( YearIndex == null ) { 'null'; } else { YearIndex.click(); YearIndex.innerText; }");

                        Wait(3);

                        if (year == "null")
                        {
                            break;
                        }

                        ProgressChanged("Recuperando trámites.", requestType + "-" + year);
                        while (true)
                        {
                            // The status list comes in two forms. When the label element exists,
                            // the options are read from DivStatusCombo, otherwise from
                            // StatusCombo.
                            EO.WebBrowser.DOM.Element statusLabel = _satWebView.GetDOMWindow().document.getElementById(Controls.Tramites.LabelStatusCombo);
                            Wait(3);
                            string status = statusLabel != null ? (string)_satWebView.EvalScript(string.Format(
                                "var typeIndex = document.getElementById('{0}').children[0].children[0].children[{1}];",
                                Controls.Tramites.DivStatusCombo,
                                _currentStatusIndex
                            ) +
                            "if (typeIndex == null) { 'null'; } else { typeIndex.click(); typeIndex.innerText; }") : (string)_satWebView.EvalScript(string.Format(
                                "var typeIndex = document.getElementById('{0}').children[0].children[0].children[{1}];",
                                Controls.Tramites.StatusCombo,
                                _currentStatusIndex
                            ) +
                            "if (typeIndex == null) { 'null'; } else { typeIndex.click(); typeIndex.innerText; }");

                            Wait(3);
                            if (status == "null")
                            {
                                break;
                            }

                            ProgressChanged("Recuperando trámites.", requestType + "-" + year + "-" + status);
                            Console.WriteLine(requestType + "-" + year + "-" + status);
                            // Each type, year and status combination is searched, and its rows are
                            // read and stored by GetTramites.
                            _satWebView.EvalScript(string.Format("document.getElementById('{0}').click();", Controls.Tramites.SearchBtn));
                            Wait(3);
                            bool foundResults = GetTramites(_satWebView, requestType, status);

                            this._currentStatusIndex++;

                            if (foundResults)
                            {

                            }
                        }
                        // After the last status, the status index resets and the next year is
                        // tried.
                        this._currentStatusIndex = 1;
                        this._currentYearIndex++;
                    }

                    // After the last year, the next request type starts again from the first year
                    // and first status.
                    this._currentRequestTypeIndex++;
                    this._currentYearIndex = 1;
                    this._currentStatusIndex = 1;
                }
                // Logs out inside the WebView, disposes its thread runner and then the view, and
                // ends the run.
                this._satWebView.LoadUrlAndWait(Links.Tramites.LogOut);
                _satWebView.ThreadRunner.Dispose();
                _satWebView.Dispose();
                ProgressChanged("Tramites", "Cerrando sesión.");
                this.PerformLogOut();
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format(ex.Message, new object[0]));
            }
        }

        private bool GetTramites(EO.WebBrowser.WebView IEView, string TipoSolicitud, string Estatus)
        {
            try
            {
                // The fourth child of the paginator header holds the page text; 'null' means the
                // grid has no paginator, so its single page is read once and false is returned.
                string headerJSResult = (string)IEView.EvalScript("var paginationHeader = document.getElementById('" + Controls.Tramites.GridHeader + "'); if ( paginationHeader == null ) { 'null'; } else { paginationHeader.children[3].innerText; }");

                if (headerJSResult == "null")
                {
                    string grid = IEView.GetDOMWindow().document.getElementById(Controls.Tramites.DocumentsGrid).innerHTML;
                    Wait(3);
                    if(!string.IsNullOrEmpty(grid))
                        this.GetTramites(grid, TipoSolicitud, Estatus);

                    return false;
                }

                // The page count is the number after "of": a header reading "1 of 4" gives 4.
                int maxValue = System.Convert.ToInt32(Regex.Match(headerJSResult, @"of\s(\d+)").Groups[1].Value);
                int currentPage = 1;

                if(this.paginationGridFouded > 0)
                {
                    IEView.EvalScript("document.getElementById('" + Controls.Tramites.GridHeader + "').children[1].children[0].click();");
                    Wait(3);
                }

                // Reads pages in order and stops when currentPage equals the page count. Otherwise
                // it clicks the header's fifth child and waits three seconds, so 3 pages are read
                // with two clicks.
                while (true)
                {

                    string grid = IEView.GetDOMWindow().document.getElementById(Controls.Tramites.DocumentsGrid).innerHTML;

                    if (!string.IsNullOrEmpty(grid))
                        this.GetTramites(grid, TipoSolicitud, Estatus);

                    if (currentPage == maxValue)
                    {
                        break;
                    }

                    IEView.EvalScript("document.getElementById('" + Controls.Tramites.GridHeader + "').children[4].children[0].click();");
                    Wait(3);
                    currentPage++;
                }

                // Recorded so later paginated grids start with the extra click above.
                this.paginationGridFouded++;

                return true;
            }
            catch (Exception ex)
            {
                throw new Exception("GetTramites: " + ex.Message);
            }
        }

        private void GetTramites(string HTML, string TipoSolicitud, string Estatus)
        {
            try
            {
                // Wrapping the row markup in a div gives one node whose children are the grid
                // rows.
                HtmlNode tableResult = HtmlNode.CreateNode("<div>" + HTML + "</div>");

                // The empty-grid message means nothing is stored.
                if (HTML.Contains("No se encontraron registros"))
                    return;

                foreach(HtmlNode row in tableResult.ChildNodes)
                {
                    // Cells 0 to 6 hold control number, procedure type, tax, concept, period, year
                    // and filing date in dd-MM-yyyy; the amount to refund is read from the first
                    // child of the second child of cell 7.
                    CLS_TramiteDevolucionCompensacion_Info tramiteInfo = new CLS_TramiteDevolucionCompensacion_Info()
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
                        MontoDevolver = Convert.ToDouble(row?.ChildNodes[7]?.ChildNodes[1]?.ChildNodes[0]?.InnerText?.Trim() ?? "0")
                    };

                    // For paid procedures the row can also carry the payment date in dd/MM/yyyy in
                    // cell 8 and the paid amount in cell 9, which is parsed with the invariant
                    // culture; each is read only when the row has that cell.
                    if (Estatus.Trim().Equals("Pagada", StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (row?.ChildNodes.Count > 8)
                            tramiteInfo.FechaPago = DateTime.ParseExact(row?.ChildNodes[8]?.InnerText?.Trim(), "dd/MM/yyyy", CultureInfo.InvariantCulture);
                        if (row?.ChildNodes.Count > 9)
                            tramiteInfo.MontoPagado = Convert.ToDouble(row?.ChildNodes[9]?.ChildNodes[1]?.InnerText?.Trim() ?? "0", CultureInfo.InvariantCulture);
                    }

                    // Each parsed row is handed to InsertIfNotExists on the business object.
                    this.tramiteDevolucionCompensacionBAL.InsertIfNotExists(tramiteInfo);
                }


            }
            catch (Exception ex)
            {
                throw new Exception("GetTramites: " + ex.Message);
            }
        }

        /// <summary>
        /// Element ids used on each page. The declarations and obligations pages share the type
        /// combo, year combo and result table ids.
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
        /// Page and download URLs per process. In each DownloadLink, placeholder 0 takes the
        /// operation number and placeholder 1 the year.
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

            public struct Obligatorias
            {
                public const string ObligatoriaPage = "https://pstcdypisr.clouda.sat.gob.mx/Consulta/Consulta?tipoDocumento=4";
            }

            public struct Tramites
            {
                public const string LoginFielPage = "https://login.siat.sat.gob.mx/nidp/idff/sso?id=fiel_Aviso&sid=0";
                public const string ConsultaTramitesPage = "https://agaff.siat.sat.gob.mx/app/seg/SessionBroker?url=/PTSC/devoluciones/faces/resources/pages/gestionsol/consultarDevCont.jsf?showMessages=false&parametro=c&idSessionBit=null";
                public const string LogOut = "https://login.siat.sat.gob.mx/nidp/app/plogout";
            }
        }

        /// <summary>
        /// Numbered from 1: Declaraciones is 1, Tramites 2, Acuses 3, Pagadas 4 and Obligaciones 5.
        /// </summary>
        public enum Process
        {
            Declaraciones = 1,
            Tramites,
            Acuses,
            Pagadas,
            Obligaciones
        }

        /// <summary>
        /// InitialPage through OnObligaciones run from 0 to 6 and LogOut is fixed at 10. Because
        /// CurrentStep is static, every instance shares one step value.
        /// </summary>
        public enum Steps
            {
                InitialPage = 0,
                FielLogin,
                OnDeclaraciones,
                OnTramites,
                OnAcuses,
                OnPagadas,
                OnObligaciones,
                LogOut = 10
            }
    }
}
