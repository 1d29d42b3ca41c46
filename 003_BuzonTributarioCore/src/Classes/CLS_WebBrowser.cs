/*
 * Wraps a WinForms WebBrowser for page automation driven by events. A subclass handles each
 * DocumentCompleted event and moves its own workflow forward. The Wait helpers spin
 * Application.DoEvents, so navigation and event handlers keep running on the calling thread while
 * it waits. A run ends through ProcessFinished, which sets IsFinished, raises OnFinished and
 * disposes a browser this instance created. ProcessError first records ErrorMessage and raises
 * OnError.
 */
using System;
using System.Windows.Forms;

namespace BuzonTributarioCore.Classes
{
    public abstract class CLS_WebBrowser
    {
        protected WebBrowser HideWebBrowser;
        public bool IsFinished { get; protected set; } = false;
        protected HtmlDocument Document { get { return HideWebBrowser.Document; } }
        public string Cookies {

            get
            {
                return CLS_WebUtils.GetCookie(Document.Url.ToString());
            }

        }

        public bool WaitForFinish { get; set; } = true;
        public string ErrorMessage { get; protected set; } = string.Empty;

        public event EventHandler OnFinished;
        public event EventHandler OnError;
        public event ProgressEventHandler OnProgressChanged;
        public delegate void ProgressEventHandler(object sender, ProgressEventArgs e);

        protected abstract void SATWebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e);

        /// <summary>
        /// True only when the parameterless constructor created the browser.
        /// </summary>
        private bool ownsBrowser;

        public CLS_WebBrowser()
        {
            ownsBrowser = true;
            HideWebBrowser = new WebBrowser { ScriptErrorsSuppressed = true };
            HideWebBrowser.DocumentCompleted += SATWebBrowser_DocumentCompleted;
        }

        /// <summary>
        /// ownsBrowser stays false here, so ProcessFinished never disposes the supplied browser.
        /// </summary>
        public CLS_WebBrowser(WebBrowser webBrowser)
        {
           
            HideWebBrowser = webBrowser;
            HideWebBrowser.ScriptErrorsSuppressed = true;
            HideWebBrowser.DocumentCompleted += SATWebBrowser_DocumentCompleted;
        }

        /// <summary>
        /// An owned browser is disposed here, so such an instance cannot be started again after it finishes
        /// or is stopped; a supplied browser stays with its caller.
        /// </summary>
        protected virtual void ProcessFinished()
        {
            IsFinished = true;
            OnFinished?.Invoke(this, new EventArgs());
            if (ownsBrowser)
                HideWebBrowser.Dispose();
        }

        protected virtual void ProcessError(string Error)
        {
            ErrorMessage = Error;
            // The error text, not this instance, is passed as the event sender.
            OnError?.Invoke(Error, new EventArgs());
            ProcessFinished();
        }

        protected virtual void ProgressChanged(string caption, string description)
        {
            OnProgressChanged?.Invoke(this, new ProgressEventArgs { Caption = caption, Description = description});
        }

        /// <summary>
        /// Loops with no pause, pumping messages so the handlers that end the run can fire on this
        /// thread.
        /// </summary>
        protected void WaitToComplete()
        {
            while (!IsFinished)
                Application.DoEvents();
        }

        protected void WaitToComplete(int timeOut)
        {
            DateTime limite = DateTime.Now.AddMinutes(timeOut);
            while (!IsFinished && DateTime.Now < limite)
                Application.DoEvents();
        }

        protected void Wait(int seconds)
        {
            DateTime limite = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < limite)
                Application.DoEvents();
        }

        /// <summary>
        /// Returns once the element has any child or the seconds run out, and it does not report
        /// which of the two happened.
        /// </summary>
        protected void WaitForLoad(HtmlElement element, int secondsTimeOut)
        {
            DateTime limite = DateTime.Now.AddSeconds(secondsTimeOut);
            while (element.Children.Count == 0 && DateTime.Now < limite)
                Application.DoEvents();
        }

        protected void WaitForLoad(string elementId, int secondsTimeOut)
        {
            DateTime limite = DateTime.Now.AddSeconds(secondsTimeOut);
            while (HideWebBrowser?.Document?.GetElementById(elementId) == null && 
                   DateTime.Now < limite)
                Application.DoEvents();
        }

        protected void WaitForLoadChildren(string elementId, int secondsTimeOut)
        {
            DateTime limite = DateTime.Now.AddSeconds(secondsTimeOut);
            while ((HideWebBrowser?.Document?.GetElementById(elementId)?.Children?.Count ?? 0) == 0 && 
                   DateTime.Now < limite)
                Application.DoEvents();
        }


        /// <summary>
        /// Ends the run without setting ErrorMessage, so a waiting Start returns as though the run
        /// had succeeded.
        /// </summary>
        public void ForceStop()
        {
            ProcessFinished();
        }

        #region Gets and sets
        /// <summary>
        /// Does nothing for a blank id or a missing element.
        /// </summary>
        internal void PerformClick(string elementId)
        {
            if (string.IsNullOrWhiteSpace(elementId))
                return;

            Document?.GetElementById(elementId)?.InvokeMember("Click");
        }

        internal HtmlElement GetElementById(string id)
        {
            return HideWebBrowser.Document.GetElementById(id);
        }

        internal void Navigate(string url)
        {
            HideWebBrowser.Navigate(url);
        }
        #endregion

    }

    public class ProgressEventArgs : EventArgs
    {
        public string Caption { get; set; }
        public string Description { get; set; }
    }
}
