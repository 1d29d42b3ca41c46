/*
 * Loads declarations for a chosen year, period and project through the business layer on
 * background threads, shows them in the grid and then synchronizes them. Load wires the single
 * callback, builds the splash, loads the configuration and fills the year and period pickers. The
 * query button starts LoadData, and the sync ribbon button starts SyncDeclarations; both report
 * progress as named steps to CallBack_GralCallBack, which updates the grid, splash and log. The
 * step "STARTPROCESS" chains the query into the sync. The steps "STARTED", "ERROR" and "FINISHED"
 * switch bEnableEvents, which gates the query button. Declarations are shared through the
 * Declaraciones data set.
 */
using BuzonTributarioCore.BusinessLayer;
using DevExpress.XtraBars;
using DevExpress.XtraGrid.Columns;
using LORVAVEX.EVRERA.BackgroundTask;
using LORVAVEX.EVRERA.Controls;
using System;
using System.Data;
using System.Threading;
using System.Windows.Forms;

namespace BuzonTributario.Dalnolio
{
    public partial class xBTP160010 : LORVAVEX.MINETRA.WinForms.eBookGeneralRibbonForm
    {
        #region [Propiedades]
        /// <summary>
        /// Unattended mode: Load starts the query itself, errors are logged instead of shown, and
        /// the form closes on errors or on the "CLOSEFORM" step.
        /// </summary>
        public bool IsAuto
        {
            get;
            set;
        }
        #endregion

        #region [Variables]
        /// <summary>
        /// Receives every progress step from the worker threads and routes it to
        /// CallBack_GralCallBack.
        /// </summary>
        private CLS_BackgroundCallBack Callback;
        private CTRL_LoadingSplash LoadingSplash;
        /// <summary>
        /// Created in LoadConfig and replaced again after the connection settings dialog, so it can
        /// be null if its construction fails.
        /// </summary>
        private CLS_SemaforoDevolucionIVA_BAL SemaforoDevolucionBAL;

        /// <summary>
        /// Passed by reference to LoadData, so the worker can replace the data set the form holds.
        /// Sync and row status updates then read table 0 of whatever data set is stored here.
        /// </summary>
        public DataSet Declaraciones = new DataSet();
        private string resultado = string.Empty;
        #endregion

        #region [Constructor]
        public xBTP160010()
        {
            InitializeComponent();
        }
        #endregion

