/*
 * Reads the configuration record through the business object when the form loads, or starts from a
 * new record when none comes back, and copies its values into five editors. The save click copies
 * the editors back into that same record, saves it and keeps the returned Id, so later clicks save
 * with that Id. Both handlers report failures in a message box and leave the form open.
 */
using BuzonTributarioCore.BusinessLayer;
using BuzonTributarioCore.EntityObjects;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BuzonTributario
{
    /// <summary>
    /// Option BTI: edits the general configuration record of the mailbox (notice days, legal
    /// representative, CIEC password and the validation periods of contacts and branches).
    /// </summary>
    public class GeneralConfigForm : Form
    {
        private CLS_Configuracion_BAL configuracionBAL;
        private CLS_Configuracion_Info configuracionInfo;

        private NumericUpDown DiasParaAvisoNumeric;
        private TextBox RepresentanteLegalTextBox;
        private TextBox ClaveCIECTextBox;
        private ComboBox PeriodoContactosComboBox;
        private ComboBox PeriodoSucursalesComboBox;
        private Button GuardarButton;

        public GeneralConfigForm()
        {
            InitializeComponent();
        }

        private void GeneralConfigForm_Load(object sender, EventArgs e)
        {
            try
            {
                configuracionBAL = new CLS_Configuracion_BAL();
                // The fallback gives the editors and the save click a record to work with even
                // when none is stored yet.
                configuracionInfo = configuracionBAL.GetDefaultObject() ?? new CLS_Configuracion_Info();
                // NumericUpDown.Value throws when the stored day count is outside 0 to 365
                // (Minimum defaults to 0). The rest of Load is then skipped and the message box
                // shows the error.
                DiasParaAvisoNumeric.Value = configuracionInfo.DiasParaAviso;
                RepresentanteLegalTextBox.Text = configuracionInfo.RepresentanteLegal;
                ClaveCIECTextBox.Text = configuracionInfo.ClaveCIEC;
                // SelectedItem matches by equality against the boxed enum values added in
                // InitializeComponent. In a DropDownList, a value that is not in the list leaves
                // no selection.
                PeriodoContactosComboBox.SelectedItem = configuracionInfo.PeriodoValidacionContactos;
                PeriodoSucursalesComboBox.SelectedItem = configuracionInfo.PeriodoValidacionSucursales;
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("GeneralConfigForm_Load: {0}", ex.Message), "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void GuardarButton_Click(object sender, EventArgs e)
        {
            try
            {
                configuracionInfo.DiasParaAviso = (int)DiasParaAvisoNumeric.Value;
                configuracionInfo.RepresentanteLegal = RepresentanteLegalTextBox.Text;
                configuracionInfo.ClaveCIEC = ClaveCIECTextBox.Text;
                // Unboxing a null SelectedItem to the enum throws when a combo has no selection.
                // The whole save is then reported as failed, and nothing is written.
                configuracionInfo.PeriodoValidacionContactos = (CLS_Configuracion_Info.TimePeriod)PeriodoContactosComboBox.SelectedItem;
                configuracionInfo.PeriodoValidacionSucursales = (CLS_Configuracion_Info.TimePeriod)PeriodoSucursalesComboBox.SelectedItem;
                // Keeps the Id the business object returns, so the next click on this form saves
                // with it.
                configuracionInfo.Id = configuracionBAL.Save(configuracionInfo);
                MessageBox.Show("Configuración guardada.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("GuardarButton_Click: {0}", ex.Message), "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Distinct drops repeats that Enum.GetValues returns when two enum names share one value,
        /// so each period appears once. The captions and editors are laid out row by row in a
        /// two-column table. The empty last caption places the save button in the editor column,
        /// anchored right, while the other editors stretch.
        /// </summary>
        private void InitializeComponent()
        {
            DiasParaAvisoNumeric = new NumericUpDown { Name = "DiasParaAvisoNumeric", Maximum = 365 };
            RepresentanteLegalTextBox = new TextBox { Name = "RepresentanteLegalTextBox" };
            ClaveCIECTextBox = new TextBox { Name = "ClaveCIECTextBox", PasswordChar = '*' };
            PeriodoContactosComboBox = new ComboBox { Name = "PeriodoContactosComboBox", DropDownStyle = ComboBoxStyle.DropDownList };
            PeriodoSucursalesComboBox = new ComboBox { Name = "PeriodoSucursalesComboBox", DropDownStyle = ComboBoxStyle.DropDownList };
            object[] periods = Enum.GetValues(typeof(CLS_Configuracion_Info.TimePeriod)).Cast<object>().Distinct().ToArray();
            PeriodoContactosComboBox.Items.AddRange(periods);
            PeriodoSucursalesComboBox.Items.AddRange(periods);
            GuardarButton = new Button { Name = "GuardarButton", Text = "Guardar" };
            GuardarButton.Click += GuardarButton_Click;

            var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(8) };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            string[] captions = { "Días para aviso", "Representante legal", "Clave CIEC", "Validación de contactos", "Validación de sucursales", "" };
            Control[] editors = { DiasParaAvisoNumeric, RepresentanteLegalTextBox, ClaveCIECTextBox, PeriodoContactosComboBox, PeriodoSucursalesComboBox, GuardarButton };
            for (int i = 0; i < editors.Length; i++)
            {
                table.Controls.Add(new Label { Text = captions[i], AutoSize = true, Anchor = AnchorStyles.Left }, 0, i);
                editors[i].Anchor = i < editors.Length - 1 ? AnchorStyles.Left | AnchorStyles.Right : AnchorStyles.Right;
                table.Controls.Add(editors[i], 1, i);
            }
            Controls.Add(table);
            Name = "GeneralConfigForm";
            Text = "Configuración General";
            ClientSize = new Size(460, 220);
            StartPosition = FormStartPosition.CenterParent;
            Load += GeneralConfigForm_Load;
        }
    }
}
