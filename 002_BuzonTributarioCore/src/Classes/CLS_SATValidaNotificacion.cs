/*
 * Checks whether a notification document is authentic on the portal's public verification form.
 * Start loads the form, and each fully loaded page fills in the RFC, the reference and, depending
 * on ValidationBy, either the signature or the seal, then hooks a mouse handler. The code does not
 * fill the captcha field: the user completes it and clicks the verify button. The mouse handler
 * detects that click, waits for a result or a message, and sets IsValid or records an error. When
 * the result message indicates a wrong captcha answer, the form is reloaded, and the next
 * completed load fills it again.
 */
using BuzonTributarioCore.EntityObjects;
using LORVAVEX.EVRERA.BusinessLayer;
using System;
using System.Windows.Forms;

namespace BuzonTributarioCore.Classes
{
    public class CLS_SATValidaNotificacion : CLS_SatWebBase
    {
        /// <summary>
        /// Both backing fields hold only the truncated values produced by GetLastDigits.
        /// </summary>
        private string firmaElectronica;
        private string selloDigital;

        /// <summary>
        /// Chooses which radio button FillForm clicks and which input it fills: Acuse uses the
        /// signature, Constancia uses the seal.
        /// </summary>
        public enum ValidationOptions
        {
            Acuse = 0,
            Constancia = 1

        }
        /// <summary>
        /// DocumentValid treats the presence of an integridadAutoriaForm element as the result
        /// page; the datosRequeridosForm ids belong to the entry form.
        /// </summary>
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
        public struct Links
        {
            public const string MainPage = @"https://buzon.siat.sat.gob.mx/PTSC/notificacionAutoria/faces/Pages/consultas/DatosRequeridos.jsf";
        }

        public CLS_SATValidaNotificacion()
        {
        }

        public CLS_SATValidaNotificacion(WebBrowser webBrowser) : base(webBrowser)
        {
        }

        protected override CLS_Bitacora_Info.SyncProcessType SyncProcess { get; set; } = CLS_Bitacora_Info.SyncProcessType.None;
        /// <summary>
        /// Stays null until a result is known; Start resets it to null on error.
        /// </summary>
        public bool? IsValid { get; private set; }
        public string RFC { get; set; }
        public string NoReferencia { get; set; }
        public string FirmaElectronica
        {
            get => firmaElectronica;
            // Only the last eight characters are stored; for example, a 20-character value keeps
            // characters 13 to 20, and null or shorter values become empty.
            set => firmaElectronica = GetLastDigits(value);
        }
        public string SelloDigital
        {
            get => selloDigital;
            set => selloDigital = GetLastDigits(value);
        }

        public ValidationOptions ValidationBy { get; set; } = ValidationOptions.Acuse;

        

        private string GetLastDigits(string value)
        {
            if (string.IsNullOrEmpty(value) || value.Length < 8)
                return "";
            else
                return value.Substring(value.Length - 8, 8);
        }


        /// <summary>
        /// The FIEL configuration is ignored, because this check needs no login.
        /// </summary>
        public override void Start(CLS_FielTemporalInfo FielConfig)
        {
            this.Start();
        }

        /// <summary>
        /// Declared in this class, so a call on a CLS_SATValidaNotificacion reference runs this
        /// version, which skips the base run log and FIEL lookup.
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
                    else
                    {
                        WaitToComplete();
                    }

