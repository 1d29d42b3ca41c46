/*
 * Signs in to the SAT certificate portal with the e.firma and reads the certificate table shown
 * for each RFC, keeping the rows in Certificados and, unless OnlySearch is set, storing the ones
 * not saved yet. Instead of reacting to page events, it drives an EO WebView synchronously. Start
 * downloads the FIEL files, creates the view and calls CheckForFiels, which runs login, extraction
 * and logout in that order on the calling thread. The login signs a string built from a page
 * token, the RFC and the certificate serial with the private key, and submits it through a script
 * injected into the page.
 */
using BuzonTributarioCore.BusinessLayer;
using BuzonTributarioCore.EntityObjects;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows.Forms;

namespace BuzonTributarioCore.Classes
{
    public class CLS_SATFiel : CLS_SatWebBase
    {
        #region [Declaraciones]

        public enum Steps
        {
            MainPage = 0,
            FielLogin = 1,
            OnFiel = 2,
            LogOut = 3,
        }

        struct Links
        {
            public const string MainPage = "https://ptscdecprov.clouda.sat.gob.mx";
            public const string FielBasePage = "https://aplicacionesc.mat.sat.gob.mx/certisat/";
            public const string LoginPage = "https://loginc.mat.sat.gob.mx/nidp/idff/sso?id=XACCertiSAT&sid=0&option=credential&sid=0&target=https%3A%2F%2Faplicacionesc.mat.sat.gob.mx%2Fcertisat%2F";
            public const string FielPage = "https://aplicacionesc.mat.sat.gob.mx/certisat/recuperacion.do?menu=recuperacion";
            public const string LogOutPage = "https://aplicacionesc.mat.sat.gob.mx/certisat/opcionesGenerales.do?topMenu=salir";
        }

        struct Controls
        {

            public const string RFCInput = "txtRFC";
            public const string RFCButton = "btnRFC";
            public const string FormTable = "recuperacionForm";
            public const string BackButton = "btnRev";
        }
        #endregion

        #region [Propiedades]

        /// <summary>
        /// RFC a buscar, si no se rellena se usa el configurado.
        /// </summary>
        public List<string> RFCList { get; set; }
        /// <summary>
        /// Filled by ExtractFielData across every RFC in the run; it is created on first use, so it
        /// stays null when no result form is found.
        /// </summary>
        public List<CLS_Certificado_Info> Certificados { get; private set; }
        public static Steps CurrentStep;


        private CLS_Certificado_BAL certificadoBAL;
        private EO.WebBrowser.WebView eoView;
        protected override CLS_Bitacora_Info.SyncProcessType SyncProcess { get; set; } = CLS_Bitacora_Info.SyncProcessType.Certificados;
        /// <summary>
        /// Counts reloads of the login page in EFirmaLogin while the token field is missing; after
        /// ten reloads it stops reloading and reads the token anyway. It is only ever increased, so
        /// the limit applies over the instance's whole lifetime.
        /// </summary>
        private int _attemps;
        #endregion

        #region [Constructor]
        public CLS_SATFiel()
        {
            this.certificadoBAL = new CLS_Certificado_BAL();

        }


        #endregion

