using BuzonTributarioCore.BusinessLayer;
using BuzonTributarioCore.EntityObjects;
using BuzonTributarioCore.Logic.Extensions;
using System;
using System.Linq;
using System.Windows.Forms;
using static BuzonTributarioCore.Logic.CLS_ExceptionLogic;

namespace BuzonTributarioCore.Classes
{

    /// <summary>
    /// Metodos de Consulta y Declaracion DIOT.
    /// </summary>
    public class CLS_SATDIOT : CLS_SatWebBase
    {

        #region Propiedades

        #region Enum Controls

        public struct Controls
        {
            public struct ConsultaDIOT
            {

                /// <summary>
                /// Input del la fecha inicial para el intervalo de busquedas.
                /// </summary>
                public const string InitialDateInput = "FechaIni";

                /// <summary>
                /// Input del la fecha final para el intervalo de busquedas.
                /// </summary>
                public const string EndDateInput = "FechaFin";

                /// <summary>
                /// Control de formulario.
                /// </summary>
                public const string Form = "form1";

            }

            public struct Login
            {
                public const string RFCInput = "bUsername";
                public const string PasswordInput = "Password";
                public const string SubmitButton = "submit1";
            }
        }
        #endregion

            /// <summary>
            /// Pasos para la obtencion de declaraciones DIOT.
            /// </summary>
            public enum Steps
            {
                Login,
                Main,
                Consult,
                ResultDIOT,
                Logout,
            }


      
        #region Links

        /// <summary>
        /// Links Sistemas del SAT
        /// </summary>
        public struct Links
        {

            /// <summary>
            /// Pagina de Login
            /// </summary>
            public const string LoginPage = "https://www.consulta.sat.gob.mx/_mem_bin/FormsLogin.asp?/consultatransaccion/";

            /// <summary>
            /// Login Error page
            /// </summary>
            public const string ErrorLoginPage = "https://www.consulta.sat.gob.mx/_mem_bin/formslogiN.asp?/CONSULTATRANSACCION/&contra=false";

            /// <summary>
            /// Pagina Principal
            /// </summary>
            public const string MainPage = "https://www.consulta.sat.gob.mx/CONSULTATRANSACCION/";

            /// <summary>
            /// Consulta DIOT
            /// </summary>
            public const string ConsultDIOT = "https://www.consulta.sat.gob.mx/CONSULTATRANSACCION/Fechas.asp";

            /// <summary>
            /// Resultado de la consulta DIOT
            /// </summary>
            public const string ResultDIOT = "https://www.consulta.sat.gob.mx/CONSULTATRANSACCION/ConsultaDIOTIETU.asp";

            /// <summary>
            /// LogOut Page.
            /// </summary>
            public const string LogoutPage = "https://www.consulta.sat.gob.mx/CONSULTATRANSACCION/Logout.asp";

        }

        #endregion

        /// <summary>
        /// Paso actual del proceso.
        /// </summary>
        private Steps currentStep;

        /// <summary>
        /// Clase de logica de negocios de declaracion.
        /// </summary>
        private CLS_Declaracion_BAL declaracionBAL;

        /// <summary>
        /// Fecha Inicial para realizar la consulta.
        /// </summary>
        public DateTime InitialDate { get; set; }

        /// <summary>
        /// Fecha Final para realizar la consulta.
        /// </summary>
        public DateTime EndDate { get; set; }

        /// <summary>
        /// Proceso que está sincronizando.
        /// </summary>
        protected override CLS_Bitacora_Info.SyncProcessType SyncProcess { get; set; } = CLS_Bitacora_Info.SyncProcessType.DeclaracionInformativa;

        #endregion

        #region Constructor