        #region [Load]
        private void xBTP160010_Load(object sender, EventArgs e)
        {
            try
            {
                FormNameBarStaticItem.Caption = Name;
                Callback = new CLS_BackgroundCallBack();
                Callback.GralCallBack += CallBack_GralCallBack;
                LoadingSplash = new CTRL_LoadingSplash(this, CTRL_LoadingSplash.eLoadingType.Bar, DevExpress.Utils.HorzAlignment.Default);
                LoadConfig();
                // The blank entry at index 0 lets a month's number be used directly as its index;
                // for example, month 5 selects "Mayo".
                this.PeriodocomboBoxEdit.Properties.Items.AddRange(new object[] { "", "Enero", "Febrero", "Marzo", "Abril", "Mayo", "Junio", "Julio", "Agosto", "Septiembre", "Octubre", "Noviembre", "Diciembre" });
                int I = 2000;
                // Adds every year from 2000 through the current year inclusive; for example, a
                // current year of 2024 gives 25 items.
                while (I < DateTime.Now.Year + 1)
                {
                    this.AniocomboBoxEdit.Properties.Items.Add(I);
                    I += 1;
                }
                this.AniocomboBoxEdit.EditValue = DateTime.Now.Year;
                this.PeriodocomboBoxEdit.SelectedIndex = DateTime.Now.Month;
                // Events are enabled before the simulated click, because GetEmpresasButton_Click
                // does nothing while bEnableEvents is false.
                if (this.IsAuto)
                {
                    bEnableEvents = true;
                    this.GetEmpresasButton.PerformClick();
                }
            }
            catch (Exception ex)
            {
                if (this.IsAuto)
                {
                    // The check matters because LoadConfig can fail before the business object
                    // exists.
                    if (SemaforoDevolucionBAL != null)
                    {
                        SemaforoDevolucionBAL.Log(string.Format("{0}: xBTP160010_Load: {1}.", DateTime.Now, ex.Message));
                    }
                    // As after a reported error, auto mode closes the form once it is logged.
                    this.Close();
                }
                else
                {
                    MessageBox.Show(string.Format("xBTP160010_Load: {0}", ex.Message), "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        #endregion

        #region [Buttons]

        private void EjecutarbarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // Sync only starts if a data set with at least one table was loaded by an earlier
                // query.
                if (Declaraciones != null && Declaraciones.Tables.Count > 0)
                {

                    // SyncDeclarations reports its progress, including per-row status, through the
                    // same callback.
                    this.Callback.RunMethod(new Thread(() =>
                    {
                        SemaforoDevolucionBAL.SyncDeclarations(Callback, Declaraciones);
                    }));
                }
                else
                {
                    MessageBox.Show("No hay declaraciones por sincronizar", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                if (this.IsAuto)
                {
                    SemaforoDevolucionBAL.Log(string.Format("{0}: {1}.", DateTime.Now, ex.Message));
                }
                else
                {
                    MessageBox.Show(string.Format("Ejecutar: {0} ", ex.Message), "Información", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        private void GetEmpresasButton_Click(object sender, EventArgs e)
        {
            try
            {
                // While a background run is active, the "STARTED" step has cleared this flag, so
                // further clicks are ignored until "ERROR" or "FINISHED" sets it again.
                if (bEnableEvents)
                {
                    int anio = DateTime.Now.Year;
                    // If no project is selected, projectId is 0.
                    int projectId = this.ProjectsSearchLookUpEdit.EditValue != null ? Convert.ToInt32(this.ProjectsSearchLookUpEdit.EditValue) : 0;
                    bool Iscomplementary = this.IsComplementariasCheckEdit.Checked;
                    // Auto mode always queries the current year and month. Interactive mode reads
                    // the year from the combo text; text that is not a number throws and ends in
                    // the catch below.
                    if (this.IsAuto)
                    {
                        this.PeriodocomboBoxEdit.SelectedIndex = DateTime.Now.Month;
                    }
                    else
                    {
                        anio = Convert.ToInt32(this.AniocomboBoxEdit.Text);
                    }

                    // The month is passed as its name, or as an empty string when the blank entry
                    // is selected.
                    var mes = this.PeriodocomboBoxEdit.Text;

                    // Control values are read above on the UI thread, so the worker only receives
                    // plain captured values.
                    this.Callback.RunMethod(new Thread(() =>
                    {
                        SemaforoDevolucionBAL.LoadData(Callback, anio, mes, projectId, Iscomplementary, this.IsAuto, ref Declaraciones);
                    }));
                }
            }
            catch (Exception ex)
            {
                if (this.IsAuto)
                {
                    SemaforoDevolucionBAL.Log(string.Format("{0}: {1}.", DateTime.Now, ex.Message));
                }
                else
                {
                    MessageBox.Show(string.Format("GetEmpresasButton: {0}", ex.Message), "Información", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
            }
        }

        private void ConnectionBarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            var sForm = new ConnectionSettingsForm();
            sForm.ShowDialog();
            try
            {
                // Rebuilds the business object so that settings saved in the dialog take effect.
                LoadConfig();
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Conexión: {0}", ex.Message), "Información", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void EmpresasbarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {

        }

        #endregion

        #region [Methods]
        private void LoadConfig()
        {
            try
            {
                // A new business object is created here, so every call starts from the current
                // saved settings.
                SemaforoDevolucionBAL = new CLS_SemaforoDevolucionIVA_BAL();
                ProjectsSearchLookUpEdit.Properties.DataSource = SemaforoDevolucionBAL.GetProjects();
                ProjectsSearchLookUpEdit.Properties.ValueMember = "Id";
                ProjectsSearchLookUpEdit.Properties.DisplayMember = "Name";
                // An empty connection string means nothing is configured. The user is offered the
                // settings dialog; if the string is still empty afterwards, the form closes.
                if (string.IsNullOrWhiteSpace(SemaforoDevolucionBAL.ConnectionStringDalnolio))
                {
                    if (MessageBox.Show("Debe configurar la conexión al semáforo y proyectos a sincronizar. ¿Desea iniciar la configuración?", "Información", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                    {
                        var oForm = new ConnectionSettingsForm();
                        oForm.ShowDialog();
                        // Recreated so that the settings just saved in the dialog are read.
                        SemaforoDevolucionBAL = new CLS_SemaforoDevolucionIVA_BAL();
                        if (string.IsNullOrWhiteSpace(SemaforoDevolucionBAL.ConnectionStringDalnolio))
                        {
                            this.Close();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The message is prefixed and rethrown; the caller catches it and reports it.
                throw new Exception("LoadConfig: " + e.Message);
            }
        }
        #endregion

        #region [Callbacks]
        private void CallBack_GralCallBack(object sender, CLS_BackgroundResponse e)
        {
            try
            {
                // The worker sends one of a fixed set of step names; any other name is ignored.
                switch (e.Response.StepCustom)
                {
                    case "ERROR":
                        this.bEnableEvents = true;
                        if (this.LoadingSplash.Visible)
                        {
                            this.LoadingSplash.Hide();
                        }
                        
                        // The error is logged, and then either shown or used to close the form,
                        // only when there is a message. An empty error message just re-enables
                        // events and hides the splash.
                        if (!string.IsNullOrWhiteSpace(e.Response.MssgError))
                        {
                            SemaforoDevolucionBAL.Log(e.Response.MssgError);
                            if (!this.IsAuto)
                            {
                                MessageBox.Show(e.Response.MssgError, "Información", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }
                            else
                            {
                                this.Close();
                            }
                        }

                        break;
                    case "STARTED":
                        this.bEnableEvents = false;
                        break;
                    case "SHOWSPLASH":                        
                        this.LoadingSplash.Show("Por favor, espere un momento...", e.Response.StrValue);
                        break;
                    case "SETDATASOURCE":

                        // Setting the data source and refreshing it is followed by fitting columns
                        // and expanding the company groups, so every row is visible after a query.
                        this.DeclaracionesGridControl.DataSource = e.Response.TableValue;
                        this.DeclaracionesGridControl.RefreshDataSource();
                        this.DeclaracionesGridView.BestFitColumns();
                        this.DeclaracionesGridView.ExpandAllGroups();

                        break;
                    case "REFRESHROW":
                        // IntValue is the row index in table 0 of Declaraciones. Its "Estatus"
                        // value is replaced with StrValue, and the detail message is logged.
                        this.Declaraciones.Tables[0].Rows[e.Response.IntValue]["Estatus"] = e.Response.StrValue;
                        this.DeclaracionesGridView.BestFitColumns();
                        this.SemaforoDevolucionBAL.Log(e.Response.MssgDet);
                        break;
                    case "STARTPROCESS":

                        // Starts the sync once loading is done. If the data set is empty, this
                        // shows the "nothing to sync" message instead.
                        this.EjecutarbarButtonItem.PerformClick();

                        break;
                    case "FINISHED":
                        if (this.LoadingSplash.Visible)
                        {
                            this.LoadingSplash.Hide();
                        }

                        this.bEnableEvents = true;
                        this.SemaforoDevolucionBAL.Log(e.Response.StrValue);
                        // The final summary is always logged, but it is only shown to the user in
                        // interactive mode.
                        if (!this.IsAuto)
                        {
                            MessageBox.Show(e.Response.StrValue, "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        break;
                    case "CLOSEFORM":
                        if (this.IsAuto)
                        {
                            this.Close();
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // Failures inside step handling are always shown in a message box, even in auto
                // mode.
                MessageBox.Show(string.Format("callback_GralCallBack: {0}", ex.Message), "Información", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
        #endregion
    }
}
