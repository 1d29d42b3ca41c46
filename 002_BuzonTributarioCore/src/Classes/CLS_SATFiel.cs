/*
 * Signs in to the SAT certificate site with the taxpayer's own e.firma through an EO WebView,
 * looks up the certificates listed for each RFC and keeps them. Start gets the .cer and .key
 * files, may arm a timer that ends the process, creates the view and runs CheckForFiels, which
 * calls login, lookup and logout in that order on the same view. Login signs a string built from a
 * page token, the RFC and the certificate serial, then injects script that submits it. The lookup
 * fills the RFC form, reads the result table with HtmlAgilityPack and adds each row to
 * Certificados, saving it unless OnlySearch is set.
 */
using BuzonTributarioCore.BusinessLayer;
using BuzonTributarioCore.EntityObjects;
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Data;
using System.Timers;
using static BuzonTributarioCore.Logic.CLS_ExceptionLogic;

namespace BuzonTributarioCore.Classes
{
    /// <summary>
    /// All navigation runs synchronously on eoView, so the work proceeds as plain method calls
    /// instead of through document events.
    /// </summary>
    public class CLS_SATFiel : CLS_SatWebBase
    {

        #region Propiedades

        #region Controls
        /// <summary>
        /// These names are looked up with getElementsByName in injected script, and WaitEO also
        /// searches for them as raw text in the page HTML.
        /// </summary>
        private struct Controls
        {
            public const string RFCInput = "txtRFC";
            public const string RFCButton = "btnRFC";
            public const string FormTable = "recuperacionForm";
            public const string BackButton = "btnRev";
        }
        #endregion

        #region Links
        /// <summary>
        /// LoginPage carries the certisat address as its target, so a successful sign-in can land
        /// on FielBasePage, which PerformFiels checks for.
        /// </summary>
        private struct Links
        {
            public const string MainPage = "https://ptscdecprov.clouda.sat.gob.mx";
            public const string FielBasePage = "https://aplicacionesc.mat.sat.gob.mx/certisat/";
            public const string LoginPage = "https://loginc.mat.sat.gob.mx/nidp/idff/sso?id=XACCertiSAT&sid=0&option=credential&sid=0&target=https%3A%2F%2Faplicacionesc.mat.sat.gob.mx%2Fcertisat%2F";
            public const string FielPage = "https://aplicacionesc.mat.sat.gob.mx/certisat/recuperacion.do?menu=recuperacion";
            public const string LogOutPage = "https://aplicacionesc.mat.sat.gob.mx/certisat/opcionesGenerales.do?topMenu=salir";

        }
        #endregion

        public enum Steps
        {
            MainPage,
            FielLogin,
            OnFiel,
            LogOut
        }

        /// <summary>
        /// Pagina Actual.
        /// </summary>
        public static Steps CurrentStep = Steps.MainPage;

        /// <summary>
        /// Logica de negocio de certificados.
        /// </summary>
        private readonly CLS_Certificado_BAL certificadoBAL;

        /// <summary>
        /// Control Vista del EO Webview.
        /// </summary>
        private EO.WebBrowser.WebView eoView;

        /// <summary>
        /// Lista de RFC's a los que se les realizará la consulta en la cuenta de E.FIRMA
        /// </summary>
        public List<string> RFCList { get; set; }

        /// <summary>
        /// Lista de Certificados obtenidos.
        /// </summary>
        public List<CLS_Certificado_Info> Certificados { get; private set; }

        /// <summary>
        /// Proceso que está sincronizando.
        /// </summary>
        protected override CLS_Bitacora_Info.SyncProcessType SyncProcess { get; set; } = CLS_Bitacora_Info.SyncProcessType.Certificados;

        #endregion

        #region Counter

        /// <summary>
        /// Counts EFirmaLogin retries while the token field is missing; it is capped at 10 and only
        /// ever incremented, so the cap holds for the life of the object.
        /// </summary>
        int _attemps = 0;

        #endregion

        #region Contructor y Destructor

        /// <summary>
        /// Contructor.
        /// </summary>
        public CLS_SATFiel()
        {
            certificadoBAL = new CLS_Certificado_BAL();
        }

        #endregion

        #region Evento Public Void

