/*
 * Drives a hidden WinForms browser through a certificate login on the tax mailbox site, walks the
 * notifications tree, turns each table row into a CLS_Notificacion_Info, stores it through
 * CLS_Notificacion_BAL and, for read rows, downloads their PDFs. Start downloads the certificate
 * and key, sets the first step and navigates; after that, each DocumentCompleted event dispatches
 * on currentStep. Each step handler advances currentStep before it navigates, so the next page
 * load runs the next handler. GetNotifications clicks tree nodes and paginator entries, and
 * ExtractNotifications reads rows and matches them by FolioAdministrativo.
 * DownloadNotificationFiles then fetches the files with the browser's cookies.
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
        /// <summary>
        /// Element ids and class names on the notifications page that the scraper looks up.
        /// </summary>
        public struct Controls
        {
            public struct NotificationsPage
            {
                /// <summary>
                /// A tree node id is this prefix followed by "{tree}_{node}"; for example
                /// "form:docTree:0_2" is the third node of the first tree.
                /// </summary>
                public const string TreeNodeIdPrefix = "form:docTree:";
                public const string TablePanelId = "form:subPanel";
                public const string PagePaginatorClass = "ui-paginator-page";
            }
        }

        public struct Links
        {
            #region Links
            public const string LoginPage = "https://login.siat.sat.gob.mx/nidp/idff/sso?id=mat-ptsc-totp_Aviso&sid=0";
            public const string LoginFiel = "https://login.siat.sat.gob.mx/nidp/idff/sso?id=fiel_Aviso&sid=0";
            public const string LoginFiel2 = "https://login.siat.sat.gob.mx/nidp/app/login?id=fiel_Aviso&sid=0&option=credential&sid=0";
            public const string BuzonMainPage = "https://wwwmat.sat.gob.mx/buzon";
            public const string NotificationsPage = "https://buzon.siat.sat.gob.mx/app/seg/SessionBroker?url=/PTSC/notificacionElectronica/faces/Pages/principalNotificaciones.jsf?showMessages=false&parametro=c&idSessionBit=0";
            public const string NotificationsStaticPDF = "https://buzon.siat.sat.gob.mx/PTSC/notificacionElectronica/PdfReportServlet";
            public const string LogOut = "https://login.siat.sat.gob.mx/nidp/app/plogout";
            #endregion
        }
        /// <summary>
        /// The values are not contiguous. The DocumentCompleted switch handles InitialPage,
        /// FielLogin, OnNotifications and LogOut.
        /// </summary>
        public enum Steps
        {
            InitialPage = 0,
            FielLogin = 1,
            OnBuzon = 2,
            OnNotifications = 6,
            LogOut = 10
        }

        protected override CLS_Bitacora_Info.SyncProcessType SyncProcess { get; set; } = CLS_Bitacora_Info.SyncProcessType.Notificaciones;
        /// <summary>
        /// Shared by Start, the step handlers and the DocumentCompleted dispatcher; it names the
        /// handler that the next completed page load will run.
        /// </summary>
        private Steps currentStep;
        /// <summary>
        /// Counts redirects to the certificate login page. After 5 of them, PerformLoginStep signs
        /// in on whatever page is loaded.
        /// </summary>
        private int attempsLogin = 0;

        /// <summary>
        /// Recreated on each GetNotifications run and filled with every row read, including rows
        /// replaced by their stored record.
        /// </summary>
        public List<CLS_Notificacion_Info> Notificaciones;
        private CLS_Notificacion_BAL notificacionBAL;

        public CLS_SATNotificaciones() { }

        public CLS_SATNotificaciones(WebBrowser webBrowser) : base(webBrowser) { }
        
        /// <summary>
        /// Only when the certificate and key download succeeds does Start reset IsFinished, set the
        /// first step and navigate; the rest of the run is driven by DocumentCompleted events. With
        /// WaitForFinish set, it blocks, bounded by TimeOut when that is positive, and then
        /// rethrows any ErrorMessage recorded through ProcessError as an exception.
        /// </summary>
        public override void Start(CLS_FielTemporalInfo FielConfig)
        {
            this.FielConfig = FielConfig;

            if (DownloadCerKey(this.FielConfig))
            {
                IsFinished = false;
                currentStep = Steps.InitialPage;
                HideWebBrowser.Navigate(Links.LoginPage);
                if (WaitForFinish)
                {
                    if (TimeOut > 0)
                    {
                        WaitToComplete(TimeOut);
                        // If the wait ends before the flow reaches ProcessFinished, the run is
                        // reported as timed out.
                        if (!IsFinished)
                            ProcessError("Tiempo de espera finalizado.");
                    }
                    else
                        WaitToComplete();

                    if (!String.IsNullOrEmpty(ErrorMessage))
                        throw new Exception(ErrorMessage);
                }
            }
            else
            {
                ProcessError("No se pudieron descargar correctamente los archivos de la Fiel.");
            }
        }

        /// <summary>
        /// The outer loop moves through trees 0, 1, ... and stops at the first tree that has no
        /// node 0. The inner loop clicks nodes 0, 1, ... of that tree until an id is missing. After
        /// each click it takes the first tbody in the result panel whose id starts with "form:" and
        /// ends with "_data", clicks each paginator entry in turn and extracts the rows shown. Any
        /// exception is rethrown with only its message, prefixed with the method name.
        /// </summary>
        private void GetNotifications()
        {
            try
            {
                Notificaciones = new List<CLS_Notificacion_Info>();
                notificacionBAL = new CLS_Notificacion_BAL(ConnectionString);
                int treeNum = 0;

                while (true)
                {
                    int nodeNum = 0;
                    var node = HideWebBrowser.Document.GetElementById($"{Controls.NotificationsPage.TreeNodeIdPrefix}{treeNum}_{nodeNum}");

                    if (node == null) // no hay mas treenodes
                        break;

                    while (true)
                    {
                        var element = HideWebBrowser.Document.GetElementById($"{Controls.NotificationsPage.TreeNodeIdPrefix}{treeNum}_{nodeNum}");
                        if (element == null)
                            break;

                        // The counter is raised before the click, so the `continue` below still
                        // moves on to the next node.
                        nodeNum++;
                        // The clickable part of the node is reached by fixed child positions. The
                        // 2-second wait gives the panel time to update before it is read.
                        element?.Children[0]?.Children[2]?.InvokeMember("Click");
                        Wait(2);

                        var panel = HideWebBrowser.Document.GetElementById(Controls.NotificationsPage.TablePanelId);
                        var userLabelTableCollection = panel?.GetElementsByTagName("tbody");
                        if (userLabelTableCollection == null)
                            continue;

                        // Row offset passed to ExtractNotifications. It grows by 10 per page, so
                        // pages start at rows 0, 10, 20, and so on; each page is taken to hold 10
                        // rows.
                        int count = 0;
                        foreach (HtmlElement userLabelTableItem in userLabelTableCollection)
                        {
                            if (String.IsNullOrEmpty(userLabelTableItem.Id))
                                continue;
                            if ((!userLabelTableItem.Id.StartsWith("form:")) || (!userLabelTableItem.Id.EndsWith("_data")))
                                continue;

                            // The paginator entries are reached by fixed child positions inside
                            // the panel. If there are none, the table is skipped.
                            var pages = panel?.Children[0]?.Children[0]?.Children[3]?.Children[2].Children;
                            if (pages == null || pages.Count == 0)
                                continue;

                            var pagesIndex = -1;
                            while (true)
                            {
                                pagesIndex++;
                                if (!(pages.Count > pagesIndex))
                                    break;

                                var paginatorAnchor = pages[pagesIndex];
                                if (paginatorAnchor == null)
                                    break;

                                paginatorAnchor.InvokeMember("Click");
                                ProgressChanged("Notificaciones", $"Cambiando a pagina {pagesIndex + 1}");
                                Wait(3);

                                // The read state comes from the clicked tree node's text. A node
                                // whose text contains "pendientes" in any case yields unread rows;
                                // any other node yields read rows.
                                bool leida = !element.InnerText.ToLower().Contains("pendientes");
                                ExtractNotifications(userLabelTableItem, count, leida);
                                count += 10;
                            }
                            // Only the first matching tbody is processed for each node.
                            break;
                        }
                    }

                    treeNum++;
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"GetNotifications: {ex.Message}");
            }
        }

        /// <summary>
        /// Turns each row into a notification. The row counter starts at Index so that the per-row
        /// menu id matches the row's position across pages; for example, the second row on the
        /// third page uses index 21. Read rows have one extra leading cell, so their fields come
        /// from cells 1-4 instead of 0-3. Dates must be in dd/MM/yyyy; otherwise ParseExact throws
        /// and the whole page fails with this method's prefix.
        /// </summary>
        private void ExtractNotifications(HtmlElement Table, int Index, bool Leido)
        {
            try
            {
                int index = Index;
                HtmlElement menuAnchor;

                foreach (HtmlElement beanTable in Table.Children)
                {
                    // DateTime.MinValue in FechaDeteccionLectura marks an unread row that has no
                    // detected reading time.
                    CLS_Notificacion_Info Notificacion = new CLS_Notificacion_Info
                    {
                        FechaRecuperacion = DateTime.Now,
                        RFCEmpresa = FielConfig.RFC,
                        Leido = Leido,
                        FechaDeteccionLectura = (Leido ? DateTime.Now : DateTime.MinValue)
                    };

                    if (Leido)
                    {
                        Notificacion.FolioAdministrativo = beanTable.Children[1]?.InnerText?.Trim();
                        Notificacion.AutoridadEmisora = beanTable.Children[2]?.InnerText?.Trim();
                        Notificacion.ActoAdministrativo = beanTable.Children[3]?.InnerText?.Trim();
                        Notificacion.FechaNotificacion = DateTime.ParseExact(beanTable.Children[4]?.InnerText?.Trim(), $"dd/MM/yyyy", CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        Notificacion.FolioAdministrativo = beanTable.Children[0]?.InnerText?.Trim();
                        Notificacion.AutoridadEmisora = beanTable.Children[1]?.InnerText?.Trim();
                        Notificacion.ActoAdministrativo = beanTable.Children[2]?.InnerText?.Trim();
                        Notificacion.FechaNotificacion = DateTime.ParseExact(beanTable.Children[3]?.InnerText?.Trim(), $"dd/MM/yyyy", CultureInfo.InvariantCulture);
                    }

                    // FolioAdministrativo is the lookup key. An existing record replaces the
                    // scraped values, apart from a newly detected read state, so its Id and stored
                    // file names are reused and no duplicate is saved.
                    CLS_Notificacion_Info notObj = notificacionBAL.GetEntityObjectByFolioAdministrativo(Notificacion.FolioAdministrativo);

                    if (notObj != null)
                    {
                        // Only a change from unread to read is written back; the other scraped
                        // values never update a stored record.
                        if (Leido && !notObj.Leido)
                        {
                            notObj.Leido = true;
                            notObj.FechaDeteccionLectura = DateTime.Now;
                            notificacionBAL.Save(notObj);
                        }
                        Notificacion = notObj;
                    }
                    else
                    {
                        // A new record takes the Id returned by Save, which the file download
                        // below needs.
                        Notificacion.Id = notificacionBAL.Save(Notificacion);
                    }
                    
                    // True only when all three file names are set. A single missing name is enough
                    // to try the downloads again, and DownloadNotificationFiles skips the files
                    // that are already named.
                    bool hasFiles = (!string.IsNullOrEmpty(Notificacion.ActoAdministrativoFile) && !string.IsNullOrEmpty(Notificacion.AcuseNotificacionFile) && !string.IsNullOrEmpty(Notificacion.AvisoNotificacionFile));

                    // Files are fetched only for stored, read rows that lack a file, and only when
                    // OnlySearch is off. Unread rows are listed without files.
                    if ((Notificacion.Id > 0 & Leido == true & hasFiles == false) && OnlySearch == false)
                    {
                        // The row index replaces "Index" in the menu id; for example, index 12
                        // gives "form:notificadasTable:12:j_idt80_menu".
                        menuAnchor = HideWebBrowser.Document.GetElementById(@"form:notificadasTable:Index:j_idt80_menu".Replace("Index", index.ToString()));
                        DownloadNotificationFiles(Notificacion, menuAnchor);
                    }
                    index++;

                    Notificaciones.Add(Notificacion);
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"ExtractNotifications: {ex.Message}");
            }

        }

        /// <summary>
        /// The menu's three entries are reached by position. Every click is followed by a 3-second
        /// wait and a fetch of the same PDF servlet URL, so the three click-and-fetch pairs must
        /// stay sequential. Each fetch is stored as the file type of the entry just clicked.
        /// </summary>
        private void DownloadNotificationFiles(CLS_Notificacion_Info Notificacion, HtmlElement ListButtonPDF)
        {
            try
            {
                HtmlElement acusePDF = ListButtonPDF?.Children?[0]?.Children?[0]?.Children?[0];
                HtmlElement actoAdPDF = ListButtonPDF?.Children?[0]?.Children?[1]?.Children?[0];
                HtmlElement avisoPDF = ListButtonPDF?.Children?[0]?.Children?[2]?.Children?[0];

                ProgressChanged("Notificaciones", $"Descargando acuses: {Notificacion.FolioAdministrativo}");

                // The first entry is stored in the AvisoNotificacionFile column and is skipped
                // when that name is already set.
                if (acusePDF != null && string.IsNullOrEmpty(Notificacion.AvisoNotificacionFile))
                {
                    acusePDF.InvokeMember("Click");
                    Wait(3);
                    var fileData = DownloadData(Links.NotificationsStaticPDF);

                    // A null result or a response of 1024 bytes or less is not stored. The file
                    // name then stays empty, so a later run tries again.
                    if (fileData != null && fileData.Length > 1024)
                    {
                        notificacionBAL.SaveFile(Notificacion.Id, $"AvisoNotificacion_{Notificacion.FolioAdministrativo}", "AvisoNotificacionFile", fileData);
                        // SaveFile receives the name without an extension, while the entity keeps
                        // it with ".pdf" appended.
                        Notificacion.AvisoNotificacionFile = $"AvisoNotificacion_{Notificacion.FolioAdministrativo}.pdf";
                    }
                }

                if (actoAdPDF != null && string.IsNullOrEmpty(Notificacion.ActoAdministrativoFile))
                {
                    actoAdPDF.InvokeMember("Click");
                    Wait(3);
                    var fileData = DownloadData(Links.NotificationsStaticPDF);

                    if (fileData != null && fileData.Length > 1024)
                    {
                        notificacionBAL.SaveFile(Notificacion.Id, $"ActoAdministrativo_{Notificacion.FolioAdministrativo}", "ActoAdministrativoFile", fileData);
                        Notificacion.ActoAdministrativoFile = $"ActoAdministrativo_{Notificacion.FolioAdministrativo}.pdf";

                        // For these two acts, matched by exact text (one of them ends with a
                        // period), the same bytes are also passed to
                        // CLS_TramiteDevolucionCompensacion_BAL.
                        if (Notificacion.ActoAdministrativo == "DEVOLUCION AUTORIZADA TOTAL" || Notificacion.ActoAdministrativo == "DEVOLUCION AUTORIZADA PARCIAL.")
                        {
                            CLS_TramiteDevolucionCompensacion_BAL tramiteDevolucionCompensacionBAL = new CLS_TramiteDevolucionCompensacion_BAL();
                            tramiteDevolucionCompensacionBAL.AppendAcuseFromFileData(fileData);
                        }
                    }
                }

                // The third entry is stored in the AcuseNotificacionFile column.
                if (avisoPDF != null && string.IsNullOrEmpty(Notificacion.AcuseNotificacionFile))
                {
                    avisoPDF.InvokeMember("Click");
                    Wait(3);
                    var fileData = DownloadData(Links.NotificationsStaticPDF);

                    if (fileData != null && fileData.Length > 1024)
                    {
                        notificacionBAL.SaveFile(Notificacion.Id, $"AcuseNotificacion_{Notificacion.FolioAdministrativo}", "AcuseNotificacionFile", fileData);
                        Notificacion.AcuseNotificacionFile = $"AcuseNotificacion_{Notificacion.FolioAdministrativo}.pdf";
                    }
                }

                // The record is saved again whenever any menu entry was found, even if no download
                // succeeded, so the file names set above are kept.
                if ((acusePDF != null || actoAdPDF != null) || avisoPDF != null)
                    notificacionBAL.Save(Notificacion);
            }
            catch (Exception ex)
            {
                throw new Exception($"DownloadNotificationFiles: {ex.Message}");
            }
        }

        /// <summary>
        /// Fetches the URL with a WebClient that carries the hidden browser's cookies for its
        /// current page, so the request runs inside the logged-in session. The asynchronous
        /// download is polled through Wait once a second for up to 180 polls. The method returns
        /// null on error, on cancellation, or when the polls run out.
        /// </summary>
        private byte[] DownloadData(string url)
        {
            try
            {
                Byte[] data = null;
                bool isDownloading = true;
                var newWebClient = new WebClient();
                newWebClient.Headers.Add(HttpRequestHeader.Cookie, CLS_WebUtils.GetCookie(HideWebBrowser.Document.Url.ToString()));
                newWebClient.DownloadProgressChanged += (s, e) =>
                {
                    ProgressChanged($"Descargando {e.ProgressPercentage}%", "");
                };
                newWebClient.DownloadDataCompleted += (s, e) =>
                {
                    isDownloading = false;
                    // The result is kept only on success; otherwise data stays null.
                    if (e.Error == null && !e.Cancelled)
                        data = e.Result;
                };

                newWebClient.DownloadDataAsync(new Uri(url));
                int attemp = 0;
                while (isDownloading & attemp < 180)
                {
                    Wait(1);
                    attemp++;
                }
                return data;
            }
            catch (Exception ex)
            {
                throw new Exception("DownloadData: " + ex.Message);
            }
        }

        /// <summary>
        /// Page loads are ignored while the document is missing or not fully loaded, and when the
        /// event's path differs from the browser's current path. On the notifications step, a page
        /// whose body starts with a NOSCRIPT element is also ignored. Otherwise, after a 1-second
        /// wait, the handler for currentStep runs. Any exception is passed to ProcessError, which
        /// is where Start's ErrorMessage check finds it.
        /// </summary>
        protected override void SATWebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            try
            {
                if (HideWebBrowser.Document == null) return;
                if (HideWebBrowser.ReadyState != WebBrowserReadyState.Complete || e.Url.AbsolutePath != ((WebBrowser)sender).Url.AbsolutePath) return;
                if (currentStep == Steps.OnNotifications && HideWebBrowser.Document.Body.Children[0].TagName == "NOSCRIPT") return;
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
                ProcessError($"SATWebBrowser_DocumentCompleted: {ex.Message}");
            }
        }
        /// <summary>
        /// The first completed load causes a second navigation to the login page, this time under
        /// FielLogin.
        /// </summary>
        private void PerformInitialStep()
        {
            currentStep = Steps.FielLogin;
            HideWebBrowser.Navigate(Links.LoginPage);
        }

        /// <summary>
        /// If the loaded page is neither certificate login URL, it navigates to one and waits for
        /// the next load, up to 5 times. After that, or once a login URL is loaded, it signs in
        /// through EFirmaLogin and moves on to the notifications page.
        /// </summary>
        private void PerformLoginStep()
        {
            try
            {
                ProgressChanged("Iniciando sesión.", "");
                if (Document.Url.AbsoluteUri != Links.LoginFiel & Document.Url.AbsoluteUri != Links.LoginFiel2 & attempsLogin < 5)
                {
                    attempsLogin++;
                    Navigate(Links.LoginFiel);
                    return;
                }
                EFirmaLogin();
                // The step is set before navigating, so the notifications page load is routed to
                // PerformNotificationStep.
                currentStep = Steps.OnNotifications;
                HideWebBrowser.Navigate(Links.NotificationsPage);
            }
            catch (Exception ex)
            {
                throw new Exception($"PerformLoginByFiel: {ex.Message}");
            }
        }

        private void PerformNotificationStep()
        {
            try
            {
                GetNotifications();
                // The LogOut step makes the logout page's completed load call ProcessFinished,
                // which ends the run.
                currentStep = Steps.LogOut;
                HideWebBrowser.Navigate(Links.LogOut);
            }
            catch (Exception ex)
            {
                throw new Exception($"PerformGetNotifications: {ex.Message}");
            }
        }
    }
}
