/*
 * Drives a hidden browser through the annual-declaration web portal as a state machine to scrape
 * filed returns and store them. Start prepares the e.firma files and opens the main page. Each
 * finished page load then runs SATWebBrowser_DocumentCompleted, which dispatches on CurrentStep:
 * inject and run a login script, log in, open the query page for CurrentProcess, then page through
 * return types and years. Each result card is saved through the business objects, and any
 * downloaded PDF is written to the database. The shared fields ejercicio, currentDeclarationIndex
 * and needChangeDeclaration carry the search position from one page load to the next, and reaching
 * a year past the current one navigates to logout, whose load calls ProcessFinished.
 */
using BuzonTributarioCore.EntityObjects;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using BuzonTributarioCore.BusinessLayer;

namespace BuzonTributarioCore.Classes
{
    /// <summary>
    /// Every step ends by setting CurrentStep and starting a navigation, so the work continues in
    /// the next DocumentCompleted event rather than in a loop.
    /// </summary>
    public class CLS_SATDeclaracionAnual : CLS_SatWebBase
    {
        /// <summary>
        /// Enumeración de los procesos de la descarga masiva.
        /// </summary>
        public enum Process
        {
            /// <summary>
            /// CurrentProcess picks both the query page that is opened and the file column
            /// (Declaracion, Acuse or Pago) that downloads are stored under.
            /// </summary>
            Declaraciones = 1,   // 1
            Acuses,              // 2
            Pagadas,             // 3
            Obligaciones         // 4 
        }

        /// <summary>
        /// Element ids on the query page. Obligaciones searches use the concept list and its own
        /// search button instead of SearchBtn.
        /// </summary>
        private struct Controls
        {
            public const string DeclarationCombo = "IdDeclaracion", EjercicioCombo = "Ejercicio",
                SearchBtn = "btnBuscar", DeclaracionTable = "accordionResult", SearchConceptsButton = "btnBuscarOblig", ConceptList = "lstConceptos", SearchObligatoriasButton = "btnDeclaraConcepto";
            
        }

        /// <summary>
        /// Each Consulta page differs only by its tipoDocumento query value, which matches the
        /// Process numbering 1 to 4.
        /// </summary>
        private struct Links
        {
            public const string AnualPageBaseUrl = "https://anualpm.clouda.sat.gob.mx/",
                DeclarationMainPage = "https://anualpm.clouda.sat.gob.mx/MoralesV2", LoginCiecPage = "https://loginda.siat.sat.gob.mx/nidp/wsfed/ep?id=ciec&sid=0&option=credential&sid=0", 
                LoginFielPage = "https://loginda.siat.sat.gob.mx/nidp/app/login?id=fiel&sid=0&option=credential&sid=0",
                ConsultaDeclaracionPage = "https://anualpm.clouda.sat.gob.mx/MoralesV2/Consulta/Consulta?tipoDocumento=1",
                ConsultaPagadasPage = "https://anualpm.clouda.sat.gob.mx/MoralesV2/Consulta/Consulta?tipoDocumento=2",
                ConsultaAcusePage = "https://anualpm.clouda.sat.gob.mx/MoralesV2/Consulta/Consulta?tipoDocumento=3",
                ConsultaObligacionesPage = "https://anualpm.clouda.sat.gob.mx/MoralesV2/Consulta/Consulta?tipoDocumento=4",
                LogOut = "https://anualpm.clouda.sat.gob.mx/MoralesV2/Home/LogOut";
        }

        /// <summary>
        /// Values 0 to 6 follow declaration order. LogOut is pinned to 10 and only compared by
        /// name.
        /// </summary>
        public enum Steps
        {
            InitialPage = 0, FielLogin, OnMainPage, OnDeclaraciones, OnAcuses,
            OnPagadas, OnObligaciones, LogOut = 10
        }
        /// <summary>
        /// Being static, this single value is shared by every instance of the class. It is the only
        /// thing that tells the DocumentCompleted handler which step to run.
        /// </summary>
        public static Steps CurrentStep;
        /// <summary>
        /// Read by PerformMainStep to choose the query page, and by the download code to name the
        /// stored file.
        /// </summary>
        public Process CurrentProcess { get; set; }

