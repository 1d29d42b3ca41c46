// Stand-in for the maker's loading overlay (LORVAVEX.EVRERA.Controls.CTRL_LoadingSplash): a box over the form with caption, description and a running bar.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;

namespace LORVAVEX.EVRERA.Controls
{
    public class CTRL_LoadingSplash : UserControl
    {
        public enum eLoadingType { FrmLoad, PleaseWaitv2, eCircleDots, General, Bar }

        private readonly Form form;
        private readonly HorzAlignment alignment;
        private readonly Label caption = new Label { Dock = DockStyle.Top, Height = 22, TextAlign = ContentAlignment.MiddleCenter, Font = new Font(Control.DefaultFont, FontStyle.Bold) };
        private readonly Label description = new Label { Dock = DockStyle.Top, Height = 34, TextAlign = ContentAlignment.TopCenter };

        public CTRL_LoadingSplash(Form form) : this(form, eLoadingType.General) { }
        public CTRL_LoadingSplash(Form form, eLoadingType loadingType) : this(form, loadingType, HorzAlignment.Default) { }

        public CTRL_LoadingSplash(Form form, eLoadingType loadingType, HorzAlignment alignment)
        {
            this.form = form ?? throw new ArgumentNullException(nameof(form));
            this.alignment = alignment;
            LoadingType = loadingType;
            Visible = false;
            Size = new Size(320, 84);
            Padding = new Padding(10, 6, 10, 6);
            BackColor = Color.White;
            BorderStyle = BorderStyle.FixedSingle;
            Controls.Add(new ProgressBar { Dock = DockStyle.Top, Height = 12, Style = ProgressBarStyle.Marquee });
            Controls.Add(description);
            Controls.Add(caption);
            form.Controls.Add(this);
            form.Resize += (s, e) => Place();
        }

        public eLoadingType LoadingType { get; }

        public new void Show()
        {
            Place();
            Visible = true;
            BringToFront();
            Refresh();
        }

        public void Show(string caption, string description)
        {
            SetCaption(caption);
            SetDescription(description);
            Show();
        }

        public void SetCaption(string caption)
        {
            this.caption.Text = caption ?? "";
            if (Visible) Refresh();
        }

        public void SetDescription(string description)
        {
            this.description.Text = description ?? "";
            if (Visible) Refresh();
        }

        private void Place()
        {
            Rectangle area = form.ClientRectangle;
            int x = alignment == HorzAlignment.Near ? 10 : alignment == HorzAlignment.Far ? area.Width - Width - 10 : (area.Width - Width) / 2;
            Location = new Point(Math.Max(0, x), Math.Max(0, (area.Height - Height) / 2));
        }
    }
}
