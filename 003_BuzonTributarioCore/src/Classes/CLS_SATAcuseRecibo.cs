/*
 * Signs in to the SAT portal through a WebView with the user's e.firma certificate and key, then
 * downloads and stores the acknowledgment PDF for each procedure that still lacks one. Start loads
 * the procedures from the business layer, fetches the certificate files and may arm a timer that
 * ends the process. It then calls FindAcusesRecibo, which creates the view and attaches the
 * download handlers, then logs in, downloads and logs out, in that order. The download handlers
 * and the per-procedure loop share fileFullPath and downloadedFile. The loop sets the target path
 * before clicking print, and the handler saves the file there and raises the flag.
 */
using BuzonTributarioCore.BusinessLayer;
using BuzonTributarioCore.EntityObjects;
using EO.WebBrowser;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Timers;
using System.Windows.Forms;

namespace BuzonTributarioCore.Classes
{
    public class CLS_SATAcuseRecibo : CLS_SatWebBase
    {
        /// <summary>
        /// Pages the login flow loads or waits for. Redirect checks use Url.Contains, so a base
        /// page matches with any query string.
        /// </summary>
        private struct Links
        {
            public const string InitialPage = "https://wwwmat.sat.gob.mx/app/seg/faces/pages/lanzador.jsf?url=/operacion/15388/reimprime-acuse-solicitud-de-devolucion-o-aviso-de-compensacion&tipoLogeo=c&target=principal&hostServer=https://wwwmat.sat.gob.mx";
            public const string LoginBasePage = "https://login.siat.sat.gob.mx/nidp/idff/sso?id=mat-ptsc-totp_Aviso";
            public const string FielLogin = "https://login.siat.sat.gob.mx/nidp/idff/sso?id=fiel_Aviso&sid=0&option=credential&sid=0";
            public const string AcuseReciboPage = "https://agaff.siat.sat.gob.mx/app/seg/SessionBroker?url=/PTSC/devoluciones/faces/resources/pages/gestionsol/reimpresionAcuse.jsf?showMessages=false&parametro=c&idSessionBit=0";
            public const string AcuseReciboBasePage = "https://agaff.siat.sat.gob.mx/PTSC/devoluciones/faces/resources/pages/gestionsol/reimpresionAcuse.jsf";
            public const string AcuseSATPage = "https://wwwmat.sat.gob.mx/operacion/15388/reimprime-acuse-solicitud-de-devolucion-o-aviso-de-compensacion";
            public const string LogOutPage = "https://login.siat.sat.gob.mx/nidp/app/plogout";
        }

        /// <summary>
        /// Element ids on the reprint form for the control-number field and the print button.
        /// </summary>
        private struct Controls
        {
            public const string NumControlInput = "formReimpresionAcuse:numControl";
            public const string PrintButton = "formReimpresionAcuse:imp";
        }

        /// <summary>
        /// Business layer that supplies the procedures and saves each one along with its receipt
        /// file.
        /// </summary>
        private BusinessLayer.CLS_TramiteDevolucionCompensacion_BAL tramiteDevolucionCompensacionBAL;
        private List<CLS_TramiteDevolucionCompensacion_Info> tramiteDevolucionCompensacionList;
        protected override CLS_Bitacora_Info.SyncProcessType SyncProcess { get; set; } = CLS_Bitacora_Info.SyncProcessType.AcuseRecibo;

        /// <summary>
        /// Created in FindAcusesRecibo and disposed in PerformLogOut; every step in between drives
        /// this one view.
        /// </summary>
        private EO.WebBrowser.WebView webView;
        /// <summary>
        /// Set by the DownloadCompleted handler and cleared after each procedure, so a completion
        /// from one download does not count for the next.
        /// </summary>
        private bool downloadedFile;
        /// <summary>
        /// Target path for the next PDF, read by the BeforeDownload handler; it must be set before
        /// the print button is clicked.
        /// </summary>
        private string fileFullPath;
        /// <summary>
        /// Counts reloads of the login page while the tokenuuid element is missing; EFirmaLogin
        /// stops retrying after 10.
        /// </summary>
        private int loginAttemps;

        public CLS_SATAcuseRecibo()
        {
        }

        public CLS_SATAcuseRecibo(WebBrowser webBrowser)
            : base(webBrowser)
        {
        }

