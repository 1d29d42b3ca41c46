/*
 * Fetches the compliance opinion PDF with an EO.WebBrowser WebView rather than the WinForms
 * browser. FindOpinion runs login, download, save and logout in sequence, and each stage blocks on
 * page loads or on polling. Download events send any PDF to a fixed temp path and set
 * _fileDownloaded; PerformDownload polls that flag and SavePdf checks it before storing the file
 * through CLS_OpinionCumplimiento_BAL. The login signs a string built from a page token, the RFC
 * and the certificate serial, then submits it through injected script. The WinForms
 * DocumentCompleted override is empty because none of these stages runs on those events.
 */
using BuzonTributarioCore.BusinessLayer;
using BuzonTributarioCore.EntityObjects;
using EO.WebBrowser;
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Timers;

namespace BuzonTributarioCore.Classes
{
    public class CLS_SATOpinionCumplimiento : CLS_SatWebBase
    {
        public struct Links
        {
            #region Links
            public const string LaucherPage = "https://wwwmat.sat.gob.mx/app/seg/faces/pages/lanzador.jsf?url=/operacion/20777/consulta-tu-opinion-de-cumplimiento-de-obligaciones-fiscales&tipoLogeo=c&target=principal&hostServer=https://wwwmat.sat.gob.mx";
            public const string LoginPage = "https://login.siat.sat.gob.mx/nidp/idff/sso?id=fiel_Aviso&sid=0&option=credential&sid=0";
            public const string MainPage = "https://wwwmat.sat.gob.mx/operacion/20777/consulta-tu-opinion-de-cumplimiento-de-obligaciones-fiscales";
            public const string PDFPage = "https://gsc.siat.sat.gob.mx/PTSC/RFC/COBReporteOpinionR32dLoginRFC/reporteOpinion32DContribuyente.xhtml";
            public const string ErrorPage = "https://gsc.siat.sat.gob.mx/PTSC/RFC/COBReporteOpinionR32dLoginRFC/errorAcceso.xhtml";
            public const string LogOutPage = "https://login.siat.sat.gob.mx/nidp/app/plogout";
            #endregion
        }

        protected override CLS_Bitacora_Info.SyncProcessType SyncProcess { get; set; } = CLS_Bitacora_Info.SyncProcessType.OpinionCumplimiento;
        private EO.WebBrowser.WebView _webView;

        /// <summary>
        /// Counts reloads of the login page made while its token field is missing; the limit is 10
        /// for the run.
        /// </summary>
        private int _loginAttemps;
        /// <summary>
        /// Cleared in AttachEvents, set by the DownloadCompleted handler, polled by PerformDownload
        /// and checked by SavePdf.
        /// </summary>
        private bool _fileDownloaded;
        private string _fileFullPath;

        public CLS_SATOpinionCumplimiento() { }