        /// <summary>
        /// Intentos actuales de login
        /// </summary>
        int loginAttempts;

        /// <summary>
        /// Lista de declaraciones
        /// </summary>
        List<CLS_Declaracion_Info> declarations;

        /// <summary>
        /// Business objects
        /// </summary>
        CLS_Declaracion_BAL declaracionBAL;
        /// <summary>
        /// Both business objects are created in Start from ConnectionString, so they are null until
        /// Start runs.
        /// </summary>
        CLS_DeclaracionObligacion_BAL obligacionBAL;

        /// <summary>
        /// True para seleccionar una nueva declaración de la lista
        /// </summary>
        bool needChangeDeclaration = true;

        /// <summary>
        /// Índice actual de las declaraciones
        /// </summary>
        int currentDeclarationIndex = -1;

        /// <summary>
        /// Ejercicio actual disponible de las declaraciones
        /// </summary>
        int ejercicio = 2002;

        /// <inheritdoc />
        protected override CLS_Bitacora_Info.SyncProcessType SyncProcess { get; set; } = CLS_Bitacora_Info.SyncProcessType.DeclaracionAnual;

        #region Propiedades y constructores

        /// <inheritdoc />
        public CLS_SATDeclaracionAnual()
        {

        }

        /// <inheritdoc />         
        public CLS_SATDeclaracionAnual(WebBrowser webBrowser) : base(webBrowser)
        {

        }

        #endregion

