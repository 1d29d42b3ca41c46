/*
 * Loads the settings object when the form opens and builds one captioned text box per setting,
 * each bound two-way to the loaded connection or BPM sub-object. The company list is shown in a
 * grid through a binding list. Because the bindings write on every keystroke, edits go straight
 * into the loaded object. The save click then copies the grid's rows back into that object and
 * writes the whole object out. Load must run before any save, since the click handler uses the
 * fields Load fills.
 */
using BuzonTributarioCore.EntityObjects;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BuzonTributario.Dalnolio
{
    /// <summary>
    /// Edits the semáforo settings (Config\configServerSemaforo.xml): the connection to the
    /// semáforo and BPM databases, the BPM web service and the companies to sync.
    /// </summary>
    public class ConnectionSettingsForm : Form
    {
        /// <summary>
        /// Filled in Load and changed in place by the text box bindings. The save click writes this
        /// same instance.
        /// </summary>
        private CLS_ConfigurationIVA_Info configuration;
        /// <summary>
        /// Wraps the loaded company list so the grid can edit its rows. The save click copies it
        /// back with ToList.
        /// </summary>
        private BindingList<CLS_ConfigurationIVA_Info.CLS_Proyectos_Info> proyectos;

        private TableLayoutPanel SettingsTable;
        private DataGridView ProyectosGridView;
        private Button GuardarButton;

        public ConnectionSettingsForm()
        {
            InitializeComponent();
        }

        private void ConnectionSettingsForm_Load(object sender, EventArgs e)
        {
            try
            {
                configuration = CLS_ConfigurationIVA_Info.LoadConfig();
                AddField("Servidor", configuration.Connection, "Server");
                AddField("Usuario", configuration.Connection, "User");
                // The mask changes only what is displayed. The bound property still receives the
                // full typed text.
                AddField("Contraseña", configuration.Connection, "Password").PasswordChar = '*';
                AddField("Base de datos", configuration.Connection, "DataBase");
                AddField("Base de datos BPM", configuration.Connection, "DataBaseBPM");
                AddField("URL del servicio BPM", configuration.ConfigurationPBM, "Url");
                AddField("Guid de usuario", configuration.ConfigurationPBM, "GuidUsuario");
                AddField("Destinatario", configuration.ConfigurationPBM, "Recipient");
                AddField("Dominio", configuration.ConfigurationPBM, "Dominio");
                AddField("Correo", configuration.ConfigurationPBM, "Email");
                proyectos = new BindingList<CLS_ConfigurationIVA_Info.CLS_Proyectos_Info>(configuration.Proyectos);
                ProyectosGridView.DataSource = proyectos;
            }
            catch (Exception ex)
            {
                // If LoadConfig fails, configuration stays null. A later save click then fails as
                // well and only reports the error in a message box.
                MessageBox.Show(string.Format("ConnectionSettingsForm_Load: {0}", ex.Message), "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>A caption and a text box bound to one property of the settings.</summary>
        private TextBox AddField(string caption, object source, string property)
        {
            // Named after the bound property. For example, Server gives ServerTextBox.
            var textBox = new TextBox { Name = property + "TextBox", Anchor = AnchorStyles.Left | AnchorStyles.Right };
            // OnPropertyChanged pushes each keystroke into the source property, so the settings
            // object already holds the edits when the save click runs. With formattingEnabled
            // false, the text passes through unformatted.
            textBox.DataBindings.Add("Text", source, property, false, DataSourceUpdateMode.OnPropertyChanged);
            // The table has two columns, so adding the label and then the box fills one row:
            // caption on the left, editor on the right.
            SettingsTable.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left });
            SettingsTable.Controls.Add(textBox);
            return textBox;
        }

        private void GuardarButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Commits a cell that is still in edit mode, so its value reaches the binding list
                // before the list is copied.
                ProyectosGridView.EndEdit();
                configuration.Proyectos = proyectos.ToList();
                CLS_ConfigurationIVA_Info.SaveConfig(configuration);
                // Reached only when SaveConfig did not throw. A ShowDialog caller then sees OK.
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("GuardarButton_Click: {0}", ex.Message), "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// The fill grid is added first so docking handles it last. The top table and the bottom
        /// button take their space first, and the grid gets what remains.
        /// </summary>
        private void InitializeComponent()
        {
            SettingsTable = new TableLayoutPanel { Name = "SettingsTable", Dock = DockStyle.Top, ColumnCount = 2, AutoSize = true, Padding = new Padding(8) };
            SettingsTable.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            SettingsTable.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            ProyectosGridView = new DataGridView { Name = "ProyectosGridView", Dock = DockStyle.Fill };
            GuardarButton = new Button { Name = "GuardarButton", Text = "Guardar", Dock = DockStyle.Bottom };
            GuardarButton.Click += GuardarButton_Click;
            Controls.Add(ProyectosGridView);
            Controls.Add(SettingsTable);
            Controls.Add(GuardarButton);
            Name = "ConnectionSettingsForm";
            Text = "Configuración del semáforo";
            ClientSize = new Size(520, 520);
            StartPosition = FormStartPosition.CenterParent;
            Load += ConnectionSettingsForm_Load;
        }
    }
}