        /// <summary>
        /// Runs the whole flow inside this call. When WaitForFinish is set and TimeOut (in minutes)
        /// is positive, a one-shot timer ends the process with exit code 1 once it elapses; for
        /// example, TimeOut 5 gives 300,000 ms. If the certificate and key download fails, only
        /// ProcessError is called.
        /// </summary>
        public override void Start(CLS_FielTemporalInfo FielConfig)
        {
            try
            {
                this.FielConfig = FielConfig;

                if (DownloadCerKey(this.FielConfig))
                {
                    if (WaitForFinish)
                    {
                        if (TimeOut > 0)
                        {
                            Timer timer = new Timer(TimeOut * 1000 * 60) { AutoReset = false };
                            timer.Elapsed += (s, e) => Environment.Exit(1);
                            timer.Start();
                        }
                    }

                    FindOpinion();
                }
                else
                    ProcessError("No se pudieron descargar correctamente los archivos de la Fiel.");


            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        private void FindOpinion()
        {
            try
            {
                // A fresh view is created for each run and disposed in PerformLogOut.
                _webView = CLS_EOWebView.Create();
                AttachEvents();
                PerformLogin();
                PerformDownload();
                SavePdf();
                PerformLogOut();
            }
            catch (Exception ex)
            {
                throw new Exception($"FindOpinion: {ex.Message}");
            }
        }

        /// <summary>
        /// First deletes any leftover file at the temp path under the current directory, so an
        /// earlier PDF cannot pass SavePdf's existence check. PDF responses are forced to download,
        /// the save dialog is suppressed, and PDFs are written to _fileFullPath.
        /// </summary>
        private void AttachEvents()
        {
            try
            {
                _fileDownloaded = false;
                _fileFullPath = Environment.CurrentDirectory + $@"\Temp\OpinionCumplimiento.pdf";

                if (File.Exists(_fileFullPath))
                    File.Delete(_fileFullPath);

                _webView.CertificateError += (s, e) =>
                {
                }; 
                _webView.ShouldForceDownload += (s, e) => { e.ForceDownload = e.MimeType == "application/pdf"; };
                _webView.BeforeDownload += (s, e) =>
                {
                    e.ShowDialog = false;
                    if (e.Item.MimeType == "application/pdf")
                    {
                        e.FilePath = _fileFullPath;
                    }
                };
                // Set when any download completes, whatever its type.
                _webView.DownloadCompleted += (s, e) => { _fileDownloaded = true; };
            }
            catch (Exception ex)
            {
                throw new Exception($"AttachEvents: {ex.Message}");
            }
        }

        private void PerformLogin()
        {
            try
            {
                ProgressChanged("Iniciando por eFirma.", "");
                // After the launcher loads, injected script navigates to the certificate login.
                // The wait below for that exact URL is limited to 60 one-second waits.
                _webView.LoadUrlAndWait(Links.LaucherPage);
                Wait(5);
                RedirectToEfirma();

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
        /// Polls once a second until the view's URL equals url exactly or timeOut polls have
        /// passed. It returns silently in both cases, so callers must check the URL themselves.
        /// </summary>
        private void WaitRedirectedToUrl(string url, int timeOut)
        {
            int attemp = 0;
            while (_webView.Url != url & attemp < timeOut)
            {
                Wait(1);
                attemp++;
            }
        }

        /// <summary>
        /// Injects a script element that defines a function setting the location through jQuery's
        /// $(location).attr, then calls that function. The loaded page must provide jQuery.
        /// </summary>
        private void RedirectToEfirma()
        {
            try
            {
                var redireccion = $@"$(location).attr('href', '{Links.LoginPage}');";
                var script = $@"function redirecteFirma() {{ {redireccion} }}";
                var jsScript = new StringBuilder();

                jsScript.Append("var script = document.createElement('script'); ");
                jsScript.Append("script.type ='text/javascript'; ");
                jsScript.Append("script.text = \"" + script + "\"; ");
                jsScript.Append("document.getElementsByTagName('head')[0].appendChild(script);");

                _webView.EvalScript(jsScript.ToString());
                _webView.EvalScript("redirecteFirma();");
            }
            catch (Exception ex)
            {
                throw new Exception($"RedirectToEfirma: {ex.Message}");
            }
        }

        private void EFirmaLogin()
        {
            try
            {
                // Se comprueba que existan los archivos de certificado, la clave privada y la contraseña de la clave privada.
                if (!File.Exists(FielConfig.RutaCertificado))
                    throw new Exception($"No existe el certificado en la ruta: {FielConfig.RutaCertificado}");

                if (!File.Exists(FielConfig.RutaKey))
                    throw new Exception($"No existe la clave privada en la ruta: {FielConfig.RutaKey}");

                if (string.IsNullOrEmpty(FielConfig.ClavePrivada.Trim()))
                    throw new Exception("No se ha especificado la contraseña de clave privada");

                if (string.IsNullOrEmpty(FielConfig.RFC.Trim()))
                    throw new Exception("No se ha especificado el RFC");

                // Se comprueba que el certificado tenga extensión *.cer.
                if (Path.GetExtension(FielConfig.RutaCertificado).ToString().ToUpper() != ".CER")
                    throw new Exception("El certificado no es válido, se requiere un archivo *.cer");

                // Se comprueba que la clave privada tenga extensión *.key.
                if (Path.GetExtension(FielConfig.RutaKey).ToString().ToUpper() != ".KEY")
                    throw new Exception("El certificado no es válido, se requiere un archivo *.key");

                var certificado = new X509Certificate2();
                var rawCertificado = CLS_SatWebBase.ReadFile(FielConfig.RutaCertificado);
                certificado.Import(rawCertificado);

                var numSerieCert = certificado.SerialNumber;
                // GetSerialNumber returns the serial bytes in little-endian order; they are read
                // as ASCII and reversed by the loop below. For example, the characters
                // "3","0","0","1" become "1003".
                var numSerieStr = System.Text.Encoding.ASCII.GetString(certificado.GetSerialNumber());
                var numeroSerieStr = string.Empty;

                foreach (var item in numSerieStr.ToString())
                    numeroSerieStr = $"{item}{numeroSerieStr}";

                // If the token field is missing, the login page is reloaded and EFirmaLogin starts
                // over, up to 10 times in the run. After that, the code goes on to read the token.
                var tokenuuidObj = _webView.EvalScript("document.getElementById('tokenuuid')");

                if (tokenuuidObj is JSNull)
                {
                    if (_loginAttemps < 10)
                    {
                        _loginAttemps++;
                        _webView.LoadUrlAndWait(Links.LoginPage);
                        Wait(3);
                        EFirmaLogin();
                        return;
                    }
                }

                var tokenuuid = (string)_webView.EvalScript("document.getElementById('tokenuuid').value");
                // The signed string is "tokenuuid|RFC|serial", signed with the key file and its
                // password by CLS_Opensslkey.
                var nuevaCadenaOriginal = $"{tokenuuid}|{FielConfig.RFC}|{numeroSerieStr}";

                var osKey = new CLS_Opensslkey();
                var firma = osKey.SignString(FielConfig.RutaKey, FielConfig.ClavePrivada, nuevaCadenaOriginal);

                // Compone la nueva Función javascript con los datos proporcionados (cadena original, firma del certificado, numero de serie en formato texto.
                var funcFirma = string.Empty;
                // The injected function base64-encodes the signed string and the signature
                // separately, joins them with "#", encodes the result again into the token field,
                // and submits certform. It relies on the page's Base64 object.
                funcFirma += "function FirmaGenerica() {";
                funcFirma += $"    var co = \"{nuevaCadenaOriginal}\";";
                funcFirma += $"    var laFirma = Base64.encode(\"{firma}\");";
                funcFirma += $"    var token = Base64.encode(Base64.encode(co) + \"#\" + laFirma);";
                funcFirma += $"    document.getElementById(\"token\").value = token;";
                funcFirma += $"    document.getElementById(\"certform\").submit();";
                funcFirma += $"}}";

                var jsScript = new StringBuilder();

                jsScript.Append("var script = document.createElement('script'); ");
                jsScript.Append("script.type ='text/javascript'; ");
                // The function text is placed inside single quotes here, which is why it uses only
                // double quotes.
                jsScript.Append("script.text = '" + funcFirma + "'; ");
                jsScript.Append("document.getElementsByTagName('head')[0].appendChild(script);");

                _webView.EvalScript(jsScript.ToString());

                // Rellena los campos fert y ctipo.
                var fechaExpiracion = Convert.ToDateTime(certificado.GetExpirationDateString());
                var fechaCertificado = fechaExpiracion.ToString("U");
                var fechaExpiracionCert = Convert.ToDateTime(fechaCertificado);
                var fert = $"{fechaExpiracionCert.ToString("yyMMddHHmmss")}Z";

                // This check runs after the function is injected but before it is called, so an
                // expired certificate never submits the form.
                if (fechaExpiracionCert < DateTime.Now)
                    throw new Exception("No se puede iniciar sesión: E.FIRMA Vencida");

                _webView.EvalScript("document.getElementById('fert').value = '" + fert + "';");

                // Invoca a la función para la firma.
                _webView.EvalScript("FirmaGenerica();");

                // Only the revocation text in divError becomes an exception here; other failures
                // appear in PerformLogin when the main page is not reached.
                var error = (string)_webView.EvalScript("document.getElementById('divError').innerHTML;");

                if (!string.IsNullOrEmpty(error))
                    if (error.Contains("E.FIRMA está revocada"))
                        throw new Exception("No se puede acceder al aplicativo porque su E.FIRMA está revocada.");
            }
            catch (Exception ex)
            {
                throw new Exception($"EFirmaLogin: {ex.Message}");
            }

        }

        /// <summary>
        /// Loads the main page, waits 5 seconds, then loads the report page; landing on the error
        /// page means access was denied. It then polls the download flag for up to 120 seconds and
        /// returns quietly on timeout, leaving SavePdf to report the missing file.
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

                int attemp = 0;
                while (!_fileDownloaded & attemp < 120)
                {
                    Wait(1);
                    attemp++;
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"PerformDownload: {ex.Message}");
            }
        }

        private void SavePdf()
        {
            try
            {
                // Without a downloaded file nothing is stored, and an error is raised.
                if (!_fileDownloaded || !File.Exists(_fileFullPath))
                    throw new Exception("No se descargó el archivo pdf.");

                CLS_OpinionCumplimiento_BAL opinionCumplimientoBAL = new CLS_OpinionCumplimiento_BAL();
                CLS_OpinionCumplimiento_Info entityObject = new CLS_OpinionCumplimiento_Info
                {
                    RFC = FielConfig.RFC,
                    FechaRecuperacion = DateTime.Now,
                    DocumentoAdjunto = $"OpinionCumplimiento-{DateTime.Now.ToString("yyMMdd_hhmm")}.pdf"
                };
                // The record is saved first to obtain its Id. The file bytes are attached only
                // when the Id is positive.
                entityObject.Id = opinionCumplimientoBAL.Save(entityObject);

                var fileData = File.ReadAllBytes(_fileFullPath);

                if (entityObject.Id > 0 & fileData != null)
                    opinionCumplimientoBAL.SaveFile(entityObject, fileData);

                // The temp file is deleted after storing, so the next run starts from an empty
                // path.
                File.Delete(_fileFullPath);
            }
            catch (Exception ex)
            {
                throw new Exception($"SavePdf: {ex.Message}");
            }
        }
        /// <summary>
        /// Loads the logout page, disposes the view and then signals the end of the run through
        /// ProcessFinished.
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
                throw new Exception($"PerformLogOut: {ex.Message}");
            }
        }
        protected override void SATWebBrowser_DocumentCompleted(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e) { }
    }
}
