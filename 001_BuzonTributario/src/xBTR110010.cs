/*
 * Load reads the lists of six business objects in a fixed order and adds a read-only grid tab for
 * each. Events of the base ribbon form are switched off while loading. In finally, they are
 * switched back on and the wait cursor is reset, so a failed load still leaves the form usable.
 */
using BuzonTributarioCore.BusinessLayer;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using System;
using System.Collections;
using System.Windows.Forms;

namespace BuzonTributario
{
    /// <summary>
    /// Option BTX: shows the fiscal information that option BTW stores from the portal, one tab
    /// each for identification, branches, regimes, economic activities, obligations and the
    /// complementary information.
    /// </summary>
    public class xBTR110010 : LORVAVEX.MINETRA.WinForms.eBookGeneralRibbonForm
    {
        private TabControl InformacionFiscalTabControl;

        public xBTR110010()
        {
            InitializeComponent();
        }

        private void xBTR110010_Load(object sender, EventArgs e)
        {
            try
            {
                bEnableEvents = false;
                Cursor = Cursors.WaitCursor;
                SetProgramMessage("Cargando información fiscal...");
                AddTab("Datos de identificación", new CLS_DatosIdentificacion_BAL().GetEntityObjects());
                AddTab("Sucursales y establecimientos", new CLS_SucursalEstablecimiento_BAL().GetEntityObjects());
                AddTab("Regímenes", new CLS_Regimen_BAL().GetEntityObjects());
                AddTab("Actividades económicas", new CLS_ActividadEconomica_BAL().GetEntityObjects());
                AddTab("Obligaciones", new CLS_Obligacion_BAL().GetEntityObjects());
                AddTab("Información complementaria", new CLS_InformacionComplementaria_BAL().GetEntityObjects());
                // Reached only when all six reads succeed. After a failure, the loading message
                // stays and the tabs added before it remain.
                SetProgramMessage("");
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("xBTR110010_Load: {0}", ex.Message), "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                bEnableEvents = true;
                Cursor = Cursors.Default;
            }
        }

        private void AddTab(string caption, IList rows)
        {
            // Each tab gets its own view, named after its caption.
            var view = new GridView { Name = caption };
            // Editable false makes the grid display-only.
            view.OptionsBehavior.Editable = false;
            var page = new TabPage(caption);
            // The view is attached through MainView, and the list is bound exactly as the business
            // object returned it.
            page.Controls.Add(new GridControl { Dock = DockStyle.Fill, MainView = view, DataSource = rows });
            InformacionFiscalTabControl.TabPages.Add(page);
        }

        /// <summary>
        /// The tab control goes into the base form's ClientPanel rather than directly onto the
        /// form. The name bar shows the form's code.
        /// </summary>
        private void InitializeComponent()
        {
            InformacionFiscalTabControl = new TabControl { Name = "InformacionFiscalTabControl", Dock = DockStyle.Fill };
            ClientPanel.Controls.Add(InformacionFiscalTabControl);
            Name = "xBTR110010";
            Text = "Información Fiscal";
            FormNameBarStaticItem.Caption = "xBTR110010";
            ClientSize = new System.Drawing.Size(900, 560);
            Load += xBTR110010_Load;
        }
    }
}
