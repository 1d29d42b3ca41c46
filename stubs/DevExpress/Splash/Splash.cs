// Stand-in for DevExpress.XtraSplashScreen (SplashScreenManager, WaitForm): shows a wait form over its parent and passes caption and description to it.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraSplashScreen
{
    /// <summary>Base of wait forms: a borderless window that shows a caption and a description.</summary>
    public class WaitForm : Form
    {
        public WaitForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
        }

        public virtual void SetCaption(string caption) { }
        public virtual void SetDescription(string description) { }
    }

    public class SplashScreenManager : Component
    {
        private readonly Form parent;
        private readonly Type waitFormType;
        private WaitForm waitForm;

        /// <summary>
        /// useFadeIn and useFadeOut are ignored, so the wait form appears and closes at once,
        /// whereas DevExpress fades it in and out when they are true.
        /// </summary>
        public SplashScreenManager(Form parentForm, Type waitFormType, bool useFadeIn, bool useFadeOut)
        {
            if (waitFormType == null || !typeof(WaitForm).IsAssignableFrom(waitFormType)) throw new ArgumentException("waitFormType must derive from WaitForm.");
            parent = parentForm;
            this.waitFormType = waitFormType;
        }

        public bool IsSplashFormVisible => waitForm != null && !waitForm.IsDisposed;

        /// <summary>
        /// The wait form runs on the parent's or caller's thread, not on a thread of its own as in
        /// DevExpress, so while that thread is busy it repaints only through the Refresh calls
        /// here.
        /// </summary>
        public void ShowWaitForm() => OnUiThread(() =>
        {
            if (IsSplashFormVisible) throw new InvalidOperationException("The wait form is already shown.");
            waitForm = (WaitForm)Activator.CreateInstance(waitFormType);
            Rectangle screen = Screen.PrimaryScreen.WorkingArea;
            Rectangle area = parent != null && parent.Visible ? parent.RectangleToScreen(parent.ClientRectangle) : screen;
            if (!screen.Contains(area)) area = screen;
            waitForm.Location = new Point(area.X + (area.Width - waitForm.Width) / 2, area.Y + (area.Height - waitForm.Height) / 2);
            waitForm.TopMost = true;
            waitForm.Show();
            waitForm.Refresh();
        });

        public void CloseWaitForm() => OnUiThread(() =>
        {
            if (!IsSplashFormVisible) throw new InvalidOperationException("The wait form is not shown.");
            waitForm.Close();
            waitForm.Dispose();
            waitForm = null;
        });

        public void SetWaitFormCaption(string caption) => OnUiThread(() => { if (IsSplashFormVisible) { waitForm.SetCaption(caption); waitForm.Refresh(); } });

        public void SetWaitFormDescription(string description) => OnUiThread(() => { if (IsSplashFormVisible) { waitForm.SetDescription(description); waitForm.Refresh(); } });

        protected override void Dispose(bool disposing)
        {
            if (disposing && IsSplashFormVisible) OnUiThread(() => { waitForm.Close(); waitForm.Dispose(); waitForm = null; });
            base.Dispose(disposing);
        }

        /// <summary>The wait form lives on the parent's thread; calls from other threads are passed there.</summary>
        private void OnUiThread(Action action)
        {
            Control owner = parent != null && !parent.IsDisposed && parent.IsHandleCreated ? parent : null;
            if (owner != null && owner.InvokeRequired) owner.Invoke(action);
            else action();
        }
    }
}
