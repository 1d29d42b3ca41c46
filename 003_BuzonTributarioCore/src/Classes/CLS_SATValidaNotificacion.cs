/*
 * Checks a notified document on the SAT notification-authorship page by filling the page's form in
 * the browser and reading the result back. Start opens the page. Each completed load fills the
 * form from ValidationBy, RFC, NoReferencia and the last eight characters of the signature or
 * seal, and then hooks a mouse handler. The captcha is not filled by this code. A left click on
 * the verification control triggers DocumentValid, which waits for the answer and sets IsValid. A
 * wrong captcha reloads the page, and the cycle repeats.
 */
using BuzonTributarioCore.EntityObjects;
using System;
using System.Windows.Forms;

namespace BuzonTributarioCore.Classes
{
    public class CLS_SATValidaNotificacion : CLS_SatWebBase
    {
        public struct Links
        {
            public const string MainPage = "https://buzon.siat.sat.gob.mx/PTSC/notificacionAutoria/faces/Pages/consultas/DatosRequeridos.jsf";
        }
        public struct Controls
        {
            public const string AcuseNotificacionRadioBtn = "datosRequeridosForm:customRadio:0";
            public const string ConstaciaNotificacionRadioBtn = "datosRequeridosForm:customRadio:1";
            public const string DocumentoNotificadoRadioBtn = "datosRequeridosForm:customRadio:2";
            public const string RFCInput = "datosRequeridosForm:rfc";
            public const string NoReferenciaInput = "datosRequeridosForm:j_idt42";
            public const string FirmaElectronicaInput = "datosRequeridosForm:firmaEletronica";
            public const string SelloDigitalInput = "datosRequeridosForm:selloDigital";
            public const string ValidarBtn = "datosRequeridosForm:enviaDatos";
            public const string CaptchaInput = "datosRequeridosForm:captcha";
            public const string UpdateCaptchaBtn = "j_idt8:actualiza";
            public const string ImageCaptcha = "j_idt8:imagenCaptcha";
            public const string MessageValidaDiv = "datosRequeridosForm:messages";
            public const string RfcValidInput = "integridadAutoriaForm:rfcContribuyente";
            public const string AutoridadNotificaValidInput = "integridadAutoriaForm:autoridadNotifica";
        }



        /// <summary>
        /// Null until a result is read, and set back to null when Start catches an error. False
        /// means the document was not found. True means the authority field came back filled.
        /// </summary>
        public bool? IsValid { get; private set; }
        public string RFC { get; set; }
        public string NoReferencia { get; set; }
        private string firmaElectronica;
        /// <summary>
        /// The setter stores only what GetLastDigits returns.
        /// </summary>
        public string FirmaElectronica {
            get
            {
                return firmaElectronica;
            }
            set
            {
                firmaElectronica = GetLastDigits(value);
            }
        }
        private string selloDigital;
        /// <summary>
        /// Trimmed the same way as FirmaElectronica.
        /// </summary>
        public string SelloDigital
        {
            get
            {
                return selloDigital;
            }
            set
            {
                selloDigital = GetLastDigits(value);
            }
        }
        
        public ValidationOptions ValidationBy { get; set; } 
        protected override CLS_Bitacora_Info.SyncProcessType SyncProcess { get; set; }

        public enum ValidationOptions
        {
            Acuse,
            Constancia
        }
        

        public CLS_SATValidaNotificacion() { }
        public CLS_SATValidaNotificacion(WebBrowser webBrowser) : base(webBrowser) { }

        /// <summary>
        /// Keeps the last eight characters. For example, "ABCDEFGHIJ" becomes "CDEFGHIJ". Null,
        /// empty and anything shorter than eight characters become an empty string.
        /// </summary>
        private string GetLastDigits(string value)
        {
            if (string.IsNullOrEmpty(value) || value.Length < 8)
                return "";

            return value.Substring(value.Length - 8, 8);
        }


        #region Metodos Publicos
        /// <summary>
        /// The FIEL argument is ignored, and this class's own parameterless Start runs. That method
        /// hides the base one that reads the FIEL and writes the log entry.
        /// </summary>
        public override void Start(BuzonTributarioCore.EntityObjects.CLS_FielTemporalInfo FielConfig)
        {
            Start();
        }

        /// <summary>
        /// Writes no log entry and reads no FIEL. Errors, including a timeout or an error recorded
        /// during the wait, are caught here: IsValid becomes null and ErrorMessage keeps the text,
        /// so callers inspect those rather than catching an exception.
        /// </summary>
        public void Start()
        {
            try
            {
                IsFinished = false;
                HideWebBrowser.Navigate(Links.MainPage);
                
                if (WaitForFinish)
                {
                    if (TimeOut > 0)
                    {
                        WaitToComplete(TimeOut);
                        if (!IsFinished)
                            ProcessError("Tiempo de espera finalizado.");
                    }
                    else WaitToComplete();

                    if (!string.IsNullOrEmpty(ErrorMessage))
                        throw new Exception(ErrorMessage);
                }
            }
            catch (Exception ex)
            {
                IsValid = null;
                ErrorMessage = ex.Message;
            }
        }
        #endregion

