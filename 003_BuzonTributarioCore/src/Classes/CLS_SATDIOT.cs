/*
 * Drives a hidden WebBrowser through the SAT transaction-consult portal to collect DIOT
 * declarations filed between InitialDate and EndDate, and saves any that are not stored yet. Start
 * downloads the FIEL files, loads the login page and, if WaitForFinish is set, blocks until the
 * run ends. Every later step runs from SATWebBrowser_DocumentCompleted, which picks a step method
 * from currentStep. Each step method fills in or submits the loaded page and moves currentStep on,
 * so the next page load triggers the next step: Login, Main, Consult, ResultDIOT, then Logout.
 * InitialDate and EndDate must be set before Start is called.
 */
using BuzonTributarioCore.BusinessLayer;
using BuzonTributarioCore.EntityObjects;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace BuzonTributarioCore.Classes
{
    public class CLS_SATDIOT : CLS_SatWebBase
    {
        #region [Declaraciones]
        /// <summary>
        /// Order of the navigation state machine; currentStep holds the value that tells the next
        /// DocumentCompleted which page handler to run.
        /// </summary>
        public enum Steps
        {
            Login = 0,
            Main,
            Consult,
            ResultDIOT,
            Logout
        }

        /// <summary>
        /// Fixed portal addresses; DocumentCompleted compares each loaded URL with these to skip
        /// intermediate loads and to detect a refused login.
        /// </summary>
        public struct Links
        {
            public const string LoginPage = "https://www.consulta.sat.gob.mx/_mem_bin/FormsLogin.asp?/consultatransaccion/";
            public const string ErrorLoginPage = "https://www.consulta.sat.gob.mx/_mem_bin/formslogiN.asp?/CONSULTATRANSACCION/&contra=false";
            public const string MainPage = "https://www.consulta.sat.gob.mx/CONSULTATRANSACCION/";
            public const string ConsultDIOT = "https://www.consulta.sat.gob.mx/CONSULTATRANSACCION/Fechas.asp";
            public const string ResultDIOT = "https://www.consulta.sat.gob.mx/CONSULTATRANSACCION/ConsultaDIOTIETU.asp";
            public const string LogoutPage = "https://www.consulta.sat.gob.mx/CONSULTATRANSACCION/Logout.asp";

        }

        /// <summary>
        /// Element ids used with GetElementById on the login and date-range pages; if the portal
        /// markup no longer has them, the lookup fails and the step throws into the handler's
        /// logout path.
        /// </summary>
        public struct Controls
        {            
            public struct Login
            {
                public const string RFCInput = "bUsername";
                public const string PasswordInput = "Password";
                public const string SubmitButton = "submit1";
            }

            public struct ConsultaDIOT
            {
                public const string InitialDateInput = "FechaIni";
                public const string EndDateInput = "FechaFin";
                public const string Form = "form1";
            }            
        }
        #endregion

        #region [Properties]
        /// <summary>
        /// Bounds of the consulted range; PerformDIOT writes them into the form in
        /// day/month/four-digit-year form.
        /// </summary>
        public DateTime InitialDate { get; set; }
        public DateTime EndDate { get; set; }
        /// <summary>
        /// Declarations read from the result table in this run, stored or already there.
        /// </summary>
        public int StatementsFoundCount { get; private set; }
        /// <summary>
        /// Created in Start from ConnectionString and used by RecoverDIOT for lookups and saves, so
        /// it is null until Start has run.
        /// </summary>
        private CLS_Declaracion_BAL declaracionBAL;
        /// <summary>
        /// Shared by the step methods and the DocumentCompleted handler; each step sets it around
        /// the navigation it triggers, so the page that loads next is handled by the right method.
        /// </summary>
        private Steps currentStep;
        protected override CLS_Bitacora_Info.SyncProcessType SyncProcess { get; set; } = CLS_Bitacora_Info.SyncProcessType.DeclaracionInformativa;
        #endregion

        #region [Constructor]
        public CLS_SATDIOT()
        {

        }

        public CLS_SATDIOT(WebBrowser webBrowser) : base(webBrowser)
        {
        }

        #endregion

        #region [Métodos]
        /// <summary>
        /// Stores the FIEL config, creates the business layer and starts the first navigation; with
        /// WaitForFinish it waits for the page-driven steps, using TimeOut as a limit only when it
        /// is above zero, and rethrows any ErrorMessage they leave behind.
        /// </summary>
        public override void Start(CLS_FielTemporalInfo fielConfig)
        {
            try
            {
                this.FielConfig = fielConfig;
                this.declaracionBAL = new CLS_Declaracion_BAL(this.ConnectionString);
                if (DownloadCerKey(this.FielConfig))
                {
                    IsFinished = false;
                    currentStep = Steps.Login;
                    // This only starts the first load; PerformLogin runs later, from
                    // DocumentCompleted, while currentStep is Login.
                    HideWebBrowser.Navigate(Links.LoginPage);
                    if (WaitForFinish)
                    {
                        if (TimeOut > 0)
                        {

                            WaitToComplete(TimeOut);
                            // If IsFinished is still false after the limited wait, no step reached
                            // PerformLogOut in time.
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
                    ProcessError($"No se pudieron descargar correctamente los archivos de la Fiel.");
                }
            }
            catch (Exception ex)
            {

                throw new Exception(ex.Message);
            }
        }

        #region [Pasos de Navegación]

        /// <summary>
        /// 1. Realizar Login para iniciar la sesión
        /// </summary>
        private void PerformLogin()
        {
            try
            {
                ProgressChanged("Iniciando Sesión", "");
                // The CIEC key comes from the default configuration record, not from FielConfig; a
                // missing record or an empty key stops the login before any field is filled.
                var configBAL = new CLS_Configuracion_BAL(ConnectionString);
                var configEntity = configBAL.GetDefaultObject();
                var clave = configEntity?.ClaveCIEC;
                if (string.IsNullOrEmpty(clave))
                {
                    throw new Exception("No se tiene configurado la clave CIEC en el sistema.");
                }

                HideWebBrowser.Document.GetElementById(Controls.Login.RFCInput).SetAttribute("value", FielConfig.RFC);
                HideWebBrowser.Document.GetElementById(Controls.Login.PasswordInput).SetAttribute("value", clave);
                // Main is set after the click, so the next completed page is treated as the
                // post-login page; if that page is the error login address, DocumentCompleted
                // throws.
                HideWebBrowser.Document.GetElementById(Controls.Login.SubmitButton).InvokeMember("Click");
                currentStep = Steps.Main;
            }
            catch (Exception ex)
            {
                throw new Exception("PerformLogin: " + ex.Message);
            }
        }

        /// <summary>
        /// [Paso Opcional] se usa si no fuiste redireccionado a la página principal en el paso 1.
        /// </summary>
        private void RedirectToConsultPage()
        {
            try
            {
                ProgressChanged("Redirigiendo a principal.", "");
                currentStep = Steps.Consult;
                // Calls a script function defined by the loaded page with argument 1; currentStep
                // is set first so that the resulting consult-page load reaches PerformDIOT.
                HideWebBrowser.Document.InvokeScript("ConsultaDiotIetu", new object[] { 1 });
            }
            catch (Exception ex)
            {

                throw new Exception("RedirectToConsultPage: " + ex.Message);
            }
        }

        /// <summary>
        /// 2. Formulario para consultar la DIOT y su intervalo de fechas.
        /// </summary>
        private void PerformDIOT()
        {
            try
            {
                ProgressChanged("Aplicando intervalo de fechas.", "");
                // Dates are written with the same dd/MM/yyyy pattern that RecoverDIOT later
                // parses; submitting the form loads the result page that RecoverDIOT handles.
                HideWebBrowser.Document.GetElementById(Controls.ConsultaDIOT.InitialDateInput).SetAttribute("value", InitialDate.ToString("dd/MM/yyyy"));
                HideWebBrowser.Document.GetElementById(Controls.ConsultaDIOT.EndDateInput).SetAttribute("value", EndDate.ToString("dd/MM/yyyy"));
                HideWebBrowser.Document.GetElementById(Controls.ConsultaDIOT.Form).InvokeMember("Submit");
                currentStep = Steps.ResultDIOT;

            }
            catch (Exception ex)
            {

                throw new Exception("PerformDIOT: " + ex.Message);
            }
        }

        /// <summary>
        /// 3. Escanear elementos HTML para obtener los operacion y cargar datos a la base y al objeto.
        /// </summary>
        private void RecoverDIOT()
        {
            try
            {
                ProgressChanged("Obteniendo declaraciones.", "");
                var formContainer = HideWebBrowser.Document.GetElementById("form1");

                // A missing form, or the portal's zero-transactions text, leaves nothing to read,
                // so the session is closed at once.
                if (formContainer == null || formContainer.InnerText.Contains("0 Transacciones encontradas"))
                {
                    LogOut();
                    return;
                }


                // Walks a fixed child-index path through the result page's nested layout to the
                // element that holds the declarations table, so it depends on that exact nesting.
                HtmlElement declaraTable = formContainer?.Children[2]?.Children[0]?.Children[0]?.Children[1].Children[0]?.Children[0];
                if (declaraTable != null)
                {
                    var tableElement = declaraTable.GetElementsByTagName("table")[0];
                    if (tableElement == null)
                    {
                        LogOut();
                        return;
                    }
                    var tbodyElements = tableElement?.GetElementsByTagName("tbody")?[0]?.GetElementsByTagName("tr");
                    if (tbodyElements == null || tbodyElements.Count <= 0)
                    {
                        LogOut();
                        return;
                    }
                    // Cells are read by position: 1 year, 2 period, 3 declaration type, 4 filing
                    // date as dd/MM/yyyy, 5 operation number. A cell that fails to convert throws
                    // and abandons the remaining rows.
                    foreach (HtmlElement row in tbodyElements)
                    {
                        var declaraEntity = new CLS_Declaracion_Info
                        {
                            Ejercicio = Convert.ToInt32(row?.Children[1]?.InnerText),
                            Periodo = row?.Children[2]?.InnerText,
                            TipoDeclaracion = row?.Children[3]?.InnerText,
                            FechaPresentacion = DateTime.ParseExact(row.Children[4]?.InnerText?.Trim(), "dd/MM/yyyy", CultureInfo.InvariantCulture),
                            NoOperacion = Convert.ToInt64(row?.Children[5]?.InnerText),
                            OrigenDeclaracion = "Informativa"
                        };

                        // The count is raised before the duplicate check, so rows that are already
                        // stored are counted too.
                        StatementsFoundCount++;
                        this.ProgressChanged($"Revisando {declaraEntity.NoOperacion}.", "Declaraciones");
                        // The operation number is the duplicate key: a row is saved only when no
                        // stored declaration has that number, so rerunning the same range adds
                        // nothing.
                        var existeDecla = declaracionBAL.GetEntityObjectByOperationNumber(
                            declaraEntity.NoOperacion
                        ) != null;
                        if (!existeDecla)
                        {
                            this.declaracionBAL.Save(declaraEntity);
                        }
                    }


                }
                // Reached whether or not the table was found; LogOut moves to the Logout step, and
                // the logout page load then reaches PerformLogOut.
                LogOut();
            }
            catch (Exception ex)
            {
                throw new Exception("RecoverDIOT: " + ex.Message);
            }
        }

        /// <summary>
        /// [Paso Opcional] cierra sesión
        /// </summary>
        private void LogOut()
        {
            // The step is set before navigating so that the logout page's completion is dispatched
            // to PerformLogOut.
            currentStep = Steps.Logout;
            HideWebBrowser.Navigate(Links.LogoutPage);
        }

        /// <summary>
        /// Terminar procesamiento.
        /// </summary>
        private void PerformLogOut()
        {
            // Final step; it runs when the logout page finishes loading after LogOut or after the
            // error path in DocumentCompleted.
            ProcessFinished();
        }

        #endregion

        /// <summary>
        /// Advances the state machine. It ignores loads that are not complete, frame loads, and
        /// pages other than the one the current step expects, then pauses one second and runs the
        /// step method for currentStep.
        /// </summary>
        protected override void SATWebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            try
            {

                if (HideWebBrowser.Document == null)
                {
                    return;
                }

                // DocumentCompleted also fires for frames; comparing the event's path with the
                // browser's own URL keeps only the top-level document.
                if (HideWebBrowser.ReadyState != WebBrowserReadyState.Complete ||
                     e.Url.AbsolutePath != (sender as WebBrowser).Url.AbsolutePath)
                {
                    return;
                }
                if (e.Url.AbsoluteUri.StartsWith("res://ieframe.dll/dnserrordiagoff.htm"))
                {
                    throw new Exception("Error interno de IE");
                }
                // After the login click, landing on the error login address means the portal
                // refused the RFC and CIEC pair.
                if (currentStep == Steps.Main && e.Url.AbsoluteUri.Contains(Links.ErrorLoginPage))
                {
                    throw new Exception("No se logró iniciar sesión, por favor revise sus datos.");
                }

                // Redirects and intermediate pages can finish loading first; in these two steps
                // only the exact expected address triggers the step, and other loads are skipped
                // until it arrives.
                if (currentStep == Steps.Consult && e.Url.AbsoluteUri != Links.ConsultDIOT)
                {
                    return;
                }

                if (currentStep == Steps.ResultDIOT && e.Url.AbsoluteUri != Links.ResultDIOT)
                {
                    return;
                }

                Wait(1);
                switch (currentStep)
                {
                    case Steps.Login:
                        PerformLogin();
                        break;
                    case Steps.Main:
                        RedirectToConsultPage();
                        break;
                    case Steps.Consult:
                        PerformDIOT();
                        break;
                    case Steps.ResultDIOT:
                        RecoverDIOT();
                        break;
                    case Steps.Logout:
                        PerformLogOut();
                        break;
                }

            }
            catch (Exception ex)
            {
                //If Error, So logout
                if (this.currentStep != Steps.Logout)
                {
                    // A failing step navigates to the logout page once, so the session still
                    // closes and PerformLogOut runs when that page loads; a failure during logout
                    // only reports the error.
                    this.currentStep = Steps.Logout;
                    HideWebBrowser.Navigate(Links.LogoutPage);
                }
                ProcessError($"SATWebBrowser_DocumentCompleted: {ex.Message}");

            }
        }
        #endregion
    }
}