        #region [Métodos]
        /// <summary>
        /// Iniciar proceso.
        /// </summary>
        public override void Start(CLS_FielTemporalInfo FielConfig)
        {
            try
            {
                this.FielConfig = FielConfig;
                if (DownloadCerKey(FielConfig))
                {
                    // Here TimeOut is in minutes, because times 1000 times 60 gives the timer
                    // interval in milliseconds. The timer fires once, since AutoReset is false,
                    // and ends the whole process with exit code 1 rather than cancelling only this
                    // run.
                    if (WaitForFinish && TimeOut > 0)
                    {
                        System.Timers.Timer t = new System.Timers.Timer(TimeOut * 1000 * 60);
                        t.AutoReset = false;
                        t.Elapsed += (s, e) =>
                        {
                            Environment.Exit(1);
                        };
                        t.Start();
                    }
                    this.eoView = CLS_EOWebView.Create();
                    // Runs the full login, extraction and logout sequence synchronously, so it
                    // finishes before Start returns.
                    CheckForFiels();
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

        /// <summary>
        /// Login por e.firma.
        /// </summary>

        private void EFirmaLogin()
        {
            try
            {
                if (!File.Exists(FielConfig.RutaCertificado))
                {
                    throw new Exception($"No existe el certificado en la ruta: {FielConfig.RutaCertificado}");
                }

                if (!File.Exists(FielConfig.RutaKey))
                {
                    throw new Exception($"No existe la clave privada en la ruta: {FielConfig.RutaKey}");
                }

                if (string.IsNullOrEmpty(FielConfig.ClavePrivada.Trim()))
                {
                    throw new Exception("No se ha especificado la contraseña de clave privada");
                }
                if (string.IsNullOrEmpty(FielConfig.RFC.Trim()))
                {
                    throw new Exception("No se ha especificado el RFC");
                }
                if (Path.GetExtension(FielConfig.RutaCertificado).ToString().ToUpper() != ".CER")
                {
                    throw new Exception("El certificado no es válido, se requiere un archivo *.cer");
                }
                if (Path.GetExtension(FielConfig.RutaKey).ToString().ToUpper() != ".KEY")
                {
                    throw new Exception("El certificado no es válido, se requiere un archivo *.key");
                }

                // Loads the .cer file to get the serial number that goes into the signed string.
                byte[] myBin = ReadFile(FielConfig.RutaCertificado);
                X509Certificate2 X_Certificado = new X509Certificate2(myBin);

                string MySerie = (X_Certificado.SerialNumber);
                // GetSerialNumber returns the bytes in little-endian order; decoding them as ASCII
                // and prepending each character in the loop reverses the string, so "abc" becomes
                // "cba", and the characters then read in the certificate's own order.
                string MySerieNumerica2 = System.Text.Encoding.ASCII.GetString(X_Certificado.GetSerialNumber());
                string MySerieNumerica = String.Empty;
                string letra = MySerieNumerica2.ToString();
                for (int i = 0; i < letra.Length; i++)
                {
                    char c = letra[i];
                    MySerieNumerica = string.Format("{0}{1}", c, MySerieNumerica);
                }
                // If the login page has not rendered the token field yet, this reloads the login
                // page, waits three seconds and retries recursively.
                if (eoView.EvalScript("document.getElementById('tokenuuid')") is EO.WebBrowser.JSNull && _attemps < 10)
                {
                    _attemps++;
                    eoView.LoadUrlAndWait("https://loginc.mat.sat.gob.mx/nidp/idff/sso?id=XACCertiSAT&sid=0&option=credential&sid=0&target=https%3A%2F%2Faplicacionesc.mat.sat.gob.mx%2Fcertisat%2F");
                    Wait(3);
                    EFirmaLogin();

                    return;
                }
                string tokenUUID = (string)eoView.EvalScript("document.getElementById('tokenuuid').value");
                // The original string is token|RFC|serial; it goes to SignString together with the
                // key path and its password, and the result is embedded in the script below.
                string cadenaOriginal = $"{tokenUUID}|{this.FielConfig.RFC}|{MySerieNumerica}";
                CLS_Opensslkey oOpensslkey = new CLS_Opensslkey();
                String selloCad = (oOpensslkey.SignString(
                     FielConfig.RutaKey, 
                     FielConfig.ClavePrivada, 
                     cadenaOriginal));
                // Builds a page-side function. It base64-encodes the original string with the
                // page's Base64 object, joins that to the encoded signature with '#',
                // base64-encodes the pair into the token field, then submits certform.
                string strScript = string.Empty;
                strScript += "function FirmaGenerica() {";
                strScript += $"    var co = \"{cadenaOriginal}\";";
                strScript += $"    var laFirma = Base64.encode(\"{selloCad}\");";
                strScript += $"    var token = Base64.encode(Base64.encode(co) + \"#\" + laFirma);";
                strScript += $"    document.getElementById(\"token\").value = token;";
                strScript += $"    document.getElementById(\"certform\").submit();";
                strScript += "}";
                StringBuilder sb = new StringBuilder();
                sb.Append("var script = document.createElement('script'); ");
                sb.Append("script.type ='text/javascript'; ");
                // The function text sits inside single quotes here, so the double quotes it uses
                // do not end the script string.
                sb.Append($"script.text = '" + strScript + "'; ");
                sb.Append("document.getElementsByTagName('head')[0].appendChild(script);");
                eoView.EvalScript(sb.ToString());

                // Formatting with "U" renders the expiry in universal time, and parsing that text
                // back gives the UTC clock value. That value is written as twelve digits, two each
                // for year, month, day, hour, minute and second, followed by Z, for the page's
                // fert field.
                DateTime caducidad = Convert.ToDateTime((X_Certificado.GetExpirationDateString()));
                DateTime FechaCertificadoRevisar = Convert.ToDateTime(caducidad.ToString("U"));
                string componenteCaducidadFirma = $"{FechaCertificadoRevisar.ToString("yyMMddHHmmss")}Z";

                // An expired certificate stops the login before FirmaGenerica is called, so the
                // form is never submitted.
                if (FechaCertificadoRevisar < DateTime.Now)
                {
                    throw new Exception("No se puede iniciar sesión: E.FIRMA Vencida");
                }

                eoView.EvalScript($"document.getElementById('fert').value = '{componenteCaducidadFirma}';");
                eoView.EvalScript("FirmaGenerica();");
                // Reads the error area right after submitting. Only the revoked-e.firma message
                // becomes an exception; any other error text lets the run go on to the certificate
                // page.
                string resultadoErrorLogin = (string)eoView.EvalScript("document.getElementById('divError').innerHTML;");
                if (!string.IsNullOrEmpty(resultadoErrorLogin))
                {
                    if ((resultadoErrorLogin).Contains("E.FIRMA está revocada"))
                    {
                        throw new Exception("No se puede acceder al aplicativo porque su E.FIRMA está revocada.");
                    }
                }
                Wait(5);
                Application.DoEvents();
                Console.WriteLine("Sesión iniciada correctamente");
            }
            catch (Exception ex)
            {
                throw new Exception($"Login_eFirmaSAT: {ex.Message}");
            }
        }

        /// <summary>
        /// Runs login, extraction and logout in that fixed order. On failure it records
        /// ErrorMessage and still attempts the logout, which disposes the view and reports
        /// completion, and then rethrows.
        /// </summary>
        private void CheckForFiels()
        {
            try
            {
                PerformLoginByFiel();
                PerformFiels();
                PerformLogOut();

            }
            catch (Exception ex)
            {
                ErrorMessage = "CheckForFiels: " + ex.Message;
                PerformLogOut();
                throw new Exception("CheckForFiels: " + ex.Message);
            }
        }

        private void PerformLoginByFiel()
        {
            try
            {
                ProgressChanged("Iniciando sesión por eFirma.", "");
                eoView.LoadUrlAndWait("https://loginc.mat.sat.gob.mx/nidp/idff/sso?id=XACCertiSAT&sid=0&option=credential&sid=0&target=https%3A%2F%2Faplicacionesc.mat.sat.gob.mx%2Fcertisat%2F");
                EFirmaLogin();
            }
            catch (Exception ex)
            {

                throw new Exception($"PerformLoginByFiel: {ex.Message}");
            }
        }

        private void PerformFiels()
        {
            try
            {
                // If RFCList is not set, only the FIEL's own RFC is searched.
                RFCList = RFCList ?? new List<string> { FielConfig.RFC };

                Wait(5);

                // The portal's session-limit text on the page after login stops the run before the
                // recovery page is requested.
                if (eoView?.GetHtml()?.Contains("The maximum number of allowable sessions has been reached.") == true)
                {
                    throw new Exception("El numero de sesiones permitidas a sido rebasado.");
                }

                eoView.LoadUrlAndWait("https://aplicacionesc.mat.sat.gob.mx/certisat/recuperacion.do?menu=recuperacion");
                Wait(5);
                if (string.IsNullOrEmpty(eoView.Url))
                {
                    throw new Exception("Error al cargar la pagina principal del sat.");
                }

                // Landing on the login host means the session was not kept, so the login runs once
                // more before the checks below.
                if (eoView.Url.Contains("https://loginc.mat.sat.gob.mx"))
                {
                    PerformLoginByFiel();
                }

                if (eoView.GetHtml().Contains("HTTP 500 Internal Server Error"))
                {
                    throw new Exception("Error interno del servidor del sat (HTTP 500).");
                }
                // If the portal's base address loads instead of the recovery page, the recovery
                // page is requested again.
                if (string.Equals(eoView.Url, "https://aplicacionesc.mat.sat.gob.mx/certisat/", StringComparison.InvariantCultureIgnoreCase))
                {
                    eoView.LoadUrlAndWait("https://aplicacionesc.mat.sat.gob.mx/certisat/recuperacion.do?menu=recuperacion");
                    Wait(5);
                }
                // Polls once per second for the RFC input and gives up after 30 tries.
                int timeoutCounter = 30;
                while (!eoView.GetHtml().Contains("txtRFC"))
                {
                    Wait(1);
                    timeoutCounter = timeoutCounter - 1;
                    if (timeoutCounter == 0)
                    {
                        throw new Exception("No se logro completar la carga de la pagina del sat.");

                    }
                }

                // For each RFC: fill the input, click search, wait, read the results, then click
                // back so that the next RFC starts again from the input form. Between these script
                // actions the code uses fixed sleeps, not page events.
                foreach (var rfc in RFCList)
                {
                    this.ProgressChanged("Validación FIEL", $"Obteniendo datos del RFC: {rfc}");
                    this.WaitEO(eoView, "txtRFC", 30);
                    this.eoView.EvalScript($"document.getElementsByName('txtRFC')[0].value = '{rfc}';");
                    this.WaitEO(eoView, "btnRFC", 30);
                    this.eoView.EvalScript("var rfcButton = document.getElementsByName('btnRFC')[0]; rfcButton.click();");
                    this.Wait(4);
                    this.ExtractFielData(rfc);
                    this.WaitEO(eoView, "btnRev", 30);
                    this.eoView.EvalScript("var backButton = document.getElementsByName('btnRev')[0]; backButton.click();");
                    this.Wait(3);
                }
            }
            catch (Exception ex)
            {

                throw new Exception("PerformFiels: " + ex.Message);
            }
        }

        /// <summary>
        /// Busy-polls the page HTML, with no pause between checks, until the text appears or the
        /// given seconds run out; the name can match anywhere in the HTML, not only as a control.
        /// </summary>
        private void WaitEO(EO.WebBrowser.WebView eoView, string field, int seconds)
        {
            var timeout = DateTime.Now.AddSeconds(seconds);
            while (timeout > DateTime.Now)
            {
                if (eoView.GetHtml()?.Contains(field) == true)
                {
                    return;
                }
            }
            throw new Exception("Timeout vencido no se pudo cargar el control " + field);
        }

        /// <summary>
        /// Reads the inner HTML of the recuperacionForm form through script, which returns the text
        /// 'null' when the form is missing; in that case this RFC adds no certificates.
        /// </summary>
        private void ExtractFielData(string RFC)
        {
            try
            {
                var sb = new StringBuilder();
                sb.Append("var formTable = document.getElementsByName('recuperacionForm')[0]; ");
                sb.Append("if ( formTable == null ) { 'null'; } else { formTable.innerHTML; }");
                string formResult = (string)eoView.EvalScript(sb.ToString());
                if (formResult != "null")
                {
                    ExtractFielData(formResult, RFC);
                }

            }
            catch (Exception ex)
            {
                throw new Exception("ExtractFielsData: " + ex.Message);
            }
        }

        private void ExtractFielData(string HTML, string RFC)
        {
            try
            {
                Certificados = Certificados ?? new List<CLS_Certificado_Info>();

                // Wraps the fragment in a div with line breaks removed, then takes the first
                // table, the first table nested inside it, that table's first tbody and all of its
                // rows. First throws when a level is missing, so a changed layout ends in the
                // catch.
                var result = HtmlAgilityPack.HtmlNode.CreateNode($"<div>{HTML.Replace("\n", "").Replace("\r", "")}</div>")
                                ?.Descendants("table")
                                ?.First()
                                ?.Descendants("table")
                                ?.First()
                                ?.Descendants("tbody")
                                ?.First()
                                ?.Descendants("tr")
                                ?.ToList();

                if (result == null)
                {
                    return;
                }

                // Cells are read at ChildNodes indices 1, 3, 5, 7 and 9 for serial, status, type,
                // start date and end date. Each date keeps its first ten characters and is parsed
                // as yyyy-MM-dd.
                foreach (var row in result)
                {
                    var cert = new CLS_Certificado_Info
                    {
                        RFC = RFC,
                        NumeroSerie = row?.ChildNodes[1]?.InnerText?.Trim()?.Replace("&nbsp;", ""),
                        Estado = row?.ChildNodes[3]?.InnerText?.Trim()?.Replace("&nbsp;", ""),
                        Tipo = row?.ChildNodes[5]?.InnerText?.Trim()?.Replace("&nbsp;", ""),
                        FechaInicial = DateTime.ParseExact(row?.ChildNodes[7]?.InnerText?.Replace("&nbsp;", "")?.Substring(0, 10)?.Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture),
                        FechaFinal = DateTime.ParseExact(row?.ChildNodes[9]?.InnerText?.Replace("&nbsp;", "")?.Substring(0, 10)?.Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture),
                    };
                    // With OnlySearch set, results stay in memory only; otherwise SaveIfNotExist
                    // stores the certificate. Each row is added to Certificados in both cases.
                    if (!this.OnlySearch)
                    {
                        this.certificadoBAL.SaveIfNotExist(cert);
                    }
                    this.Certificados.Add(cert);
                }

            }
            catch (Exception ex)
            {
                throw new Exception("ExtractFielData: " + ex.Message + ", \n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Loads the logout page, disposes the view and reports completion; because the view is
        /// disposed here, nothing can use it after this call.
        /// </summary>
        private void PerformLogOut()
        {
            try
            {
                this.eoView.LoadUrlAndWait(Links.LogOutPage);
                this.eoView.Dispose();
                ProcessFinished();
            }
            catch (Exception ex)
            {
                throw new Exception("PerformLogOut: " + ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// Left empty because this class drives the EO view directly and takes no action on
        /// WebBrowser page events.
        /// </summary>
        protected override void SATWebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {

        }

    }
}
