/*
 * Drives a hidden WebBrowser through the SAT tax mailbox as a state machine. Start loads the login
 * page, and each DocumentCompleted event runs the step that matches currentStep, which moves from
 * InitialPage to FielLogin, then OnNotifications, then LogOut. On the notifications page,
 * GetNotifications clicks through the tree nodes and paginator buttons. ExtractNotifications turns
 * each table row into a CLS_Notificacion_Info and inserts or updates it by administrative folio
 * through the business layer. For read notifications with missing documents,
 * DownloadNotificationFiles clicks the row's menu entries and fetches each PDF with the browser's
 * session cookies, and every row is collected in Notificaciones.
 */
using BuzonTributarioCore.BusinessLayer;
using BuzonTributarioCore.EntityObjects;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Windows.Forms;

namespace BuzonTributarioCore.Classes
{
    public class CLS_SATNotificaciones : CLS_SatWebBase
    {
        #region Controles
        /// <summary>
        /// Element ids used on the notifications page; GetTreeNodeId builds tree node ids from
        /// TreeNodeIdPrefix plus tree index, an underscore and node index.
        /// </summary>
        public struct Controls
        {
            public struct NotificationsPage
            {
                public const string TreeNodeIdPrefix = "form:docTree:";
                public const string TablePanelId = "form:subPanel";
                public const string PagePaginatorClass = "ui-paginator-page";
            }
        }
        #endregion Controles

        #region Links
        /// <summary>
        /// PerformLoginStep compares the browser's AbsoluteUri with LoginFiel and LoginFiel2 as
        /// exact strings, so these values must match what the browser reports character for
        /// character.
        /// </summary>
        public struct Links
        {
            public const string LoginPage = "https://login.siat.sat.gob.mx/nidp/idff/sso?id=mat-ptsc-totp_Aviso&sid=0";
            public const string LoginFiel = "https://login.siat.sat.gob.mx/nidp/idff/sso?id=fiel_Aviso&sid=0";
            public const string LoginFiel2 = "https://login.siat.sat.gob.mx/nidp/app/login?id=fiel_Aviso&sid=0&option=credential&sid=0";
            public const string BuzonMainPage = "https://wwwmat.sat.gob.mx/buzon";
            public const string NotificationsPage = "https://buzon.siat.sat.gob.mx/app/seg/SessionBroker?url=/PTSC/notificacionElectronica/faces/Pages/principalNotificaciones.jsf?showMessages=false&parametro=c&idSessionBit=0";
            public const string NotificationsStaticPDF = "https://buzon.siat.sat.gob.mx/PTSC/notificacionElectronica/PdfReportServlet";
            public const string LogOut = "https://login.siat.sat.gob.mx/nidp/app/plogout";
        }
        #endregion Links

        #region Enumeraciones
        /// <summary>
        /// Steps are only compared by equality in the switch of SATWebBrowser_DocumentCompleted, so
        /// the gaps between the numeric values carry no meaning here.
        /// </summary>
        public enum Steps : int
        {
            InitialPage = 0,
            FielLogin = 1,
            OnBuzon = 2,
            OnNotifications = 6,
            LogOut = 10,
        }
        #endregion Enumeraciones

        #region Campos
        /// <summary>
        /// Set before each Navigate call so that the next DocumentCompleted event runs the step
        /// belonging to the page being loaded.
        /// </summary>
        private Steps currentStep;
        /// <summary>
        /// Recreated at the start of each GetNotifications run; holds new rows as well as existing
        /// database records matched by folio.
        /// </summary>
        public List<CLS_Notificacion_Info> Notificaciones;
        private CLS_Notificacion_BAL notificacionBAL;
        /// <summary>
        /// Counts redirects to LoginFiel within one run; once it reaches five, PerformLoginStep
        /// goes on with the e.firma login on whatever page is loaded.
        /// </summary>
        private int attempsLogin;
        #endregion Campos

