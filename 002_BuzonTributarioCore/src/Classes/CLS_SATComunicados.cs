/*
 * Drives a hidden browser through the tax portal's e.firma login, opens the notices page, scrapes
 * every notice on it and then logs out. Start writes the certificate and key to disk, sets
 * currentStep to InitialPage and navigates. From then on each DocumentCompleted event dispatches
 * on currentStep, and each step handler sets the next step before it navigates, so the next
 * finished page goes to the right handler. GetComunicados walks numbered row pairs and builds one
 * CLS_Comunicado_Info per pair; unless OnlySearch is set, it stores new notices with their
 * attachment, and it collects all of them in Comunicados. When WaitForFinish is set, Start blocks
 * until the run finishes or times out, then rethrows any recorded error.
 */
using BuzonTributarioCore.BusinessLayer;
using BuzonTributarioCore.EntityObjects;
using LORVAVEX.EVRERA.BusinessLayer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace BuzonTributarioCore.Classes
{
    public class CLS_SATComunicados : CLS_SatWebBase
    {
        public CLS_SATComunicados()
        {
        }

        public CLS_SATComunicados(WebBrowser webBrowser) : base(webBrowser)
        {
        }

        /// <summary>
        /// PerformLoginStep compares the current absolute URI against LoginFiel and LoginFiel2 by
        /// exact string equality, so any difference in query text counts as a different page.
        /// </summary>
        public struct Links
        {
            public const string LoginPage = @"https://login.siat.sat.gob.mx/nidp/idff/sso?id=mat-ptsc-totp_Aviso&sid=0";
            public const string LoginFiel = @"https://login.siat.sat.gob.mx/nidp/idff/sso?id=fiel_Aviso&sid=0";
            public const string LoginFiel2 = @"https://login.siat.sat.gob.mx/nidp/app/login?id=fiel_Aviso&sid=0&option=credential&sid=0";
            public const string BuzonMainPage = @"https://wwwmat.sat.gob.mx/buzon";
            public const string ComunicadosPage = @"https://aplicacionesc.mat.sat.gob.mx/WebComunicados/Comunicados.aspx";
            public const string LogOut = @"https://login.siat.sat.gob.mx/nidp/app/plogout";
        }

        /// <summary>
        /// Row ids on the notices page are a prefix plus a 1-based index; for example, "msg1" pairs
        /// with "detalleMsg1".
        /// </summary>
        public struct Controls
        {
            public struct ComunicadosPage
            {
                /// <summary>
                /// A row is marked unread only when its great-grandparent element has exactly this
                /// id; any other id, or a missing ancestor, marks it read.
                /// </summary>
                public const string UnreadDiv = "faqs";
                public const string ReadDiv = "faqs2";
                public const string MsgRowPrefix = "msg";
                public const string MsgDetailRowPrefix = "detalleMsg";

            }
        }

        /// <summary>
        /// The DocumentCompleted switch acts only on InitialPage, FielLogin, OnComunicados and
        /// LogOut; a completion in any other step does nothing.
        /// </summary>
        public enum Steps
        {
            InitialPage = 0,
            FielLogin = 1,
            OnBuzon = 2,
            OnContacts = 3,
            OnDocuments = 4,
            OnComunicados = 5,
            OnNotifications = 6,
            LogOut = 10,
        }

        /// <summary>
        /// This state is shared between the step handlers and the DocumentCompleted handler, and it
        /// must be updated before each Navigate call so the resulting page is routed correctly.
        /// </summary>
        private Steps currentStep;
        /// <summary>
        /// GetComunicados creates this list only when it is null, so a reused instance keeps adding
        /// notices from earlier runs.
        /// </summary>
        public List<CLS_Comunicado_Info> Comunicados;

        protected override CLS_Bitacora_Info.SyncProcessType SyncProcess { get; set; } = CLS_Bitacora_Info.SyncProcessType.Comunicados;
        public bool DownloadFiles { get; set; } = true;

        /// <summary>
        /// If the certificate or key cannot be written, the error is recorded and no navigation
        /// starts, so IsFinished is not reset here.
        /// </summary>
        public override void Start(CLS_FielTemporalInfo FielConfig)
        {
            this.FielConfig = FielConfig;
            if (DownloadCerKey(this.FielConfig))
            {
                IsFinished = false;
                currentStep = Steps.InitialPage;
                // Resetting the counter gives a reused instance its full five login redirects
                // again.
                attempsLogin = 0;
                // Navigation is asynchronous, and the rest of the flow runs from
                // DocumentCompleted.
                HideWebBrowser.Navigate(Links.LoginPage); 
                if (WaitForFinish)
                {
                    if (TimeOut > 0)
                    {
                        WaitToComplete(TimeOut);
                        // If the wait returns before ProcessFinished has marked the run finished,
                        // the run is reported as timed out.
                        if (!IsFinished)
                            ProcessError("Tiempo de espera finalizado.");
                    }
                    else
                    {
                        WaitToComplete();
                    }

                    // Errors recorded by ProcessError during the event-driven steps reach the
                    // caller as an exception only in this blocking mode.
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
        /// Reads msg1/detalleMsg1, then msg2/detalleMsg2, and so on, until the first index where
        /// either element is missing. For example, with rows 1 to 3 present it processes three
        /// notices and stops at index 4, so a gap in the numbering ends the scan.
        /// </summary>
        private void GetComunicados()
        {
            try
            {
                CLS_Comunicado_BAL bo = new CLS_Comunicado_BAL(ConnectionString);
                CLS_Contacto_BAL bc = new CLS_Contacto_BAL(ConnectionString);
                Comunicados = Comunicados ?? new List<CLS_Comunicado_Info>();
                var index = 1;

                ProgressChanged("Comunicados", "Recuperando comunicados.");

                while (true)
                {
                    var MsgRow = HideWebBrowser.Document.GetElementById($"{Controls.ComunicadosPage.MsgRowPrefix}{index}");
                    var MsgDetailRow = HideWebBrowser.Document.GetElementById($"{Controls.ComunicadosPage.MsgDetailRowPrefix}{index}");

                    if (MsgRow == null || MsgDetailRow == null)
                        break;

                    // FolioSAT is the group 1 text of the fourth quoted value in the row's HTML;
                    // fewer than four quoted values give an empty folio.
                    var folioMatches = Regex.Matches(MsgRow.OuterHtml, "'([^']*)'|'([^']*)'");
                    // Priority comes from the lower-cased header text. UUIDAsociado is the first
                    // GUID-shaped text in the detail HTML, or empty when there is none, because a
                    // failed Match has an empty Value.
                    CLS_Comunicado_Info comunisado = new CLS_Comunicado_Info()
                    {
                        FechaRecuperacion = DateTime.Now,
                        FolioSAT = folioMatches.Count > 3 ? folioMatches[3].Groups[1].Value.Trim() : "",
                        Encabezado = MsgRow.InnerText?.Trim(),
                        Contenido = MsgDetailRow.InnerText?.Trim(),
                        ContenidoHtml = MsgDetailRow.InnerHtml?.Trim(),
                        Prioridad = CLS_Comunicado_BAL.GetPriority(MsgRow.InnerText?.Trim().ToLower()),
                        Leido = (MsgRow?.Parent?.Parent?.Parent?.Id ?? "") != Controls.ComunicadosPage.UnreadDiv,
                        RFCEmpresa = FielConfig.RFC,
                        UUIDAsociado = Regex.Match(MsgDetailRow.OuterHtml, @"[a-f0-9A-F]{8}-[a-f0-9A-F]{4}-[a-f0-9A-F]{4}-[a-f0-9A-F]{4}-[a-f0-9A-F]{12}")?.Value ?? "",

                    };

                    // With OnlySearch set, nothing is stored or downloaded, but the notice is
                    // still added to Comunicados.
                    if (!OnlySearch)
                    {
                        // Checking FolioSAT first makes reruns repeatable: a notice already stored
                        // is not saved again and its attachment is not downloaded again.
                        if (!bo.Exists(comunisado.FolioSAT))
                        {
                            // The attachment is downloaded before Save so that the returned Acuse
                            // value is stored with the notice.
                            comunisado.Acuse = this.ExtractAttachment(MsgDetailRow.OuterHtml, comunisado.FolioSAT);
                            if (comunisado.Leido)
                                comunisado.FechaDeteccionLectura = DateTime.Now;

                            var id = bo.Save(comunisado);

                            // Files are saved, and the contact update runs, only when Save
                            // returned a positive id for a new entity that has an attachment; a
                            // notice without an attachment is stored but gets no files.
                            if (id > 0 && comunisado.Id == 0 && !string.IsNullOrEmpty(comunisado.Acuse))
                            {
                                comunisado.Id = id;
                                // For contact-update notices, the contact's update date is read
                                // from the downloaded attachment and then written through the
                                // contact business layer.
                                if (comunisado.Encabezado.Contains("actualización de medios de contacto"))
                                {
                                    var contactoInfo = bc.ExtractContactUpdateDateByAcuse(comunisado.Acuse);
                                    bc.SetUpdateDate(contactoInfo.Contact, contactoInfo.UpdateDate);
                                }
                                bo.SaveFiles(comunisado);
                            }
                        }
                        else
                        {
                            // An already stored notice that is now read gets its detection date
                            // set only the first time it is seen read.
                            if (comunisado.Leido)
                            {
                                var comunicadoBase = bo.GetEntityObject(comunisado.FolioSAT);
                                if (comunicadoBase.FechaDeteccionLectura == default)
                                {
                                    comunicadoBase.FechaDeteccionLectura = DateTime.Now;
                                    bo.Save(comunicadoBase);
                                }
                            }
                        }
                    }

                    // Both new and already stored notices are collected, so the list reflects the
                    // whole page.
                    Comunicados.Add(comunisado);


                    index++;
                }
            }
            catch (Exception x)
            {
                // Only the message is kept, prefixed with the method name; PerformComunicadosStep
                // adds its own prefix on top of this one.
                throw new Exception($"GetComunicados: {x.Message}");
            }
        }

        /// <summary>
        /// Takes group 3 of the first anchor match, which is the href value, turns "&amp;amp;" back
        /// into "&amp;", and downloads the file under the name "Acuse" plus the folio. It returns
        /// an empty string when the detail has no anchor.
        /// </summary>
        private string ExtractAttachment(string ComunicadoDetail, string FolioSAT)
        {
            try
            {

                var matches = Regex.Matches(ComunicadoDetail, "<a\\s((href=\"(.+)\"\\s).+)<\\/a>");

                if (matches.Count > 0)
                {
                    var DownloadLink = matches[0].Groups[3].ToString();
                    return CLS_EOWebView.DownloadFile(DownloadLink.Replace("&amp;", "&"), "Acuse" + FolioSAT);
                }

                return string.Empty;
            }
            catch (Exception x)
            {
                throw new Exception($"ExtractAttachment: {x.Message}");
            }
        }



        protected override void SATWebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            try
            {

                if (HideWebBrowser.Document == null)
                    return;

                // Completions of frames or intermediate documents are ignored; the handler acts
                // only when the browser is fully loaded and the event's path matches the top-level
                // document's path.
                if ((HideWebBrowser.ReadyState != WebBrowserReadyState.Complete) || (e.Url.AbsolutePath != (sender as WebBrowser).Url.AbsolutePath))
                    return;

                if (currentStep == Steps.OnNotifications && HideWebBrowser.Document.Body.Children[0].TagName == "NOSCRIPT")
                    return;

                Wait(1);

                // Exceptions thrown by the step handlers are caught below and passed to
                // ProcessError, so they never escape the event handler.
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
            catch (Exception x)
            {
                ProcessError($"SATWebBrowser_DocumentCompleted: {x.Message}");
            }

        }

        /// <summary>
        /// The first load of the login page only advances to FielLogin and loads the page again;
        /// the login itself runs on the second completion.
        /// </summary>
        private void PerformInitialStep()
        {
            currentStep = Steps.FielLogin;
            HideWebBrowser.Navigate(Links.LoginPage);
        }

        int attempsLogin = 0;
        /// <summary>
        /// If the page is neither FIEL login address, it redirects to LoginFiel up to five times.
        /// After the fifth redirect it falls through and tries EFirmaLogin on whatever page is
        /// loaded, which throws if the token field is absent.
        /// </summary>
        private void PerformLoginStep()
        {
            try
            {
                ProgressChanged("Iniciando sesión.", "");
                if (Document.Url.AbsoluteUri != Links.LoginFiel && (Document.Url.AbsoluteUri != Links.LoginFiel2))
                {
                    if (attempsLogin < 5)
                    {
                        attempsLogin++;
                        Navigate(Links.LoginFiel);
                        return;
                    }
                    
                }

                EFirmaLogin();


                // The step is set before navigating so that the notices page's completion triggers
                // the scrape.
                currentStep = Steps.OnComunicados;
                HideWebBrowser.Navigate(Links.ComunicadosPage);
            }
            catch (Exception x)
            {
                throw new Exception($"PerformLoginByFiel: {x.Message}");
            }
        }

        /// <summary>
        /// After scraping, the step moves to LogOut, and the logout page's completion calls
        /// ProcessFinished.
        /// </summary>
        private void PerformComunicadosStep()
        {
            try
            {
                this.GetComunicados();
                ProgressChanged("Cerrando sesión.", "");

                currentStep = Steps.LogOut;
                HideWebBrowser.Navigate(Links.LogOut);
            }
            catch (Exception x)
            {
                throw new Exception($"PerformGetComunicados: {x.Message}");
            }
        }
    }
}