                    if (!string.IsNullOrEmpty(ErrorMessage))
                        throw new Exception(ErrorMessage);
                }
            }
            catch (Exception x)
            {
                // Unlike the notices scraper, failures here are not rethrown: the message is
                // stored in ErrorMessage and IsValid becomes null.
                IsValid = null;
                ErrorMessage = x.Message;
            }
        }


        /// <summary>
        /// Clicks the chosen radio button and waits a second before filling the matching input.
        /// Every lookup uses the null-conditional operator, so an input that is missing is silently
        /// left empty.
        /// </summary>
        private void FillForm()
        {
            try
            {
                if (ValidationBy == ValidationOptions.Acuse)
                {
                    PerformClick(Controls.AcuseNotificacionRadioBtn);

                    Wait(1);
                    Document.GetElementById(Controls.FirmaElectronicaInput)?.SetAttribute("value", FirmaElectronica);
                }
                else
                {
                    PerformClick(Controls.ConstaciaNotificacionRadioBtn);

                    Wait(1);
                    Document.GetElementById(Controls.SelloDigitalInput)?.SetAttribute("value", SelloDigital);
                }

                // The RFC and the reference number are filled for both validation options.
                HideWebBrowser.Document.GetElementById(Controls.RFCInput)?.SetAttribute("value", RFC);
                HideWebBrowser.Document.GetElementById(Controls.NoReferenciaInput)?.SetAttribute("value", NoReferencia);

            }
            catch (Exception x)
            {
                throw new Exception("FillForm: " + x.Message);
            }

        }

        /// <summary>
        /// A message containing "resultado de la operación" is treated as a failed captcha: the
        /// form is reloaded and the user is notified, and the run stays open. Otherwise, "No se
        /// localizó el documento" sets IsValid to false, a non-empty issuing-authority value sets
        /// it to true, and neither records an error.
        /// </summary>
        private void DocumentValid()
        {
            try
            {
                WaitForLoadResult();

                var Autoridad = HideWebBrowser.Document.GetElementById(Controls.AutoridadNotificaValidInput)?.GetAttribute("value") ?? "";
                var Message = HideWebBrowser.Document.GetElementById(Controls.MessageValidaDiv)?.InnerText ?? "";

                bool isCurity = Message.Contains("resultado de la operación");
                bool isNotFound = Message.Contains("No se localizó el documento");

                if (isCurity)
                {
                    HideWebBrowser.Document.MouseDown -= Document_MouseDown;
                    // Reloading triggers DocumentCompleted, which fills the form again and
                    // re-attaches the mouse handler.
                    HideWebBrowser.Navigate(Links.MainPage);

                    MessageBox.Show("Favor de ingresar el valor de la suma correctamente.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    if (isNotFound)
                        IsValid = false;
                    else if (!string.IsNullOrEmpty(Autoridad))
                        IsValid = true;
                    else
                        ProcessError("No se pudo validar el documento.");
                    // ProcessFinished also runs after the error case, so a waiting Start returns
                    // and then throws the recorded message.
                    ProcessFinished();
                }

            }
            catch (Exception x)
            {
                throw new Exception("DocumentValid: " + x.Message);
            }


        }

        /// <summary>
        /// Polls every second until either the result form or a message appears; when a timeout is
        /// configured and neither loads in time, it throws.
        /// </summary>
        private void WaitForLoadResult()
        {
            var ValidForm = HideWebBrowser.Document.GetElementById(Controls.RfcValidInput);
            var ValidMessageDiv = HideWebBrowser.Document.GetElementById(Controls.MessageValidaDiv);
            var startTime = DateTime.Now;

            // TimeOut is measured in minutes here; for example, with TimeOut 2 it gives up after
            // two minutes of one-second polls, and with TimeOut 0 it polls indefinitely.
            while (ValidForm == null && string.IsNullOrEmpty(ValidMessageDiv?.InnerText))
            {
                if (TimeOut > 0 && (DateTime.Now - startTime).TotalMinutes >= TimeOut)
                    throw new Exception("Tiempo de espera finalizado.");
                Wait(1);
                ValidForm = HideWebBrowser.Document.GetElementById(Controls.RfcValidInput);
                ValidMessageDiv = HideWebBrowser.Document.GetElementById(Controls.MessageValidaDiv);
            }
        }



        /// <summary>
        /// Every full load fills the form and attaches the mouse handler, so the captcha-retry
        /// reload starts the sequence over.
        /// </summary>
        protected override void SATWebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            try
            {

                if (Document == null)
                    return;

                if ((HideWebBrowser.ReadyState != WebBrowserReadyState.Complete) || (e.Url.AbsolutePath != (sender as WebBrowser).Url.AbsolutePath))
                    return;
                
                Wait(1);
                FillForm();
                HideWebBrowser.Document.MouseDown += Document_MouseDown;

            }
            catch (Exception x)
            {
                ProcessError($"SATWebBrowser_DocumentCompleted: {x.Message}");
            }

        }

        /// <summary>
        /// Reacts only to a left click on the element whose inner text is exactly the verify-button
        /// label, not to an element id. Detaching the handler first means one click starts only one
        /// validation.
        /// </summary>
        private void Document_MouseDown(object sender, HtmlElementEventArgs e)
        {
            try
            {
                if (e.MouseButtonsPressed == MouseButtons.Left)
                {
                    var elem = HideWebBrowser.Document.GetElementFromPoint(e.ClientMousePosition);

                    if (elem != null && elem?.InnerText == "Verifica Integridad y autoría del documento digital")
                    {
                        HideWebBrowser.Document.MouseDown -= Document_MouseDown;
                        DocumentValid();
                    }
                }
            }
            catch (Exception x)
            {
                ProcessError("Document_MouseDown: " + x.Message);
            }
        }
    }
}
