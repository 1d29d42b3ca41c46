/*
 * Base for SAT portal automations. It records each run in a log table, loads the FIEL from the
 * database, writes the certificate and key to a Temp folder, and signs in by injecting a signing
 * script into the login page. The parameterless Start opens a log entry when SyncProcess is not
 * None, reads the FIEL, clears cookies and then calls the subclass's Start(FielConfig).
 * ProcessFinished closes that entry with the end time, the error text and a success flag before
 * the base completion runs. EFirmaLogin depends on DownloadCerKey having already set
 * RutaCertificado and RutaKey.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using BuzonTributarioCore.EntityObjects;
using BuzonTributarioCore.BusinessLayer;

namespace BuzonTributarioCore.Classes
{
    public abstract class CLS_SatWebBase : CLS_WebBrowser
    {
        protected CLS_FielTemporalInfo FielConfig;
        /// <summary>
        /// The subclass picks the log category. None skips creating a log entry in Start, and
        /// ProcessFinished updates nothing while no entry exists.
        /// </summary>
        protected abstract CLS_Bitacora_Info.SyncProcessType SyncProcess { get; set; }
        public string ConnectionString { get; set; } = LORVAVEX.EVRERA.GLOBAL.CONFIG.SystemConnectionString;
        private CLS_Bitacora_Info bitacora;
        private CLS_Bitacora_BAL bitacoraBAL;

        protected abstract override void SATWebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e);

        public abstract void Start(CLS_FielTemporalInfo FielConfig);

        public CLS_SatWebBase() { }
        public CLS_SatWebBase(WebBrowser webBrowser) : base(webBrowser) { }

        /// <summary>
        /// When true, CLS_SATComunicados reads the notices but writes nothing to the database.
        /// </summary>
        public bool OnlySearch { get; set; } = false;
        /// <summary>
        /// Measured in minutes, because WaitToComplete adds it with AddMinutes. A value of zero or
        /// less means no limit.
        /// </summary>
        public int TimeOut { get; set; } = 0;
        #region Metodos Publicos

        public void Start()
        {
            if (SyncProcess != CLS_Bitacora_Info.SyncProcessType.None)
            {
                bitacora = new CLS_Bitacora_Info
                {
                    InitialDate = DateTime.Now,
                    EndDate = null,
                    SyncProcess = SyncProcess,
                    OkExecuted = false,
                    Observation = ""
                };

                bitacoraBAL = new CLS_Bitacora_BAL(ConnectionString);
                // Save's return value becomes the entry's Id. ProcessFinished updates the entry
                // only when this Id is positive.
                bitacora.Id = bitacoraBAL.Save(bitacora);
            }
            
            //Validamos la FIEL.
            FielConfig = new CLS_FielTemporal_BAL(ConnectionString).GetFielInfo();
            // When no FIEL is configured, it throws after the log entry may already have been
            // saved with no end date.
            if (FielConfig != null)
            {
                // Clears cookies so the run starts without any from an earlier session.
                CLS_WebUtils.DeleteCookies();
                Start(FielConfig);
            }
            else throw new Exception("No se tiene configurado la fiel");
        }

        protected override void ProcessFinished()
        {
            if (bitacora!= null && bitacora.Id>0)
            {
                bitacora.EndDate = DateTime.Now;
                bitacora.Observation = ErrorMessage;
                bitacora.OkExecuted = string.IsNullOrEmpty(ErrorMessage);
                bitacoraBAL.Save(bitacora);
            }

            base.ProcessFinished();
        }

        /// <summary>
        /// Reads both files of the FIEL record from the attachment store of the book named
        /// "Aud_FielTemporal" and writes them under the current directory's Temp folder. It sets
        /// the paths on FielConfig, which Start assigns to the same object beforehand. Any
        /// exception returns false without keeping the detail.
        /// </summary>
        protected bool DownloadCerKey( CLS_FielTemporalInfo Fiel)
        {
            try
            {
                string referenceFolder = Path.Combine(Environment.CurrentDirectory, "Temp");
                if (!Directory.Exists(referenceFolder))
                    Directory.CreateDirectory(referenceFolder);

                var bookBAL = new LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.CLS_Book();
                bookBAL.ConnectionString = ConnectionString;

                var entityBook = new LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.CLS_BookInfo();
                entityBook = bookBAL.GetBook("Aud_FielTemporal");

                var attachmentBAL = new LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.CLS_FileFieldAttachmentBAL()
                { ConnectionString = ConnectionString };

                var fileName = attachmentBAL.GetFileName(entityBook.Id, "E", Fiel.Id, "RutaCertificado");
                var fileData = attachmentBAL.GetFileData(entityBook.Id, "E", Fiel.Id, "RutaCertificado");
                FielConfig.RutaCertificado = Path.Combine(referenceFolder, fileName);
                LORVAVEX.EVRERA.BusinessLayer.CLS_FileAccess.WriteFile(FielConfig.RutaCertificado, fileData);

                fileName = attachmentBAL.GetFileName(entityBook.Id, "E", Fiel.Id, "RutaKey");
                fileData = attachmentBAL.GetFileData(entityBook.Id, "E", Fiel.Id, "RutaKey");
                FielConfig.RutaKey = Path.Combine(referenceFolder, fileName);
                LORVAVEX.EVRERA.BusinessLayer.CLS_FileAccess.WriteFile(FielConfig.RutaKey, fileData);

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the file into an array sized from the stream length, using a single Read call.
        /// </summary>
        public static byte[] ReadFile(String fileName)
        {
            FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            int size = (int)fileStream.Length;
            byte[] fileData = new byte[size];

            size = fileStream.Read(fileData, 0, size);
            fileStream.Close();
            return fileData;
        }

        /// <summary>
        /// Checks the FIEL settings and file extensions, builds the original string
        /// "token|RFC|serial", signs it with the private key, and then injects and runs a
        /// FirmaGenerica script that submits the token through certform. Every failure is thrown
        /// again prefixed with Login_eFirmaSAT.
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
                    throw new Exception($"No se ha especificado la contraseña de clave privada");

                if (string.IsNullOrEmpty(FielConfig.RFC.Trim()))
                    throw new Exception($"No se ha especificado el RFC");

                if (Path.GetExtension(FielConfig.RutaCertificado).ToString().ToUpper() != ".CER")
                    throw new Exception("El certificado no es válido, se requiere un archivo *.cer");

                if (Path.GetExtension(FielConfig.RutaKey).ToString().ToUpper() != ".KEY")
                    throw new Exception("El certificado no es válido, se requiere un archivo *.key");
                
                var binCert = ReadFile(FielConfig.RutaCertificado);
                X509Certificate2 x509 = new X509Certificate2(binCert);

                var vSerNum = x509.SerialNumber;
                // GetSerialNumber returns the serial bytes least-significant first. The loop
                // reverses the ASCII characters into certificate order; for example, bytes
                // "3","0","0","1" become "1003".
                var vHexSN = Encoding.ASCII.GetString(x509.GetSerialNumber());
                string vRealSN = string.Empty;

                foreach (char v in vHexSN.ToString())
                {
                    vRealSN = $"{v}{vRealSN}";
                }

                // Waits up to ten seconds for the tokenuuid field, whose value starts the original
                // string.
                WaitForLoad("tokenuuid", 10);
                if (GetElementById("tokenuuid") == null)
                    throw new Exception("No se logro cargar la pagina del login por efirma.");

                var vTokenUUID = HideWebBrowser.Document.GetElementById("tokenuuid").GetAttribute("value");
                var vCadenaOriginal = $"{vTokenUUID}|{FielConfig.RFC}|{vRealSN}";

                var vO = new CLS_Opensslkey();
                var vFirma = vO.SignString(FielConfig.RutaKey, FielConfig.ClavePrivada, vCadenaOriginal);

                // The script sets the token to Base64(Base64(co) + "#" + Base64(signature)),
                // writes it to the token field and submits certform. The script itself does not
                // define Base64, so that object has to come from the page.
                var vScriptFirmaGenerica = string.Empty;
                vScriptFirmaGenerica += "function FirmaGenerica() {";
                vScriptFirmaGenerica += $"    var co = \"{vCadenaOriginal}\";";
                vScriptFirmaGenerica += $"    var laFirma = Base64.encode(\"{vFirma}\");";
                vScriptFirmaGenerica += $"    var token = Base64.encode(Base64.encode(co) + \"#\" + laFirma);";
                vScriptFirmaGenerica += $"    document.getElementById(\"token\").value = token;";
                vScriptFirmaGenerica += $"    document.getElementById(\"certform\").submit();";
                vScriptFirmaGenerica += "}";

                var headElement = HideWebBrowser.Document.GetElementsByTagName("head")[0];

                var scriptElement = HideWebBrowser.Document.CreateElement("script");
                var element = (mshtml.IHTMLScriptElement)scriptElement.DomElement;
                
                element.type = "text/javascript";
                element.text = vScriptFirmaGenerica;

                headElement.AppendChild(scriptElement);
                
                // The expiry is formatted with the "U" universal pattern and parsed again. It is
                // written to the fert field as twelve digits in yyMMddHHmmss order followed by
                // "Z", and an expiry earlier than the local current time stops the login.
                var validateDate = Convert.ToDateTime(x509.GetExpirationDateString());
                var utcDateTime = Convert.ToDateTime(validateDate.ToString("U"));
                var strDateTime = $"{utcDateTime.ToString("yyMMddHHmmss")}Z";

                if (utcDateTime < DateTime.Now)
                 throw new Exception("No se puede iniciar sesión: E.FIRMA Vencida");

                HideWebBrowser.Document.GetElementById("fert").SetAttribute("value",strDateTime);
                // Invoking the injected function submits the form. The revoked-certificate check
                // then inspects divError on the document still loaded, and the thread sleeps five
                // seconds before pumping pending messages once.
                HideWebBrowser.Document.InvokeScript("FirmaGenerica");

              var tmpError = HideWebBrowser.Document.GetElementById("divError");
              if(  tmpError!=null && tmpError.OuterHtml.Contains("E.FIRMA está revocada"))
              {
                  throw new Exception("No se puede acceder al aplicativo porque su E.FIRMA está revocada.");
              }
              Thread.Sleep(5000);

              Application.DoEvents();
              Console.WriteLine("Sesión iniciada correctamente");
            }
            catch (Exception ex)
            {
                throw new Exception($"Login_eFirmaSAT: {ex.Message}");
            }
        }
        #endregion

    }
}
