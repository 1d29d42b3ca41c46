/*
 * Drives a hidden WebBrowser through a credential login, reads the e-mail and SMS contact fields
 * from the contacts page, stores them through CLS_Contacto_BAL and then logs out. Start prepares
 * the credential files and the data layer, resets the run state and triggers the first navigation.
 * Every later move happens in the DocumentCompleted handler, which dispatches on currentStep. Each
 * step method sets the next step before navigating, so the following page load reaches the right
 * handler.
 */
using BuzonTributarioCore.BusinessLayer;
using BuzonTributarioCore.EntityObjects;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace BuzonTributarioCore.Classes
{
    public class CLS_SATContactos : CLS_SatWebBase
    {
        /// <summary>
        /// Picks which step method runs on the next completed page load, so it is always set before
        /// the Navigate call that leads to that load.
        /// </summary>
        private Steps currentStep;
        /// <summary>
        /// Rebuilt by each SaveContacts call, so it holds only the non-empty contacts read from the
        /// last contacts page.
        /// </summary>
        public List<CLS_Contacto_Info> Contactos;
        /// <summary>
        /// Counts redirects to the credential login page in one run. After five, the login step
        /// stops redirecting and calls EFirmaLogin on whatever page is loaded.
        /// </summary>
        private int attempsLogin = 0;

        private CLS_Contacto_BAL contactoBAL;

        #region Auxiliar Structs
        public struct Controls
        {
            public struct ContactsPage
            {
                /// <summary>
                /// Element ids are this prefix plus an index from 1 to 5, for example txtmedio1_3
                /// for the third e-mail field; the SMS prefix works the same way.
                /// </summary>
                public const string EmailContactPrefix = "txtmedio1_";
                public const string SMSContactPrefix = "txtmedio2_";
            }
        }

        public struct Links
        {
            public const string LoginPage = "https://login.siat.sat.gob.mx/nidp/idff/sso?id=mat-ptsc-totp_Aviso&sid=0";
            public const string LoginFiel = "https://login.siat.sat.gob.mx/nidp/idff/sso?id=fiel_Aviso&sid=0";
            public const string LoginFiel2 = "https://login.siat.sat.gob.mx/nidp/app/login?id=fiel_Aviso&sid=0&option=credential&sid=0";
            public const string BuzonMainPage = "https://wwwmat.sat.gob.mx/buzon";
            public const string ContactsPage = "https://aplicacionesc.mat.sat.gob.mx/BuzonTributario.Presentacion/DatosContrib.aspx";
            public const string LogOut = "https://login.siat.sat.gob.mx/nidp/app/plogout";
        }

        /// <summary>
        /// OnBuzon has no case in the DocumentCompleted switch, so a page load in that step does
        /// nothing.
        /// </summary>
        public enum Steps
        {
            InitialPage = 0,
            FielLogin = 1,
            OnBuzon = 2,
            OnContacts = 3,
            LogOut = 10
        }
        #endregion

        #region Autoimplemented
        protected override CLS_Bitacora_Info.SyncProcessType SyncProcess { get; set; } = CLS_Bitacora_Info.SyncProcessType.Contactos;
        #endregion

        #region Constructors
        public CLS_SATContactos() : base()
        {
        }

        public CLS_SATContactos(WebBrowser webBrowser) : base(webBrowser)
        {
        }
        #endregion

        #region Public methods

        public override void Start(CLS_FielTemporalInfo FielConfig)
        {
            this.FielConfig = FielConfig;
            contactoBAL = new CLS_Contacto_BAL(ConnectionString);
            if (DownloadCerKey(this.FielConfig))
            {
                // Reset on every Start, so a reused instance begins again at the first step with a
                // fresh login counter.
                IsFinished = false;
                currentStep = Steps.InitialPage;
                attempsLogin = 0;
                HideWebBrowser.Navigate("https://login.siat.sat.gob.mx/nidp/idff/sso?id=mat-ptsc-totp_Aviso&sid=0");
                if (WaitForFinish)
                {
                    // A positive TimeOut bounds the wait, and a run still unfinished is reported
                    // as a timeout; otherwise the wait has no limit.
                    if (TimeOut > 0)
                    {
                        // Bloquear el hilo actual por al menos X segundos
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

                    // Error en el texto
                    if (!string.IsNullOrEmpty(ErrorMessage))
                    {
                        // A non-empty ErrorMessage after the wait reaches the caller as an
                        // exception; without WaitForFinish, Start raises nothing here.
                        throw new Exception(ErrorMessage);
                    }
                }
            }
            else
            {
                ProcessError("No se pudieron descargar correctamente los archivos de la Fiel.");
            }
        }
        #endregion

        #region Private Methods
        private void SaveContacts()
        {
            try
            {
                Contactos = new List<CLS_Contacto_Info>();

                // Reads indices 1 through 5 for both media, skipping missing elements and empty
                // values, so the list holds zero to ten entries.
                for (int i = 1; i < 6; i++)
                {
                    // Contacto Medio 1
                    HtmlElement Elemento;
                    Elemento = HideWebBrowser.Document.GetElementById(string.Format("{0}{1}", Controls.ContactsPage.EmailContactPrefix, i));
                    if (Elemento != null)
                    {
                        string Valor = Elemento.GetAttribute("value");
                        if (!string.IsNullOrEmpty(Valor))
                        {
                            Contactos.Add(new CLS_Contacto_Info
                            {
                                TypeContact = CLS_Contacto_Info.ContactMedium.Email,
                                Contact = Valor,
                            });
                        }
                    }

                    // Contacto Medio 2
                    Elemento = HideWebBrowser.Document.GetElementById(string.Format("{0}{1}", Controls.ContactsPage.SMSContactPrefix, i));
                    if (Elemento != null)
                    {
                        string Valor = Elemento.GetAttribute("value");
                        if (!string.IsNullOrEmpty(Valor))
                        {
                            Contactos.Add(new CLS_Contacto_Info
                            {
                                TypeContact = CLS_Contacto_Info.ContactMedium.SMS,
                                Contact = Valor,
                            });
                        }
                    }
                }

                // When nothing was read, stored contacts are left untouched. Otherwise the
                // old-contact cleanup receives the whole fresh list first, and each contact is
                // then inserted only if absent.
                if (Contactos != null && Contactos.Count > 0)
                {
                    contactoBAL.DeleteOldContacts(Contactos);
                    // Agregar Contactos.
                    Contactos.ForEach(x => contactoBAL.InsertIfNotExists(x));
                }
            }
            catch (Exception ex)
            {
                // Only the message survives, with the method name as prefix. The outer wrappers
                // add theirs, giving for example "SATWebBrowser_DocumentCompleted:
                // PerformGetContacts: SaveContacts: ...".
                throw new Exception($"SaveContacts: {ex.Message}");
            }
        }
        #endregion

        #region Event
        protected override void SATWebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            try
            {
                // DocumentCompleted also fires for frames. Checking ReadyState and matching the
                // event's URL path with the browser's current path lets only the finished
                // top-level page advance the flow.
                if (HideWebBrowser.Document == null)
                {
                    return;
                }
                else if (HideWebBrowser.ReadyState != WebBrowserReadyState.Complete
                    || e.Url.AbsolutePath != (sender as WebBrowser).Url.AbsolutePath)
                {
                    return;
                }
                Wait(1);

                #region Main Code
                switch (currentStep)
                {
                    case Steps.InitialPage:
                        PerformInitialStep();
                        break;
                    case Steps.FielLogin:
                        PerformLoginStep();
                        break;
                    case Steps.OnContacts:
                        PerformContactStep();
                        break;
                    case Steps.LogOut:
                        ProcessFinished();
                        break;
                } 
                #endregion
            }
            catch (Exception ex)
            {
                // Exceptions from any step end here as a ProcessError call instead of escaping the
                // event handler.
                ProcessError($"SATWebBrowser_DocumentCompleted: {ex.Message}");
            }
        } 
        #endregion

        #region Steps Methods
        private void PerformInitialStep()
        {
            // Set before navigating, because that navigation's completion event is what runs the
            // login step.
            currentStep = Steps.FielLogin;
            HideWebBrowser.Navigate("https://login.siat.sat.gob.mx/nidp/idff/sso?id=mat-ptsc-totp_Aviso&sid=0");
        }

        private void PerformLoginStep()
        {
            try
            {
                ProgressChanged("Iniciando sesión.", "");
                // Redirects until the loaded URL is one of the two credential login addresses.
                // Each redirect returns early, and the step runs again on the next load.
                if (Document.Url.AbsoluteUri != Links.LoginFiel &&
                    Document.Url.AbsoluteUri != Links.LoginFiel2
                    && attempsLogin < 5)
                {
                    attempsLogin++;
                    Navigate(Links.LoginFiel);
                    return;
                }
                // EFirmaLogin runs synchronously before the contacts page is requested, and the
                // OnContacts step handles that page's load.
                EFirmaLogin();
                currentStep = Steps.OnContacts;
                HideWebBrowser.Navigate("https://aplicacionesc.mat.sat.gob.mx/BuzonTributario.Presentacion/DatosContrib.aspx");
            }
            catch (Exception ex)
            {
                throw new Exception($"PerformLoginByFiel: {ex.Message}");
            }
        }

        private void PerformContactStep()
        {
            try
            {
                SaveContacts();
                // Reached only after a successful save; if SaveContacts throws, logout is skipped
                // and the error goes to the DocumentCompleted handler.
                currentStep = Steps.LogOut;
                HideWebBrowser.Navigate("https://login.siat.sat.gob.mx/nidp/app/plogout");
            }
            catch (Exception ex)
            {

                throw new Exception($"PerformGetContacts: {ex.Message}");
            }
        }
        #endregion
    }
}
