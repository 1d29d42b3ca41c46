/*
 * Fetches the SAT tax-compliance opinion PDF by scripting an EO.WebBrowser WebView synchronously
 * on the calling thread. Start obtains the certificate files through DownloadCerKey, can arm a
 * timeout, and FindOpinion then runs login, download, save and logout in that order. Login opens
 * the launcher, injects a redirect to the e.firma form, and EFirmaLogin builds a token from the
 * page's tokenuuid, the RFC and the certificate serial, signs it and submits it through injected
 * JavaScript. The download handlers write PDFs to a fixed temp path and set _fileDownloaded, which
 * PerformDownload polls and SavePdf checks before storing the file.
 */
using EO.WebBrowser;
using BuzonTributarioCore.BusinessLayer;
using BuzonTributarioCore.Classes;
using BuzonTributarioCore.EntityObjects;
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Timers;
using System.Windows.Forms;

namespace BuzonTributarioCore.Classes
{
    public class CLS_SATOpinionCumplimiento : CLS_SatWebBase
    {
        #region Links
        /// <summary>
        /// WaitRedirectedToUrl and the URL checks compare the WebView's Url with these strings
        /// exactly.
        /// </summary>
        public struct Links
        {
            public const string LaucherPage = "https://wwwmat.sat.gob.mx/app/seg/faces/pages/lanzador.jsf?url=/operacion/20777/consulta-tu-opinion-de-cumplimiento-de-obligaciones-fiscales&tipoLogeo=c&target=principal&hostServer=https://wwwmat.sat.gob.mx";
            public const string LoginPage = "https://login.siat.sat.gob.mx/nidp/idff/sso?id=fiel_Aviso&sid=0&option=credential&sid=0";
            public const string MainPage = "https://wwwmat.sat.gob.mx/operacion/20777/consulta-tu-opinion-de-cumplimiento-de-obligaciones-fiscales";
            public const string PDFPage = "https://gsc.siat.sat.gob.mx/PTSC/RFC/COBReporteOpinionR32dLoginRFC/reporteOpinion32DContribuyente.xhtml";
            public const string ErrorPage = "https://gsc.siat.sat.gob.mx/PTSC/RFC/COBReporteOpinionR32dLoginRFC/errorAcceso.xhtml";
            public const string LogOutPage = "https://login.siat.sat.gob.mx/nidp/app/plogout";
        }
        #endregion Links

        #region Campos
        EO.WebBrowser.WebView _webView;
        /// <summary>
        /// Counts reloads of the login page made when the tokenuuid field is absent, capped at ten
        /// per instance.
        /// </summary>
        int _loginAttemps = 0;
        /// <summary>
        /// Reset in AttachEvents and set by the DownloadCompleted handler; PerformDownload polls it
        /// and SavePdf requires it.
        /// </summary>
        bool _fileDownloaded = false;
        /// <summary>
        /// Fixed path under the working directory's Temp folder; it is deleted before each run and
        /// after the file is stored.
        /// </summary>
        string _fileFullPath;
        #endregion Campos

        #region Propiedades
        protected override CLS_Bitacora_Info.SyncProcessType SyncProcess { get; set; } = CLS_Bitacora_Info.SyncProcessType.OpinionCumplimiento;
        #endregion Propiedades

        #region Constructores
        public CLS_SATOpinionCumplimiento() : base()
        {

        }
        #endregion Constructores

        #region Metodos

