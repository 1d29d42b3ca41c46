// Stand-in for the maker's wait form (LORVAVEX.MINETRA.WinForms.WaitForm1): caption, description and a running bar.
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraSplashScreen;

namespace LORVAVEX.MINETRA.WinForms
{
    public class WaitForm1 : WaitForm
    {
        private readonly Label caption = new Label { Dock = DockStyle.Top, Height = 22, Text = "Por favor espere...", Font = new Font(Control.DefaultFont, FontStyle.Bold) };
        private readonly Label description = new Label { Dock = DockStyle.Top, Height = 34, Text = "Cargando..." };

        public WaitForm1()
        {
            Name = "WaitForm1";
            ClientSize = new Size(300, 84);
            Padding = new Padding(10, 6, 10, 6);
            BackColor = Color.White;
            Controls.Add(new ProgressBar { Dock = DockStyle.Top, Height = 12, Style = ProgressBarStyle.Marquee });
            Controls.Add(description);
            Controls.Add(caption);
        }

        public override void SetCaption(string caption) => this.caption.Text = caption;
        public override void SetDescription(string description) => this.description.Text = description;

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.DrawRectangle(SystemPens.ControlDark, 0, 0, Width - 1, Height - 1);
        }
    }
}