        /// <summary>
        /// Throws when no procedures are found, before any certificate download or browser work
        /// takes place.
        /// </summary>
        public override void Start(CLS_FielTemporalInfo fielConfig)
        {
            try
            {
                tramiteDevolucionCompensacionBAL = new CLS_TramiteDevolucionCompensacion_BAL();
                tramiteDevolucionCompensacionList = tramiteDevolucionCompensacionBAL.GetEntityObjects();

                if (tramiteDevolucionCompensacionList == null || tramiteDevolucionCompensacionList.Count <= 0)
                {
                    throw new Exception("No se encontraron trámites sincronizados para realizar el proceso.");
                }

                FielConfig = fielConfig;

                if (DownloadCerKey(FielConfig))
                {
                    IsFinished = false;

                    // The timer fires once after TimeOut minutes, for example 5 × 1000 × 60 =
                    // 300000 ms, and exits the whole process with code 1, whether or not the work
                    // has finished.
                    if (WaitForFinish && TimeOut > 0)
                    {
                        System.Timers.Timer timer = new System.Timers.Timer(TimeOut * 1000 * 60)
                        {
                            AutoReset = false
                        };

                        timer.Elapsed += delegate
                        {
                            System.Environment.Exit(1);
                        };
                        timer.Start();
                    }

                    FindAcusesRecibo();
                }
                else
                {
                    ProcessError("No se pudieron descargar correctamente los archivos de la Fiel.");
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Start: " + ex.Message);
            }
        }

        private void FindAcusesRecibo()
        {
            try
            {
                webView = CLS_EOWebView.Create();

                AttachEvents();

                PerformLogin();
                PerfornAcusesDeRecibo();
                PerformLogOut();
            }
            catch (Exception ex)
            {
                throw new Exception("FindOpinion: " + ex.Message);
            }
        }

        private void AttachEvents()
        {
            try
            {
                // Clears the flag before any download, so the first procedure does not start with
                // a completion already recorded.
                downloadedFile = false;

                webView.CertificateError += delegate { };

                // Same PDF-only download rule as CLS_EOWebView.DownloadFile, except that the path
                // comes from the shared fileFullPath field.
                webView.ShouldForceDownload += delegate (object s, ShouldForceDownloadEventArgs e)
                {
                    e.ForceDownload = e.MimeType == "application/pdf";
                };

                webView.BeforeDownload += delegate (object s, BeforeDownloadEventArgs e)
                {
                    e.ShowDialog = false;

                    if (e.Item.MimeType == "application/pdf")
                    {
                        e.FilePath = fileFullPath;
                    }
                };

                webView.DownloadCompleted += delegate (object s, DownloadEventArgs e)
                {
                    downloadedFile = true;
                };
            }
            catch (Exception ex)
            {
                throw new Exception("AttachEvents: " + ex.Message);
            }
        }

        private void PerformLogin()
        {
            try
            {
                ProgressChanged("Iniciando por eFirma.", "");

                webView.LoadUrlAndWait(Links.InitialPage);

                // The waits give each redirect 20 or 15 one-second polls. They return quietly on
                // timeout, so only the final Url check below turns a failed login into an
                // exception.
                WaitRedirectedToUrl(Links.LoginBasePage, 20);

                RedirectToEfirma();

                WaitRedirectedToUrl(Links.FielLogin, 15);

                EFirmaLogin();

                WaitRedirectedToUrl(Links.AcuseSATPage, 15);

                ProgressChanged("Por favor espere", "Redirigiendo a página de acuses");

                webView.LoadUrlAndWait(Links.AcuseReciboPage);
                WaitRedirectedToUrl(Links.AcuseReciboBasePage, 15);

                if (!webView.Url.Contains(Links.AcuseReciboBasePage))
                {
                    throw new Exception("No se logro iniciar sesión correctamente.");
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("PerformLogin: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Adds a script element to the page head that defines a function clicking #buttonFiel
        /// through the page's jQuery, then calls that function to move to the e.firma login.
        /// </summary>
        private void RedirectToEfirma()
        {
            try
            {
                string cadenaJavascript = "function redirecteFirma() { $('#buttonFiel').click(); }";

                StringBuilder builder = new StringBuilder();
                builder.Append("var script = document.createElement('script'); ");
                builder.Append("script.type ='text/javascript'; ");
                builder.Append("script.text = \"" + cadenaJavascript + "\"; ");
                builder.Append("document.getElementsByTagName('head')[0].appendChild(script);");

                webView.EvalScript(builder.ToString());

                webView.EvalScript("redirecteFirma();");
            }
            catch (Exception ex)
            {
                throw new Exception("RedirectToEfirma: " + ex.Message);
            }
        }

        /// <summary>
        /// Checks that both files exist, that the password and RFC are not blank and that the
        /// extensions are .cer and .key. It then signs "tokenuuid|RFC|serial" with the private key
        /// and submits the page's certform with the token built in the browser.
        /// </summary>
        private void EFirmaLogin()
        {
            try
            {
                if (!File.Exists(FielConfig.RutaCertificado))
                {
                    throw new Exception(string.Format("No existe el certificado en la ruta: {0}", FielConfig.RutaCertificado));
                }

                if (!File.Exists(FielConfig.RutaKey))
                {
                    throw new Exception(string.Format("No existe la clave privada en la ruta: {0}", FielConfig.RutaKey));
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

                byte[] certBits = ReadFile(FielConfig.RutaCertificado);
                X509Certificate2 cert = new X509Certificate2(certBits);

                string serial = cert.SerialNumber;
                // X509Certificate.GetSerialNumber returns the bytes least-significant first. They
                // are read as ASCII characters, and the loop below reverses the characters so that
                // serial2 follows the certificate's serial order.
                string serialHex = System.Text.Encoding.ASCII.GetString(cert.GetSerialNumber());
                string serial2 = string.Empty;

                foreach (var c in serialHex.ToString())
                {
                    serial2 = string.Format("{0}{1}", c, serial2);
                }

                Wait(5);
                // If the page has not yet rendered the tokenuuid field, the method reloads the
                // login page and calls itself again, at most 10 times for the life of this object,
                // since loginAttemps is never reset.
                if (webView.EvalScript("document.getElementById('tokenuuid')") is JSNull && loginAttemps < 10)
                {
                    loginAttemps++;
                    webView.LoadUrlAndWait(Links.FielLogin);
                    Wait(3);
                    EFirmaLogin();
                    return;
                }

                string tokenuuid = (string)webView.EvalScript("document.getElementById('tokenuuid').value");
                // The signed string is the page's tokenuuid, the RFC and the reversed serial,
                // separated by pipes.
                string co = string.Format("{0}|{1}|{2}", tokenuuid, FielConfig.RFC, serial2);

                CLS_Opensslkey openSSL = new CLS_Opensslkey();
                string laFirma = openSSL.SignString(FielConfig.RutaKey, FielConfig.ClavePrivada, co);

                string cadenaJavascript = string.Empty;
                cadenaJavascript += "function FirmaGenerica() {";
                cadenaJavascript += string.Format("    var co = \"{0}\";", co);
                cadenaJavascript += string.Format("    var laFirma = Base64.encode(\"{0}\");", laFirma);
                // The submitted token is Base64 of (Base64 of co + "#" + Base64 of the signature),
                // using the page's Base64 object; FirmaGenerica writes it into the token field and
                // submits certform.
                cadenaJavascript += string.Format("    var token = Base64.encode(Base64.encode(co) + \"#\" + laFirma);", Array.Empty<object>());
                cadenaJavascript += string.Format("    document.getElementById(\"token\").value = token;", Array.Empty<object>());
                cadenaJavascript += string.Format("    document.getElementById(\"certform\").submit();", Array.Empty<object>());
                cadenaJavascript += "}";

                StringBuilder builder = new StringBuilder();
                builder.Append("var script = document.createElement('script'); ");
                builder.Append("script.type ='text/javascript'; ");
                // The function body is placed in single quotes because it uses only double quotes
                // inside, which keeps the generated script valid.
                builder.Append("script.text = '" + cadenaJavascript + "'; ");
                builder.Append("document.getElementsByTagName('head')[0].appendChild(script);");

                webView.EvalScript(builder.ToString());
                // The expiration date goes through the "U" universal-time format and back, then is
                // written as yyMMddHHmmss followed by Z into the page's fert field. An expired
                // certificate stops the login before anything is submitted.
                DateTime utcDate = Convert.ToDateTime(cert.GetExpirationDateString());
                DateTime date = Convert.ToDateTime(utcDate.ToString("U"));
                string fert = string.Format("{0}Z", date.ToString("yyMMddHHmmss"));

                if (date < DateTime.Now)
                {
                    throw new Exception("No se puede iniciar sesión: E.FIRMA Vencida");
                }

                webView.EvalScript("document.getElementById('fert').value = '" + fert + "';");
                webView.EvalScript("FirmaGenerica();");

                // The page's error div is read right after the submit. A message saying the
                // e.firma is revoked becomes an exception; any other text is ignored.
                string divError = (string)webView.EvalScript("document.getElementById('divError').innerHTML;");

                if (!string.IsNullOrEmpty(divError) && divError.Contains("E.FIRMA está revocada"))
                {
                    throw new Exception("No se puede acceder al aplicativo porque su E.FIRMA está revocada.");
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("EFirmaLogin: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Polls once a second, up to timeOut times, until the view's Url contains url.
        /// </summary>
        private void WaitRedirectedToUrl(string url, int timeOut)
        {
            for (int i = 0; !webView.Url.Contains(url) && i < timeOut; i++)
            {
                Wait(1);
            }
        }

        /// <summary>
        /// Handles only procedures whose AcuseRecibo and NoDeclaracion are both empty. For each one
        /// it fills the control number, clicks print, waits for the download, then saves the
        /// operation number read from the PDF and the file itself through the business layer.
        /// </summary>
        private void PerfornAcusesDeRecibo()
        {
            try
            {
                ProgressChanged("Recuperando Acuses de recibo", "");
                int timeout = 0;

                Wait(3);

                foreach (CLS_TramiteDevolucionCompensacion_Info tramiteDevolucion in tramiteDevolucionCompensacionList)
                {
                    if (string.IsNullOrEmpty(tramiteDevolucion.AcuseRecibo) && string.IsNullOrEmpty(tramiteDevolucion.NoDeclaracion))
                    {
                        ProgressChanged("Recuperando Acuses de recibo", string.Format("Descargando Acuse {0}", tramiteDevolucion.NumeroControl));

                        // Each receipt gets a path of its own under TempAcusesDeRecibo, and any
                        // stale file there is deleted first, so the File.Exists check below only
                        // sees a fresh download.
                        fileFullPath = Environment.CurrentDirectory + "\\TempAcusesDeRecibo\\AcuseRecibo_" + tramiteDevolucion.NumeroControl + ".pdf";

                        if (File.Exists(fileFullPath))
                        {
                            File.Delete(fileFullPath);
                        }

                        webView.EvalScript(string.Format("document.getElementById('formReimpresionAcuse:numControl').value='{0}';", tramiteDevolucion.NumeroControl));
                        Wait(1);
                        webView.EvalScript("document.getElementById('formReimpresionAcuse:imp').click();");

                        // The loop runs up to 16 one-second waits (timeout 0 through 15) and stops
                        // as soon as the completion handler sets downloadedFile.
                        for (; !downloadedFile && timeout <= 15; timeout++)
                        {
                            Wait(1);
                        }

                        // A procedure is updated only when the completion event fired and the file
                        // exists. On timeout the procedure stays pending and the loop moves on.
                        if (downloadedFile && File.Exists(fileFullPath))
                        {
                            tramiteDevolucion.NoDeclaracion = tramiteDevolucionCompensacionBAL.GetNoOperacionFromAcuseReciboFile(fileFullPath);
                            tramiteDevolucion.AcuseRecibo = string.Format("AcuseRecibo_{0}.pdf", tramiteDevolucion.NumeroControl);
                            tramiteDevolucionCompensacionBAL.Save(tramiteDevolucion);
                            tramiteDevolucionCompensacionBAL.SaveFile(tramiteDevolucion.Id, tramiteDevolucion.AcuseRecibo, "AcuseRecibo", File.ReadAllBytes(fileFullPath));
                            File.Delete(fileFullPath);
                        }

                        // Resetting the counter and flag here gives each procedure its own full
                        // wait and a fresh completion signal.
                        timeout = 0;
                        downloadedFile = false;
                        Wait(1);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("PerfornAcusesDeRecibo: " + ex.Message + "\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Loads the logout page, then disposes the view and reports the end through
        /// ProcessFinished, so no other step may use webView after this.
        /// </summary>
        private void PerformLogOut()
        {
            try
            {
                ProgressChanged("Cerrando sesión", "");
                webView.LoadUrlAndWait(Links.LogOutPage);
                Wait(2);
                webView.Dispose();
                ProcessFinished();
            }
            catch (Exception ex)
            {
                throw new Exception("PerformLogOut: " + ex.Message);
            }
        }

        /// <summary>
        /// Left empty: this class drives the WebView directly and does nothing with the base
        /// class's document-completed event.
        /// </summary>
        protected override void SATWebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {

        }
    }
}
