/*
 * Drives a hidden WebBrowser through the tax portal's annual-declaration site as a state machine.
 * Each DocumentCompleted event dispatches on the static CurrentStep, and the handler for that step
 * sets the next step before it starts the next navigation. After the e-signature login, the crawl
 * walks every option of the declaration combo for each fiscal year, counting up from ejercicio to
 * the current year. For each pair it clicks search, reads the result cards, and stores records and
 * downloaded PDFs through the declaration BAL objects. CurrentProcess picks the consultation page
 * and the stored document field. Start must run first, and the crawl ends when the logout page
 * loads and calls ProcessFinished.
 */
using BuzonTributarioCore.BusinessLayer;
using BuzonTributarioCore.EntityObjects;
using mshtml;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace BuzonTributarioCore.Classes
{
    public class CLS_SATDeclaracionAnual : CLS_SatWebBase
    {
        /// <summary>
        /// Controles html.
        /// </summary>
        private struct Controls
        {
            /// <summary>
            /// Declaración.
            /// </summary>
            public const string DeclarationCombo = "IdDeclaracion";

            /// <summary>
            /// Ejercicio.
            /// </summary>
            public const string EjercicioCombo = "Ejercicio";

            /// <summary>
            /// buscar.
            /// </summary>
            public const string SearchBtn = "btnBuscar";

            /// <summary>
            /// Tabla de información de las declaraciones.
            /// </summary>
            public const string DeclaracionTable = "accordionResult";

            /// <summary>
            /// Boton para buscar conceptos de la declaracion obligaciones.
            /// </summary>
            public const string SearchConceptsButton = "btnBuscarOblig";

            /// <summary>
            /// Lista de conceptos de la declaracion obligaciones.
            /// </summary>
            public const string ConceptList = "lstConceptos";

            /// <summary>
            /// Botón para buscar los conceptos seleccionados.
            /// </summary>
            public const string SearchObligatoriasButton = "btnDeclaraConcepto";
        }

        /// <summary>
        /// Enlances/Urls.
        /// </summary>
        private struct Links
        {
            /// <summary>
            /// Página base decalración anual.
            /// </summary>
            public const string AnualPageBaseUrl = "https://anualpm.clouda.sat.gob.mx/";

            /// <summary>
            /// Página principal declaración anual.
            /// </summary>
            public const string DeclarationMainPage = "https://anualpm.clouda.sat.gob.mx/MoralesV2";

            /// <summary>
            /// Página para iniciar por medio de ciec.
            /// </summary>
            public const string LoginCiecPage = "https://loginda.siat.sat.gob.mx/nidp/wsfed/ep?id=ciec&sid=0&option=credential&sid=0";

            /// <summary>
            /// Página para iniciar por medio de fiel.
            /// </summary>
            public const string LoginFielPage = "https://loginda.siat.sat.gob.mx/nidp/app/login?id=fiel&sid=0&option=credential&sid=0";

            /// <summary>
            /// Punto de inicio de las declaraciones.
            /// </summary>
            public const string ConsultaDeclaracionPage = "https://anualpm.clouda.sat.gob.mx/MoralesV2/Consulta/Consulta?tipoDocumento=1";

            /// <summary>
            /// Punto de inicio de las declaraciones pagadas.
            /// </summary>
            public const string ConsultaPagadasPage = "https://anualpm.clouda.sat.gob.mx/MoralesV2/Consulta/Consulta?tipoDocumento=2";

            /// <summary>
            /// Punto de inicio del acuse
            /// </summary>
            public const string ConsultaAcusePage = "https://anualpm.clouda.sat.gob.mx/MoralesV2/Consulta/Consulta?tipoDocumento=3";

            /// <summary>
            /// Punto de inicio de obligaciones.
            /// </summary>
            public const string ConsultaObligacionesPage = "https://anualpm.clouda.sat.gob.mx/MoralesV2/Consulta/Consulta?tipoDocumento=4";

            /// <summary>
            /// Punto final.
            /// </summary>
            public const string LogOut = "https://anualpm.clouda.sat.gob.mx/MoralesV2/Home/LogOut";
        }

        /// <summary>
        /// Pasos por el que recorre el robot para recuperar la inforamción.
        /// </summary>
        public enum Steps
        {
            /// <summary>
            /// Página inicial.
            /// </summary>
            InitialPage = 0,

            /// <summary>
            /// Login por medio de fiel.
            /// </summary>
            FielLogin = 1,

            /// <summary>
            /// Página principal.
            /// </summary>
            OnMainPage = 2,

            /// <summary>
            /// Pagina de consulta de declaraciones
            /// </summary>
            OnDeclaraciones = 3,

            /// <summary>
            /// Página de consulta de acuses.
            /// </summary>
            OnAcuses = 4,

            /// <summary>
            /// Página de consulta de declaraciones pagadas
            /// </summary>
            OnPagadas = 5,

            /// <summary>
            /// Página de consulta de declaraciones de obligaciones.
            /// </summary>
            OnObligaciones = 6,

            /// <summary>
            /// Página de salida.
            /// </summary>
            LogOut = 10
        }

        /// <summary>
        /// Tipo de descarga.
        /// </summary>
        public enum Process
        {
            /// <summary>
            /// Descarga declaraciones.
            /// </summary>
            Declaraciones = 1,

            /// <summary>
            /// Descarga acuses.
            /// </summary>
            Acuses = 2,

            /// <summary>
            /// Descarga declaraciones pagadas.
            /// </summary>
            Pagadas = 3,

            /// <summary>
            /// Descarga declaraciones obligaciones.
            /// </summary>
            Obligaciones = 4,
        }

        /// <summary>
        /// When true, SelectOptions moves to the next option of the declaration combo before it
        /// picks a year. Every search result sets it back to true, so each reload of the
        /// consultation page tries the next declaration type for the same year.
        /// </summary>
        private bool needChangeDeclaration = true;
        /// <summary>
        /// Index of the declaration option selected now; -1 means none yet, so the first increment
        /// in SelectOptions lands on option 0.
        /// </summary>
        private int currentDeclarationIndex = -1;
        /// <summary>
        /// Counts reloads after the portal returns an error page during login; a successful login
        /// resets it to 0.
        /// </summary>
        private int loginAttempts = 0;
        /// <summary>
        /// Fiscal year being crawled, starting at 2002; SelectOptions raises it by one each time
        /// the declaration options or the year itself run out, and logs out once it passes the
        /// current calendar year.
        /// </summary>
        private int ejercicio = 2002;

        public Process CurrentProcess { get; set; }
        /// <summary>
        /// Because it is static, this step value is shared by every instance of the class, not held
        /// per crawler.
        /// </summary>
        public static Steps CurrentStep;

        protected override CLS_Bitacora_Info.SyncProcessType SyncProcess { get; set; } =
            CLS_Bitacora_Info.SyncProcessType.DeclaracionAnual;

        /// <summary>
        /// Collects the records built from ordinary declaration cards; obligation cards are saved
        /// separately and never added here.
        /// </summary>
        private List<CLS_Declaracion_Info> declarations;
        private CLS_Declaracion_BAL declaracionBAL;
        private CLS_DeclaracionObligacion_BAL obligacionBAL;

        public CLS_SATDeclaracionAnual() : base()
        {
        }

        public CLS_SATDeclaracionAnual(WebBrowser webBrowser) : base(webBrowser)
        {
        }


        /// <summary>
        /// Builds the per-run list and BAL objects and stores the Fiel settings, then starts at
        /// InitialPage by loading the main page; all later work happens in
        /// SATWebBrowser_DocumentCompleted. When WaitForFinish is set it blocks, for up to TimeOut
        /// if positive and otherwise without limit. If ErrorMessage is set after the wait, it
        /// throws.
        /// </summary>
        public override void Start(CLS_FielTemporalInfo fielConfig)
        {
            try
            {
                declarations = new List<CLS_Declaracion_Info>();
                declaracionBAL = new CLS_Declaracion_BAL(ConnectionString);
                obligacionBAL = new CLS_DeclaracionObligacion_BAL(ConnectionString);
                FielConfig = fielConfig;
                if (DownloadCerKey(FielConfig))
                {
                    // IsFinished is cleared before the first navigation because the wait and the
                    // timeout check below both read it.
                    IsFinished = false;
                    CurrentStep = Steps.InitialPage;
                    this.HideWebBrowser.Navigate(Links.DeclarationMainPage);
                    if (WaitForFinish)
                    {
                        if (TimeOut > 0)
                        {
                            WaitToComplete(TimeOut);
                            if (!IsFinished)
                            {
                                ProcessError("Tiempo de espera finalizado.");
                            }
                        }
                        else
                        {
                            WaitToComplete();
                        }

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
                // Only the message is carried over; the original exception type and stack trace
                // are dropped.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Injects a script that sends the page to the e-signature login path, relative to the
        /// current host, and runs it. Setting FielLogin makes the next completed page go to
        /// PerformLoginByFiel. It assumes the document has at least one head element.
        /// </summary>
        private void PerformInitialStep()
        {
            HtmlElement el = HideWebBrowser.Document.CreateElement("script");
            IHTMLScriptElement element = (IHTMLScriptElement)el.DomElement;
            element.type = "text/javascript";
            element.text = "function OpenEFirma() {document.location.href='/nidp/app/login?id=fiel&sid=0&option=credential&sid=0'}";
            HtmlElement head = HideWebBrowser.Document.GetElementsByTagName("head")[0];
            head.AppendChild(el);
            HideWebBrowser.Document.InvokeScript("OpenEFirma");
            CurrentStep = Steps.FielLogin;
        }

        private void PerformLoginByFiel()
        {
            try
            {
                // An error page restarts from the main page. Errors while loginAttempts is 0, 1
                // and 2 each trigger a retry, so the fourth consecutive error page throws.
                if (HideWebBrowser.Document.Body.InnerText.Contains("File or directory not found.") ||
                    HideWebBrowser.Document.Body.InnerText.Contains("Can’t reach this page"))
                {
                    if (loginAttempts >= 3)
                    {
                        throw new Exception("No se logro iniciar sesión, el portal del sat no responde.");
                    }
                    else
                    {
                        loginAttempts++;
                        HideWebBrowser.Navigate(Links.DeclarationMainPage);
                        CurrentStep = Steps.InitialPage;
                    }
                }
                else
                {
                    loginAttempts = 0;
                    ProgressChanged("Iniciando por eFirma.", "");
                    EFirmaLogin();
                    // The step is set to OnMainPage before reloading the main page, so that load
                    // runs PerformMainStep, which picks the consultation page.
                    CurrentStep = Steps.OnMainPage;
                    HideWebBrowser.Navigate(Links.DeclarationMainPage);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("PerformLoginByFiel: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Runs on every load of a consultation page. Each pass selects one declaration and year,
        /// searches, saves the cards found and reloads the same page to move on.
        /// </summary>
        private void PerformDeclaraciones()
        {
            try
            {
                // A redirect to the credential login page means the session was not kept, so the
                // crawl goes back through the e-signature login.
                if (HideWebBrowser.Url.AbsoluteUri.StartsWith("https://loginda.siat.sat.gob.mx/nidp/wsfed/ep?id=ciec&sid=8&option=credential&sid="))
                {
                    HideWebBrowser.Navigate(Links.LoginFielPage);
                    CurrentStep = Steps.FielLogin;
                    return;
                }

                ProgressChanged(string.Format("Declaración anual {0}", ejercicio), "Recuperando declaraciones.");
                // Both helpers return false only after they have already started a navigation
                // (logout or a reload), so returning here leaves that navigation to drive the next
                // step.
                if (!SelectOptions())
                {
                    return;
                }
                if (!FindDeclarations())
                {
                    return;
                }
                // Reloading the same consultation page with needChangeDeclaration set makes the
                // next pass select the next declaration option for the same year.
                needChangeDeclaration = true;
                switch (CurrentStep)
                {
                    case Steps.OnDeclaraciones:
                        HideWebBrowser.Navigate(CLS_SATDeclaracionAnual.Links.ConsultaDeclaracionPage);
                        break;
                    case Steps.OnAcuses:
                        HideWebBrowser.Navigate(CLS_SATDeclaracionAnual.Links.ConsultaAcusePage);
                        break;
                    case Steps.OnPagadas:
                        HideWebBrowser.Navigate(CLS_SATDeclaracionAnual.Links.ConsultaPagadasPage);
                        break;
                    case Steps.OnObligaciones:
                        HideWebBrowser.Navigate(CLS_SATDeclaracionAnual.Links.ConsultaObligacionesPage);
                        break;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("PerformDeclaraciones: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Realiza lo necesario para conectar ciertos controles del html y asi poder continuar mostrado los resultados.
        /// </summary>
        /// <returns>Verdadero si se logro seleccionar el ejercicio.</returns>
        private bool SelectOptions()
        {
            // Recurses whenever a year is used up. Each recursion raises ejercicio by one, so the
            // depth is bounded by the years left before the current one.
            try
            {
                if (needChangeDeclaration)
                {
                    currentDeclarationIndex += 1;
                    var declarations = HideWebBrowser.Document.GetElementById(CLS_SATDeclaracionAnual.Controls.DeclarationCombo);

                    // The option exists only while index+1 is within the child count. With 3
                    // options, index 3 gives 4 > 3 and yields null. A missing combo counts as 0
                    // children, so every year is skipped until logout.
                    var declaracionItem = (currentDeclarationIndex + 1) > (declarations?.Children?.Count ?? 0) ? null : declarations.Children[currentDeclarationIndex];
                    if (declaracionItem == null)
                    {
                        ejercicio += 1;
                        currentDeclarationIndex = -1;
                        // Once the year passes the current calendar year, the crawl ends and logs
                        // out instead of repeating the advance.
                        if (ejercicio > DateTime.Now.Year)
                        {
                            ProgressChanged("Declaración anual", "Cerrando sesión.");
                            CurrentStep = Steps.LogOut;
                            HideWebBrowser.Navigate(CLS_SATDeclaracionAnual.Links.LogOut);
                            return false;
                        }
                        // With the index back at -1, the recursive call picks option 0 of the
                        // declaration combo for the new year.
                        return SelectOptions();
                    }
                    declaracionItem.SetAttribute("selected", "true");
                    // The onchange handler is fired by hand because setting the selected attribute
                    // alone does not raise it; the fixed 3-second wait gives the page time to
                    // react before the year combo is read.
                    declarations.InvokeMember("onchange");
                    Wait(3);
                    needChangeDeclaration = false;
                }

                var ejercicios = HideWebBrowser.Document.GetElementById(CLS_SATDeclaracionAnual.Controls.EjercicioCombo);
                var exist = false;
                foreach (HtmlElement i in ejercicios.Children)
                {
                    // A year option is matched only by its exact trimmed text, such as "2019".
                    if (i.InnerText.Trim() == ejercicio.ToString())
                    {
                        ProgressChanged(string.Format("Revisando {0}", ejercicio), "Por favor espere...");
                        exist = true;
                        i.SetAttribute("selected", "true");
                        Wait(3);

                        break;
                    }
                }

                if (ejercicio > DateTime.Now.Year)
                {
                    ProgressChanged("Declaración anual", "Cerrando sesión.");
                    CurrentStep = Steps.LogOut;
                    HideWebBrowser.Navigate(CLS_SATDeclaracionAnual.Links.LogOut);
                    return false;
                }

                if (exist)
                {
                    return true;
                }
                // A year missing from the combo is skipped while the declaration stays selected.
                // Resetting the index makes the next declaration advance restart at option 0.
                ejercicio += 1;
                currentDeclarationIndex = -1;
                return SelectOptions();
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("SelectOptions: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Busca las declaraciones y se recorre la información para almacenar los datos.
        /// </summary>
        /// <returns>Verdadero si se recuperaron las declaraciones.</returns>
        private bool FindDeclarations()
        {
            // The obligations page needs its concept list loaded and every concept ticked before
            // searching. Without concepts, the reload below moves straight on to the next
            // declaration option.
            if (CurrentStep == Steps.OnObligaciones)
            {
                PerformClick(Controls.SearchConceptsButton);
                WaitForLoadChildren(Controls.ConceptList, 10);
                if (!CheckObligatoriasTypes())
                {
                    needChangeDeclaration = true;
                    HideWebBrowser.Navigate(Links.ConsultaObligacionesPage);
                    return false;
                }
            }
            // The obligations page uses its own search button; every other consultation page uses
            // the common one.
            PerformClick(CurrentStep == Steps.OnObligaciones ? Controls.SearchObligatoriasButton : Controls.SearchBtn);
            Wait(3);
            // Results may appear after the fixed 3-second wait, so an empty or missing table gets
            // one more WaitForLoadChildren with a limit of 10 before it is read again.
            var table = GetElementById(Controls.DeclaracionTable);
            if (table == null || table.Children.Count == 0)
            {
                WaitForLoadChildren(Controls.DeclaracionTable, 10);
                table = GetElementById(Controls.DeclaracionTable);
            }

            if (table != null && table.Children.Count > 0)
            {
                foreach (HtmlElement item in table.Children)
                {
                    // Only children whose class is "card" are parsed; the label/value rows sit in
                    // the first child of each card's second child.
                    if (item.GetAttribute("className").Equals("card"))
                    {
                        var rows = item?.Children[1]?.Children[0];
                        if (rows != null)
                        {
                            // Obligation cards are saved through the obligation BAL and skipped
                            // for the declarations list.
                            if (CurrentStep == Steps.OnObligaciones)
                            {
                                GenerateAndSaveDeclarationDetailInfo(rows);
                                continue;
                            }
                            declarations.Add(GenerateAndSaveDeclarationInfo(rows));
                        }
                    }
                }
            }
            else // En caso de que no se recuperen declaraciones.
            {
                // No results are handled like a finished search: the page reloads so the next
                // declaration option is tried, and false tells the caller a navigation is already
                // pending.
                needChangeDeclaration = true;
                switch (CurrentStep)
                {
                    case Steps.OnDeclaraciones:
                        HideWebBrowser.Navigate(CLS_SATDeclaracionAnual.Links.ConsultaDeclaracionPage);
                        break;
                    case Steps.OnAcuses:
                        HideWebBrowser.Navigate(CLS_SATDeclaracionAnual.Links.ConsultaAcusePage);
                        break;
                    case Steps.OnPagadas:
                        HideWebBrowser.Navigate(CLS_SATDeclaracionAnual.Links.ConsultaPagadasPage);
                        break;
                    case Steps.OnObligaciones:
                        HideWebBrowser.Navigate(CLS_SATDeclaracionAnual.Links.ConsultaObligacionesPage);
                        break;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Ticks every input inside the concept list. Returns false when the list is missing or has
        /// no inputs, and true otherwise.
        /// </summary>
        private bool CheckObligatoriasTypes()
        {
            try
            {
                var table = HideWebBrowser.Document.GetElementById(CLS_SATDeclaracionAnual.Controls.ConceptList)?.GetElementsByTagName("input");
                if (table == null || table.Count == 0)
                {
                    return false;
                }
                foreach (HtmlElement item in table)
                {
                    item.SetAttribute("checked", "checked");
                }
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception("CheckObligatoriasTypes: " + ex.Message);
            }
        }


        /// <summary>
        /// Se guarda la información de las declaraciones y sus archivos.
        /// </summary>
        /// <param name="rows">Elemento html.</param>
        /// <returns>Infromación de la declaración.</returns>
        private CLS_Declaracion_Info GenerateAndSaveDeclarationInfo(HtmlElement rows)
        {
            // Builds the record from the card's label/value cells and then hands it to
            // DownloadAndSaveDeclaration. A card without a download link is returned without ever
            // being saved.
            try
            {
                var declaracionInfo = new CLS_Declaracion_Info()
                {
                    RFC = FielConfig.RFC,
                    Ejercicio = ejercicio,
                    OrigenDeclaracion = "Anual"
                };
                string url = "";
                foreach (HtmlElement row in rows.Children)
                {
                    // Cells come in label/value pairs: 0/1, 2/3 and so on. A row of 5 children
                    // reads pairs (0,1) and (2,3) and ignores the last cell.
                    for (var index = 1; index < row.Children.Count; index += 2)
                    {
                        string columnName = row.Children[index - 1]?.InnerText?.Trim();
                        string columnValue = row.Children[index]?.InnerText?.Trim();

                        // && binds tighter than ||, so a cell is skipped when its label is empty,
                        // or when its value is empty and the label is not "Descargar:". The
                        // download cell, which may hold only a link, still gets through.
                        if (string.IsNullOrEmpty(columnName) || string.IsNullOrEmpty(columnValue) && columnName != "Descargar:")
                        {
                            continue;
                        }
                        switch (columnName)
                        {
                            case "Tipo de Declaración:":
                                declaracionInfo.TipoDeclaracion = columnValue;
                                break;
                            case "Tipo de Complementaria:":
                                declaracionInfo.TipoComplementaria = columnValue;
                                break;
                            case "Línea de Captura:":
                                declaracionInfo.LineaCaptura = columnValue;
                                break;
                            case "Período:":
                                declaracionInfo.Periodo = columnValue;
                                break;
                            case "Fecha de Presentación:":
                                // The date must match dd/MM/yyyy exactly; any other text throws
                                // FormatException, which the catch below rewraps.
                                declaracionInfo.FechaPresentacion = DateTime.ParseExact(columnValue, "dd/MM/yyyy", CultureInfo.InvariantCulture);
                                break;
                            case "No. de Operación:":
                                // Values reaching this point are non-empty, so a non-numeric
                                // operation number throws FormatException instead of becoming 0.
                                declaracionInfo.NoOperacion = Convert.ToInt64(columnValue ?? "0");
                                break;
                            case "Descargar:":
                                // The link is read from the href of the value cell's first child;
                                // if several rows carry a download label, the last one wins.
                                url = row.Children[index]?.Children[0]?.GetAttribute("href");
                                break;
                        }
                    }
                }

                if (!string.IsNullOrEmpty(url))
                {
                    declaracionInfo = DownloadAndSaveDeclaration(declaracionInfo, url);
                }
                return declaracionInfo;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GenerateAndSaveDeclarationInfo: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Descarga y guarda los documentos de las declaraciones portal ANUAL.
        /// </summary>
        /// <param name="declaracionInfo">Información de la declaración.</param>
        /// <param name="url">Url de la descarga del documento.</param>
        private CLS_Declaracion_Info DownloadAndSaveDeclaration(CLS_Declaracion_Info declaracionInfo, string url)
        {
            // Merges the page record with any stored one, downloads the PDF unless OnlySearch is
            // set, saves the record and then attaches the file. A record whose file is already
            // stored is returned unchanged, with no download and no save.
            try
            {
                var file = String.Empty;
                var isOk = false;

                string FieldName = GetDocumentFieldName();

                // Records are matched by operation number only. A match replaces the page data
                // with the stored record, keeping just a newly read capture line.
                var dbDeclaracion = declaracionBAL.GetEntityObjectByOperationNumber(declaracionInfo.NoOperacion);
                if (dbDeclaracion != null)
                {
                    dbDeclaracion.LineaCaptura = !string.IsNullOrWhiteSpace(declaracionInfo.LineaCaptura) ? declaracionInfo.LineaCaptura : dbDeclaracion.LineaCaptura;
                    declaracionInfo = dbDeclaracion;
                }
                // A new record still has Id 0, so the file check is made only for records already
                // in the database.
                if (declaracionInfo.Id > 0 && declaracionBAL.HasFile(declaracionInfo.Id, FieldName))
                {
                    return declaracionInfo;
                }
                if (!string.IsNullOrEmpty(url) && !OnlySearch)
                {
                    ProgressChanged("Recuperando declaraciones.", string.Format("Descargando {0}", declaracionInfo.NoOperacion));
                    file = CLS_EOWebView.DownloadFile(url, declaracionInfo.NoOperacion.ToString());
                    if (File.Exists(file))
                    {
                        isOk = true;
                        switch (CurrentProcess)
                        {
                            case Process.Declaraciones:
                            case Process.Obligaciones:
                                // The file name joins the field and the operation number; a
                                // declaration with operation 12345 becomes
                                // "Declaracion_12345.pdf".
                                declaracionInfo.Declaracion = string.Format("{0}_{1}.pdf", FieldName, declaracionInfo.NoOperacion);
                                break;
                            case Process.Acuses:
                                declaracionInfo.Acuse = string.Format("{0}_{1}.pdf", FieldName, declaracionInfo.NoOperacion);
                                break;
                            case Process.Pagadas:
                                declaracionInfo.Pago = string.Format("{0}_{1}.pdf", FieldName, declaracionInfo.NoOperacion);
                                break;
                        }
                    }
                }

                // The record is saved before the file because SaveFileDeclaration needs the id
                // returned here. With OnlySearch set, the record is still saved, without a file.
                declaracionInfo.Id = declaracionBAL.Save(declaracionInfo);
                if (isOk)
                {
                    var pdf = System.IO.File.ReadAllBytes(file);
                    declaracionBAL.SaveFileDeclaration(declaracionInfo.Id, string.Format("{0}_{1}.pdf", FieldName, declaracionInfo.NoOperacion), pdf, FieldName);
                    // The temporary download is removed only after its bytes have been stored.
                    System.IO.File.Delete(file);
                }
                return declaracionInfo;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("DownloadAndSaveDeclaration: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Se guarda la información de las declaraciones y sus archivos.
        /// </summary>
        /// <param name="rows">Elemento html.</param>
        private void GenerateAndSaveDeclarationDetailInfo(HtmlElement rows)
        {
            // Reads only the concept, operation number and download link from an obligation card.
            // Without a link, nothing is saved.
            try
            {
                var declaracionInfo = new CLS_DeclaracionObligacion_Info();
                string url = "";
                foreach (HtmlElement row in rows.Children)
                {
                    for (var index = 1; index < row.Children.Count; index += 2)
                    {
                        string columnName = row.Children[index - 1]?.InnerText?.Trim();
                        string columnValue = row.Children[index]?.InnerText?.Trim();


                        if (string.IsNullOrEmpty(columnName) || string.IsNullOrEmpty(columnValue) && columnName != "Descargar:")
                        {
                            continue;
                        }
                        switch (columnName)
                        {
                            case "Obligaciones presentadas:":
                                declaracionInfo.Concepto = columnValue;
                                break;
                            case "No. de Operación:":
                                declaracionInfo.NoOperacion = Convert.ToInt64(columnValue ?? "0");
                                break;
                            case "Descargar:":
                                url = row.Children[index]?.Children[0]?.GetAttribute("href");
                                break;
                        }
                    }
                }

                if (!string.IsNullOrEmpty(url))
                {
                    DownloadAndSaveDeclarationDetail(declaracionInfo, url);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GenerateAndSaveDeclarationInfo: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Descarga y guarda los documentos de las declaraciones portal ANUAL.
        /// </summary>
        /// <param name="declaracionDETInfo">Información de la declaración.</param>
        /// <param name="url">Url de la descarga del documento.</param>
        private void DownloadAndSaveDeclarationDetail(CLS_DeclaracionObligacion_Info declaracionDETInfo, string url)
        {
            try
            {
                // Obligations are matched by operation number together with concept, so one
                // operation can store several concepts; an existing match stops here with no
                // download.
                var dbDeclaracion = obligacionBAL.GetEntityObject(declaracionDETInfo.NoOperacion, declaracionDETInfo.Concepto);

                if (dbDeclaracion != null)
                {
                    return;
                }

                // The file name drops spaces and commas from the concept: concept "ISR, anual"
                // with operation 123 gives "ISRanual_123.pdf". A card without a concept label
                // leaves Concept null, and Replace then throws.
                declaracionDETInfo.Archivo = string.Format("{0}_{1}.pdf", declaracionDETInfo.Concepto.Replace(" ", "").Replace(",", ""), declaracionDETInfo.NoOperacion);
                // The record is saved before the download, so it stays stored even when no file
                // arrives.
                var id = obligacionBAL.Save(declaracionDETInfo);
                if (!string.IsNullOrEmpty(url))
                {
                    var file = CLS_EOWebView.DownloadFile(url, declaracionDETInfo.Archivo.Replace(".pdf", ""));
                    if (File.Exists(file))
                    {
                        var pdf = File.ReadAllBytes(file);
                        // Obligation PDFs always go to the "Archivo" field, whatever
                        // CurrentProcess is.
                        obligacionBAL.SaveFileDeclaration(id, declaracionDETInfo.Archivo, pdf, "Archivo");
                        File.Delete(file);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("DownloadAndSaveDeclarationDetail: " + ex.Message);
            }
        }

        /// <summary>
        /// Maps CurrentProcess to the column that holds the PDF; Declaraciones and Obligaciones
        /// share "Declaracion", and any other value gives an empty string.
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
            return "";
        }

        private void PerformLogOut()
        {
            // Any page that completes while the step is LogOut ends the run, whatever page it is.
            ProcessFinished();
        }

        protected override void SATWebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            try
            {
                if (HideWebBrowser.Document == null)
                {
                    return;
                }

                // Skips loads that are not finished and events whose path differs from the
                // browser's current path, so only the top-level page drives a step.
                if (HideWebBrowser.ReadyState != WebBrowserReadyState.Complete || e.Url.AbsolutePath != (sender as WebBrowser).Url.AbsolutePath)
                {
                    return;
                }
                if (e.Url.AbsoluteUri.StartsWith("res://ieframe.dll/dnserrordiagoff.htm"))
                {
                    throw new Exception("Error interno de IE");
                }

                // Landing on this credential login page while declarations are expected means the
                // login was not accepted, so the crawl stops with an error.
                if (CurrentStep == Steps.OnDeclaraciones && e.Url.AbsoluteUri.Equals("https://loginda.siat.sat.gob.mx/nidp/wsfed/ep?id=ciec&sid=3&option=credential&sid=3"))
                {
                    throw new Exception("No se logro iniciar sesión en el portal del SAT.");
                }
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
            catch (Exception ex)
            {
                // Any failure in a step handler sends the browser to logout, unless it is already
                // there, and then reports the error through ProcessError.
                if (CurrentStep != Steps.LogOut)
                {
                    HideWebBrowser.Navigate(Links.LogOut);
                }
                ProcessError(string.Format("SATWebBrowser_DocumentCompleted: {0}", ex.Message));
            }
        }

        private void PerformMainStep()
        {
            // The step is set before navigating so the loaded consultation page is handled by
            // PerformDeclaraciones. If CurrentProcess is none of the four values, nothing
            // navigates and the crawl stalls here.
            switch (CurrentProcess)
            {
                case Process.Declaraciones:
                    CurrentStep = Steps.OnDeclaraciones;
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