        /// <summary>
        /// When WaitForFinish is set and TimeOut is positive, a one-shot timer of TimeOut minutes
        /// ends the process with exit code 1 if it fires; TimeOut 5 gives 5 * 1000 * 60 = 300000
        /// ms. The rest of the work runs synchronously before Start returns.
        /// </summary>
        public override void Start(CLS_FielTemporalInfo FielConfig)
        {
            try
            {
                this.FielConfig = FielConfig;

                if (DownloadCerKey(this.FielConfig))
                {
                    if (WaitForFinish && TimeOut > 0)
                    {
                        System.Timers.Timer timeOutTimer = new System.Timers.Timer(TimeOut * 1000 * 60) { AutoReset = false };
                        timeOutTimer.Elapsed += (s, e) => Environment.Exit(1);
                        timeOutTimer.Start();
                    }

                    FindOpinion();
                }
                else
                {
                    ProcessError("No se pudieron descargar correctamente los archivos de la Fiel.");
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Each step throws on failure, so once one fails, none of the later steps run, including
        /// logout and disposal of the view.
        /// </summary>
        private void FindOpinion()
        {
            try
            {
                // Events are attached before any navigation so that a PDF download is already
                // redirected to _fileFullPath.
                _webView = CLS_EOWebView.Create();
                AttachEvents();
                PerformLogin();
                PerformDownload();
                SavePdf();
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
                _fileDownloaded = false;
                _fileFullPath = Environment.CurrentDirectory + "\\Temp\\OpinionCumplimiento.pdf";

                if (File.Exists(_fileFullPath))
                {
                    File.Delete(_fileFullPath);
                }

                _webView.CertificateError += (s, e) =>
                {
                };

                // Any application/pdf response is saved as a download instead of being displayed;
                // BeforeDownload then hides the save dialog and, for PDFs, sets the target file.
                _webView.ShouldForceDownload += (s, e) =>
                {
                    e.ForceDownload = (e.MimeType == "application/pdf");
                };

                _webView.BeforeDownload += (s, e) =>
                {
                    e.ShowDialog = false;

                    if (e.Item.MimeType == "application/pdf")
                    {
                        e.FilePath = _fileFullPath;
                    }
                };

                _webView.DownloadCompleted += (s, e) =>
                {
                    // Fires for any completed download, not only PDFs.
                    _fileDownloaded = true;
                };
            }
            catch (Exception ex)
            {
                throw new Exception("AttachEvents: " + ex.Message);
            }
        }

        /// <summary>
        /// Five seconds after the launcher loads, the redirect script is injected. The view must
        /// reach MainPage within about 60 one-second polls after EFirmaLogin, or the login is
        /// reported as failed.
        /// </summary>
        private void PerformLogin()
        {
            try
            {
                ProgressChanged("Iniciando por eFirma.", "");
                _webView.LoadUrlAndWait(Links.LaucherPage);
                Wait(5);

                RedirectToEfirma();

                // This waits up to 60 one-second polls for LoginPage. EFirmaLogin reloads the
                // login page itself when the token field is missing.
                WaitRedirectedToUrl(Links.LoginPage, 60);

                EFirmaLogin();

                WaitRedirectedToUrl(Links.MainPage, 60);

                if (_webView.Url != Links.MainPage)
                    throw new Exception("No se logro iniciar la sesión correctamente.");
            }
            catch (Exception ex)
            {
                throw new Exception($"PerformLogin: {ex.Message}");
            }
        }

        /// <summary>
        /// Returns without error when timeOut runs out, leaving the caller to check Url.
        /// </summary>
        private void WaitRedirectedToUrl(string url, int timeOut)
        {
            for (int i = 0; (_webView.Url != url && i < timeOut); i++)
                Wait(1);
        }

        /// <summary>
        /// Adds a script element defining redirecteFirma to the page head and calls it in a
        /// separate evaluation; the function uses $, so it depends on the loaded page defining it.
        /// </summary>
        private void RedirectToEfirma()
        {
            try
            {
                string redirectToEfirmaScript = "function redirecteFirma() { $(location).attr('href', '" + Links.LoginPage + "'); }";
                StringBuilder redirectToEfirma = new StringBuilder();
                redirectToEfirma.Append("var script = document.createElement('script'); ");
                redirectToEfirma.Append("script.type ='text/javascript'; ");
                redirectToEfirma.Append("script.text = \"" + redirectToEfirmaScript + "\"; ");
                redirectToEfirma.Append("document.getElementsByTagName('head')[0].appendChild(script);");

                _webView.EvalScript(redirectToEfirma.ToString());
                _webView.EvalScript("redirecteFirma();");
            }
            catch (Exception ex)
            {
                throw new Exception("RedirectToEfirma: " + ex.Message);
            }
        }

        /// <summary>
        /// Validates the configuration first: both files must exist, the password and RFC must not
        /// be blank, and the extensions must be .cer and .key in any case. If the page has no
        /// tokenuuid field, the login page is reloaded and the method recurses, up to ten times per
        /// instance; after that it continues and reads the field regardless.
        /// </summary>
        private void EFirmaLogin()
        {
            try
            {
                if (!File.Exists(FielConfig.RutaCertificado))
                    throw new Exception($"No existe el certificado en la ruta: {FielConfig.RutaCertificado}");

                if (!File.Exists(FielConfig.RutaKey))
                    throw new Exception($"No existe la clave privada en la ruta: {FielConfig.RutaKey}");

                if (string.IsNullOrEmpty(FielConfig.ClavePrivada.Trim()))
                    throw new Exception("No se ha especificado la contraseña de clave privada");

                if (string.IsNullOrEmpty(FielConfig.RFC.Trim()))
                    throw new Exception("No se ha especificado el RFC");

                if (Path.GetExtension(FielConfig.RutaCertificado).ToString().ToUpper() != ".CER")
                    throw new Exception("El certificado no es válido, se requiere un archivo *.cer");

                if (Path.GetExtension(FielConfig.RutaKey).ToString().ToUpper() != ".KEY")
                    throw new Exception("El certificado no es válido, se requiere un archivo *.key");

                byte[] bCertificate = ReadFile(FielConfig.RutaCertificado);
                X509Certificate2 x509Certificado = new X509Certificate2(bCertificate);

                // GetSerialNumber returns the serial bytes in little-endian order; each ASCII
                // character is prepended, which reverses them, so "321" becomes "123".
                string serie2 = System.Text.Encoding.ASCII.GetString(x509Certificado.GetSerialNumber());
                string serie = string.Empty;

                foreach (char c in serie2.ToString())
                {
                    serie = string.Format("{0}{1}", c, serie);
                }

                if (_webView.EvalScript("document.getElementById('tokenuuid')") is JSNull && _loginAttemps < 10)
                {
                    _loginAttemps++;
                    _webView.LoadUrlAndWait("https://login.siat.sat.gob.mx/nidp/idff/sso?id=fiel_Aviso&sid=0&option=credential&sid=0");
                    Wait(3);
                    EFirmaLogin();
                    return;
                }

                string tokenuuid = (string)_webView.EvalScript("document.getElementById('tokenuuid').value");
                // Example: tokenuuid "u1", RFC "R1" and serial "123" give "u1|R1|123".
                string token = string.Format("{0}|{1}|{2}", tokenuuid, FielConfig.RFC, serie);

                CLS_Opensslkey OpensslKey = new CLS_Opensslkey();
                string sigStr = OpensslKey.SignString(FielConfig.RutaKey, FielConfig.ClavePrivada, token);
                string firmaGenerica = string.Empty;

                // FirmaGenerica Base64-encodes the token, joins it to the encoded signature with
                // "#", encodes the whole again, writes it to the token field and submits certform.
                // It uses only double quotes because it is later wrapped in single quotes as
                // script.text, and it relies on the page's Base64 object.
                firmaGenerica += "function FirmaGenerica() {";
                firmaGenerica += string.Format("    var co = \"{0}\";", token);
                firmaGenerica += string.Format("    var laFirma = Base64.encode(\"{0}\");", sigStr);
                firmaGenerica += string.Format("    var token = Base64.encode(Base64.encode(co) + \"#\" + laFirma);");
                firmaGenerica += string.Format("    document.getElementById(\"token\").value = token;");
                firmaGenerica += string.Format("    document.getElementById(\"certform\").submit();");
                firmaGenerica += "}";

                StringBuilder sbTokenFirma = new StringBuilder();
                sbTokenFirma.Append("var script = document.createElement('script'); ");
                sbTokenFirma.Append("script.type ='text/javascript'; ");
                sbTokenFirma.Append("script.text = '" + firmaGenerica + "'; ");
                sbTokenFirma.Append("document.getElementsByTagName('head')[0].appendChild(script);");
                _webView.EvalScript(sbTokenFirma.ToString());

                // The expiry is converted to universal time through the "U" format and written as
                // yyMMddHHmmss followed by Z, which fills the fert field.
                DateTime dNotAfter = Convert.ToDateTime(x509Certificado.GetExpirationDateString());
                DateTime dateExp = Convert.ToDateTime(dNotAfter.ToString("U"));
                string fert = string.Format(@"{0}Z", dateExp.ToString("yyMMddHHmmss"));

                // An expired certificate stops the login before the form is submitted.
                if (dateExp < DateTime.Now)
                    throw new Exception("No se puede iniciar sesión: E.FIRMA Vencida");

                _webView.EvalScript("document.getElementById('fert').value = '" + fert + "';");
                _webView.EvalScript("FirmaGenerica();");

                // Only a revocation message becomes an exception; other divError text is not acted
                // on here, and PerformLogin's MainPage check is what detects a failed login.
                string error_message = (string)_webView.EvalScript("document.getElementById('divError').innerHTML;");

                if (!string.IsNullOrEmpty(error_message))
                {
                    if (error_message.Contains("E.FIRMA está revocada"))
                        throw new Exception($"No se puede acceder al aplicativo porque su E.FIRMA está revocada.");
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"EFirmaLogin: {ex.Message}");
            }
        }

        /// <summary>
        /// MainPage is loaded before PDFPage, whose PDF response the download handlers save.
        /// Landing on ErrorPage means access was denied. If the download does not finish within
        /// about 120 one-second polls, no error is raised here, and SavePdf reports it.
        /// </summary>
        private void PerformDownload()
        {
            try
            {
                ProgressChanged("Descargando pdf.", "");
                _webView.LoadUrlAndWait(Links.MainPage);
                Wait(5);
                _webView.LoadUrlAndWait(Links.PDFPage);

                if (_webView.Url == Links.ErrorPage)
                    throw new Exception("Acceso denegado");

                // This waits up to 120 seconds for DownloadCompleted. If the download never
                // finishes, the loop ends without an error and SavePdf raises it.
                for (int i = 0; (_fileDownloaded == false && i < 120); i++)
                    Wait(1);
            }
            catch (Exception ex)
            {
                throw new Exception("PerformDownload: " + ex.Message);
            }
        }

        /// <summary>
        /// A record is saved for the RFC with a name built from the current time. The file bytes
        /// are attached only if Save returned a positive Id, and the temp file is deleted
        /// afterwards.
        /// </summary>
        private void SavePdf()
        {
            try
            {
                // With no downloaded file, nothing is written to the database and an error is raised.
                if (!_fileDownloaded || !File.Exists(_fileFullPath))
                    throw new Exception("No se descargó el archivo pdf.");

                CLS_OpinionCumplimiento_BAL opinionBal = new CLS_OpinionCumplimiento_BAL();

                CLS_OpinionCumplimiento_Info Opinion = new CLS_OpinionCumplimiento_Info()
                {
                    RFC = FielConfig.RFC,
                    FechaRecuperacion = System.DateTime.Now,
                    DocumentoAdjunto = "OpinionCumplimiento-" + System.DateTime.Now.ToString("yyMMdd_hhmm") + ".pdf"
                };

                Opinion.Id = opinionBal.Save(Opinion);

                byte[] fileData = File.ReadAllBytes(_fileFullPath);

                if(Opinion.Id > 0 && fileData != null)
                {
                    opinionBal.SaveFile(Opinion, fileData);
                }

                File.Delete(_fileFullPath);
            }
            catch (Exception ex)
            {
                throw new Exception("SavePdf: " + ex.Message);
            }
        }

        /// <summary>
        /// ProcessFinished is reached only after every earlier step has succeeded; FindOpinion
        /// creates a new view on each run, so disposing it here ends only this run's browser.
        /// </summary>
        private void PerformLogOut()
        {
            try
            {
                _webView.LoadUrlAndWait(Links.LogOutPage);
                _webView.Dispose();
                ProcessFinished();
            }
            catch (Exception ex)
            {
                throw new Exception("PerformLogOut: " + ex.Message);
            }
        }

        /// <summary>
        /// Left empty because this class drives the WebView directly and waits inline instead of
        /// reacting to WinForms document events.
        /// </summary>
        protected override void SATWebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
        }

        #endregion Metodos
    }
}
