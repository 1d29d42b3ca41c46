/*
 * The caller sets one of the two record properties before showing the form. Load copies that
 * record's Observaciones into the text box, and the save click writes the text back and saves it
 * through the matching business object. A set DeclaracionInfo wins over TramiteInfo in both
 * places.
 */
using BuzonTributarioCore.BusinessLayer;
using BuzonTributarioCore.EntityObjects;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BuzonTributario
{
    /// <summary>
    /// Edits the note (Observaciones) of a declaration or of a refund/offset request and saves it
    /// through its business object.
    /// </summary>
    public class NoteEditForm : Form
    {
        private TextBox NotaTextBox;
        private Button GuardarButton;
        private Button CancelarButton;

        /// <summary>
        /// Checked first. When it is set, TramiteInfo is ignored for both loading and saving.
        /// </summary>
        public CLS_Declaracion_Info DeclaracionInfo { get; set; }
        public CLS_TramiteDevolucionCompensacion_Info TramiteInfo { get; set; }

        public NoteEditForm()
        {
            InitializeComponent();
        }

        private void NoteEditForm_Load(object sender, EventArgs e)
        {
            // Shows an empty box when neither record is set.
            NotaTextBox.Text = DeclaracionInfo != null ? DeclaracionInfo.Observaciones : TramiteInfo?.Observaciones;
        }

        private void GuardarButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (DeclaracionInfo != null)
                {
                    DeclaracionInfo.Observaciones = NotaTextBox.Text;
                    new CLS_Declaracion_BAL().Save(DeclaracionInfo);
                }
                else if (TramiteInfo != null)
                {
                    TramiteInfo.Observaciones = NotaTextBox.Text;
                    new CLS_TramiteDevolucionCompensacion_BAL().Save(TramiteInfo);
                }
                // When neither record is set, nothing is saved, but the dialog still closes with
                // OK.
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("GuardarButton_Click: {0}", ex.Message), "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// CancelButton lets Esc close the form. Both Esc and the Cancelar button return
        /// DialogResult.Cancel without saving.
        /// </summary>
        private void InitializeComponent()
        {
            NotaTextBox = new TextBox { Name = "NotaTextBox", Multiline = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill };
            GuardarButton = new Button { Name = "GuardarButton", Text = "Guardar", Dock = DockStyle.Right };
            CancelarButton = new Button { Name = "CancelarButton", Text = "Cancelar", Dock = DockStyle.Right, DialogResult = DialogResult.Cancel };
            var buttonsPanel = new Panel { Dock = DockStyle.Bottom, Height = 30 };
            buttonsPanel.Controls.Add(GuardarButton);
            buttonsPanel.Controls.Add(CancelarButton);
            GuardarButton.Click += GuardarButton_Click;
            Controls.Add(NotaTextBox);
            Controls.Add(buttonsPanel);
            Name = "NoteEditForm";
            Text = "Nota";
            ClientSize = new Size(420, 240);
            StartPosition = FormStartPosition.CenterParent;
            CancelButton = CancelarButton;
            Load += NoteEditForm_Load;
        }
    }
}
