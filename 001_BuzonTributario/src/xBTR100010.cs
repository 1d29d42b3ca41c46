/*
 * The caller sets ComunicadoInfo before showing the form, and Load fills the bold header line and
 * the read-only body from it.
 */
using BuzonTributarioCore.EntityObjects;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BuzonTributario
{
    /// <summary>
    /// Shows one communiqué of the mailbox: its date, priority, header and content.
    /// </summary>
    public class xBTR100010 : Form
    {
        private Label EncabezadoLabel;
        private TextBox ContenidoTextBox;

        public CLS_Comunicado_Info ComunicadoInfo { get; set; }

        public xBTR100010()
        {
            InitializeComponent();
        }

        private void xBTR100010_Load(object sender, EventArgs e)
        {
            // Without a communiqué, the form keeps its default title and empty fields.
            if (ComunicadoInfo == null)
                return;
            Text = string.Format("Comunicado {0}", ComunicadoInfo.FolioSAT);
            // The header reads day/month/year, then the priority in brackets, then the header
            // text.
            EncabezadoLabel.Text = string.Format("{0:dd/MM/yyyy}  [{1}]  {2}", ComunicadoInfo.FechaRecuperacion, ComunicadoInfo.Prioridad, ComunicadoInfo.Encabezado);
            // Falls back to the HTML content when the plain content is null or empty.
            ContenidoTextBox.Text = string.IsNullOrEmpty(ComunicadoInfo.Contenido) ? ComunicadoInfo.ContenidoHtml : ComunicadoInfo.Contenido;
        }

        private void InitializeComponent()
        {
            EncabezadoLabel = new Label { Name = "EncabezadoLabel", Dock = DockStyle.Top, Height = 40, Font = new Font(Font, FontStyle.Bold), Padding = new Padding(6) };
            ContenidoTextBox = new TextBox { Name = "ContenidoTextBox", Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill };
            Controls.Add(ContenidoTextBox);
            Controls.Add(EncabezadoLabel);
            Name = "xBTR100010";
            Text = "Comunicado";
            ClientSize = new Size(640, 480);
            StartPosition = FormStartPosition.CenterParent;
            Load += xBTR100010_Load;
        }
    }
}
