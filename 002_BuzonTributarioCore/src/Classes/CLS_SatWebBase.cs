/*
 * Shared base for the portal automations. It holds the FIEL configuration, the connection string,
 * the OnlySearch and TimeOut settings, and an optional run-log row. The parameterless Start writes
 * that log row when SyncProcess is nonzero, loads the FIEL configuration from the database, clears
 * cookies and calls the subclass's Start. ProcessFinished closes the log row with the error state
 * before handing off to the browser base. DownloadCerKey writes the stored certificate and key to
 * a Temp folder, and EFirmaLogin uses them to sign a token and submits the portal's e.firma form
 * through an injected script.
 */
using BuzonTributarioCore.BusinessLayer;
using BuzonTributarioCore.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.EVRERA.BusinessLayer;
using LORVAVEX.EVRERA.GLOBAL;
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace BuzonTributarioCore.Classes
{
    public abstract class CLS_SatWebBase : CLS_WebBrowser
    {
        /// <summary>
        /// A value of zero makes the parameterless Start skip writing a log row.
        /// </summary>
        protected abstract CLS_Bitacora_Info.SyncProcessType SyncProcess { get; set; }
        /// <summary>
        /// Set by Start; DownloadCerKey writes the file paths into it, and EFirmaLogin reads the
        /// paths, password and RFC from it.
        /// </summary>
        protected CLS_FielTemporalInfo FielConfig = null;
        public string ConnectionString { get; set; } = CONFIG.SystemConnectionString;
        /// <summary>
        /// Stays null when SyncProcess is zero or when the parameterless Start is not used, and
        /// ProcessFinished then only calls the base.
        /// </summary>
        private CLS_Bitacora_Info bitacora;
        private CLS_Bitacora_BAL bitacoraBAL;


        public CLS_SatWebBase()
        {

        }

        public CLS_SatWebBase(WebBrowser webBrowser) : base(webBrowser)
        {
        }
        public bool OnlySearch { get; set; }
        public int TimeOut { get; set; }
        public abstract void Start(CLS_FielTemporalInfo FielConfig);

        protected abstract override void SATWebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e);

        public void Start()
        {
            if (SyncProcess != 0)
            {
                bitacora = new CLS_Bitacora_Info()
                {
                    InitialDate = DateTime.Now,
                    EndDate = null,
                    SyncProcess = this.SyncProcess,
                    OkExecuted = false,
                    Observation = ""
                };
                bitacoraBAL = new CLS_Bitacora_BAL(ConnectionString);
                // The saved id is kept so that ProcessFinished updates the same row; an id of zero
                // or less disables that update.
                bitacora.Id = bitacoraBAL.Save(bitacora);
            }

            this.FielConfig = new CLS_FielTemporal_BAL(ConnectionString).GetFielInfo();

            if (this.FielConfig != null)
            {
                CLS_WebUtils.DeleteCookies();
                this.Start(FielConfig);
            }
            else
            {
                // Without a FIEL configuration in the database, nothing is navigated and the
                // caller gets an exception.
                throw new Exception("No se tiene configurado la fiel");
            }
        }

        /// <summary>
        /// OkExecuted is true only when ErrorMessage is null or empty, and Observation stores that
        /// message.
        /// </summary>
        protected void ProcessFinished()
        {
            if (bitacora != null && bitacora.Id > 0)
            {
                bitacora.EndDate = DateTime.Now;
                bitacora.Observation = ErrorMessage;
                bitacora.OkExecuted = string.IsNullOrEmpty(ErrorMessage);
                bitacoraBAL.Save(bitacora);
            }
            base.ProcessFinished();
        }

        /// <summary>
        /// Reads the certificate and key attachments of the "Aud_FielTemporal" book for the given
        /// Fiel's id, and writes them under Temp in the current directory with their stored names.
        /// The paths go into the FielConfig field, not into the argument, which in the notices
        /// scraper is the same object. Any exception makes it return false.
        /// </summary>
        protected bool DownloadCerKey(CLS_FielTemporalInfo Fiel)
        {
            try
            {
                string TempFolder = Path.Combine(Environment.CurrentDirectory, "Temp");

                if (!Directory.Exists(TempFolder))
                    Directory.CreateDirectory(TempFolder);

                CLS_Book ClsBook = new CLS_Book() { ConnectionString = ConnectionString };
                LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.CLS_BookInfo FielTemporal = new LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.CLS_BookInfo();

                FielTemporal = ClsBook.GetBook("Aud_FielTemporal");

                var attachmentBAL = new CLS_FileFieldAttachmentBAL() { ConnectionString = ConnectionString };

                var cerName = attachmentBAL.GetFileName(FielTemporal.Id, "E", Fiel.Id, "RutaCertificado");
                var cerData = attachmentBAL.GetFileData(FielTemporal.Id, "E", Fiel.Id, "RutaCertificado");

                FielConfig.RutaCertificado = Path.Combine(TempFolder, cerName);
                CLS_FileAccess.WriteFile(FielConfig.RutaCertificado, cerData);


                var keyName = attachmentBAL.GetFileName(FielTemporal.Id, "E", Fiel.Id, "RutaKey");
                var keyData = attachmentBAL.GetFileData(FielTemporal.Id, "E", Fiel.Id, "RutaKey");
                FielConfig.RutaKey = Path.Combine(TempFolder, keyName);
                CLS_FileAccess.WriteFile(FielConfig.RutaKey, keyData);

                return true;
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// Reads the whole file in a single Read call into a buffer sized to the file's length.
        /// </summary>
        public static byte[] ReadFile(string fileName)
        {
            FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            int size = (int)fs.Length;
            byte[] data = new byte[size];
            size = fs.Read(data, 0, size);
            fs.Close();
            return data;
        }

        /// <summary>
        /// Checks in order that both files exist, that the password and RFC are set and that the
        /// extensions are .cer and .key, and throws on the first failure. It then signs the page's
        /// token and submits the form from the page itself.
        /// </summary>
        protected void EFirmaLogin()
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


                X509Certificate2 x509Cer = new X509Certificate2();
                byte[] rawData = ReadFile(FielConfig.RutaCertificado);
                x509Cer.Import(rawData);
                string NoSerie = x509Cer.SerialNumber;
                // GetSerialNumber returns the serial in little-endian byte order, so the ASCII
                // characters are reversed one by one back into reading order; for example, "CBA"
                // becomes "ABC".
                var cerNumber = System.Text.Encoding.ASCII.GetString(x509Cer.GetSerialNumber());
                var serialNumber = String.Empty;

                foreach (var c in cerNumber.ToString())
                {
                    serialNumber = string.Format("{0}{1}", c, serialNumber);
                }

                //obtenemos el uuid de la forma
                WaitForLoad("tokenuuid", 10);
                if (GetElementById("tokenuuid") == null)
                {
                    throw new Exception("No se logro cargar la pagina del login por efirma.");
                }

                string uuid = HideWebBrowser.Document.GetElementById("tokenuuid").GetAttribute("value");

                //Creamos la cadena que se firmara
                string cadenaAfirmar = uuid + "|" + FielConfig.RFC + "|" + serialNumber;

                CLS_Opensslkey objFirma = new CLS_Opensslkey();
                string signedString = objFirma.SignString(FielConfig.RutaKey, FielConfig.ClavePrivada, cadenaAfirmar);

                //Creación de script en cliente para invocar metodo de firma
                StringBuilder scriptJs = new StringBuilder();
                scriptJs.Append("function FirmaGenerica() {");
                scriptJs.Append($"    var co = \"{cadenaAfirmar}\";");
                scriptJs.Append($"    var laFirma = Base64.encode(\"{signedString}\");");
                scriptJs.Append($"    var token = Base64.encode(Base64.encode(co) + \"#\" + laFirma);");
                scriptJs.Append($"    document.getElementById(\"token\").value = token;");
                scriptJs.Append($"    document.getElementById(\"certform\").submit();");
                scriptJs.Append("}");

                //se agrega el script en la página
                HtmlElement head = HideWebBrowser.Document.GetElementsByTagName("head")[0];
                HtmlElement scriptEl = HideWebBrowser.Document.CreateElement("script");
                mshtml.IHTMLScriptElement element = (mshtml.IHTMLScriptElement)scriptEl.DomElement;
                element.type = "text/javascript";
                element.text = scriptJs.ToString();
                head.AppendChild(scriptEl);

                //se envia el resultado y se invoca metodo de firma

                DateTime expDate = Convert.ToDateTime(x509Cer.GetExpirationDateString());

                var fecha = expDate.ToString("U");


                DateTime vigencia = Convert.ToDateTime(fecha);

                var vigenciaCert = $"{vigencia.ToString("yyMMddHHmmss")}Z";

                // An expired certificate is rejected before the script is invoked, so the form is
                // never submitted with it.
                if (vigencia < DateTime.Now)
                    throw new Exception("No se puede iniciar sesión: E.FIRMA Vencida");

                HideWebBrowser.Document.GetElementById("fert").SetAttribute("value", vigenciaCert);
                HideWebBrowser.Document.InvokeScript("FirmaGenerica");

                // Right after submission only a revocation message in divError is recognised; any
                // other error text is not checked here.
                var divError = HideWebBrowser.Document.GetElementById("divError");

                if (divError != null)
                {
                    if (divError.OuterHtml.Contains("E.FIRMA está revocada"))
                    {

                        throw new Exception("No se puede acceder al aplicativo porque su E.FIRMA está revocada.");
                    }
                }

                // The five-second pause followed by DoEvents lets pending browser messages run
                // before the login is reported as done.
                Thread.Sleep(5000);
                Application.DoEvents();

                Console.WriteLine("Sesión iniciada correctamente");
            }
            catch(Exception x)
            {
                throw new Exception($"Login_eFirmaSAT: {x.Message}");
            }
        }
    }
}
