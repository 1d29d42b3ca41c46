/*
 * Signs in to the SAT tax mailbox with the configured FIEL in a browser, reads every notice on the
 * notices page, stores the new ones and then logs out. Start writes the certificate and key to
 * disk, opens the login page and, by default, pumps messages until the run ends. Each completed
 * page load is routed by currentStep: InitialPage moves to FielLogin, FielLogin signs in and opens
 * the notices page, OnComunicados scrapes and navigates to logout, and LogOut finishes the run.
 * The notices that were read collect in Comunicados.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BuzonTributarioCore.BusinessLayer;
using BuzonTributarioCore.EntityObjects;
using System.Text.RegularExpressions;

namespace BuzonTributarioCore.Classes
{
    public class CLS_SATComunicados : CLS_SatWebBase
    {
        /// <summary>
        /// Only DocumentCompleted reads this value. Each Perform method sets the next value before
        /// it navigates, so the following page load runs the next stage.
        /// </summary>
        private Steps currentStep;
        /// <summary>
        /// Stays null until the first scrape. GetComunicados creates the list and appends every row
        /// it reads, including rows already stored and rows read while OnlySearch is set.
        /// </summary>
        public List<CLS_Comunicado_Info> Comunicados;
        /// <summary>
        /// Counts redirects to the FIEL login page. After five redirects, PerformLoginStep stops
        /// redirecting and attempts the signature login on whatever page is loaded.
        /// </summary>
        private int attempsLogin;

        protected override CLS_Bitacora_Info.SyncProcessType SyncProcess { get; set; } =
            CLS_Bitacora_Info.SyncProcessType.Comunicados;
        public bool DownloadFiles { get; set; } = true;

        public CLS_SATComunicados() { }
        public CLS_SATComunicados(WebBrowser webBrowser) : base(webBrowser) { }

        /// <summary>
        /// Portal addresses used by the steps. PerformLoginStep compares the loaded URI with the
        /// two FIEL login addresses by exact string equality.
        /// </summary>
        public struct Links
        {
            public const string LoginPage = "https://login.siat.sat.gob.mx/nidp/idff/sso?id=mat-ptsc-totp_Aviso&sid=0";
            public const string LoginFiel = "https://login.siat.sat.gob.mx/nidp/idff/sso?id=fiel_Aviso&sid=0";
            public const string LoginFiel2 = "https://login.siat.sat.gob.mx/nidp/app/login?id=fiel_Aviso&sid=0&option=credential&sid=0";
            public const string BuzonMainPage = "https://wwwmat.sat.gob.mx/buzon";
            public const string ComunicadosPage = "https://aplicacionesc.mat.sat.gob.mx/WebComunicados/Comunicados.aspx";
            public const string LogOut = "https://login.siat.sat.gob.mx/nidp/app/plogout";
        }

        public struct Controls
        {
            /// <summary>
            /// Row ids are MsgRowPrefix plus a 1-based index, and detail rows are
            /// MsgDetailRowPrefix plus the same index. UnreadDiv is the id of the container that
            /// holds unread rows.
            /// </summary>
            public struct ComunicadosPage
            {
                public const string UnreadDiv = "faqs";
                public const string ReadDiv = "faqs2";
                public const string MsgRowPrefix = "msg";
                public const string MsgDetailRowPrefix = "detalleMsg";
            }
        }

        /// <summary>
        /// The completion handler acts only in InitialPage, FielLogin, OnComunicados and LogOut, so
        /// a page load in any other step does nothing.
        /// </summary>
        public enum Steps
        {
            InitialPage,
            FielLogin,
            OnBuzon,
            OnContacts,
            OnDocuments,
            OnComunicados,
            OnNotifications,
            LogOut = 10,
        }

        #region Metodos Publicos

        /// <summary>
        /// If writing the certificate and key fails, it records an error and does not navigate.
        /// With WaitForFinish, a positive TimeOut limits the wait in minutes, a wait that runs out
        /// is recorded as an error, and any recorded error is thrown to the caller.
        /// </summary>
        public override void Start(CLS_FielTemporalInfo FielConfig)
        {
            this.FielConfig = FielConfig;
            if (DownloadCerKey(this.FielConfig))
            {
                IsFinished = false;
                currentStep = Steps.InitialPage;
                // Resetting the counter gives a repeated Start its full five login redirects
                // again.
                attempsLogin = 0;
                HideWebBrowser.Navigate(Links.LoginPage);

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
            else
            {
                ProcessError("No se pudieron descargar correctamente los archivos de la Fiel.");
            }
        }

        /// <summary>
        /// Reads the row pairs msg1/detalleMsg1, msg2/detalleMsg2 and onward, and stops at the
        /// first index where either row is missing, so a gap in the numbering ends the scan. Unless
        /// OnlySearch is set, a new folio is saved with its downloaded acknowledgment, and a known
        /// folio can only get its read date. Any exception is thrown again with the method name in
        /// front of the message.
        /// </summary>
        private void GetComunicados()
        {
            try
            {
                var bal = new CLS_Comunicado_BAL(ConnectionString);
                var contactBAL = new CLS_Contacto_BAL(ConnectionString);

                Comunicados = Comunicados ?? (new List<CLS_Comunicado_Info>());

                var i = 1;

                ProgressChanged("Comunicados", "Recuperando comunicados.");

                while (true)
                {
                    var itemRow = HideWebBrowser.Document.GetElementById($"{Controls.ComunicadosPage.MsgRowPrefix}{i}");
                    var itemDetailRow = HideWebBrowser.Document.GetElementById(
                        $"{Controls.ComunicadosPage.MsgDetailRowPrefix}{i}");

                    if ( itemRow == null || itemDetailRow == null ) break;

                    // Collects every single-quoted literal in the row markup. The fourth literal
                    // (index 3) becomes the folio, and with fewer than four the folio is an empty
                    // string.
                    var folioMatches = Regex.Matches(itemRow.OuterHtml, "'([^']*)'|\'([^']*)'");
                    // A row counts as read when its great-grandparent is not the unread container,
                    // so a row nested at a different depth is also treated as read. The UUID is
                    // the first GUID-shaped text in the detail markup, and it is empty when there
                    // is none. The priority is taken from the lower-cased header.
                    var entity = new CLS_Comunicado_Info
                    {
                        FechaRecuperacion = DateTime.Now,
                        FolioSAT = folioMatches.Count > 3 ? folioMatches[3].Groups[1].Value.Trim() : "",
                        Encabezado = itemRow.InnerText?.Trim(),
                        Contenido = itemDetailRow.InnerText?.Trim(),
                        ContenidoHtml = itemDetailRow.InnerHtml?.Trim(),
                        Prioridad = CLS_Comunicado_BAL.GetPriority(itemRow.InnerText?.Trim().ToLower()),
                        Leido = (itemRow?.Parent?.Parent?.Parent?.Id ?? "") != Controls.ComunicadosPage.UnreadDiv,
                        RFCEmpresa = FielConfig.RFC,
                        UUIDAsociado = Regex.Match(itemDetailRow.OuterHtml, @"[a-f0-9A-F]{8}-[a-f0-9A-F]{4}-[a-f0-9A-F]{4}-[a-f0-9A-F]{4}-[a-f0-9A-F]{12}")?.Value ?? ""
                    };
                    if (!OnlySearch)
                    { 
                        // A notice counts as new by its FolioSAT; a notice already stored only
                        // gets its read-detection date set the first time it shows as read.
                        if (!bal.Exists(entity.FolioSAT))
                        { 
                            // The acknowledgment is downloaded only for folios not yet stored.
                            // When the detail has no link, it stays an empty string.
                            entity.Acuse = ExtractAttachment(itemDetailRow.OuterHtml, entity.FolioSAT);
                            if (entity.Leido) entity.FechaDeteccionLectura = DateTime.Now;
                            var id = bal.Save(entity);
                            // The contact date and the files are handled only when Save returned a
                            // positive id, the entity had no id yet, and an acknowledgment was
                            // downloaded.
                            if (id > 0 && entity.Id == 0 && !string.IsNullOrEmpty(entity.Acuse))
                            {
                                entity.Id = id;
                                //Guardar fecha de actualización.
                                if (entity.Encabezado.Contains("actualización de medios de contacto"))
                                {
                                    // The header match is case-sensitive. The contact and its
                                    // update date are read from the downloaded acknowledgment.
                                    var contactInfo = contactBAL.ExtractContactUpdateDateByAcuse(entity.Acuse);
                                    contactBAL.SetUpdateDate(contactInfo.Contact, contactInfo.UpdateDate);
                                }
                                bal.SaveFiles(entity);
                            }
                        }
                        else if (entity.Leido)
                        {
                            var bd = bal.GetEntityObject(entity.FolioSAT);
                            if (bd.FechaDeteccionLectura == default)
                            {
                                bd.FechaDeteccionLectura = DateTime.Now;
                                bal.Save(bd);
                            }
                        }
                    }
                    Comunicados.Add(entity);
                    i++;
                }
            }
            catch (Exception ex)
            {
                // The new exception carries only the message text. DocumentCompleted turns it into
                // a ProcessError that ends the run.
                throw new Exception($"{nameof(GetComunicados)}: {ex.Message}");
            }
        }

        /// <summary>
        /// Returns whatever CLS_EOWebView.DownloadFile returns for the first link, saved under
        /// "Acuse" followed by the folio. Returns an empty string when the markup has no link.
        /// </summary>
        private string ExtractAttachment(string ComunicadoDetail, string FolioSAT)
        {
            try
            {
                // Takes the href of the first link in the detail markup; "&amp;" is turned back
                // into "&" so the address can be downloaded.
                var matches = Regex.Matches(ComunicadoDetail, "<a\\s((href=\"(.+)\"\\s).+)<\\/a>");
                if (matches.Count > 0)
                {
                    return CLS_EOWebView.DownloadFile(matches[0].Groups[3].ToString().Replace("&amp;", "&"), "Acuse" + FolioSAT);
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                throw new Exception($"{nameof(ExtractAttachment)}: {ex.Message}");
            }
        }
        #endregion

        /// <summary>
        /// Ignores page loads that are not yet complete and frame loads whose path differs from the
        /// top page. It then pumps messages for one second and dispatches on currentStep. An
        /// exception from any step ends the run through ProcessError, which records the text and
        /// raises OnError and then OnFinished.
        /// </summary>
        protected override void SATWebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            try
            {
                if (HideWebBrowser.Document == null) return;
                if (HideWebBrowser.ReadyState != WebBrowserReadyState.Complete || e.Url.AbsolutePath != ((WebBrowser) sender).Url.AbsolutePath) return;
                // In the OnNotifications step, a page whose first body child is a NOSCRIPT tag is
                // skipped, and the next load is awaited.
                if (currentStep == Steps.OnNotifications && HideWebBrowser.Document.Body.Children[0].TagName=="NOSCRIPT" )
                    return;

                Wait(1);
                switch (currentStep)
                {
                    case Steps.InitialPage:
                        PerformInitialStep();
                        break;
                    case Steps.FielLogin:
                        PerformLoginStep();
                        break;
                    case Steps.OnComunicados:
                        PerformComunicadosStep();
                        break;
                    case Steps.LogOut:
                        ProcessFinished();
                        break;
                }
            }
            catch (Exception ex)
            {
                ProcessError($"{nameof(SATWebBrowser_DocumentCompleted)}: {ex.Message}");
            }
        }

        /// <summary>
        /// The first load only advances the step and reloads the login page, so the sign-in logic
        /// runs on the second completed load.
        /// </summary>
        private void PerformInitialStep()
        {
            currentStep = Steps.FielLogin;
            HideWebBrowser.Navigate(Links.LoginPage);
        }

        private void PerformLoginStep()
        {
            try
            {
                ProgressChanged("Iniciando sesión.","");
                // While the loaded URI matches neither FIEL login address, it redirects to
                // LoginFiel and returns to wait for the next load. After five redirects it falls
                // through and attempts the signature login anyway.
                if (Document.Url.AbsoluteUri!= Links.LoginFiel &&
                    Document.Url.AbsoluteUri!= Links.LoginFiel2 && attempsLogin<5) 
                {
                    attempsLogin++;
                    Navigate(Links.LoginFiel);
                    return;
                }
 
                // After EFirmaLogin submits the form and pauses, the notices page is requested
                // directly, without waiting for the login response to finish loading.
                EFirmaLogin();

                currentStep = Steps.OnComunicados;
                HideWebBrowser.Navigate(Links.ComunicadosPage);
            }
            catch (Exception ex)
            {
                throw new Exception($"PerformLoginByFiel: {ex.Message}");
            }
        }
               
        /// <summary>
        /// Scraping comes before logout. If GetComunicados throws, the logout navigation never
        /// happens and the run ends with the error.
        /// </summary>
        private void PerformComunicadosStep()
        {
            try
            {
                GetComunicados();

                ProgressChanged("Cerrando sesión.", "");
                currentStep = Steps.LogOut;
                HideWebBrowser.Navigate(Links.LogOut);
            }
            catch (Exception ex)
            {
                throw new Exception($"PerformGetComunicados: {ex.Message}");
            }
        }

        

    }
}