        /// <summary>
        /// Starts the run and, when WaitForFinish is set, blocks until the page-load chain finishes
        /// or times out. Any ErrorMessage recorded by the chain is rethrown here as an exception.
        /// </summary>
        public override void Start(CLS_FielTemporalInfo fielConfig)
        {
            try
            {
                // Lists and business objects are recreated on every call, so a second Start begins
                // with an empty declaration list.
                declarations = new List<CLS_Declaracion_Info>();
                declaracionBAL = new CLS_Declaracion_BAL(ConnectionString);
                obligacionBAL = new CLS_DeclaracionObligacion_BAL(ConnectionString);
                FielConfig = fielConfig;
                // Navigation only starts when the certificate and key were fetched; otherwise the
                // run is ended through ProcessError without touching the browser.
                if (DownloadCerKey(FielConfig))
                {
                    IsFinished = false;
                    CurrentStep = Steps.InitialPage;
                    // CurrentStep must be InitialPage before this navigation, because its
                    // completion is what triggers PerformInitialStep.
                    HideWebBrowser.Navigate(Links.DeclarationMainPage);
                    if (WaitForFinish)
                    {
                        // With a positive TimeOut, still being unfinished after the wait counts as
                        // an error. With zero or less, the wait has no limit.
                        if (TimeOut > 0)
                        {
                            WaitToComplete(TimeOut);
                            if (IsFinished == false)
                            {
                                ProcessError("Tiempo de espera finalizado.");
                            }
                        }
                        else
                        {
                            WaitToComplete();
                        }
                        // Errors raised inside page-load handlers never reach this thread
                        // directly. They are recorded through ProcessError and surfaced here as
                        // ErrorMessage.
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
            catch (Exception exc)
            {
                throw new Exception(exc.Message);
            }
        }

        /// <summary>
        /// Opens the e.firma login by adding a small script function to the loaded page and calling
        /// it, so the browser moves to the login form on the same origin.
        /// </summary>
        private void PerformInitialStep()
        {
            HtmlElement loginFunction =
                HideWebBrowser.Document.CreateElement("script");    // This method is called when the page is loaded to show the eFirma steps.                               
            // The managed HtmlElement exposes no script text, so the underlying MSHTML script
            // element is used to set the type and body.
            mshtml.IHTMLScriptElement loginFunctionElement = (mshtml.IHTMLScriptElement)loginFunction.DomElement;
            loginFunctionElement.type = "text/javascript";
            loginFunctionElement.text = "function OpenEFirma() {document.location.href='/nidp/app/login?id=fiel&sid=0&option=credential&sid=0'}";
            HideWebBrowser.Document.GetElementsByTagName("head")[0].AppendChild(loginFunction);
            // InvokeScript needs the function to already be in the document, which is why it is
            // appended to head first.
            HideWebBrowser.Document.InvokeScript("OpenEFirma");
            // Set after the navigation starts, so the login page's completion runs
            // PerformLoginByFiel.
            CurrentStep = Steps.FielLogin;
        }

        /// <summary>
        /// Handles the login page: it retries error pages from the start and otherwise performs the
        /// e.firma login and returns to the main page.
        /// </summary>
        private void PerformLoginByFiel()
        {
            try
            {
                // An error page body means the login form never loaded. The run restarts at
                // InitialPage instead of trying to log in.
                if (HideWebBrowser.Document.Body.InnerText.Contains("File or directory not found.")
                    || HideWebBrowser.Document.Body.InnerText.Contains("Can’t reach this page"))
                {
                    // The check comes before the increment, so the counter goes 0→1→2→3 over three
                    // retries and the fourth error page throws.
                    if (loginAttempts >= 3)
                    {
                        throw new Exception("No se logro iniciar sesión, el portal del sat no responde.");
                    }
                    loginAttempts++;
                    HideWebBrowser.Navigate(Links.DeclarationMainPage);
                    CurrentStep = Steps.InitialPage;
                    return;
                }
                // A successful load clears the counter, so only consecutive failures count toward
                // the limit of three.
                loginAttempts = 0;
                ProgressChanged("Iniciando por eFirma.", "");
                EFirmaLogin();
                // After login the main page is loaded again. Its completion runs PerformMainStep,
                // which picks the query page.
                CurrentStep = Steps.OnMainPage;
                HideWebBrowser.Navigate(Links.DeclarationMainPage);
            }
            catch (Exception exc)
            {
                throw new Exception(string.Format("PerformLoginByFiel: {0}", exc.Message));
            }
        }

        /// <summary>
        /// Runs on every load of a query page: it selects the next type/year pair, scrapes the
        /// results and reloads the page so the following load moves on to the next pair.
        /// </summary>
        private void PerformDeclaraciones()
        {
            try
            {
                // Landing on this login variant means the session was dropped. The e.firma login
                // is redone instead of scraping.
                if (HideWebBrowser.Url.AbsoluteUri.StartsWith(
                    "https://loginda.siat.sat.gob.mx/nidp/wsfed/ep?id=ciec&sid=8&option=credential&sid="))
                {
                    HideWebBrowser.Navigate(Links.LoginFielPage);
                    CurrentStep = Steps.FielLogin;
                    return;
                }
                ProgressChanged(string.Format("Declaración anual {0}", ejercicio), "Recuperando declaraciones.");
                // A false result means SelectOptions has already navigated to logout, so nothing
                // else may navigate here.
                if (!SelectOptions())
                {
                    return;
                }
                if (!FindDeclarations())
                {
                    return;
                }
                // Forces the next load to advance to the following return type. The reload keeps
                // the current step, so this method runs again.
                needChangeDeclaration = true;
                switch (CurrentStep)
                {
                    case Steps.OnDeclaraciones:
                        HideWebBrowser.Navigate(Links.ConsultaDeclaracionPage);
                        break;
                    case Steps.OnAcuses:
                        HideWebBrowser.Navigate(Links.ConsultaAcusePage);
                        break;
                    case Steps.OnPagadas:
                        HideWebBrowser.Navigate(Links.ConsultaPagadasPage);
                        break;
                    case Steps.OnObligaciones:
                        HideWebBrowser.Navigate(Links.ConsultaObligacionesPage);
                        break;
                }
            }
            catch (Exception exc)
            {
                throw new Exception(string.Format("PerformDeclaraciones: {0}", exc.Message));
            }
        }
        
        /// <summary>
        /// Método para recorrer los select (Tipo declaración y ejercicio) hasta encontrar los datos correctos
        /// </summary>
        private bool SelectOptions()
        {
            try
            {
                // A true flag advances to the next return type; once the type combo runs out, the
                // year is incremented and the index reset to -1 so the first type is selected
                // again. Recursion stops because the year checks end the run after the current
                // year.
                if (needChangeDeclaration)
                {
                    // Starts at -1, so the first pass selects option 0. Example: with three
                    // options the index goes 0, 1, 2, and at 3 the check 3+1 > 3 yields null,
                    // moving on to the next year.
                    currentDeclarationIndex++;
                    HtmlElement tipoDeclaracion =
                        HideWebBrowser.Document.GetElementById(Controls.DeclarationCombo);
                    // A null t means the type combo has run out of options for the current year.
                    HtmlElement t = currentDeclarationIndex + 1 > tipoDeclaracion?.Children?.Count ? null : tipoDeclaracion.Children[currentDeclarationIndex];
                    if (t == null)
                    {
                        ejercicio++;
                        currentDeclarationIndex = -1;
                        if (ejercicio > DateTime.Now.Year)
                        {
                            ProgressChanged("Declaración anual", "Cerrando sesión.");
                            CurrentStep = Steps.LogOut;
                            HideWebBrowser.Navigate(Links.LogOut);
                            return false;
                        }
                        // needChangeDeclaration is still true on this call, so the index moves
                        // from -1 to 0 and the first type is picked for the new year.
                        return SelectOptions();
                    }
                    // Setting selected alone does not notify the page. The onchange call lets its
                    // script refresh the dependent year list, and Wait(3) gives it time.
                    t.SetAttribute("selected", "true");
                    tipoDeclaracion.InvokeMember("onchange");
                    Wait(3);
                    // Cleared so that later calls reuse the selected type until a search result or
                    // an empty table sets the flag again.
                    needChangeDeclaration = false;
                }
                HtmlElement ejercicioCombo =
                    HideWebBrowser.Document.GetElementById(Controls.EjercicioCombo);
                bool flag = false;
                // Matches the option text to the year being tried. Example: with ejercicio at 2002
                // and a list starting at 2019, nothing matches and the year is increased below.
                foreach (HtmlElement t in ejercicioCombo.Children)
                {
                    if (t.InnerText.Trim() == ejercicio.ToString())
                    {
                        ProgressChanged(string.Format("Revisando {0}", ejercicio), "Por favor espere...");
                        flag = true;
                        t.SetAttribute("selected", "true");
                        Wait(3);
                        break;
                    }
                }
                // Checked after the scan so that a year pushed past the current calendar year by
                // an earlier call ends the run with logout.
                if (ejercicio > DateTime.Now.Year)
                {
                    ProgressChanged("Declaración anual", "Cerrando sesión.");
                    CurrentStep = Steps.LogOut;
                    HideWebBrowser.Navigate(Links.LogOut);
                    return false;
                }
                // With no matching year option, the year is increased and the call repeats. The
                // type is only changed if needChangeDeclaration is true, so the same type is tried
                // with the next year.
                if (flag)
                {
                    return true;
                }
                else
                {
                    ejercicio++;
                    currentDeclarationIndex = -1;
                    return SelectOptions();
                }
            }
            catch (Exception exc)
            {
                throw new Exception(string.Format("SelectOptions: {0}", exc.Message));
            }
        }

        /// <summary>
        /// Función que busca las declaraciones.
        /// </summary>
        private bool FindDeclarations()
        {
            // For Obligaciones the concept list must be loaded and every concept checked before
            // the search button applies.
            if (CurrentStep == Steps.OnObligaciones)
            {
                // Ponemos los tipos de declaraciones
                PerformClick(Controls.SearchConceptsButton);
                // The concept checkboxes are filled in by the page after the button click.
                // WaitForLoadChildren is given 10 as its limit.
                WaitForLoadChildren(Controls.ConceptList, 10);
                // No checkboxes means nothing can be searched for this pair. The flag and reload
                // move the next load on to the next type.
                if (CheckObligatoriasTypes() == false)
                {
                    needChangeDeclaration = true;
                    HideWebBrowser.Navigate(Links.ConsultaObligacionesPage);
                    return false;
                }
            }
            // Wait(3) gives the page time to draw results. If the table is still empty, one more
            // wait for its children is tried before treating it as having no results.
            PerformClick(CurrentStep == Steps.OnObligaciones ? Controls.SearchObligatoriasButton : Controls.SearchBtn);
            Wait(3);
            HtmlElement table = GetElementById(Controls.DeclaracionTable);
            if (table == null || table.Children.Count == 0)
            {
                WaitForLoadChildren(Controls.DeclaracionTable, 10);
                table = GetElementById(Controls.DeclaracionTable);
            }
            if (table != null && table.Children.Count > 0)
            {
                // Only elements with class card are results. In each one, the first child of the
                // card's second child holds the label/value rows.
                foreach (HtmlElement declarationRow in table.Children)
                {
                    if (declarationRow.GetAttribute("className").Equals("card"))
                    {
                        // Obligaciones cards produce detail records only. Other processes also add
                        // the parsed declaration to the declarations list.
                        HtmlElement child = declarationRow?.Children[1]?.Children[0];
                        if (child != null) if (CurrentStep == Steps.OnObligaciones)
                                GenerateAndSaveDeclarationDetailInfo(child);
                            else
                                declarations.Add(GenerateAndSaveDeclarationInfo(child));

                    }
                }
            }
            else
            {
                // An empty result reloads the same query page with the flag set, so the next load
                // tries the next return type, or the next year once the types run out.
                needChangeDeclaration = true;
                switch (CurrentStep)
                {
                    case Steps.OnDeclaraciones:
                        HideWebBrowser.Navigate(Links.ConsultaDeclaracionPage);
                        break;
                    case Steps.OnAcuses:
                        HideWebBrowser.Navigate(Links.ConsultaAcusePage);
                        break;
                    case Steps.OnPagadas:
                        HideWebBrowser.Navigate(Links.ConsultaPagadasPage);
                        break;
                    case Steps.OnObligaciones:
                        HideWebBrowser.Navigate(Links.ConsultaObligacionesPage);
                        break;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Función que habilita los checkboxes para permitir la busqueda de los tipos de obligaciones
        /// </summary>
        private bool CheckObligatoriasTypes()
        {
            //Se cargan los checkboxes para abilitar la busqueda de declaraciones obligatorias
            try
            {
                // Returns false when the concept list or its inputs are missing, and the caller
                // then skips this type.
                HtmlElementCollection typeCheckbox = HideWebBrowser.Document.GetElementById(Controls.ConceptList)?.GetElementsByTagName("input");
                if (typeCheckbox == null || typeCheckbox.Count == 0) return false;
                foreach(HtmlElement branchCheckbox in typeCheckbox)
                {
                    // Sets the checked attribute on each input found in the concept list.
                    branchCheckbox.SetAttribute("checked","checked");
                }
                return true;
            }
            catch (Exception exc)
            {
                throw new Exception("CheckObligatoriasTypes: "+exc.Message);
            }
        }

        /// <summary>
        /// Genera un objeto con la información de una declaracion y si no se encuentra guardada la guarda
        /// </summary>
        private CLS_Declaracion_Info GenerateAndSaveDeclarationInfo(HtmlElement rows)
        {
            try
            {
                // RFC and year come from the run rather than from the card, so each record is tied
                // to the year currently selected.
                CLS_Declaracion_Info declaracion = new CLS_Declaracion_Info
                {
                    RFC = FielConfig.RFC,
                    Ejercicio = ejercicio,
                    OrigenDeclaracion = "Anual"
                };
                string url = "";
                // Each row lays out cells as label, value, label, value. Stepping i by 2 from 1
                // reads the pairs (0,1), (2,3) and so on, and a trailing odd cell is ignored.
                foreach (HtmlElement row in rows.Children)
                {
                    for (int i = 1; i < row.Children.Count; i += 2)
                    {
                        string label = row.Children[i - 1]?.InnerText?.Trim();
                        string value = row.Children[i]?.InnerText?.Trim();
                        // Pairs with an empty value are skipped, except Descargar:, whose cell
                        // holds a link rather than text.
                        if (string.IsNullOrEmpty(label) || (string.IsNullOrEmpty(value) &&
                                                               label != "Descargar:")) continue;
                        switch (label)
                        {
                            case "Tipo de Declaración:":
                                declaracion.TipoDeclaracion = value;
                                break;
                            case "Tipo de Complementaria:":
                                declaracion.TipoComplementaria = value;
                                break;
                            case "Línea de Captura:":
                                declaracion.LineaCaptura = value;
                                break;
                            case "Período:":
                                declaracion.Periodo = value;
                                break;
                            case "Fecha de Presentación:":
                                // The date must be exactly dd/MM/yyyy, for example 31/03/2023. Any
                                // other form throws and aborts the whole scrape through the
                                // handler.
                                declaracion.FechaPresentacion = DateTime.ParseExact(value, "dd/MM/yyyy",
                                    CultureInfo.InvariantCulture);
                                break;
                            case "No. de Operación:":
                                declaracion.NoOperacion = Convert.ToInt64(value ?? "0");
                                break;
                            case "Descargar:":
                                // The link is taken from the first child element of the value
                                // cell.
                                url = row.Children[i]?.Children[0]?.GetAttribute("href");
                                break;
                        }
                    }
                }
                // Without a download link the record is only returned and listed, not written to
                // the database.
                if (!string.IsNullOrEmpty(url))
                {
                    declaracion = DownloadAndSaveDeclaration(declaracion, url);
                }
                return declaracion;
            }
            catch (Exception exc)
            {
                throw new Exception(string.Format("GenerateAndSaveDeclarationInfo: {0}", exc.Message));
            }
        }

        /// <summary>
        /// Descarga la declaración y la guarda en la BD.
        /// </summary>
        private CLS_Declaracion_Info DownloadAndSaveDeclaration(CLS_Declaracion_Info declaracionInfo, string url)
        {

            try
            {
                string filePath = string.Empty;
                bool isDownloaded = false;
                // Both the file-column name and the stored file-name prefix follow CurrentProcess.
                string documentType = GetDocumentFieldName();
                // Returns are matched by operation number only. When a match exists, the stored
                // record is kept and only a non-blank new LineaCaptura is copied onto it.
                var declaracionOld = declaracionBAL.GetEntityObjectByOperationNumber(declaracionInfo.NoOperacion);
                if (declaracionOld != null)
                {
                    declaracionOld.LineaCaptura = (!string.IsNullOrWhiteSpace(declaracionInfo.LineaCaptura) ? declaracionInfo.LineaCaptura : declaracionOld.LineaCaptura);
                    declaracionInfo = declaracionOld;
                }
                // A stored record that already has a file of this type is returned as is: nothing
                // is downloaded or saved.
                if (declaracionInfo.Id > 0 && declaracionBAL.HasFile(declaracionInfo.Id, documentType))
                {
                    return declaracionInfo;
                }
                // With OnlySearch set, the record is still saved below, but without any file.
                if (!string.IsNullOrEmpty(url) && OnlySearch == false)
                {
                    ProgressChanged("Recuperando declaraciones.",
                        string.Format("Descargando {0}", declaracionInfo.NoOperacion));
                    // The operation number is passed as the download's name. The file fields are
                    // only set when the file actually exists afterwards.
                    filePath = CLS_EOWebView.DownloadFile(url, declaracionInfo.NoOperacion.ToString());
                    if (File.Exists(filePath))
                    {
                        isDownloaded = true;
                        switch (CurrentProcess)
                        {
                            case Process.Declaraciones:
                            case Process.Obligaciones:
                                // Example: for Acuses with NoOperacion 12345, documentType is
                                // Acuse and the name is Acuse_12345.pdf. Declaraciones and
                                // Obligaciones share the Declaracion field.
                                declaracionInfo.Declaracion = string.Format("{0}_{1}.pdf", documentType, declaracionInfo.NoOperacion);
                                break;

                            case Process.Acuses:
                                declaracionInfo.Acuse = string.Format("{0}_{1}.pdf", documentType, declaracionInfo.NoOperacion);
                                break;
                            case Process.Pagadas:
                                declaracionInfo.Pago = string.Format("{0}_{1}.pdf", documentType, declaracionInfo.NoOperacion);
                                break;
                        }
                    }
                }
                // Saving comes first because the file is stored against the Id that Save returns.
                declaracionInfo.Id = declaracionBAL.Save(declaracionInfo);
                if (isDownloaded)
                {
                    // The file is read into the database and then deleted, so the local file only
                    // lasts for the duration of this call.
                    var content = File.ReadAllBytes(filePath);
                    declaracionBAL.SaveFileDeclaration(declaracionInfo.Id, string.Format("{0}_{1}.pdf", documentType, declaracionInfo.NoOperacion), content, documentType);
                    File.Delete(filePath);
                }
                return declaracionInfo;
            }
            catch (Exception exc)
            {
                throw new Exception(string.Format("DownloadAndSaveDeclaration: {0}", exc.Message));
            }
        }

        /// <summary>
        /// Genera un objeto de tipo detalle de declaración con la información de una declaracion y si no se encuentra guardada la guarda
        /// </summary>
        private void GenerateAndSaveDeclarationDetailInfo(HtmlElement rows)
        {
            try
            {
                // Only the concept and operation number are taken from the card, using the same
                // label/value pairing as for returns.
                CLS_DeclaracionObligacion_Info declaracionDETInfo = new CLS_DeclaracionObligacion_Info();
                string url = "";
                foreach (HtmlElement row in rows.Children)
                {
                    for (int i = 1; i < row.Children.Count; i += 2)
                    {
                        string label = row.Children[i - 1]?.InnerText?.Trim();
                        string value = row.Children[i]?.InnerText?.Trim();
                        if (string.IsNullOrEmpty(label) || (string.IsNullOrEmpty(value) &&
                                                               label != "Descargar:")) continue;
                        switch (label)
                        {                           
                            case "Obligaciones presentadas:":
                                declaracionDETInfo.Concepto = value;
                                break;
                            case "No. de Operación:":
                                declaracionDETInfo.NoOperacion = Convert.ToInt64(value ?? "0");
                                break;
                            case "Descargar:":
                                url = row.Children[i]?.Children[0]?.GetAttribute("href");                                
                                break;
                        }
                    }
                }
                // Cards without a download link are ignored entirely and are not saved.
                if (!string.IsNullOrEmpty(url))
                {
                    DownloadAndSaveDeclarationDetail(declaracionDETInfo, url);
                }                
            }
            catch (Exception exc)
            {
                throw new Exception(string.Format("GenerateAndSaveDeclarationInfo: {0}", exc.Message));
            }
        }

        /// <summary>
        /// Guarda la obligación si no existe, descarga su archivo y lo guarda en la BD.
        /// </summary>
        private void DownloadAndSaveDeclarationDetail(CLS_DeclaracionObligacion_Info declaracionDETInfo, string url)
        {

            try
            {
                // An obligation is identified by operation number plus concept. An existing match
                // ends the call with no update and no download.
                var obligacion = obligacionBAL.GetEntityObject(declaracionDETInfo.NoOperacion, declaracionDETInfo.Concepto);

                if (obligacion != null)
                {
                    return;
                }
                // Spaces and commas are removed from the concept. Example: concept "ISR, IVA" with
                // operation 987 gives ISRIVA_987.pdf.
                declaracionDETInfo.Archivo = string.Format("{0}_{1}.pdf", declaracionDETInfo.Concepto.Replace(" ","").Replace(",",""), declaracionDETInfo.NoOperacion);
                // The record is saved before the download, so it stays stored even if the download
                // yields no file.
                var obligacionId = obligacionBAL.Save(declaracionDETInfo);

                if (!string.IsNullOrEmpty(url))
                {
                    // The name without its extension is passed as the download name. The resulting
                    // file is stored under the Archivo column and then deleted.
                    string filePath = CLS_EOWebView.DownloadFile(url, declaracionDETInfo.Archivo.Replace(".pdf",""));
                    if (File.Exists(filePath))
                    {
                        var content = File.ReadAllBytes(filePath);
                        obligacionBAL.SaveFileDeclaration(obligacionId, declaracionDETInfo.Archivo, content, "Archivo");
                        File.Delete(filePath);
                    }
                }
            }
            catch (Exception exc)
            {
                throw new Exception("DownloadAndSaveDeclarationDetail: "+exc.Message);
            }
        }

        /// <summary>
        /// Maps CurrentProcess to the column name used for both the file lookup and the file
        /// prefix.
        /// </summary>
        private string GetDocumentFieldName()
        {
            switch (CurrentProcess)
            {
                case Process.Declaraciones:
                case Process.Obligaciones:
                    return "Declaracion";
                case Process.Acuses:
                    return "Acuse";
                case Process.Pagadas:
                    return "Pago";
            }

            // Reached for any value outside the four Process members, which gives an empty column
            // name.
            return "";
        }

        /// <summary>
        /// Runs when the logout page finishes loading, which ends the run.
        /// </summary>
        private void PerformLogOut()
        {
            ProcessFinished();
        }

        /// <inheritdoc />
        protected override void SATWebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            try
            {
                // Page-load events fire for frames and intermediate documents as well. Only a
                // complete load whose path matches the browser's current URL goes on.
                if (HideWebBrowser.Document == null)
                    return;
                if (HideWebBrowser.ReadyState != WebBrowserReadyState.Complete
                    || e.Url.AbsolutePath != (((WebBrowser)sender).Url.AbsolutePath))
                    return;
                // The browser's built-in DNS error page means the portal could not be reached, so
                // the run aborts.
                if (e.Url.AbsoluteUri.StartsWith("res://ieframe.dll/dnserrordiagoff.htm"))
                {
                    throw new Exception("Error interno de IE");
                }
                // Landing on this login page while on declarations means the session was not
                // accepted.
                if (CurrentStep == Steps.OnDeclaraciones &&
                    e.Url.AbsoluteUri.Equals("https://loginda.siat.sat.gob.mx/nidp/wsfed/ep?id=ciec&sid=3&option=credential&sid=3"))
                {
                    throw new Exception("No se logro iniciar sesión en el portal del SAT.");
                }
                // A short wait after each completed load before the step logic reads the page.
                Wait(1);
                switch (CurrentStep)
                {
                    case Steps.InitialPage:
                        PerformInitialStep();
                        break;

                    case Steps.FielLogin:
                        PerformLoginByFiel();
                        break;
                    case Steps.OnMainPage:
                        PerformMainStep();
                        break;
                    case Steps.OnDeclaraciones:
                    case Steps.OnAcuses:
                    case Steps.OnPagadas:
                    case Steps.OnObligaciones:
                        PerformDeclaraciones();
                        break;
                    case Steps.LogOut:
                        PerformLogOut();
                        break;
                }
            }
            catch (Exception exc)
            {
                // Any error leads to logout unless the logout page itself failed, which prevents a
                // navigation loop. The message is recorded for Start to rethrow.
                if (CurrentStep != Steps.LogOut)
                {
                    HideWebBrowser.Navigate(Links.LogOut);
                }
                ProcessError(
                    string.Format("SATWebBrowser_DocumentCompleted: {0}", exc.Message));
            }
        }

        /// <summary>
        /// Called once after login. It sets the step that matches CurrentProcess and then opens
        /// that process's query page.
        /// </summary>
        private void PerformMainStep()
        {

            switch (CurrentProcess)
            {
                case Process.Declaraciones:
                    CurrentStep = Steps.OnDeclaraciones;
                    // The step is set before Navigate, so the query page's completion goes to
                    // PerformDeclaraciones.
                    Navigate(Links.ConsultaDeclaracionPage);
                    break;
                case Process.Acuses:
                    CurrentStep = Steps.OnAcuses;
                    Navigate(Links.ConsultaAcusePage);
                    break;
                case Process.Pagadas:
                    CurrentStep = Steps.OnPagadas;
                    Navigate(Links.ConsultaPagadasPage);
                    break;
                case Process.Obligaciones:
                    CurrentStep = Steps.OnObligaciones;
                    Navigate(Links.ConsultaObligacionesPage);
                    break;
            }
        }
    }
}