        /// <summary>
        /// Proceso para comenzar la descarga de certificados.
        /// </summary>
        /// <param name="FielConfig">Configuracion de FIEL</param>
        public override void Start(CLS_FielTemporalInfo FielConfig)
        {
            try
            {
                this.FielConfig = FielConfig;

                //Descargamos arhivos de la Fiel para iniciar la sesion.
                if (DownloadCerKey(this.FielConfig))
                {

                    // WaitForFinish only decides whether the timer is armed; the lookup below runs
                    // synchronously either way.
                    if (WaitForFinish)
                    {

                        //Puntuar el tiempo maximo de espera
                        if (TimeOut > 0)
                        {
                            // TimeOut is in minutes: a value of 2 gives 2 * 1000 * 60 = 120000 ms,
                            // and AutoReset false makes the timer fire once.
                            Timer timer = new Timer(TimeOut * 1000 * 60)
                            {
                                AutoReset = false
                            };

                            timer.Elapsed += (s, e) =>
                            {
                                // Ends the whole process with exit code 1, not just this run, from
                                // the timer's thread-pool thread.
                                Environment.Exit(1);
                            };

                            timer.Start();
                        }
                    }

                    // The view is created only after the FIEL files are downloaded, and every
                    // later step uses this same instance.
                    eoView = CLS_EOWebView.Create();

                    CheckForFiels();

                }
                else
                {
                    // No view is created on this path, so CheckForFiels and its logout never run.
                    ProcessError("No se pudieron descargar correctamente los archivos de la Fiel.");
                }

            }
            catch (Exception ex)
            {
                // Only the message is kept; the inner exception and its stack trace are dropped.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Login por FIEl de sat.gob.mx
        /// </summary>
        private void EFirmaLogin()
        {
            // Checks run in order: both files must exist, the password and RFC must be non-blank
            // after trimming, and the extensions must be .cer and .key ignoring case, so a file
            // named cert.Cer passes.
            try
            {

                // Verificamos que los archivos existan en la ruta indicada.
                if (!File.Exists(FielConfig.RutaCertificado))
                {
                    throw new Exception($"No existe el certificado en la ruta: {FielConfig.RutaCertificado}");
                }

                if (!File.Exists(FielConfig.RutaKey))
                {
                    throw new Exception($"No existe la clave privada en la ruta: {FielConfig.RutaKey}");
                }

                // Validamos que la contraseña se haya indicado
                if (string.IsNullOrEmpty(FielConfig.ClavePrivada.Trim()))
                {
                    throw new Exception("No se ha especificado la contraseña de clave privada");
                }

                // Validamos que el RFC se haya indicado
                if (string.IsNullOrEmpty(FielConfig.RFC.Trim()))
                {
                    throw new Exception("No se ha especificado el RFC");
                }

                // Validamos que el formato de los archivos de las FIEL se hayan seleccionado correctamente
                if (Path.GetExtension(FielConfig.RutaCertificado).ToString().ToUpper() != ".CER")
                {
                    throw new Exception("El certificado no es válido, se requiere un archivo *.cer");
                }

                if (Path.GetExtension(FielConfig.RutaKey).ToString().ToUpper() != ".KEY")
                {
                    throw new Exception("El certificado no es válido, se requiere un archivo *.key");
                }


                X509Certificate2 X509Cer = new X509Certificate2();
                byte[] rawCert = ReadFile(FielConfig.RutaCertificado);

                X509Cer.Import(rawCert);
                string serialNumber = X509Cer.SerialNumber;

                // GetSerialNumber returns the serial bytes in little-endian order; each byte
                // becomes one ASCII character here, and the loop below prepends each character, so
                // characters c, b, a come out as abc, in the order SerialNumber shows.
                string number = Encoding.ASCII.GetString(X509Cer.GetSerialNumber());
                string Serie = string.Empty;

                foreach (char c in number.ToString())
                {
                    Serie = string.Format("{0}{1}", c, Serie);
                }

                // The login page must expose a tokenuuid element; a JSNull result means it has not
                // rendered yet.
                var getTokenInfo = eoView.EvalScript("document.getElementById('tokenuuid')");

                // Retries by reloading the login page, waiting 3 seconds and recursing; once 10
                // attempts are used it falls through and reads the token anyway.
                if (getTokenInfo is EO.WebBrowser.JSNull && _attemps < 10)
                {
                    _attemps++;
                    eoView.LoadUrlAndWait(Links.LoginPage);
                    Wait(seconds: 3);
                    EFirmaLogin();
                    return;
                }

                string toketUUID = ((string)eoView.EvalScript("document.getElementById('tokenuuid').value"));
                // The string to sign is the page token, the RFC and the reversed serial joined by
                // '|'.
                string cadenaOriginal = $"{toketUUID}|{FielConfig.RFC}|{Serie}";

                var openSSLKEY = new CLS_Opensslkey();
                // CLS_Opensslkey signs with the .key file and its password, and the result is
                // embedded in the injected function below.
                string laFirma = openSSLKEY.SignString(FielConfig.RutaKey, FielConfig.ClavePrivada, cadenaOriginal);

                // FirmaGenerica sets the token field to Base64(Base64(co) + '#' +
                // Base64(signature)) using the page's own Base64 object and then submits certform.
                string Firma = "";
                Firma = Firma + "function FirmaGenerica() {";
                Firma = Firma + string.Format("    var co = \"{0}\";", cadenaOriginal);
                Firma = Firma + string.Format("    var laFirma = Base64.encode(\"{0}\");", laFirma);
                Firma = Firma + string.Format("    var token = Base64.encode(Base64.encode(co) + \"#\" + laFirma);", "");
                Firma = Firma + string.Format("    document.getElementById(\"token\").value = token;", "");
                Firma = Firma + string.Format("    document.getElementById(\"certform\").submit();", "");
                Firma = Firma + "}";

                // The function text uses only double quotes, so it can sit inside the
                // single-quoted script.text literal; appending it to head makes FirmaGenerica
                // callable by later EvalScript calls.
                StringBuilder JSScript = new StringBuilder();
                JSScript.Append("var script = document.createElement('script'); ");
                JSScript.Append("script.type ='text/javascript'; ");
                JSScript.Append("script.text = '" + Firma + "'; ");
                JSScript.Append("document.getElementsByTagName('head')[0].appendChild(script);");
                eoView.EvalScript(JSScript.ToString());

                // The expiration string is parsed, formatted with "U" (full date and time
                // converted to universal time) and parsed back, so DatetimeComplete holds the
                // expiration in UTC.
                DateTime FechaCaducidad = Convert.ToDateTime(X509Cer.GetExpirationDateString());

                var FechaCaducidadLocal = FechaCaducidad.ToString("U");
                var DatetimeComplete = Convert.ToDateTime(FechaCaducidadLocal);
                // fert is that UTC time as yyMMddHHmmss followed by Z, written to the page's fert
                // field before submitting.
                string fert = $"{DatetimeComplete.ToString("yyMMddHHmmss")}Z";

                // The expiry check runs after the script is injected but before anything is
                // submitted.
                if (DatetimeComplete < DateTime.Now) throw new Exception("No se puede iniciar sesión: E.FIRMA Vencida");

                eoView.EvalScript("document.getElementById('fert').value = '" + fert + "';");
                // fert is set first because FirmaGenerica submits the form straight away.
                eoView.EvalScript("FirmaGenerica();");

                var messageError = ((string)eoView.EvalScript("document.getElementById('divError').innerHTML;"));

                // Only the revocation message stops the login; any other text in divError is
                // ignored and the method returns normally.
                if (!string.IsNullOrEmpty(messageError))
                {

                    if (messageError.Contains("E.FIRMA está revocada"))
                    {
                        throw new Exception("No se puede acceder al aplicativo porque su E.FIRMA está revocada.");
                    }
                }

                // Waits 5 seconds and pumps messages so the submitted form can finish before the
                // caller moves on.
                Wait(5);
                System.Windows.Forms.Application.DoEvents();
                Console.WriteLine("Sesión iniciada correctamente");

            }

            catch (Exception ex)
            {
                throw new Exception($"Login_eFirmaSAT: {ex.Message}");
            }
        }

        /// <summary>
        /// Proceso para ejecutar consulta de certificados de FIEL.
        /// </summary>
        private void CheckForFiels()
        {
            // On any failure logout still runs before the error is rethrown with this method's
            // name prefixed.
            try
            {
                //Login por fiel
                PerformLoginByFiel();

                //Consulta de FIELs.
                PerformFiels();

                //Finalize session.
                PerformLogOut();
            }
            catch (Exception ex)
            {
                PerformLogOut();
                throw new Exception($"CheckForFiels: {ex.Message}");
            }
        }

        /// <summary>
        /// Acceso en pagina de inicio de sesion por FIEL.
        /// </summary>
        private void PerformLoginByFiel()
        {

            try
            {

                ProgressChanged("Iniciando sesión por eFirma.", "");

                //Navegar a la url de login.
                eoView.LoadUrlAndWait(Links.LoginPage);

                // Called with the login page already loaded; EFirmaLogin reloads it itself if the
                // token field is missing.
                EFirmaLogin();

            }
            catch (Exception ex)
            {
                throw new Exception($"PerformLoginByFiel: {ex.Message}");
            }
        }


        /// <summary>
        /// Consulta en la pagina de recuperacion de FIEL de SAT.
        /// </summary>
        private void PerformFiels()
        {
            try
            {
                // Without a list from the caller, only the RFC of the FIEL itself is queried.
                RFCList = RFCList ?? new List<string> { FielConfig.RFC };

                Wait(5);
                // Checked on the page left by the login submission, before navigating away from
                // it.
                if(eoView?.GetHtml()?.Contains("The maximum number of allowable sessions has been reached.") == true)
                {
                    throw new Exception("El numero de sesiones permitidas a sido rebasado.");
                }

                //Url de fiels basico para iniciar la navegacion.
                eoView.LoadUrlAndWait(Links.FielPage);
                Wait(5);

                if (string.IsNullOrEmpty(eoView.Url))
                {
                    throw new Exception("Error al cargar la pagina principal del sat.");
                }

                //Validacion: SAT ha sacado del la session.
                if (eoView.Url.Contains("https://loginc.mat.sat.gob.mx"))
                {
                    // If the site sent the view back to its login host, sign in again and continue
                    // with whatever page that leaves.
                    PerformLoginByFiel();
                }

                //Validacion: 500 internal server error
                if (eoView.GetHtml().Contains("HTTP 500 Internal Server Error"))
                {
                    throw new Exception("Error interno del servidor del sat (HTTP 500).");
                }

                //Validacion: iniciamos sesion y nos ha redirigigo a la pagina principal
                if (string.Equals(eoView.Url, "https://aplicacionesc.mat.sat.gob.mx/certisat/", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Landing on the certisat root after login means the recovery page must be
                    // requested again.
                    eoView.LoadUrlAndWait(url: Links.FielPage);
                    Wait(5);
                }


                // Polls once per second for the RFC input name in the HTML, so this gives up after
                // about 30 seconds.
                var timeout = 30;

                while (!eoView.GetHtml().Contains("txtRFC"))
                {
                    Wait(1);
                    timeout--;
                    if (timeout == 0)
                    {
                        throw new Exception("No se logro completar la carga de la pagina del sat.");
                    }
                }

                foreach (string RFC in RFCList)
                {


                    ProgressChanged("Validación FIEL", "Obteniendo datos del RFC: " + RFC);

                    //Validar que exista el control antes de obtenerlo.
                    WaitEO(eoView, Controls.RFCInput, 30);

                    // The RFC is placed inside a single-quoted script literal and assigned to the
                    // first element with that name.
                    eoView.EvalScript($"document.getElementsByName('{Controls.RFCInput}')[0].value = '{RFC}';");

                    //Validar que exista el control antes de obtenerlo.
                    WaitEO(eoView, Controls.RFCButton, 30);

                    eoView.EvalScript($"var rfcButton = document.getElementsByName('{Controls.RFCButton}')[0]; rfcButton.click();");
                    // A fixed 4-second wait after clicking gives the result table time to appear
                    // before it is read.
                    Wait(4);


                    //Extrae la informacion de los certificados del SAT y guarda la lista de certificados.
                    ExtractFielData(RFC);


                    // The back button returns to the RFC search, so the next iteration finds
                    // txtRFC again.
                    WaitEO(eoView, Controls.BackButton, 30);

                    //Regresamos a la busqueda por RFC.
                    eoView.EvalScript($"var backButton = document.getElementsByName('{Controls.BackButton}')[0]; backButton.click();");
                    Wait(3);

                }

            }
            catch (Exception ex)
            {
                throw new Exception($"PerformFiels: {ex.Message}");
            }

        }

        /// <summary>
        /// Espera a un control este disponible.
        /// </summary>
        /// <param name="eoView">Navegador EO.</param>
        /// <param name="field">Control a disponer.</param>
        /// <param name="seconds">Segundos maximos de espera</param>
        private void WaitEO(EO.WebBrowser.WebView eoView, string field, int seconds)
        {
            // Polls the whole HTML without pausing until the deadline; a match on the name
            // anywhere in the markup counts, and on timeout it throws naming the control.
            DateTime maxDateToWaitOn = DateTime.Now.AddSeconds(value: seconds);
            while (maxDateToWaitOn > DateTime.Now)
            {
                var getFieldContent = eoView.GetHtml();
                if (getFieldContent?.Contains(field) == true)
                {
                    return;
                }
            }

            throw new Exception($"Timeout vencido no se pudo cargar el control {field}");
        }

        /// <summary>
        /// Obtiene la informacion del FIEL
        /// </summary>
        /// <param name="RFC">RFC consultado.</param>
        private void ExtractFielData(string RFC)
        {
            try
            {
                // The script's last expression is its result: the string 'null' when no
                // recuperacionForm element exists, otherwise that element's inner HTML.
                var scriptAccesToHtml = new StringBuilder();
                scriptAccesToHtml.Append($"var formTable = document.getElementsByName('{Controls.FormTable}')[0]; ");
                scriptAccesToHtml.Append("if ( formTable == null ) { 'null'; } else { formTable.innerHTML; }");

                var result = ((string)eoView.EvalScript(scriptAccesToHtml.ToString()));
                // A missing form adds nothing for that RFC and raises no error.
                if (result != "null")
                {
                    ExtractFielData(result, RFC);
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"ExtractFielsData: {ex.Message}");
            }

        }

        /// <summary>
        /// Extraccion de informacion
        /// </summary>
        /// <param name="HTML">HTML a extraer informacion.</param>
        /// <param name="RFC">RFC consultado.</param>
        private void ExtractFielData(string HTML, string RFC)
        {

            // Newlines are stripped and the fragment wrapped in a div so CreateNode gets one root;
            // rows come from the first tbody of the first table nested in the first table, and
            // First throws if a level is missing, which surfaces as an ExtractFielData error.
            try
            {

                // Created on first use and appended to across all RFCs in the run.
                Certificados = Certificados ?? new List<CLS_Certificado_Info>();

                // Cargamos el Html a HTMLAgilityPack
                var formTable = HtmlNode.CreateNode($"<div>{HTML.Replace("\n", "").Replace("\r", "")}</div>")
                    ?.Descendants("table")
                    ?.First()
                    ?.Descendants("table")
                    ?.First()
                    ?.Descendants("tbody")
                    ?.First()
                    ?.Descendants("tr")
                    .ToList();

                if (formTable == null) return;

                foreach (var rowItem in formTable)
                {
                    var certificateInfo = new CLS_Certificado_Info
                    {
                        RFC = RFC
                    };

                    // Cells are read at odd child indices 1 to 9, skipping the nodes between them;
                    // text is trimmed and &nbsp; entities removed.
                    certificateInfo.NumeroSerie = rowItem?.ChildNodes[1]?.InnerText?.Trim()?.Replace("&nbsp;", "");
                    certificateInfo.Estado = rowItem?.ChildNodes[3]?.InnerText?.Trim()?.Replace("&nbsp;", "");
                    certificateInfo.Tipo = rowItem?.ChildNodes[5]?.InnerText?.Trim()?.Replace("&nbsp;", "");
                    // Only the first 10 characters, the length of a yyyy-MM-dd value, are parsed,
                    // dropping any time part; shorter text makes Substring throw.
                    certificateInfo.FechaInicial = DateTime.ParseExact(rowItem?.ChildNodes[7]?.InnerText?.Replace("&nbsp;", "")?.Substring(0, 10)?.Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture);
                    certificateInfo.FechaFinal = DateTime.ParseExact(rowItem?.ChildNodes[9]?.InnerText?.Replace("&nbsp;", "")?.Substring(0, 10)?.Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture);

                    //Guardamos la informacion en base de datos.
                    if (!OnlySearch)
                    {
                        // Saving is skipped when OnlySearch is set, but every row is still added
                        // to Certificados.
                        certificadoBAL.SaveIfNotExist(certificateInfo);
                    }

                    Certificados.Add(certificateInfo);

                }

            }
            catch (Exception ex)
            {
                // Unlike the other wrappers, this message also carries the stack trace.
                throw new Exception($"ExtractFielData: {ex.Message}, \n{ex.StackTrace}");
            }

        }

        /// <summary>
        /// Ejecutamos logout de pagina.
        /// </summary>
        private void PerformLogOut()
        {
            try
            {
                // The view is disposed right after logout, so a later run needs Start to create a
                // new one.
                eoView.LoadUrlAndWait(Links.LogOutPage);
                eoView.Dispose();

                // ProcessFinished is called last, after the session is closed and the view
                // released.
                ProcessFinished();
            }
            catch (Exception ex)
            {

                throw new Exception($"PerformLogOut: {ex.Message}");
            }
        }
        #endregion

        #region Eventos y Sub Rutinas

        /// <summary>
        /// Left empty because this class works through eoView and never relies on WinForms document
        /// events.
        /// </summary>
        protected override void SATWebBrowser_DocumentCompleted(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
        {

        }
        #endregion
    }

}