        #region Propiedades
        protected override CLS_Bitacora_Info.SyncProcessType SyncProcess { get; set; } = CLS_Bitacora_Info.SyncProcessType.Notificaciones;
        #endregion Propiedades

        #region Constructores
        public CLS_SATNotificaciones() : base()
        {

        }

        public CLS_SATNotificaciones(WebBrowser webBrowser) : base(webBrowser)
        {

        }
        #endregion Constructores

        #region Metodos

        /// <summary>
        /// Navigation starts only if DownloadCerKey succeeds. With WaitForFinish set, the call
        /// waits through WaitToComplete, reports a timeout when TimeOut is positive and IsFinished
        /// is still false, and rethrows any ErrorMessage left by the event-driven steps; without
        /// it, the call returns right after navigating and the work continues in DocumentCompleted.
        /// </summary>
        public override void Start(CLS_FielTemporalInfo FielConfig)
        {
            this.FielConfig = FielConfig;

            if (DownloadCerKey(this.FielConfig))
            {
                // Reset on every call so a reused instance starts again from the first step with a
                // fresh login-attempt count.
                IsFinished = false;
                attempsLogin = 0;
                currentStep = Steps.InitialPage;
                // Loading LoginPage in the InitialPage state makes PerformInitialStep load it once
                // more as FielLogin, so the login logic runs on the second load.
                HideWebBrowser.Navigate(Links.LoginPage);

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
            else
            {
                ProcessError("No se pudieron descargar correctamente los archivos de la Fiel.");
            }
        }

        /// <summary>
        /// Example: treeIndex 1 and nodeIndex 3 give "form:docTree:1_3".
        /// </summary>
        private string GetTreeNodeId(int treeIndex, int nodeIndex)
        {
            return string.Format("{0}{1}_{2}", Controls.NotificationsPage.TreeNodeIdPrefix, treeIndex, nodeIndex);
        }

        /// <summary>
        /// Tree indexes 0, 1, 2 and so on are scanned while node 0 of that tree exists, and inside
        /// each tree the nodes are clicked in order until an id is missing. A node whose text
        /// contains "pendientes" in any case yields unread rows, and any other node yields read
        /// rows. Any failure is rethrown with the method name prefixed.
        /// </summary>
        private void GetNotifications()
        {
            try
            {
                Notificaciones = new List<CLS_Notificacion_Info>();
                notificacionBAL = new CLS_Notificacion_BAL(ConnectionString);

                int treeIndex = 0;

                while (HideWebBrowser.Document.GetElementById(GetTreeNodeId(treeIndex, 0)) != null)
                {
                    int nodeIndex = 0;
                    HtmlElement treeNode;

                    while ((treeNode = HideWebBrowser.Document.GetElementById(GetTreeNodeId(treeIndex, nodeIndex))) != null)
                    {
                        // Incremented before the click so the continue statements below still move
                        // on to the next node.
                        nodeIndex++;
                        // Clicking the node refreshes the table panel, and Wait(2) gives it time
                        // to load before the panel is read.
                        treeNode.Children[0]?.Children[2]?.InvokeMember("Click");
                        Wait(2);

                        HtmlElement tablePanel = HideWebBrowser.Document.GetElementById(Controls.NotificationsPage.TablePanelId);
                        HtmlElementCollection tableBodies = tablePanel?.GetElementsByTagName("tbody");

                        // Without the panel there is no table to read, so the node is skipped.
                        if (tableBodies == null)
                            continue;

                        int rowIndex = 0;

                        foreach (HtmlElement tableBody in tableBodies)
                        {
                            // Only a tbody whose id starts with "form:" and ends with "_data"
                            // holds notification rows; other bodies in the panel are skipped.
                            if (string.IsNullOrEmpty(tableBody.Id) || !tableBody.Id.StartsWith("form:") || !tableBody.Id.EndsWith("_data"))
                                continue;

                            // Paginator buttons are found by a fixed child path inside the panel;
                            // with none, this body is skipped.
                            HtmlElementCollection pageButtons = tablePanel?.Children[0]?.Children[0]?.Children[3]?.Children[2].Children;

                            if (pageButtons == null || pageButtons.Count == 0)
                                continue;

                            for (int pageIndex = 0; pageIndex < pageButtons.Count && pageButtons[pageIndex] != null; pageIndex++)
                            {
                                pageButtons[pageIndex].InvokeMember("Click");
                                ProgressChanged("Notificaciones", string.Format("Cambiando a pagina {0}", pageIndex + 1));
                                Wait(3);

                                // Example: node text "Pendientes (3)" lowercases to contain
                                // "pendientes", so leido is false and the rows are treated as
                                // unread.
                                bool leido = !treeNode.InnerText.ToLower().Contains("pendientes");
                                ExtractNotifications(tableBody, rowIndex, leido);
                                // Each page advances the global row number by 10, so the third
                                // page starts at 20, which ExtractNotifications uses to build
                                // menu-button ids.
                                rowIndex += 10;
                            }

                            // Only the first matching tbody is processed for each node.
                            break;
                        }
                    }

                    treeIndex++;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetNotifications: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Index is the global row number of the first row on this page. Read rows have one extra
        /// leading column, so the folio sits in column 1 instead of 0, followed by issuing
        /// authority, act and a dd/MM/yyyy notification date. A date in any other format makes
        /// ParseExact throw, which stops the scrape through the rethrow below.
        /// </summary>
        private void ExtractNotifications(HtmlElement Table, int Index, bool Leido)
        {
            try
            {
                int rowIndex = Index;

                foreach (HtmlElement row in Table.Children)
                {
                    CLS_Notificacion_Info notificacion = new CLS_Notificacion_Info()
                    {
                        FechaRecuperacion = DateTime.Now,
                        RFCEmpresa = FielConfig.RFC,
                        Leido = Leido,
                        FechaDeteccionLectura = Leido ? DateTime.Now : DateTime.MinValue
                    };

                    int firstColumn = Leido ? 1 : 0;

                    notificacion.FolioAdministrativo = row.Children[firstColumn]?.InnerText?.Trim();
                    notificacion.AutoridadEmisora = row.Children[firstColumn + 1]?.InnerText?.Trim();
                    notificacion.ActoAdministrativo = row.Children[firstColumn + 2]?.InnerText?.Trim();
                    notificacion.FechaNotificacion = DateTime.ParseExact(row.Children[firstColumn + 3]?.InnerText?.Trim(), "dd/MM/yyyy", CultureInfo.InvariantCulture);

                    // The folio is the lookup key: an existing record is reused and is only ever
                    // upgraded from unread to read; otherwise the row is inserted and Save
                    // supplies its Id.
                    CLS_Notificacion_Info existing = notificacionBAL.GetEntityObjectByFolioAdministrativo(notificacion.FolioAdministrativo);

                    if (existing != null)
                    {
                        if (Leido && !existing.Leido)
                        {
                            existing.Leido = true;
                            existing.FechaDeteccionLectura = notificacion.FechaDeteccionLectura;
                            notificacionBAL.Save(existing);
                        }

                        notificacion = existing;
                    }
                    else
                        notificacion.Id = notificacionBAL.Save(notificacion);

                    // A download is attempted if any of the three files is still empty;
                    // DownloadNotificationFiles then fetches only the ones that are missing.
                    bool missingFiles = string.IsNullOrEmpty(notificacion.ActoAdministrativoFile)
                        || string.IsNullOrEmpty(notificacion.AcuseNotificacionFile)
                        || string.IsNullOrEmpty(notificacion.AvisoNotificacionFile);

                    // Files are fetched only for a record with a positive Id, a read notification
                    // and OnlySearch turned off.
                    if (notificacion.Id > 0 && Leido && missingFiles && !OnlySearch)
                    {
                        // Example: rowIndex 12 looks up "form:notificadasTable:12:j_idt80_menu".
                        HtmlElement menuButton = HideWebBrowser.Document.GetElementById("form:notificadasTable:Index:j_idt80_menu".Replace("Index", rowIndex.ToString()));
                        DownloadNotificationFiles(notificacion, menuButton);
                    }

                    rowIndex++;
                    Notificaciones.Add(notificacion);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("ExtractNotifications: {0}", ex.Message));
            }
        }

        /// <summary>
        /// The row menu is read as three entries in order: notice, act and acknowledgment. For each
        /// entry that exists and whose file is still empty, it is clicked, and after three seconds
        /// the PDF servlet is read; payloads of 1024 bytes or less are discarded. A stored file is
        /// named from its prefix and the folio with a .pdf suffix, and a total or partial
        /// authorized refund act is also handed to the refund business layer.
        /// </summary>
        private void DownloadNotificationFiles(CLS_Notificacion_Info Notificacion, HtmlElement ListButtonPDF)
        {
            try
            {
                HtmlElement avisoButton = ListButtonPDF?.Children?[0]?.Children?[0]?.Children?[0];
                HtmlElement actoButton = ListButtonPDF?.Children?[0]?.Children?[1]?.Children?[0];
                HtmlElement acuseButton = ListButtonPDF?.Children?[0]?.Children?[2]?.Children?[0];

                ProgressChanged("Notificaciones", "Descargando acuses: " + Notificacion.FolioAdministrativo);

                if (avisoButton != null && string.IsNullOrEmpty(Notificacion.AvisoNotificacionFile))
                {
                    avisoButton.InvokeMember("Click");
                    Wait(3);
                    // All three downloads use the same servlet URL, so the document returned is
                    // determined by the click made just before it.
                    byte[] avisoData = DownloadData(Links.NotificationsStaticPDF);

                    if (avisoData != null && avisoData.Length > 1024)
                    {
                        notificacionBAL.SaveFile(Notificacion.Id, "AvisoNotificacion_" + Notificacion.FolioAdministrativo, "AvisoNotificacionFile", avisoData);
                        Notificacion.AvisoNotificacionFile = "AvisoNotificacion_" + Notificacion.FolioAdministrativo + ".pdf";
                    }
                }

                if (actoButton != null && string.IsNullOrEmpty(Notificacion.ActoAdministrativoFile))
                {
                    actoButton.InvokeMember("Click");
                    Wait(3);
                    byte[] actoData = DownloadData(Links.NotificationsStaticPDF);

                    if (actoData != null && actoData.Length > 1024)
                    {
                        notificacionBAL.SaveFile(Notificacion.Id, "ActoAdministrativo_" + Notificacion.FolioAdministrativo, "ActoAdministrativoFile", actoData);
                        Notificacion.ActoAdministrativoFile = "ActoAdministrativo_" + Notificacion.FolioAdministrativo + ".pdf";

                        if (Notificacion.ActoAdministrativo == "DEVOLUCION AUTORIZADA TOTAL" || Notificacion.ActoAdministrativo == "DEVOLUCION AUTORIZADA PARCIAL.")
                            new CLS_TramiteDevolucionCompensacion_BAL().AppendAcuseFromFileData(actoData);
                    }
                }

                if (acuseButton != null && string.IsNullOrEmpty(Notificacion.AcuseNotificacionFile))
                {
                    acuseButton.InvokeMember("Click");
                    Wait(3);
                    byte[] acuseData = DownloadData(Links.NotificationsStaticPDF);

                    if (acuseData != null && acuseData.Length > 1024)
                    {
                        notificacionBAL.SaveFile(Notificacion.Id, "AcuseNotificacion_" + Notificacion.FolioAdministrativo, "AcuseNotificacionFile", acuseData);
                        Notificacion.AcuseNotificacionFile = "AcuseNotificacion_" + Notificacion.FolioAdministrativo + ".pdf";
                    }
                }

                // The record is saved again whenever any menu entry was found, even if none of its
                // downloads was kept.
                if (avisoButton != null || actoButton != null || acuseButton != null)
                    notificacionBAL.Save(Notificacion);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("DownloadNotificationFiles: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Sends the browser's cookie for the current page with the request so it shares the
        /// logged-in session. The download runs asynchronously and is polled with Wait(1) up to 180
        /// times; null comes back on error, on cancellation, or if polling runs out first.
        /// </summary>
        private byte[] DownloadData(string url)
        {
            try
            {
                byte[] data = null;
                bool isDownloading = true;

                WebClient client = new WebClient()
                {
                    Headers = { { HttpRequestHeader.Cookie, CLS_WebUtils.GetCookie(HideWebBrowser.Document.Url.ToString()) } }
                };

                // Reports the percentage as the progress title with an empty detail.
                client.DownloadProgressChanged += (s, e) =>
                {
                    ProgressChanged(string.Format("Descargando {0}%", e.ProgressPercentage), "");
                };

                client.DownloadDataCompleted += (s, e) =>
                {
                    isDownloading = false;
                    // e.Result throws if the download failed or was cancelled, so it is read only
                    // after a success; otherwise data stays null and callers skip the file.
                    if (e.Error == null && !e.Cancelled)
                        data = e.Result;
                };

                client.DownloadDataAsync(new Uri(url));

                for (int i = 0; isDownloading && i < 180; i++)
                    Wait(1);

                return data;
            }
            catch (Exception ex)
            {
                throw new Exception("DownloadData: " + ex.Message);
            }
        }

        /// <summary>
        /// Ignores loads that are not yet complete or whose path differs from the browser's
        /// top-level URL, so a step is not triggered by a frame. On the notifications step, a page
        /// whose first body element is NOSCRIPT is skipped in favor of a later load. Exceptions
        /// from any step go to ProcessError, because nothing above an event handler would catch
        /// them.
        /// </summary>
        protected override void SATWebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            try
            {
                if (HideWebBrowser.Document == null)
                    return;

                if (HideWebBrowser.ReadyState != WebBrowserReadyState.Complete || e.Url.AbsolutePath != (sender as WebBrowser).Url.AbsolutePath)
                    return;

                if (currentStep == Steps.OnNotifications && HideWebBrowser.Document.Body.Children[0].TagName == "NOSCRIPT")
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
                    case Steps.OnNotifications:
                        PerformNotificationStep();
                        break;
                    case Steps.LogOut:
                        ProcessFinished();
                        break;
                }
            }
            catch (Exception ex)
            {
                ProcessError(string.Format("SATWebBrowser_DocumentCompleted: {0}", ex.Message));
            }
        }

        /// <summary>
        /// The state changes before Navigate so the resulting load is handled as the login step.
        /// </summary>
        private void PerformInitialStep()
        {
            currentStep = Steps.FielLogin;
            HideWebBrowser.Navigate(Links.LoginPage);
        }

        /// <summary>
        /// If the browser is on neither e.firma login URL, it navigates to LoginFiel and returns,
        /// so this step runs again on the next load; after five redirects it calls EFirmaLogin
        /// regardless. The state then moves to OnNotifications before the notifications broker is
        /// loaded.
        /// </summary>
        private void PerformLoginStep()
        {
            try
            {
                ProgressChanged("Iniciando sesión.", "");

                if (Document.Url.AbsoluteUri != Links.LoginFiel && Document.Url.AbsoluteUri != Links.LoginFiel2 && attempsLogin < 5)
                {
                    attempsLogin++;
                    Navigate(Links.LoginFiel);
                    return;
                }

                EFirmaLogin();
                currentStep = Steps.OnNotifications;
                HideWebBrowser.Navigate(Links.NotificationsPage);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("PerformLoginByFiel: {0}", ex.Message));
            }
        }

        /// <summary>
        /// After scraping, the state moves to LogOut so the logout page's load leads to
        /// ProcessFinished.
        /// </summary>
        private void PerformNotificationStep()
        {
            try
            {
                GetNotifications();
                currentStep = Steps.LogOut;
                HideWebBrowser.Navigate(Links.LogOut);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("PerformGetNotifications: {0}", ex.Message));
            }
        }

        #endregion Metodos
    }
}