        /// <summary>
        /// Clicks the radio button for the chosen option, pumps messages for one second, and then
        /// sets the value attribute of the matching field. Acuse uses FirmaElectronica, and any
        /// other option uses SelloDigital. A missing element is skipped through the
        /// null-conditional calls.
        /// </summary>
        private void FillForm()
        {
            try
            {
                if (ValidationBy == ValidationOptions.Acuse)
                {
                    PerformClick(Controls.AcuseNotificacionRadioBtn);
                    Wait(1);
                    Document.GetElementById(Controls.FirmaElectronicaInput)?.SetAttribute("value",
                        FirmaElectronica);
                }
                else
                {
                    PerformClick(Controls.ConstaciaNotificacionRadioBtn);
                    Wait(1);
                    Document.GetElementById(Controls.SelloDigitalInput)?.SetAttribute("value",
                        SelloDigital);
                }

                HideWebBrowser.Document.GetElementById(Controls.RFCInput)?.SetAttribute("value", RFC);
                HideWebBrowser.Document.GetElementById(Controls.NoReferenciaInput)?.SetAttribute("value", NoReferencia);
                
            }
            catch (Exception ex)
            {
                throw new Exception("FillForm: " + ex.Message);
            }
        }

        private void DocumentValid()
        {
            try
            {
                // Blocks until either the result field or a message appears, or until the
                // configured TimeOut (in minutes, as in Start) runs out when one is set.
                WaitForLoadResult();

                // The outcome is decided by text: a message mentioning the operation result means
                // a wrong captcha, and "No se localizó el documento" means the document was not
                // found.
                var resultValida = HideWebBrowser.Document.GetElementById(Controls.AutoridadNotificaValidInput)?.GetAttribute("value") ?? "";

                var hasErrors = (HideWebBrowser.Document.GetElementById(Controls.MessageValidaDiv)?.InnerText ?? "");
                var ErrorCaptcha = hasErrors.Contains("resultado de la operación");
                var ErrorFolio = hasErrors.Contains("No se localizó el documento");
                // On a wrong captcha, the handler is unhooked and the page is reloaded, but the
                // run is not finished. The next completed load therefore fills the form and hooks
                // the handler again.
                if (ErrorCaptcha)
                {
                    HideWebBrowser.Document.MouseDown -= Document_MouseDown;
                    HideWebBrowser.Navigate(Links.MainPage);
                    MessageBox.Show("Favor de ingresar el valor de la suma correctamente.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    // A not-found message takes precedence over a filled authority field. With
                    // neither, ProcessError records an error.
                    if (ErrorFolio)
                        IsValid = false;
                    else if (!string.IsNullOrEmpty(resultValida))
                        IsValid = true;
                    else
                        ProcessError("No se pudo validar el documento.");

                    ProcessFinished();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("DocumentValid: " + ex.Message);
            }
        }

        /// <summary>
        /// Polls once per second while the RFC result field is absent and the message div is empty.
        /// With TimeOut 2, the limit is 2 × 60 = 120 polls. With a TimeOut of 0 or less, it polls
        /// with no limit.
        /// </summary>
        private void WaitForLoadResult()
        {
            var RFC = HideWebBrowser.Document.GetElementById(Controls.RfcValidInput);
            var mensajes = HideWebBrowser.Document.GetElementById(Controls.MessageValidaDiv);
            var waited = 0;
            while (RFC == null && string.IsNullOrEmpty(mensajes?.InnerText) && (TimeOut <= 0 || waited < TimeOut * 60))
            {
                Wait(1);
                waited++;
                RFC = HideWebBrowser.Document.GetElementById(Controls.RfcValidInput);
                mensajes = HideWebBrowser.Document.GetElementById(Controls.MessageValidaDiv);
            }
        }

        /// <summary>
        /// Runs on every completed top-level load, including the reload after a wrong captcha. Each
        /// time it fills the form and adds the mouse handler.
        /// </summary>
        protected override void SATWebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            try
            {
                if (Document == null) return;
                if (HideWebBrowser.ReadyState != WebBrowserReadyState.Complete || e.Url.AbsolutePath != ((WebBrowser)sender).Url.AbsolutePath) return;

                Wait(1);
                FillForm();
                HideWebBrowser.Document.MouseDown += Document_MouseDown;

            }
            catch (Exception ex)
            {
                ProcessError($"{nameof(SATWebBrowser_DocumentCompleted)}: {ex.Message}");
            }
        }

        /// <summary>
        /// Reacts only to a left-button press whose element under the pointer has exactly the
        /// verification label as its inner text. The handler unhooks itself before validating, so a
        /// second click while DocumentValid pumps messages does not start another validation.
        /// </summary>
        private void Document_MouseDown(object sender, HtmlElementEventArgs e)
        {
            try
            {
                if (e.MouseButtonsPressed != MouseButtons.Left)
                    return;

                var htmlElement = HideWebBrowser.Document.GetElementFromPoint(e.ClientMousePosition);
                if (htmlElement == null)
                    return;

                if (htmlElement?.InnerText == "Verifica Integridad y autoría del documento digital")
                {
                    HideWebBrowser.Document.MouseDown -= Document_MouseDown;
                    DocumentValid();
                }
            }
            catch (Exception ex)
            {
                ProcessError("Document_MouseDown: " + ex.Message);
            }
        }

    }
}
