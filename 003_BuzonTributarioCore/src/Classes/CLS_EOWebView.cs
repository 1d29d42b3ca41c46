/*
 * Creates WebView instances with scripting, clipboard access, window closing, DOM paste and zoom
 * enabled, optionally seeded with the cookies held for a URL, and uses one to download a PDF
 * without a dialog. DownloadFile builds a view through Create(Uri), attaches handlers that force
 * PDF responses to download to a fixed path, loads the URL, then polls once a second until the
 * completion handler sets a flag or 120 polls pass. Wait keeps the Windows Forms message loop
 * running, so those events can be handled while the caller blocks.
 */
using EO.WebBrowser;
using EO.WebEngine;
using System;
using System.Windows.Forms;

namespace BuzonTributarioCore.Classes
{
    public class CLS_EOWebView
    {
        /// <summary>
        /// Each call makes its own ThreadRunner, and the returned view belongs to it, so a caller
        /// that disposes the view should also dispose webView.ThreadRunner, as DownloadFile does.
        /// </summary>
        public static WebView Create()
        {
            try
            {
                ThreadRunner runner = new ThreadRunner();

                BrowserOptions options = new BrowserOptions
                {
                    AllowJavaScript = true,
                    AllowJavaScriptAccessClipboard = true,
                    AllowJavaScriptCloseWindow = true,
                    AllowJavaScriptDOMPaste = true,
                    AllowZooming = true,
                };

                WebView webView = runner.CreateWebView(options);
                webView.CertificateError += delegate { };

                return webView;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("CreateIEBrowser: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Copies only the name, value and domain of each cookie that the shared container holds
        /// for Url into the new view's engine, so the browser starts with that session.
        /// </summary>
        public static WebView Create(Uri Url)
        {
            try
            {
                WebView webView = Create();

                foreach (System.Net.Cookie cookie in CLS_WebUtils.GetCookieContainer(Url).GetCookies(Url))
                {
                    Cookie EOCookie = new Cookie(cookie.Name, cookie.Value)
                    {
                        Domain = cookie.Domain
                    };
                    webView.Engine.CookieManager.SetCookie(EOCookie);
                }

                return webView;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("CreateIEBrowser: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Saves the PDF as CurrentDirectory\Temp\&lt;fileName&gt;.pdf and returns that path
        /// whether or not DownloadCompleted fired within the wait.
        /// </summary>
        public static string DownloadFile(string url, string fileName)
        {
            try
            {
                string FileFullPath = Environment.CurrentDirectory + "\\Temp\\" + fileName + ".pdf";
                WebView webView = CLS_EOWebView.Create(new Uri(url));
                bool CanContinue = false;

                // Only responses with MIME type application/pdf are forced to download; the view
                // renders any other response normally.
                webView.ShouldForceDownload += delegate (object s, ShouldForceDownloadEventArgs e)
                {
                    e.ForceDownload = e.MimeType == "application/pdf";
                };

                webView.CertificateError += delegate { };

                // Turning off the dialog is what lets the download run unattended; a PDF goes to
                // FileFullPath, while other types keep the engine's default path.
                webView.BeforeDownload += delegate (object s, BeforeDownloadEventArgs e)
                {
                    e.ShowDialog = false;

                    if (e.Item.MimeType == "application/pdf")
                    {
                        e.FilePath = FileFullPath;
                    }
                };

                webView.DownloadCompleted += delegate (object s, DownloadEventArgs e)
                {
                    CanContinue = true;
                };

                webView.LoadUrlAndWait(url);

                // Up to 120 one-second waits, so about two minutes; the loop ends early once the
                // completion handler sets CanContinue.
                for (int i = 0; !CanContinue && i < 120; i++)
                {
                    Wait(1);
                }

                // The runner, the view and its native window are all released here, because each
                // call to Create makes its own.
                webView.ThreadRunner.Dispose();
                webView.Dispose();
                webView.Destroy();

                return FileFullPath;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("DownloadFileEO: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Spins on Application.DoEvents until the given number of seconds has passed, so browser
        /// events queued to this thread can run during the wait.
        /// </summary>
        private static void Wait(int Seconds)
        {
            DateTime endTime = DateTime.Now.AddSeconds(Seconds);

            while (DateTime.Now < endTime)
            {
                Application.DoEvents();
            }
        }
    }
}