        /// <summary>
        /// Contructor.
        /// </summary>
        public CLS_SATDIOT() { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="webBrowser">Control de navegador.</param>
        public CLS_SATDIOT(WebBrowser webBrowser)
            : base(webBrowser)
        {
        }
        #endregion

        #region Metodos

        /// <summary>
        /// Proceso de inicia la consulta.
        /// </summary>
        /// <param name="fielConfig">Configuracion de FIEL.</param>
        public override void Start(CLS_FielTemporalInfo fielConfig)
        {
            try
            {
                this.FielConfig = fielConfig;

                // Created on every Start so it uses the ConnectionString current at that moment.
                // RecoverDIOT depends on it being set.
                declaracionBAL = new CLS_Declaracion_BAL(ConnectionString);

                //Descargamos arhivos de la Fiel para iniciar la sesion.
                if (DownloadCerKey(this.FielConfig))
                {

                    // Reset before navigating, because the wait below polls IsFinished and a value
                    // left from an earlier run would end it at once.
                    IsFinished = false;

                    // The first DocumentCompleted for the login page has to run PerformLogin, so
                    // the step is set before Navigate.
                    currentStep = Steps.Login;

                    //Navegamos al login del sat.
                    HideWebBrowser.Navigate(Links.LoginPage);

                    // When WaitForFinish is false, Start returns right after navigating and the
                    // flow continues in the DocumentCompleted events.
                    if (WaitForFinish)
                    {

                        //Puntuar el tiempo maximo de espera
                        if (TimeOut > 0)
                        {
                            // TimeOut is in the unit that WaitToComplete expects. A value of 0 or
                            // less means wait with no limit.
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


                        // Errors raised inside the event handler only reach ErrorMessage. Turning
                        // it into an exception here gives a blocking caller a failure it can see.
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
                // Only the message is kept when rethrowing. The original stack trace and exception
                // type are lost.
                throw new Exception(ex.Message);
            }
        }


        /// <summary>
        /// Iniciar Sesion.
        /// </summary>
        private void PerformLogin()
        {
            try
            {

                ProgressChanged($"Iniciando Sesión", "");

                //Obtenemos la configuracion global.
                var configurationInfo = new CLS_Configuracion_BAL(ConnectionString).GetDefaultObject();

                //Validamos que exista la clave CIEC a utilizar.
                string passwordCIEC = configurationInfo?.ClaveCIEC;
                // The CIEC password comes from the stored default configuration, not from
                // FielConfig. A missing configuration row and an empty password both end here.
                if (string.IsNullOrEmpty(passwordCIEC))
                {
                    throw new Exception("No se tiene configurado la clave CIEC en el sistema.");
                }

                //Ingresamos el RFC y la contraseña.
                HideWebBrowser.Document.GetElementById(Controls.Login.RFCInput).SetAttribute("value", FielConfig.RFC);
                // Values are written straight into the DOM attributes, and the login form is
                // submitted by clicking its button instead of through a web request.
                HideWebBrowser.Document.GetElementById(Controls.Login.PasswordInput).SetAttribute("value", passwordCIEC);
                // The submit only starts a navigation. The step change below makes sure the next
                // page load is handled as Main.
                HideWebBrowser.Document.GetElementById(Controls.Login.SubmitButton).InvokeMember("Click");

                //Cambiamos el paso a Main del SAT.
                currentStep = Steps.Main;

            }
            catch (Exception ex)
            {
                throw new Exception($"PerformLogin: {ex.Message}");
            }
        }


        /// <summary>
        /// Navegando de Pagina Principal a Consulta DIOT.
        /// </summary>
        private void RedirectToConsultPage()
        {
            try
            {

                ProgressChanged($"Redirigiendo a principal.", "");

                //Cambiamos el paso actual a Consult.
                currentStep = Steps.Consult;

                //Navegamos a la pagina de consulta de DIOT
                HideWebBrowser.Document.InvokeScript("ConsultaDiotIetu", new object[] { 1 });

            }
            catch (Exception ex)
            {
                throw new Exception($"RedirectToConsultPage: {ex.Message}");
            }
        }


        /// <summary>
        /// Ejecucion de busqueda de Declaraciones DIOT.
        /// </summary>
        private void PerformDIOT()
        {
            try
            {

                ProgressChanged($"Aplicando intervalo de fechas.", "");

                //Ingresamos las fechas en formato dd/mm/yyyy.
                HideWebBrowser.Document.GetElementById(Controls.ConsultaDIOT.InitialDateInput).SetAttribute("value", InitialDate.ToString(format: "dd/MM/yyyy"));
                // Both dates use the fixed "dd/MM/yyyy" pattern. For example, 5 March 2021 becomes
                // "05/03/2021". The portal expects day first, whatever the machine culture is.
                HideWebBrowser.Document.GetElementById(Controls.ConsultaDIOT.EndDateInput).SetAttribute("value", EndDate.ToString(format: "dd/MM/yyyy"));

                //Ejecutamos la busqueda.
                HideWebBrowser.Document.GetElementById(Controls.ConsultaDIOT.Form).InvokeMember("Submit");

                //Cambaimos el paso a ResultDIOT.
                currentStep = Steps.ResultDIOT;

            }
            catch (Exception ex)
            {
                throw new Exception($"PerformDIOT: {ex.Message}");
            }
        }


        /// <summary>
        /// Recupera las declaraciones seleccionadas.
        /// </summary>
        private void RecoverDIOT()
        {
            try
            {
                ProgressChanged($"Obteniendo declaraciones.", "");

                //Obtenemos el formulario.
                var formInfo = HideWebBrowser.Document.GetElementById(Controls.ConsultaDIOT.Form);

                // The portal's text for an empty result. It is treated like a missing form: log
                // out without saving anything.
                if (formInfo == null || formInfo.InnerText.Contains("0 Transacciones encontradas"))
                {
                    LogOut();
                    return;
                }

                //Obtenemos el cuerpo de la tabla.
                var tableChildrens = formInfo?.Children[2]?.Children[0]?.Children[0]?.Children[1].Children[0]?.Children[0];
                if (tableChildrens != null)
                {

                    //Obtenemos la tabla.
                    var table = tableChildrens.GetElementsByTagName("table")[0];
                    if (table == null)
                    {
                        LogOut();
                        return;
                    }

                    //Obtenemos el cuerpo de la tabla.
                    var bodyRows = table.GetElementsByTagName("tbody")?[0]?.GetElementsByTagName("tr");

                    // Every early exit still calls LogOut so the flow reaches the Logout step and
                    // finishes.
                    if (bodyRows == null || bodyRows.Count <= 0)
                    { 
                        LogOut();
                        return;
                    }


                    // The row cells are read by position: 1 year, 2 period, 3 declaration type, 4
                    // filing date, 5 operation number. A row that does not parse throws and stops
                    // the remaining rows.
                    foreach (HtmlElement report in bodyRows)
                    {


                        //Escribimos la informacion de la fila a objeto.
                        var declaracionInfo = new CLS_Declaracion_Info()
                        {
                            Ejercicio = Convert.ToInt32(report?.Children[1]?.InnerText),
                            Periodo = report?.Children[2]?.InnerText,
                            TipoDeclaracion = report?.Children[3]?.InnerText,
                            FechaPresentacion = DateTime.ParseExact(report.Children[4]?.InnerText?.Trim(), "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture),
                            NoOperacion = Convert.ToInt64(report?.Children[5]?.InnerText),
                            OrigenDeclaracion = "Informativa"
                        };

                        ProgressChanged($"Revisando {declaracionInfo.NoOperacion}.", "Declaraciones");
                        //Validamos que no exista la declaracion.
                        var declaracionResult = declaracionBAL.GetEntityObjectByOperationNumber(declaracionInfo.NoOperacion);
                        // The operation number is the duplicate key. Rows already stored are
                        // skipped, so running the same date range again only adds new
                        // declarations.
                        if (declaracionResult != null) continue;

                        declaracionBAL.Save(declaracionInfo);

                    }

                }

                LogOut();
            }
            catch (Exception ex)
            {
                throw new Exception($"RecoverDIOT: {ex.Message}");
            }
        }


        /// <summary>
        /// Logout page.
        /// </summary>
        private void LogOut()
        {
            // The step is set before navigating so the logout page's DocumentCompleted calls
            // PerformLogOut.
            currentStep = Steps.Logout;
            HideWebBrowser.Navigate(Links.LogoutPage);
        }

        /// <summary>
        /// Cerrar Session.
        /// </summary>
        private void PerformLogOut()
        {
            // Called only when the logout page finishes loading, which ends the wait in Start.
            ProcessFinished();
        }
        #endregion

        #region Eventos

        /// <summary>
        /// Drives the DIOT flow as a state machine. Each finished page load runs the action for
        /// currentStep, and that action sets the next step before or after starting the navigation
        /// that raises this event again.
        /// </summary>
        protected override void SATWebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            try
            {

                if (HideWebBrowser.Document == null)
                {
                    return;
                }

                // Ignore intermediate loads such as frames. Only the top-level page whose path
                // matches the browser's current URL drives a step, so each step runs once per
                // navigation.
                if (HideWebBrowser.ReadyState != WebBrowserReadyState.Complete || e.Url.AbsolutePath != (sender as WebBrowser).Url.AbsolutePath)
                {
                    return;
                }

                // Internet Explorer's built-in DNS error page. Throwing here sends the flow to the
                // catch block, which logs out and reports the error.
                if (e.Url.AbsoluteUri.StartsWith("res://ieframe.dll/dnserrordiagoff.htm"))
                {
                    throw new Exception("Error interno de IE");
                }

                // After the login submit, the portal redirects to this URL when the credentials
                // are rejected. It is checked only in the Main step, so the login page loaded
                // during the Login step is not treated as a failure.
                if (currentStep == Steps.Main && e.Url.AbsoluteUri.Contains(Links.ErrorLoginPage))
                {
                    throw new Exception("No se logró iniciar sesión, por favor revise sus datos.");
                }

                // Calling the consult script can load other pages first. Waiting for the exact
                // consult URL keeps PerformDIOT from looking for date inputs that are not there
                // yet.
                if (currentStep == Steps.Consult && e.Url.AbsoluteUri != Links.ConsultDIOT)
                {
                    return;
                }

                // Same guard for the results page. RecoverDIOT reads the table only from this
                // exact URL.
                if (currentStep == Steps.ResultDIOT && e.Url.AbsoluteUri != Links.ResultDIOT)
                {
                    return;
                }


                //Esperamos la carga de la pagina del sat.
                Wait(1);

                // Logout is not a terminal value of the switch. It runs once more when the logout
                // page finishes loading, and then PerformLogOut ends the process.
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

                //Validamos que no estemos en logout.
                if (currentStep != Steps.Logout)
                {
                    LogOut();
                }

                // ProcessError runs after the logout navigation has started, so ErrorMessage is
                // set by the time Start checks it.
                ProcessError($"SATWebBrowser_DocumentCompleted: {ex.Message}");
            }
        }
        #endregion

    }
}
