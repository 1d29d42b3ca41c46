// Stand-in for EO.WebBrowser (Runtime, ThreadRunner, BrowserOptions, WebView, JSNull, download events): no browser engine, no page loading.
using System;
using System.Collections.Generic;

namespace EO.WebBrowser
{
    public static class Runtime
    {
        /// <summary>
        /// Takes the licence text the program hands over; the stand-in has nothing to license and keeps nothing.
        /// </summary>
        public static void AddLicense(string license)
        {
        }
    }

    public class BrowserOptions
    {
        public bool AllowJavaScript { get; set; }
        public bool AllowJavaScriptAccessClipboard { get; set; }
        public bool AllowJavaScriptCloseWindow { get; set; }
        public bool AllowJavaScriptDOMPaste { get; set; }
        public bool AllowZooming { get; set; }
    }

    public class ThreadRunner : IDisposable
    {
        private readonly List<WebView> _views = new List<WebView>();

        public WebView CreateWebView(BrowserOptions options)
        {
            WebView view = new WebView(this);
            _views.Add(view);
            return view;
        }

        public void Dispose()
        {
            foreach (WebView view in _views.ToArray())
                view.Dispose();
            _views.Clear();
        }
    }

    /// <summary>
    /// A view without an engine: a load records the URL and never completes, so there is never a page,
    /// a script result or a download; the events are never raised.
    /// </summary>
    public class WebView : IDisposable
    {
        private bool _disposed;

        internal WebView(ThreadRunner runner)
        {
            ThreadRunner = runner;
        }

        public ThreadRunner ThreadRunner { get; }
        public EO.WebEngine.Engine Engine { get; } = new EO.WebEngine.Engine();
        public string Url { get; private set; } = string.Empty;

#pragma warning disable CS0067 // never raised: without an engine there is no certificate, response or download
        public event EventHandler<CertificateErrorEventArgs> CertificateError;
        public event EventHandler<ShouldForceDownloadEventArgs> ShouldForceDownload;
        public event EventHandler<BeforeDownloadEventArgs> BeforeDownload;
        public event EventHandler<DownloadEventArgs> DownloadCompleted;
#pragma warning restore CS0067

        /// <summary>
        /// Records the URL as the one being loaded; returns false at once, since the load can't complete.
        /// </summary>
        public bool LoadUrlAndWait(string url)
        {
            if (_disposed)
                throw new ObjectDisposedException(nameof(WebView));
            Url = url;
            return false;
        }

        /// <summary>
        /// The HTML of the loaded page: null, since no page ever loads.
        /// </summary>
        public string GetHtml()
        {
            return null;
        }

        public object EvalScript(string script)
        {
            throw new InvalidOperationException(NoPage());
        }

        public EO.WebBrowser.DOM.Window GetDOMWindow()
        {
            throw new InvalidOperationException(NoPage());
        }

        private string NoPage()
        {
            return $"No hay página cargada ({Url}): no hay motor de navegador en este equipo.";
        }

        public void Dispose()
        {
            _disposed = true;
        }

        public void Destroy()
        {
            Dispose();
        }
    }

    /// <summary>
    /// The value a script gives back for JavaScript null.
    /// </summary>
    public sealed class JSNull
    {
    }

    public class CertificateErrorEventArgs : EventArgs
    {
    }

    public class DownloadItem
    {
        public string MimeType { get; internal set; }
    }

    public class ShouldForceDownloadEventArgs : EventArgs
    {
        public string MimeType { get; internal set; }
        public bool ForceDownload { get; set; }
    }

    public class BeforeDownloadEventArgs : EventArgs
    {
        public DownloadItem Item { get; internal set; }
        public bool ShowDialog { get; set; } = true;
        public string FilePath { get; set; }
    }

    public class DownloadEventArgs : EventArgs
    {
    }
}
