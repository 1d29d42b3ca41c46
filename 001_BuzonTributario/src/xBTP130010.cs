/*
 * Shows tax refund and compensation procedures in a grouped grid, loaded either for one fiscal
 * year or for a range of months. The Load handler builds the business object, the background
 * callback and the loading splash, fills the year list, configures the date editors and starts a
 * first load on a worker thread. Each loader reports through callBack.FireEvent with a StepCustom
 * string, and CallBack_GralCallBack turns those strings into grid and splash updates. The two sync
 * commands start processes that report progress through their own events to a separate wait form,
 * which is created on demand and disposed when closed. Every user-triggered handler shares
 * bEnableEvents as a guard: it is set false while work runs and set true again in finally. The
 * grid handlers blank placeholder values, shade and lock empty acuse cells, and put an icon on
 * unpaid rows.
 */
using BuzonTributarioCore.BusinessLayer;
using BuzonTributarioCore.Classes;
using BuzonTributarioCore.EntityObjects;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraLayout.Utils;
using LORVAVEX.MINETRA.WinForms.Common.Classes;
using LORVAVEX.EVRERA.BackgroundTask;
using LORVAVEX.EVRERA.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace BuzonTributario
{
    /// <summary>
    /// Ribbon form for the procedures grid; bEnableEvents, FormNameBarStaticItem,
    /// SetProgramMessage, RibbonControl and ClientPanel come from the base form.
    /// </summary>
    public class xBTP130010 : LORVAVEX.MINETRA.WinForms.eBookGeneralRibbonForm
    {
        //BackgroundTask Fields
        CLS_BackgroundCallBack callBack;
        /// <summary>
        /// Splash driven by the background loaders through CallBack_GralCallBack; it is separate
        /// from the SplashScreenManager that the sync processes drive through SetMessageToSplash
        /// and CloseSplash.
        /// </summary>
        CTRL_LoadingSplash loadingSplash;

        //Splash Fields
        DevExpress.XtraSplashScreen.SplashScreenManager splash;

        //BAL
        CLS_TramiteDevolucionCompensacion_BAL tramiteDevolucionCompensacion_BAL;

        //Licencias
        CLS_EOBROWSERLICENSES _EOBROWSERLICENSES;

        //Controles
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraBars.Ribbon.RibbonPage GeneralPage;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ProcesosPageGroup;
        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraGrid.GridControl TramitesGridControl;
        private DevExpress.XtraGrid.Views.Grid.GridView TramitesGridView;
        private DevExpress.XtraLayout.LayoutControlGroup Root;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        /// <summary>
        /// Holds years as items; LoadDataEspecifico parses its Text as the year to query.
        /// </summary>
        private DevExpress.XtraEditors.ComboBoxEdit EjercicioComboBox;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraLayout.LayoutControlItem EjercicioLayoutControlItem;
        private DevExpress.XtraEditors.SimpleButton BuscarButton;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3;
        private DevExpress.XtraBars.BarButtonItem SyncTramitesButton;
        private DevExpress.XtraBars.BarButtonItem ExportarExcelButton;
        private DevExpress.XtraBars.BarButtonItem SyncDeclaracionesButton;
        private DevExpress.XtraGrid.Columns.GridColumn IdColumn;
        private DevExpress.XtraGrid.Columns.GridColumn NumeroControlColumn;
        private DevExpress.XtraGrid.Columns.GridColumn TipoTramiteColumn;
        private DevExpress.XtraGrid.Columns.GridColumn ImpuestoColumn;
        private DevExpress.XtraGrid.Columns.GridColumn ConceptoColumn;
        private DevExpress.XtraGrid.Columns.GridColumn EjercicioColumn;
        private DevExpress.XtraGrid.Columns.GridColumn PeriodoColumn;
        private DevExpress.XtraGrid.Columns.GridColumn FechaPresentacionColumn;
        private DevExpress.XtraGrid.Columns.GridColumn MontoDevolverColumn;
        private DevExpress.XtraGrid.Columns.GridColumn FechaPagoColumn;
        private DevExpress.XtraGrid.Columns.GridColumn MontoPagadoColumn;
        private DevExpress.XtraGrid.Columns.GridColumn TipoSolicitudColumn;
        private DevExpress.XtraGrid.Columns.GridColumn EstatusColumn;
        private DevExpress.XtraGrid.Columns.GridColumn AntiguedadgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn FechaDeclaraciongridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn CicloPresentaciongridColumn;
        /// <summary>
        /// Image 0 is handed out as the ErrorType.User1 icon in DXErrorProvider_GetErrorIcon.
        /// </summary>
        private DevExpress.Utils.ImageCollection imageCollection1;
        private DevExpress.XtraGrid.Columns.GridColumn ObservacionesGridColumn;
        private DevExpress.XtraBars.BarButtonItem ObservacionesBarButtonItem;
        private DevExpress.XtraGrid.Columns.GridColumn AcuseColumn;
        private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit DownloadAcuseButtonEdit;
        /// <summary>
        /// Index 0 selects a single fiscal year and index 1 selects a month range;
        /// BuscarButton_Click and FilterRadioGroup_SelectedIndexChanged both branch on this index.
        /// </summary>
        private DevExpress.XtraEditors.RadioGroup FilterRadioGroup;
        private DevExpress.XtraEditors.DateEdit InitialDateEdit;
        private DevExpress.XtraEditors.DateEdit FinalDateEdit;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem4;
        private DevExpress.XtraLayout.LayoutControlItem InitialLayoutControlItem;
        private DevExpress.XtraLayout.LayoutControlItem FinalLayoutControlItem;
        private DevExpress.XtraBars.BarButtonItem SoloSaldoFavorBarButtonItem;
        private DevExpress.XtraGrid.Columns.GridColumn AjustesGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn NoDeclaracionColumn;
        private DevExpress.XtraGrid.Columns.GridColumn AcuseReciboColumn;
        private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit DownloadAcuseReciboButtonEdit;
        private DevExpress.XtraBars.BarButtonItem SyncAcusesReciboButton;

        //Constructor
        public xBTP130010()
        {
            // Controls must exist before anything else touches them, so the designer setup runs
            // first.
            InitializeComponent();

            _EOBROWSERLICENSES = new CLS_EOBROWSERLICENSES();
            _EOBROWSERLICENSES.GetLicences();

            // Registers the license text loaded by GetLicences with the EO.WebBrowser runtime.
            EO.WebBrowser.Runtime.AddLicense(_EOBROWSERLICENSES.License);
        }

        #region Methods
        /// <summary>
        /// Fills the year list from the current year down to 2000 inclusive, newest first; for
        /// example, a current year of 2024 gives 25 items, 2024 through 2000.
        /// </summary>
        private void InitEjercicioItems()
        {
            try
            {
                DateTime dateTime = DateTime.Now;

                for (int i = dateTime.Year; i >= 2000; i--)
                {
                    EjercicioComboBox.Properties.Items.Add(i);
                }

                // Index 0 is the current year, so the first automatic load in the Load handler
                // always has a year to parse.
                EjercicioComboBox.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                // The method name is prefixed so the Load handler's message box shows where the
                // failure happened.
                throw new Exception($"InitEjercicioItems: {ex.Message}");
            }
        }
        /// <summary>
        /// Runs on the worker thread started by Load or BuscarButton_Click and reports only through
        /// callBack: first SHOWSPLASH, then SHOWFORM with the list or ERROR with the message.
        /// </summary>
        private void LoadDataEspecifico()
        {
            try
            {
                //Mostrar Splash
                callBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "SHOWSPLASH", MssgGral = "Cargando Datos..." });
                // Convert.ToInt32 throws on empty or non-numeric text; the catch turns that into
                // an ERROR step instead of letting the thread fail.
                int Ejercicio = Convert.ToInt32(EjercicioComboBox.Text.Trim());

                //Obtener datos
                List<CLS_TramiteDevolucionCompensacion_Info> Result = tramiteDevolucionCompensacion_BAL.
                    GetEntityObjectsByEjercicio(Ejercicio);

                //Mostrar Formulario
                callBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "SHOWFORM", Obj = Result });
            }
            catch (Exception ex)
            {
                //Mostrar Error
                callBack.FireEvent(new CLS_BackgroundResponseInfo()
                {
                    StepCustom = "ERROR",
                    MssgGral = string.Format("LoadDataEspecifico: {0}", ex.Message)
                });
            }
            finally
            {
                // FINISHED is sent after both success and error, so the splash is hidden and
                // bEnableEvents and the cursor are restored on either path.
                callBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "FINISHED" });
            }
        }
        /// <summary>
        /// Builds two parallel lists with one entry per month stepped from the initial date,
        /// pairing a month name with its year, and queries the business layer with both lists.
        /// </summary>
        private void LoadDataRangos()
        {
            try
            {
                //Mostrar Splash
                callBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "SHOWSPLASH", MssgGral = "Cargando Datos..." });
                // Month names are always taken from es-MX, whatever culture the machine uses, so
                // the period strings come out in Spanish.
                DateTimeFormatInfo dateInfo = new CultureInfo("es-MX", false).DateTimeFormat;

                List<string> Periodos = new List<string>();
                List<string> Ejercicios = new List<string>();

                //Fechas rango
                DateTime Initial = InitialDateEdit.DateTime, Final = FinalDateEdit.DateTime;

                // Steps keep the initial day of month, and a month is included only while the
                // stepped date is not after Final. For example, 2021-11-01 to 2022-02-01 gives
                // Noviembre, Diciembre, Enero, Febrero with years 2021, 2021, 2022, 2022. A Final
                // earlier than Initial yields two empty lists.
                for (DateTime i = Initial; i <= Final; i = i.AddMonths(1))
                {
                    // GetMonthName returns a lowercase name such as "noviembre", and ToTitleCase
                    // turns it into "Noviembre".
                    Periodos.Add(CultureInfo.CurrentCulture.TextInfo.ToTitleCase(dateInfo.GetMonthName(i.Month)));
                    Ejercicios.Add(i.ToString("yyyy"));
                }

                //Obtener datos
                List<CLS_TramiteDevolucionCompensacion_Info> Result = tramiteDevolucionCompensacion_BAL.
                    GetEntityObjectsByEjercicioPeriodoRangos(Ejercicios, Periodos);

                //Mostrar Formulario
                callBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "SHOWFORM", Obj = Result });
            }
            catch (Exception ex)
            {
                //Mostrar Error
                callBack.FireEvent(new CLS_BackgroundResponseInfo()
                {
                    StepCustom = "ERROR",
                    MssgGral = string.Format("LoadDataRangos: {0}", ex.Message)
                });
            }
            finally
            {
                callBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "FINISHED" });
            }
        }

        /// <summary>
        /// Starts the procedure sync with WaitForFinish false, so Start returns at once and the
        /// calling click handler releases bEnableEvents while the process keeps reporting through
        /// the events wired here.
        /// </summary>
        private void SyncTramites()
        {
            try
            {
                // The wait form is shown before the process exists, so it is already visible while
                // the process starts.
                SetMessageToSplash("Por favor espere...", "Sincronizando tramites");

                CLS_SATDeclaraciones SATProcess = new CLS_SATDeclaraciones()
                {
                    CurrentProcess = CLS_SATDeclaraciones.Process.Tramites,
                    TimeOut = 0,
                    WaitForFinish = false
                };

                // Each progress report replaces the wait form caption and description.
                SATProcess.OnProgressChanged += (s, e) =>
                {
                    SetMessageToSplash(e.Caption, e.Description);
                };

                // On error the splash closes first, so the message box is not hidden behind the
                // wait form.
                SATProcess.OnError += (s, e) =>
                {
                    CloseSplash();

                    MessageBox.Show("SyncTramites: " + SATProcess.ErrorMessage, "Información",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                };

                SATProcess.OnFinished += (s, e) =>
                {
                    CloseSplash();

                    // The success message appears only when ErrorMessage is empty, so an
                    // OnFinished that follows an error stays silent.
                    if (string.IsNullOrEmpty(SATProcess.ErrorMessage))
                    {
                        MessageBox.Show("Sincronización de tramites de devolución completada satisfactoriamente", "Información",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                };

                // Handlers are attached before Start so that no early event is missed.
                SATProcess.Start();
            }
            catch (Exception ex)
            {
                // Closes the wait form opened at the start, then rethrows with the method prefix;
                // the click handler shows the message.
                CloseSplash();

                throw new Exception($"SyncTramites: {ex.Message}");
            }
        }

        /// <summary>
        /// Same flow as SyncTramites, but for acuses de recibo, with no CurrentProcess selection.
        /// </summary>
        private void SyncAcusesRecibo()
        {
            try
            {
                SetMessageToSplash("Por favor espere...", "Sincronizando acuses de recibo");

                CLS_SATAcuseRecibo SATProcess = new CLS_SATAcuseRecibo()
                {
                    TimeOut = 0,
                    WaitForFinish = false
                };

                SATProcess.OnProgressChanged += (s, e) =>
                {
                    SetMessageToSplash(e.Caption, e.Description);
                };

                SATProcess.OnError += (s, e) =>
                {
                    CloseSplash();

                    MessageBox.Show("SyncAcusesRecibo: " + SATProcess.ErrorMessage, "Información",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                };

                SATProcess.OnFinished += (s, e) =>
                {
                    CloseSplash();

                    if (string.IsNullOrEmpty(SATProcess.ErrorMessage))
                    {
                        MessageBox.Show("Sincronización de acuses de recibo completada satisfactoriamente", "Información",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                };

                SATProcess.Start();
            }
            catch (Exception ex)
            {
                CloseSplash();

                throw new Exception($"SyncAcusesRecibo: {ex.Message}");
            }
        }

        /// <summary>
        /// Creates the wait-form manager on first use, shows the form only if it is not already
        /// visible, and then just updates the text, so repeated progress calls do not open new
        /// forms.
        /// </summary>
        private void SetMessageToSplash(string Caption, string Description)
        {
            if (splash == null)
            {
                splash = new DevExpress.XtraSplashScreen.SplashScreenManager(this, typeof(LORVAVEX.MINETRA.WinForms.WaitForm1), false, false);
            }

            if (!splash.IsSplashFormVisible)
            {
                splash.ShowWaitForm();
            }

            splash.SetWaitFormCaption(Caption);
            splash.SetWaitFormDescription(Description);
        }
        /// <summary>
        /// Closes, disposes and nulls the manager, so the next SetMessageToSplash builds a fresh
        /// one; a second call finds null and does nothing.
        /// </summary>
        private void CloseSplash()
        {
            if (splash != null)
            {
                if (splash.IsSplashFormVisible)
                {
                    splash.CloseWaitForm();
                }

                splash.Dispose();
                splash = null;
            }
        }


        public void LoadPropertiesDateEdit()
        {
            try
            {
                // Hides the range editors to match the single-year layout;
                // FilterRadioGroup_SelectedIndexChanged switches them back on for index 1.
                InitialLayoutControlItem.Visibility = LayoutVisibility.Never;
                FinalLayoutControlItem.Visibility = LayoutVisibility.Never;

                // Replaces the designer's "T" mask with the "Y" year-month pattern;
                // UseMaskAsDisplayFormat shows the value the same way.
                InitialDateEdit.Properties.Mask.EditMask = "Y";
                InitialDateEdit.Properties.Mask.UseMaskAsDisplayFormat = true;
                InitialDateEdit.Properties.ShowClear = false;
                InitialDateEdit.Properties.VistaCalendarViewStyle = DevExpress.XtraEditors.VistaCalendarViewStyle.YearView;
                // The year calendar view with its text box hidden means a month is chosen only
                // from the dropdown.
                InitialDateEdit.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;

                FinalDateEdit.Properties.Mask.EditMask = "Y";
                FinalDateEdit.Properties.Mask.UseMaskAsDisplayFormat = true;
                FinalDateEdit.Properties.ShowClear = false;
                FinalDateEdit.Properties.VistaCalendarViewStyle = DevExpress.XtraEditors.VistaCalendarViewStyle.YearView;
                FinalDateEdit.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            }
            catch (Exception ex)
            {
                throw new Exception($"LoadPropertiesDateEdit: {ex.Message}");
            }
        }
        #endregion Methods

        #region Events
        private void xBTP130010_Load(object sender, EventArgs e)
        {
            // A handler already running has set bEnableEvents false; returning here keeps a nested
            // event from starting a second load.
            if (!bEnableEvents)
            {
                return;
            }

            try
            {
                //Deshabilitar eventos
                bEnableEvents = false;
                Cursor = Cursors.WaitCursor;

                FormNameBarStaticItem.Caption = Name;
                SetProgramMessage(string.Empty);

                //Inicializar objetos
                tramiteDevolucionCompensacion_BAL = new CLS_TramiteDevolucionCompensacion_BAL();

                // The callback and the splash must exist before the first RunMethod, and the
                // GralCallBack subscription comes first so the loader's first SHOWSPLASH has a
                // listener.
                callBack = new CLS_BackgroundCallBack();
                loadingSplash = new CTRL_LoadingSplash(this, CTRL_LoadingSplash.eLoadingType.General);

                callBack.GralCallBack += CallBack_GralCallBack;
                // GetErrorIcon is a static event, so it keeps a reference to this form until
                // Dispose removes the handler.
                DevExpress.XtraEditors.DXErrorProvider.DXErrorProvider.GetErrorIcon += DXErrorProvider_GetErrorIcon;

                // The year list must be filled before the loader starts, because
                // LoadDataEspecifico reads the combo text.
                InitEjercicioItems();
                LoadPropertiesDateEdit();

                //Asyncronizar
                callBack.RunMethod(new Thread(() => { LoadDataEspecifico(); }));
            }
            catch (Exception ex)
            {
                MessageBox.Show("xBTP130010_Load: " + ex.Message, "Información",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                // Resets the guard right after the thread is launched; the loader's FINISHED step
                // sets it again when the load ends.
                bEnableEvents = true;
                Cursor = Cursors.Default;

                SetProgramMessage(string.Empty);
            }
        }

        /// <summary>
        /// Handles the steps the loaders send; any StepCustom value not listed here is ignored.
        /// </summary>
        private void CallBack_GralCallBack(object sender, CLS_BackgroundResponse e)
        {
            try
            {
                switch (e.Response.StepCustom)
                {
                    case "SHOWSPLASH"://Mostrar Splash
                        loadingSplash.Show();
                        loadingSplash.SetCaption(e.Response.MssgGral);
                        loadingSplash.SetDescription(e.Response.MssgDet);
                        break;
                    case "SHOWFORM"://Mostrar Datos
                        // Binding the returned list replaces all grid rows; BestFitColumns then
                        // sizes the columns, because the designer turns ColumnAutoWidth off.
                        TramitesGridControl.DataSource = e.Response.Obj;
                        TramitesGridControl.Refresh();
                        TramitesGridView.BestFitColumns();
                        break;
                    case "SETMESSAGE"://Posición de Scroll
                        // Focuses the row handle given in IntValue and shows StrValue in the
                        // program message bar.
                        TramitesGridView.FocusedRowHandle = e.Response.IntValue;
                        SetProgramMessage(e.Response.StrValue);
                        break;
                    case "SHOWMESSAGEBOX"://Mostrar MessageBox
                        MessageBox.Show(e.Response.MssgGral, "Información",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        break;
                    // Restores the guard and cursor and hides the splash before the message box;
                    // the FINISHED step that follows hides the splash again.
                    case "ERROR"://En caso de Exception
                        bEnableEvents = true;

                        loadingSplash.Hide();
                        Cursor = Cursors.Default;

                        MessageBox.Show(e.Response.MssgGral, "Error",
                             MessageBoxButtons.OK, MessageBoxIcon.Information);
                        break;
                    case "FINISHED"://Finalizar proceso
                        bEnableEvents = true;
                        Cursor = Cursors.Default;

                        loadingSplash.Hide();
                        break;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("CallBack_GralCallBack: {0}", ex.Message), "Información",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void BuscarButton_Click(object sender, EventArgs e)
        {
            if (!bEnableEvents)
            {
                return;
            }

            try
            {
                //Deshabilitar eventos
                bEnableEvents = false;
                Cursor = Cursors.WaitCursor;

                SetProgramMessage("Buscando Declaraciones...");

                // Index 0 requires a selected year; any other index loads by the date range.
                if (FilterRadioGroup.SelectedIndex == 0)
                {
                    if (string.IsNullOrEmpty(EjercicioComboBox.Text))
                    {
                        // The throw lands in this handler's own catch, so no thread starts and the
                        // user sees the message.
                        throw new Exception("Debe seleccionar un ejercicio fiscal.");
                    }

                    callBack.RunMethod(new Thread(() => { LoadDataEspecifico(); }));
                }
                else
                {
                    callBack.RunMethod(new Thread(() => { LoadDataRangos(); }));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("BuscarButton_Click: " + ex.Message, "Información",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                bEnableEvents = true;
                Cursor = Cursors.Default;

                SetProgramMessage(string.Empty);
            }
        }

        /// <summary>
        /// Because SyncTramites returns right after Start, this finally runs while the sync is
        /// still going, and the wait form alone shows its progress.
        /// </summary>
        private void SyncTramitesButton_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!bEnableEvents)
            {
                return;
            }

            try
            {
                //Deshabilitar eventos
                bEnableEvents = false;
                Cursor = Cursors.WaitCursor;

                SetProgramMessage("Sincronizando trámites...");
                SyncTramites();
            }
            catch (Exception ex)
            {
                MessageBox.Show("SyncTramitesButton_ItemClick: " + ex.Message, "Información",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                bEnableEvents = true;
                Cursor = Cursors.Default;

                SetProgramMessage(string.Empty);
            }
        }

        private void SyncAcusesReciboButton_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!bEnableEvents)
            {
                return;
            }

            try
            {
                //Deshabilitar eventos
                bEnableEvents = false;
                Cursor = Cursors.WaitCursor;

                SetProgramMessage("Sincronizando acuses de recibo...");
                SyncAcusesRecibo();
            }
            catch (Exception ex)
            {
                MessageBox.Show("SyncAcusesReciboButton_ItemClick: " + ex.Message, "Información",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                bEnableEvents = true;
                Cursor = Cursors.Default;

                SetProgramMessage(string.Empty);
            }
        }

        private void ExportarExcelButton_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!bEnableEvents)
            {
                return;
            }

            try
            {
                //Deshabilitar eventos
                bEnableEvents = false;
                Cursor = Cursors.WaitCursor;

                SetProgramMessage("Exportando datos a Excel...");
                // Exports whatever TramitesGridControl currently shows and opens the resulting
                // Excel file.
                CLS_Excel.ExportAndOpenExcelFile(TramitesGridControl);
            }
            catch (Exception ex)
            {
                MessageBox.Show("ExportarExcelButton_ItemClick: " + ex.Message, "Información",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                bEnableEvents = true;
                Cursor = Cursors.Default;

                SetProgramMessage(string.Empty);
            }
        }

        /// <summary>
        /// Changes only display text; the footer and group sums still use the underlying values, so
        /// hidden amounts still count toward totals.
        /// </summary>
        private void TramitesGridView_CustomColumnDisplayText(object sender, DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventArgs e)
        {
            try
            {
                // int.MinValue marks a call that is not tied to a data-source row, so the Ajuste
                // case could not look up its row.
                if (e.ListSourceRowIndex == int.MinValue)
                {
                    return;
                }

                switch (e.Column.FieldName)
                {
                    case "FechaPago":
                        // A missing date or DateTime.MinValue shows an empty cell instead of the
                        // minimum date.
                        if (!(e.Value is DateTime date) || date == DateTime.MinValue)
                        {
                            e.DisplayText = "";
                        }
                        break;
                    case "FechaDeclaracion":
                        if (!(e.Value is DateTime date1) || date1 == DateTime.MinValue)
                        {
                            e.DisplayText = "";
                        }
                        break;
                    case "MontoPagado":
                        // A zero or non-double amount shows blank instead of $0.00.
                        if (!(e.Value is Double val) || val == 0)
                        {
                            e.DisplayText = "";
                        }
                        break;
                    case "CicloPresentacion":
                        // -1 is treated as "no value" for this cycle and shows blank.
                        if (!(e.Value is int val1) || val1 == -1)
                        {
                            e.DisplayText = "";
                        }
                        break;
                    case "Ajuste":
                        // The event gives a data-source index, and GetRowCellValue needs a view
                        // row handle, so the index is converted first.
                        object estatus = TramitesGridView.GetRowCellValue(TramitesGridView.GetRowHandle(e.ListSourceRowIndex), "Estatus");
                        string Status = estatus == null ? null : estatus.ToString()?.ToUpper();

                        // The adjustment is shown only for status PAGADA, compared
                        // case-insensitively through ToUpper. For example, "Pagada" shows the
                        // value, while "EN PROCESO" or a null status shows blank.
                        if (Status != "PAGADA")
                        {
                            e.DisplayText = "";
                        }
                        break;
                }
            }
            catch
            {
                // Any failure leaves the grid's default text in place.
                return;
            }
        }

        /// <summary>
        /// Answers only ErrorType.User1, the type TramitesGridView_CustomDrawCell asks for, with
        /// image 0; other error types keep their default icons for every DXErrorProvider while this
        /// handler stays attached.
        /// </summary>
        private void DXErrorProvider_GetErrorIcon(DevExpress.XtraEditors.DXErrorProvider.GetErrorIconEventArgs e)
        {
            try
            {
                if (e.ErrorType == DevExpress.XtraEditors.DXErrorProvider.ErrorType.User1)
                {
                    e.ErrorIcon = imageCollection1.Images[0];
                }
            }
            catch
            {
                return;
            }
        }

        private void TramitesGridView_CustomDrawCell(object sender, DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventArgs e)
        {
            try
            {
                DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo viewInfo = (e.Cell as DevExpress.XtraGrid.Views.Grid.ViewInfo.GridCellInfo).ViewInfo;

                // CicloRecuperacion is AntiguedadgridColumn's field. If the row object is not a
                // CLS_TramiteDevolucionCompensacion_Info, the dereference throws and the catch
                // leaves the cell drawn normally.
                if (e.Column.FieldName == "CicloRecuperacion"
                    && (TramitesGridView.GetRow(e.RowHandle) as CLS_TramiteDevolucionCompensacion_Info).MontoPagado == 0)
                {
                    viewInfo.ShowErrorIcon = true;
                    viewInfo.FillBackground = true;
                    viewInfo.ErrorIcon = DevExpress.XtraEditors.DXErrorProvider.DXErrorProvider.GetErrorIconInternal(DevExpress.XtraEditors.DXErrorProvider.ErrorType.User1);
                    // Recalculates the cell layout after the icon is enabled, so the default
                    // drawing that follows makes room for it.
                    viewInfo.CalcViewInfo(e.Cache.Graphics);
                }
            }
            catch
            {
                return;
            }
        }
        #endregion Events

        private void ObservacionesBarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!bEnableEvents)
            {
                return;
            }

            try
            {
                bEnableEvents = false;
                Cursor = Cursors.WaitCursor;

                SetProgramMessage("Agregando nota...");

                // Null when no data row is focused, for example on a group row, and then no dialog
                // opens.
                CLS_TramiteDevolucionCompensacion_Info Info = TramitesGridView.GetFocusedRow() as CLS_TramiteDevolucionCompensacion_Info;

                if (Info != null)
                {
                    // The dialog is modal and edits the same row object; the grid is not reloaded
                    // afterwards.
                    using (NoteEditForm frm = new NoteEditForm())
                    {
                        frm.TramiteInfo = Info;
                        frm.ShowDialog();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("ObservacionesBarButtonItem_ItemClick: {0}", ex.Message), "Información",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                bEnableEvents = true;
                Cursor = Cursors.Default;

                SetProgramMessage(string.Empty);
            }
        }

        private void TramitesGridView_RowCellStyle(object sender, DevExpress.XtraGrid.Views.Grid.RowCellStyleEventArgs e)
        {
            try
            {
                // Group rows have negative handles, so only data rows are styled.
                if (e.RowHandle >= 0)
                {
                    DevExpress.XtraGrid.Views.Grid.GridView view = sender as DevExpress.XtraGrid.Views.Grid.GridView;

                    switch (e.Column.FieldName)
                    {
                        case "Acuse":
                            // Null Acuse or AcuseRecibo cells are painted gray;
                            // TramitesGridView_ShowingEditor blocks the download button on those
                            // same cells.
                            if (view.GetRowCellValue(e.RowHandle, "Acuse") == null)
                            {
                                e.Appearance.BackColor = ColorTranslator.FromHtml("#dddddd");
                            }
                            break;
                        case "AcuseRecibo":
                            if (view.GetRowCellValue(e.RowHandle, "AcuseRecibo") == null)
                            {
                                e.Appearance.BackColor = ColorTranslator.FromHtml("#dddddd");
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("DeclaracionesGridView_RowCellStyle: " + ex.Message, "Información",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void TramitesGridView_ShowingEditor(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                DevExpress.XtraGrid.Views.Grid.GridView view = sender as DevExpress.XtraGrid.Views.Grid.GridView;
                int focusedRowHandle = view.FocusedRowHandle;

                // Cancelling the editor on a null acuse cell keeps its download button from
                // appearing, so no download is attempted for a missing file.
                switch (view.FocusedColumn.FieldName)
                {
                    case "Acuse":
                        if (view.GetRowCellValue(focusedRowHandle, "Acuse") == null)
                        {
                            e.Cancel = true;
                        }
                        break;
                    case "AcuseRecibo":
                        if (view.GetRowCellValue(focusedRowHandle, "AcuseRecibo") == null)
                        {
                            e.Cancel = true;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("DeclaracionesGridView_RowCellStyle: " + ex.Message, "Información",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void DownloadAcuseButtonEdit_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            try
            {
                // Here the guard is checked inside try, so the finally below runs even when the
                // click is ignored.
                if (bEnableEvents)
                {
                    bEnableEvents = false;
                    Cursor = Cursors.WaitCursor;

                    SetProgramMessage("Descargando acuse");

                    CLS_TramiteDevolucionCompensacion_Info Info = TramitesGridView.GetFocusedRow() as CLS_TramiteDevolucionCompensacion_Info;

                    if (Info != null)
                    {
                        // Downloads and opens the file kind named "Acuse" for the row's Id.
                        tramiteDevolucionCompensacion_BAL.DownloadAndOpenFile(Info.Id, "Acuse");
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("DownloadPagoButton_ButtonClick: " + ex.Message, "Información",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                bEnableEvents = true;
                Cursor = Cursors.Default;

                SetProgramMessage(string.Empty);
            }
        }

        private void DownloadAcuseReciboButtonEdit_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            try
            {
                if (bEnableEvents)
                {
                    bEnableEvents = false;
                    Cursor = Cursors.WaitCursor;

                    SetProgramMessage("Descargando Acuse de Recibo");

                    CLS_TramiteDevolucionCompensacion_Info Info = TramitesGridView.GetFocusedRow() as CLS_TramiteDevolucionCompensacion_Info;

                    if (Info != null)
                    {
                        // Same as the Acuse download, but requests the "AcuseRecibo" file kind.
                        tramiteDevolucionCompensacion_BAL.DownloadAndOpenFile(Info.Id, "AcuseRecibo");
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("DownloadAcuseReciboButtonEdit_ButtonClick: " + ex.Message, "Información",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                bEnableEvents = true;
                Cursor = Cursors.Default;

                SetProgramMessage(string.Empty);
            }
        }

        private void FilterRadioGroup_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!bEnableEvents)
            {
                return;
            }

            try
            {
                bEnableEvents = false;
                Cursor = Cursors.WaitCursor;

                // Index 0 shows the year selector and hides both date editors; any other index
                // does the reverse.
                if ((sender as DevExpress.XtraEditors.RadioGroup).SelectedIndex == 0)
                {
                    InitialLayoutControlItem.Visibility = LayoutVisibility.Never;
                    FinalLayoutControlItem.Visibility = LayoutVisibility.Never;
                    EjercicioLayoutControlItem.Visibility = LayoutVisibility.Always;
                }
                else
                {
                    InitialLayoutControlItem.Visibility = LayoutVisibility.Always;
                    FinalLayoutControlItem.Visibility = LayoutVisibility.Always;
                    EjercicioLayoutControlItem.Visibility = LayoutVisibility.Never;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("FilterRadioGroup_SelectedIndexChanged: " + ex.Message, "Información",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                bEnableEvents = true;
                Cursor = Cursors.Default;

                SetProgramMessage(string.Empty);
            }
        }

        #region Designer
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removes the static GetErrorIcon subscription added in Load before the base
                // dispose runs.
                DevExpress.XtraEditors.DXErrorProvider.DXErrorProvider.GetErrorIcon -= DXErrorProvider_GetErrorIcon;
            }
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the grid is grouped and sorted by Estatus with per-group count and
        /// total summaries. The date editors get mask "T" here, which LoadPropertiesDateEdit later
        /// overwrites with "Y".
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(xBTP130010));
            DevExpress.Utils.SuperToolTip superToolTip1 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem1 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.ToolTipItem toolTipItem1 = new DevExpress.Utils.ToolTipItem();
            DevExpress.Utils.ToolTipSeparatorItem toolTipSeparatorItem1 = new DevExpress.Utils.ToolTipSeparatorItem();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem2 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.SuperToolTip superToolTip2 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem3 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.ToolTipItem toolTipItem2 = new DevExpress.Utils.ToolTipItem();
            DevExpress.Utils.ToolTipSeparatorItem toolTipSeparatorItem2 = new DevExpress.Utils.ToolTipSeparatorItem();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem4 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.SuperToolTip superToolTip3 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem5 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.ToolTipItem toolTipItem3 = new DevExpress.Utils.ToolTipItem();
            DevExpress.Utils.ToolTipSeparatorItem toolTipSeparatorItem3 = new DevExpress.Utils.ToolTipSeparatorItem();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem6 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.SuperToolTip superToolTip4 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem7 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.ToolTipItem toolTipItem4 = new DevExpress.Utils.ToolTipItem();
            DevExpress.Utils.ToolTipSeparatorItem toolTipSeparatorItem4 = new DevExpress.Utils.ToolTipSeparatorItem();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem8 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions1 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject3 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject4 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions2 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject5 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject6 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject7 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject8 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SuperToolTip superToolTip5 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem9 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.ToolTipItem toolTipItem5 = new DevExpress.Utils.ToolTipItem();
            DevExpress.Utils.ToolTipSeparatorItem toolTipSeparatorItem5 = new DevExpress.Utils.ToolTipSeparatorItem();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem10 = new DevExpress.Utils.ToolTipTitleItem();
            AntiguedadgridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            GeneralPage = new DevExpress.XtraBars.Ribbon.RibbonPage();
            ProcesosPageGroup = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            SyncTramitesButton = new DevExpress.XtraBars.BarButtonItem();
            SyncAcusesReciboButton = new DevExpress.XtraBars.BarButtonItem();
            ExportarExcelButton = new DevExpress.XtraBars.BarButtonItem();
            ObservacionesBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            SoloSaldoFavorBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            FilterRadioGroup = new DevExpress.XtraEditors.RadioGroup();
            TramitesGridControl = new DevExpress.XtraGrid.GridControl();
            TramitesGridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            IdColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            NumeroControlColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            TipoSolicitudColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            EstatusColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            TipoTramiteColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            ImpuestoColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            ConceptoColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            EjercicioColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            PeriodoColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            FechaPresentacionColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            MontoDevolverColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            FechaPagoColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            MontoPagadoColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            AjustesGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            FechaDeclaraciongridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            CicloPresentaciongridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            ObservacionesGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            AcuseColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            DownloadAcuseButtonEdit = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
            NoDeclaracionColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            AcuseReciboColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            DownloadAcuseReciboButtonEdit = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
            EjercicioComboBox = new DevExpress.XtraEditors.ComboBoxEdit();
            BuscarButton = new DevExpress.XtraEditors.SimpleButton();
            InitialDateEdit = new DevExpress.XtraEditors.DateEdit();
            FinalDateEdit = new DevExpress.XtraEditors.DateEdit();
            Root = new DevExpress.XtraLayout.LayoutControlGroup();
            layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            EjercicioLayoutControlItem = new DevExpress.XtraLayout.LayoutControlItem();
            emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
            InitialLayoutControlItem = new DevExpress.XtraLayout.LayoutControlItem();
            FinalLayoutControlItem = new DevExpress.XtraLayout.LayoutControlItem();
            SyncDeclaracionesButton = new DevExpress.XtraBars.BarButtonItem();
            imageCollection1 = new DevExpress.Utils.ImageCollection(components);
            ((System.ComponentModel.ISupportInitialize)RibbonControl).BeginInit();
            ((System.ComponentModel.ISupportInitialize)ClientPanel).BeginInit();
            ClientPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)GeneralSmallImageCollection).BeginInit();
            ((System.ComponentModel.ISupportInitialize)RepositoryItemProgressBar1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)layoutControl1).BeginInit();
            layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)FilterRadioGroup.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)TramitesGridControl).BeginInit();
            ((System.ComponentModel.ISupportInitialize)TramitesGridView).BeginInit();
            ((System.ComponentModel.ISupportInitialize)DownloadAcuseButtonEdit).BeginInit();
            ((System.ComponentModel.ISupportInitialize)DownloadAcuseReciboButtonEdit).BeginInit();
            ((System.ComponentModel.ISupportInitialize)EjercicioComboBox.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)InitialDateEdit.Properties.CalendarTimeProperties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)InitialDateEdit.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)FinalDateEdit.Properties.CalendarTimeProperties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)FinalDateEdit.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)Root).BeginInit();
            ((System.ComponentModel.ISupportInitialize)layoutControlItem1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)layoutControlGroup1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)EjercicioLayoutControlItem).BeginInit();
            ((System.ComponentModel.ISupportInitialize)emptySpaceItem1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)layoutControlItem3).BeginInit();
            ((System.ComponentModel.ISupportInitialize)layoutControlItem4).BeginInit();
            ((System.ComponentModel.ISupportInitialize)InitialLayoutControlItem).BeginInit();
            ((System.ComponentModel.ISupportInitialize)FinalLayoutControlItem).BeginInit();
            ((System.ComponentModel.ISupportInitialize)imageCollection1).BeginInit();
            SuspendLayout();
            // 
            // RibbonControl
            // 
            RibbonControl.ApplicationButtonImageOptions.Image = (System.Drawing.Image)resources.GetObject("RibbonControl.ApplicationButtonImageOptions.Image");
            RibbonControl.ExpandCollapseItem.Id = 0;
            RibbonControl.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
                SyncTramitesButton,
                ExportarExcelButton,
                ObservacionesBarButtonItem,
                SoloSaldoFavorBarButtonItem,
                SyncAcusesReciboButton});
            RibbonControl.MaxItemId = 16;
            RibbonControl.Pages.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPage[] {
                GeneralPage});
            RibbonControl.SearchEditItem.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Left;
            RibbonControl.SearchEditItem.EditWidth = 150;
            RibbonControl.SearchEditItem.Id = -5000;
            RibbonControl.SearchEditItem.ImageOptions.AllowGlyphSkinning = DevExpress.Utils.DefaultBoolean.True;
            RibbonControl.Size = new System.Drawing.Size(1049, 130);
            RibbonControl.Toolbar.ShowCustomizeItem = false;
            // 
            // ClientPanel
            // 
            ClientPanel.Controls.Add(layoutControl1);
            ClientPanel.Location = new System.Drawing.Point(0, 130);
            ClientPanel.Size = new System.Drawing.Size(1049, 436);
            // 
            // GeneralSmallImageCollection
            // 
            GeneralSmallImageCollection.ImageStream = (DevExpress.Utils.ImageCollectionStreamer)resources.GetObject("GeneralSmallImageCollection.ImageStream");
            GeneralSmallImageCollection.Images.SetKeyName(0, "exit_24_hot.png");
            GeneralSmallImageCollection.Images.SetKeyName(1, "user_32.png");
            GeneralSmallImageCollection.Images.SetKeyName(2, "win_32_hot.png");
            GeneralSmallImageCollection.Images.SetKeyName(3, "Help.png");
            GeneralSmallImageCollection.Images.SetKeyName(4, "1412975925_Revert.png");
            // 
            // AntiguedadgridColumn
            // 
            AntiguedadgridColumn.Caption = "Ciclo de recuperación (Días)";
            AntiguedadgridColumn.FieldName = "CicloRecuperacion";
            AntiguedadgridColumn.Name = "AntiguedadgridColumn";
            AntiguedadgridColumn.OptionsColumn.AllowEdit = false;
            AntiguedadgridColumn.OptionsColumn.ReadOnly = true;
            AntiguedadgridColumn.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
                new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Average, "CicloRecuperacion", "Promedio: {0:0} Días")});
            AntiguedadgridColumn.Visible = true;
            AntiguedadgridColumn.VisibleIndex = 12;
            AntiguedadgridColumn.Width = 119;
            // 
            // GeneralPage
            // 
            GeneralPage.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
                ProcesosPageGroup});
            GeneralPage.Name = "GeneralPage";
            GeneralPage.Text = "General";
            // 
            // ProcesosPageGroup
            // 
            ProcesosPageGroup.ItemLinks.Add(SyncTramitesButton);
            ProcesosPageGroup.ItemLinks.Add(SyncAcusesReciboButton);
            ProcesosPageGroup.ItemLinks.Add(ExportarExcelButton);
            ProcesosPageGroup.ItemLinks.Add(ObservacionesBarButtonItem);
            ProcesosPageGroup.Name = "ProcesosPageGroup";
            ProcesosPageGroup.Text = "Procesos";
            // 
            // SyncTramitesButton
            // 
            SyncTramitesButton.Caption = "Sincronizar trámites";
            SyncTramitesButton.Id = 9;
            SyncTramitesButton.ImageOptions.Image = (System.Drawing.Image)resources.GetObject("SyncTramitesButton.ImageOptions.Image");
            SyncTramitesButton.ImageOptions.LargeImage = (System.Drawing.Image)resources.GetObject("SyncTramitesButton.ImageOptions.LargeImage");
            SyncTramitesButton.Name = "SyncTramitesButton";
            toolTipTitleItem1.Text = "Sincronizar trámites";
            toolTipItem1.Text = "Permite sincronizar los trámites de devolución y compensación del buzón tributario del SAT.";
            toolTipTitleItem2.Text = "RalleNia";
            superToolTip1.Items.Add(toolTipTitleItem1);
            superToolTip1.Items.Add(toolTipItem1);
            superToolTip1.Items.Add(toolTipSeparatorItem1);
            superToolTip1.Items.Add(toolTipTitleItem2);
            SyncTramitesButton.SuperTip = superToolTip1;
            SyncTramitesButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(SyncTramitesButton_ItemClick);
            // 
            // SyncAcusesReciboButton
            // 
            SyncAcusesReciboButton.Caption = "Sincronizar acuses de recibo";
            SyncAcusesReciboButton.Id = 15;
            SyncAcusesReciboButton.ImageOptions.Image = (System.Drawing.Image)resources.GetObject("SyncAcusesReciboButton.ImageOptions.Image");
            SyncAcusesReciboButton.ImageOptions.LargeImage = (System.Drawing.Image)resources.GetObject("SyncAcusesReciboButton.ImageOptions.LargeImage");
            SyncAcusesReciboButton.Name = "SyncAcusesReciboButton";
            SyncAcusesReciboButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(SyncAcusesReciboButton_ItemClick);
            // 
            // ExportarExcelButton
            // 
            ExportarExcelButton.Caption = "Exportar a Excel";
            ExportarExcelButton.Id = 10;
            ExportarExcelButton.ImageOptions.Image = (System.Drawing.Image)resources.GetObject("ExportarExcelButton.ImageOptions.Image");
            ExportarExcelButton.ImageOptions.LargeImage = (System.Drawing.Image)resources.GetObject("ExportarExcelButton.ImageOptions.LargeImage");
            ExportarExcelButton.Name = "ExportarExcelButton";
            toolTipTitleItem3.Text = "Exportar a Excel";
            toolTipItem2.Text = "Permite exportar los datos de los trámites de devolución y compensaciones en formato Excel.";
            toolTipTitleItem4.Text = "RalleNia";
            superToolTip2.Items.Add(toolTipTitleItem3);
            superToolTip2.Items.Add(toolTipItem2);
            superToolTip2.Items.Add(toolTipSeparatorItem2);
            superToolTip2.Items.Add(toolTipTitleItem4);
            ExportarExcelButton.SuperTip = superToolTip2;
            ExportarExcelButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(ExportarExcelButton_ItemClick);
            // 
            // ObservacionesBarButtonItem
            // 
            ObservacionesBarButtonItem.Caption = "Nota";
            ObservacionesBarButtonItem.Id = 11;
            ObservacionesBarButtonItem.ImageOptions.Image = BuzonTributario.Properties.Resources.bofileattachment_32x32;
            ObservacionesBarButtonItem.Name = "ObservacionesBarButtonItem";
            ObservacionesBarButtonItem.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.All;
            toolTipTitleItem5.Text = "Nota de trámites de devolución y compensaciones";
            toolTipItem3.Text = "Permite establecer notas al trámite de devolución o compensación seleccionada.";
            toolTipTitleItem6.Text = "RalleNia";
            superToolTip3.Items.Add(toolTipTitleItem5);
            superToolTip3.Items.Add(toolTipItem3);
            superToolTip3.Items.Add(toolTipSeparatorItem3);
            superToolTip3.Items.Add(toolTipTitleItem6);
            ObservacionesBarButtonItem.SuperTip = superToolTip3;
            ObservacionesBarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(ObservacionesBarButtonItem_ItemClick);
            // 
            // SoloSaldoFavorBarButtonItem
            // 
            SoloSaldoFavorBarButtonItem.Id = 14;
            SoloSaldoFavorBarButtonItem.Name = "SoloSaldoFavorBarButtonItem";
            // 
            // layoutControl1
            // 
            layoutControl1.Controls.Add(FilterRadioGroup);
            layoutControl1.Controls.Add(TramitesGridControl);
            layoutControl1.Controls.Add(EjercicioComboBox);
            layoutControl1.Controls.Add(BuscarButton);
            layoutControl1.Controls.Add(InitialDateEdit);
            layoutControl1.Controls.Add(FinalDateEdit);
            layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            layoutControl1.Location = new System.Drawing.Point(0, 0);
            layoutControl1.Name = "layoutControl1";
            layoutControl1.Root = Root;
            layoutControl1.Size = new System.Drawing.Size(1049, 436);
            layoutControl1.TabIndex = 0;
            layoutControl1.Text = "layoutControl1";
            // 
            // FilterRadioGroup
            // 
            FilterRadioGroup.Location = new System.Drawing.Point(24, 42);
            FilterRadioGroup.MenuManager = RibbonControl;
            FilterRadioGroup.Name = "FilterRadioGroup";
            FilterRadioGroup.Properties.Items.AddRange(new DevExpress.XtraEditors.Controls.RadioGroupItem[] {
                new DevExpress.XtraEditors.Controls.RadioGroupItem(null, "Específico"),
                new DevExpress.XtraEditors.Controls.RadioGroupItem(null, "Rangos")});
            FilterRadioGroup.Size = new System.Drawing.Size(284, 25);
            FilterRadioGroup.StyleController = layoutControl1;
            toolTipTitleItem7.Text = "Filtros";
            toolTipItem4.Text = "Seleccione el tipo de filtro para obtener los resultados que desee.";
            toolTipTitleItem8.Text = "RalleNia";
            superToolTip4.Items.Add(toolTipTitleItem7);
            superToolTip4.Items.Add(toolTipItem4);
            superToolTip4.Items.Add(toolTipSeparatorItem4);
            superToolTip4.Items.Add(toolTipTitleItem8);
            FilterRadioGroup.SuperTip = superToolTip4;
            FilterRadioGroup.TabIndex = 7;
            FilterRadioGroup.SelectedIndexChanged += new System.EventHandler(FilterRadioGroup_SelectedIndexChanged);
            // 
            // TramitesGridControl
            // 
            TramitesGridControl.Location = new System.Drawing.Point(12, 83);
            TramitesGridControl.MainView = TramitesGridView;
            TramitesGridControl.MenuManager = RibbonControl;
            TramitesGridControl.Name = "TramitesGridControl";
            TramitesGridControl.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
                DownloadAcuseButtonEdit,
                DownloadAcuseReciboButtonEdit});
            TramitesGridControl.Size = new System.Drawing.Size(1025, 341);
            TramitesGridControl.TabIndex = 4;
            TramitesGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
                TramitesGridView});
            // 
            // TramitesGridView
            // 
            TramitesGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
                IdColumn,
                NumeroControlColumn,
                TipoSolicitudColumn,
                EstatusColumn,
                TipoTramiteColumn,
                ImpuestoColumn,
                ConceptoColumn,
                EjercicioColumn,
                PeriodoColumn,
                FechaPresentacionColumn,
                MontoDevolverColumn,
                FechaPagoColumn,
                MontoPagadoColumn,
                AjustesGridColumn,
                AntiguedadgridColumn,
                FechaDeclaraciongridColumn,
                CicloPresentaciongridColumn,
                ObservacionesGridColumn,
                AcuseColumn,
                NoDeclaracionColumn,
                AcuseReciboColumn});
            TramitesGridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFullFocus;
            TramitesGridView.GridControl = TramitesGridControl;
            TramitesGridView.GroupCount = 1;
            TramitesGridView.GroupSummary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
                new DevExpress.XtraGrid.GridGroupSummaryItem(DevExpress.Data.SummaryItemType.Count, "Estatus", null, "[Tramites: {0}]"),
                new DevExpress.XtraGrid.GridGroupSummaryItem(DevExpress.Data.SummaryItemType.Sum, "MontoDevolver", null, "[Total: {0:c2}]")});
            TramitesGridView.Name = "TramitesGridView";
            TramitesGridView.OptionsBehavior.AutoExpandAllGroups = true;
            TramitesGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            TramitesGridView.OptionsView.ColumnAutoWidth = false;
            TramitesGridView.OptionsView.ShowFooter = true;
            TramitesGridView.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
                new DevExpress.XtraGrid.Columns.GridColumnSortInfo(EstatusColumn, DevExpress.Data.ColumnSortOrder.Ascending)});
            TramitesGridView.CustomDrawCell += new DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventHandler(TramitesGridView_CustomDrawCell);
            TramitesGridView.RowCellStyle += new DevExpress.XtraGrid.Views.Grid.RowCellStyleEventHandler(TramitesGridView_RowCellStyle);
            TramitesGridView.ShowingEditor += new System.ComponentModel.CancelEventHandler(TramitesGridView_ShowingEditor);
            TramitesGridView.CustomColumnDisplayText += new DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventHandler(TramitesGridView_CustomColumnDisplayText);
            // 
            // IdColumn
            // 
            IdColumn.Caption = "Folio";
            IdColumn.FieldName = "Id";
            IdColumn.Name = "IdColumn";
            IdColumn.OptionsColumn.AllowEdit = false;
            IdColumn.OptionsColumn.ReadOnly = true;
            IdColumn.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
                new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Count, "Id", "{0}")});
            IdColumn.Visible = true;
            IdColumn.VisibleIndex = 0;
            IdColumn.Width = 85;
            // 
            // NumeroControlColumn
            // 
            NumeroControlColumn.Caption = "Numero de control";
            NumeroControlColumn.FieldName = "NumeroControl";
            NumeroControlColumn.Name = "NumeroControlColumn";
            NumeroControlColumn.OptionsColumn.AllowEdit = false;
            NumeroControlColumn.OptionsColumn.ReadOnly = true;
            NumeroControlColumn.Visible = true;
            NumeroControlColumn.VisibleIndex = 1;
            NumeroControlColumn.Width = 98;
            // 
            // TipoSolicitudColumn
            // 
            TipoSolicitudColumn.Caption = "Tipo de solicitud";
            TipoSolicitudColumn.FieldName = "TipoSolicitud";
            TipoSolicitudColumn.Name = "TipoSolicitudColumn";
            TipoSolicitudColumn.OptionsColumn.AllowEdit = false;
            TipoSolicitudColumn.OptionsColumn.ReadOnly = true;
            TipoSolicitudColumn.Visible = true;
            TipoSolicitudColumn.VisibleIndex = 2;
            TipoSolicitudColumn.Width = 85;
            // 
            // EstatusColumn
            // 
            EstatusColumn.Caption = "Estatus";
            EstatusColumn.FieldName = "Estatus";
            EstatusColumn.Name = "EstatusColumn";
            EstatusColumn.OptionsColumn.AllowEdit = false;
            EstatusColumn.OptionsColumn.ReadOnly = true;
            EstatusColumn.Visible = true;
            EstatusColumn.VisibleIndex = 1;
            // 
            // TipoTramiteColumn
            // 
            TipoTramiteColumn.Caption = "Tipo de trámite";
            TipoTramiteColumn.FieldName = "TipoTramite";
            TipoTramiteColumn.Name = "TipoTramiteColumn";
            TipoTramiteColumn.OptionsColumn.AllowEdit = false;
            TipoTramiteColumn.OptionsColumn.ReadOnly = true;
            TipoTramiteColumn.Visible = true;
            TipoTramiteColumn.VisibleIndex = 3;
            TipoTramiteColumn.Width = 102;
            // 
            // ImpuestoColumn
            // 
            ImpuestoColumn.Caption = "Impuesto";
            ImpuestoColumn.FieldName = "Impuesto";
            ImpuestoColumn.Name = "ImpuestoColumn";
            ImpuestoColumn.OptionsColumn.AllowEdit = false;
            ImpuestoColumn.OptionsColumn.ReadOnly = true;
            ImpuestoColumn.Visible = true;
            ImpuestoColumn.VisibleIndex = 4;
            ImpuestoColumn.Width = 105;
            // 
            // ConceptoColumn
            // 
            ConceptoColumn.Caption = "Concepto";
            ConceptoColumn.FieldName = "Concepto";
            ConceptoColumn.Name = "ConceptoColumn";
            ConceptoColumn.OptionsColumn.AllowEdit = false;
            ConceptoColumn.OptionsColumn.ReadOnly = true;
            ConceptoColumn.Visible = true;
            ConceptoColumn.VisibleIndex = 5;
            ConceptoColumn.Width = 107;
            // 
            // EjercicioColumn
            // 
            EjercicioColumn.Caption = "Ejercicio";
            EjercicioColumn.FieldName = "Ejercicio";
            EjercicioColumn.Name = "EjercicioColumn";
            EjercicioColumn.OptionsColumn.AllowEdit = false;
            EjercicioColumn.OptionsColumn.ReadOnly = true;
            EjercicioColumn.Visible = true;
            EjercicioColumn.VisibleIndex = 6;
            // 
            // PeriodoColumn
            // 
            PeriodoColumn.Caption = "Periodo";
            PeriodoColumn.FieldName = "Periodo";
            PeriodoColumn.Name = "PeriodoColumn";
            PeriodoColumn.OptionsColumn.AllowEdit = false;
            PeriodoColumn.OptionsColumn.ReadOnly = true;
            PeriodoColumn.Visible = true;
            PeriodoColumn.VisibleIndex = 7;
            // 
            // FechaPresentacionColumn
            // 
            FechaPresentacionColumn.Caption = "Presentación del tramite de devolución";
            FechaPresentacionColumn.DisplayFormat.FormatString = "dd/MM/yyyy HH:mm:ss";
            FechaPresentacionColumn.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            FechaPresentacionColumn.FieldName = "FechaPresentacion";
            FechaPresentacionColumn.Name = "FechaPresentacionColumn";
            FechaPresentacionColumn.OptionsColumn.AllowEdit = false;
            FechaPresentacionColumn.OptionsColumn.ReadOnly = true;
            FechaPresentacionColumn.Visible = true;
            FechaPresentacionColumn.VisibleIndex = 9;
            FechaPresentacionColumn.Width = 138;
            // 
            // MontoDevolverColumn
            // 
            MontoDevolverColumn.Caption = "Monto a devolver";
            MontoDevolverColumn.DisplayFormat.FormatString = "c2";
            MontoDevolverColumn.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            MontoDevolverColumn.FieldName = "MontoDevolver";
            MontoDevolverColumn.Name = "MontoDevolverColumn";
            MontoDevolverColumn.OptionsColumn.AllowEdit = false;
            MontoDevolverColumn.OptionsColumn.ReadOnly = true;
            MontoDevolverColumn.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
                new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "MontoDevolver", "Total: {0:c2}")});
            MontoDevolverColumn.Visible = true;
            MontoDevolverColumn.VisibleIndex = 13;
            MontoDevolverColumn.Width = 114;
            // 
            // FechaPagoColumn
            // 
            FechaPagoColumn.Caption = "Fecha de pago";
            FechaPagoColumn.DisplayFormat.FormatString = "dd/MM/yyyy";
            FechaPagoColumn.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            FechaPagoColumn.FieldName = "FechaPago";
            FechaPagoColumn.Name = "FechaPagoColumn";
            FechaPagoColumn.OptionsColumn.AllowEdit = false;
            FechaPagoColumn.OptionsColumn.ReadOnly = true;
            FechaPagoColumn.Visible = true;
            FechaPagoColumn.VisibleIndex = 11;
            FechaPagoColumn.Width = 86;
            // 
            // MontoPagadoColumn
            // 
            MontoPagadoColumn.Caption = "Monto pagado";
            MontoPagadoColumn.DisplayFormat.FormatString = "c2";
            MontoPagadoColumn.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            MontoPagadoColumn.FieldName = "MontoPagado";
            MontoPagadoColumn.Name = "MontoPagadoColumn";
            MontoPagadoColumn.OptionsColumn.AllowEdit = false;
            MontoPagadoColumn.OptionsColumn.ReadOnly = true;
            MontoPagadoColumn.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
                new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "MontoPagado", "Total: {0:c2}")});
            MontoPagadoColumn.Visible = true;
            MontoPagadoColumn.VisibleIndex = 15;
            MontoPagadoColumn.Width = 113;
            // 
            // AjustesGridColumn
            // 
            AjustesGridColumn.Caption = "Ajuste";
            AjustesGridColumn.DisplayFormat.FormatString = "c2";
            AjustesGridColumn.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            AjustesGridColumn.FieldName = "Ajuste";
            AjustesGridColumn.Name = "AjustesGridColumn";
            AjustesGridColumn.OptionsColumn.AllowEdit = false;
            AjustesGridColumn.OptionsColumn.ReadOnly = true;
            AjustesGridColumn.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
                new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "Ajuste", "Total: {0:c2}")});
            AjustesGridColumn.Visible = true;
            AjustesGridColumn.VisibleIndex = 14;
            // 
            // FechaDeclaraciongridColumn
            // 
            FechaDeclaraciongridColumn.Caption = "Presentación Declaración";
            FechaDeclaraciongridColumn.DisplayFormat.FormatString = "dd/MM/yyyy";
            FechaDeclaraciongridColumn.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            FechaDeclaraciongridColumn.FieldName = "FechaDeclaracion";
            FechaDeclaraciongridColumn.Name = "FechaDeclaraciongridColumn";
            FechaDeclaraciongridColumn.OptionsColumn.AllowEdit = false;
            FechaDeclaraciongridColumn.OptionsColumn.ReadOnly = true;
            FechaDeclaraciongridColumn.Visible = true;
            FechaDeclaraciongridColumn.VisibleIndex = 8;
            FechaDeclaraciongridColumn.Width = 138;
            // 
            // CicloPresentaciongridColumn
            // 
            CicloPresentaciongridColumn.Caption = "Ciclo Presentación (Días)";
            CicloPresentaciongridColumn.FieldName = "CicloPresentacion";
            CicloPresentaciongridColumn.Name = "CicloPresentaciongridColumn";
            CicloPresentaciongridColumn.OptionsColumn.AllowEdit = false;
            CicloPresentaciongridColumn.OptionsColumn.ReadOnly = true;
            CicloPresentaciongridColumn.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
                new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Average, "CicloPresentacion", "Promedio: {0:0} Días")});
            CicloPresentaciongridColumn.Visible = true;
            CicloPresentaciongridColumn.VisibleIndex = 10;
            CicloPresentaciongridColumn.Width = 108;
            // 
            // ObservacionesGridColumn
            // 
            ObservacionesGridColumn.Caption = "Nota";
            ObservacionesGridColumn.FieldName = "Observaciones";
            ObservacionesGridColumn.Name = "ObservacionesGridColumn";
            ObservacionesGridColumn.OptionsColumn.AllowEdit = false;
            ObservacionesGridColumn.OptionsColumn.ReadOnly = true;
            ObservacionesGridColumn.Visible = true;
            ObservacionesGridColumn.VisibleIndex = 19;
            // 
            // AcuseColumn
            // 
            AcuseColumn.Caption = "Resolución del trámite";
            AcuseColumn.ColumnEdit = DownloadAcuseButtonEdit;
            AcuseColumn.FieldName = "Acuse";
            AcuseColumn.Name = "AcuseColumn";
            AcuseColumn.Visible = true;
            AcuseColumn.VisibleIndex = 18;
            AcuseColumn.Width = 73;
            // 
            // DownloadAcuseButtonEdit
            // 
            DownloadAcuseButtonEdit.AutoHeight = false;
            editorButtonImageOptions1.Image = (System.Drawing.Image)resources.GetObject("editorButtonImageOptions1.Image");
            DownloadAcuseButtonEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "", -1, true, true, false, editorButtonImageOptions1, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, serializableAppearanceObject2, serializableAppearanceObject3, serializableAppearanceObject4, "", null, null, DevExpress.Utils.ToolTipAnchor.Default)});
            DownloadAcuseButtonEdit.Name = "DownloadAcuseButtonEdit";
            DownloadAcuseButtonEdit.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            DownloadAcuseButtonEdit.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(DownloadAcuseButtonEdit_ButtonClick);
            // 
            // NoDeclaracionColumn
            // 
            NoDeclaracionColumn.Caption = "No. Declaración";
            NoDeclaracionColumn.FieldName = "NoDeclaracion";
            NoDeclaracionColumn.MinWidth = 25;
            NoDeclaracionColumn.Name = "NoDeclaracionColumn";
            NoDeclaracionColumn.OptionsColumn.AllowEdit = false;
            NoDeclaracionColumn.OptionsColumn.ReadOnly = true;
            NoDeclaracionColumn.Visible = true;
            NoDeclaracionColumn.VisibleIndex = 16;
            NoDeclaracionColumn.Width = 94;
            // 
            // AcuseReciboColumn
            // 
            AcuseReciboColumn.Caption = "Acuse de Recibo";
            AcuseReciboColumn.ColumnEdit = DownloadAcuseReciboButtonEdit;
            AcuseReciboColumn.FieldName = "AcuseRecibo";
            AcuseReciboColumn.MinWidth = 25;
            AcuseReciboColumn.Name = "AcuseReciboColumn";
            AcuseReciboColumn.Visible = true;
            AcuseReciboColumn.VisibleIndex = 17;
            AcuseReciboColumn.Width = 94;
            // 
            // DownloadAcuseReciboButtonEdit
            // 
            DownloadAcuseReciboButtonEdit.AutoHeight = false;
            editorButtonImageOptions2.Image = (System.Drawing.Image)resources.GetObject("editorButtonImageOptions2.Image");
            DownloadAcuseReciboButtonEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "", -1, true, true, false, editorButtonImageOptions2, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject5, serializableAppearanceObject6, serializableAppearanceObject7, serializableAppearanceObject8, "", null, null, DevExpress.Utils.ToolTipAnchor.Default)});
            DownloadAcuseReciboButtonEdit.Name = "DownloadAcuseReciboButtonEdit";
            DownloadAcuseReciboButtonEdit.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            DownloadAcuseReciboButtonEdit.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(DownloadAcuseReciboButtonEdit_ButtonClick);
            // 
            // EjercicioComboBox
            // 
            EjercicioComboBox.Location = new System.Drawing.Point(367, 42);
            EjercicioComboBox.MenuManager = RibbonControl;
            EjercicioComboBox.Name = "EjercicioComboBox";
            EjercicioComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            EjercicioComboBox.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            EjercicioComboBox.Size = new System.Drawing.Size(102, 20);
            EjercicioComboBox.StyleController = layoutControl1;
            EjercicioComboBox.TabIndex = 5;
            // 
            // BuscarButton
            // 
            BuscarButton.Location = new System.Drawing.Point(769, 42);
            BuscarButton.Name = "BuscarButton";
            BuscarButton.Size = new System.Drawing.Size(78, 22);
            BuscarButton.StyleController = layoutControl1;
            BuscarButton.TabIndex = 6;
            BuscarButton.Text = "Buscar";
            BuscarButton.Click += new System.EventHandler(BuscarButton_Click);
            // 
            // InitialDateEdit
            // 
            InitialDateEdit.EditValue = new System.DateTime(2021, 6, 10, 0, 0, 0, 0);
            InitialDateEdit.Location = new System.Drawing.Point(499, 42);
            InitialDateEdit.MenuManager = RibbonControl;
            InitialDateEdit.Name = "InitialDateEdit";
            InitialDateEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            InitialDateEdit.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            InitialDateEdit.Properties.DisplayFormat.FormatString = "";
            InitialDateEdit.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            InitialDateEdit.Properties.EditFormat.FormatString = "";
            InitialDateEdit.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            InitialDateEdit.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
            InitialDateEdit.Properties.Mask.EditMask = "T";
            InitialDateEdit.Size = new System.Drawing.Size(123, 20);
            InitialDateEdit.StyleController = layoutControl1;
            InitialDateEdit.TabIndex = 9;
            // 
            // FinalDateEdit
            // 
            FinalDateEdit.EditValue = new System.DateTime(2021, 6, 10, 0, 0, 0, 0);
            FinalDateEdit.Location = new System.Drawing.Point(644, 42);
            FinalDateEdit.MenuManager = RibbonControl;
            FinalDateEdit.Name = "FinalDateEdit";
            FinalDateEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            FinalDateEdit.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            FinalDateEdit.Properties.DisplayFormat.FormatString = "";
            FinalDateEdit.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            FinalDateEdit.Properties.EditFormat.FormatString = "";
            FinalDateEdit.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            FinalDateEdit.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
            FinalDateEdit.Properties.Mask.EditMask = "T";
            FinalDateEdit.Size = new System.Drawing.Size(121, 20);
            FinalDateEdit.StyleController = layoutControl1;
            FinalDateEdit.TabIndex = 10;
            // 
            // Root
            // 
            Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            Root.GroupBordersVisible = false;
            Root.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
                layoutControlItem1,
                layoutControlGroup1});
            Root.Name = "Root";
            Root.Size = new System.Drawing.Size(1049, 436);
            Root.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            layoutControlItem1.Control = TramitesGridControl;
            layoutControlItem1.Location = new System.Drawing.Point(0, 71);
            layoutControlItem1.Name = "layoutControlItem1";
            layoutControlItem1.Size = new System.Drawing.Size(1029, 345);
            layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem1.TextVisible = false;
            // 
            // layoutControlGroup1
            // 
            layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
                EjercicioLayoutControlItem,
                emptySpaceItem1,
                layoutControlItem3,
                layoutControlItem4,
                InitialLayoutControlItem,
                FinalLayoutControlItem});
            layoutControlGroup1.Location = new System.Drawing.Point(0, 0);
            layoutControlGroup1.Name = "layoutControlGroup1";
            layoutControlGroup1.Size = new System.Drawing.Size(1029, 71);
            layoutControlGroup1.Text = "Filtros";
            // 
            // EjercicioLayoutControlItem
            // 
            EjercicioLayoutControlItem.AppearanceItemCaption.FontStyleDelta = System.Drawing.FontStyle.Bold;
            EjercicioLayoutControlItem.AppearanceItemCaption.Options.UseFont = true;
            EjercicioLayoutControlItem.Control = EjercicioComboBox;
            EjercicioLayoutControlItem.Location = new System.Drawing.Point(288, 0);
            EjercicioLayoutControlItem.Name = "EjercicioLayoutControlItem";
            EjercicioLayoutControlItem.Size = new System.Drawing.Size(161, 29);
            EjercicioLayoutControlItem.Text = "Ejercicio:";
            EjercicioLayoutControlItem.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.AutoSize;
            EjercicioLayoutControlItem.TextSize = new System.Drawing.Size(50, 13);
            EjercicioLayoutControlItem.TextToControlDistance = 5;
            // 
            // emptySpaceItem1
            // 
            emptySpaceItem1.AllowHotTrack = false;
            emptySpaceItem1.Location = new System.Drawing.Point(827, 0);
            emptySpaceItem1.Name = "emptySpaceItem1";
            emptySpaceItem1.Size = new System.Drawing.Size(178, 29);
            emptySpaceItem1.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.AutoSize;
            emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlItem3
            // 
            layoutControlItem3.Control = BuscarButton;
            layoutControlItem3.Location = new System.Drawing.Point(745, 0);
            layoutControlItem3.Name = "layoutControlItem3";
            layoutControlItem3.Size = new System.Drawing.Size(82, 29);
            layoutControlItem3.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.AutoSize;
            layoutControlItem3.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem3.TextToControlDistance = 0;
            layoutControlItem3.TextVisible = false;
            // 
            // layoutControlItem4
            // 
            layoutControlItem4.Control = FilterRadioGroup;
            layoutControlItem4.Location = new System.Drawing.Point(0, 0);
            layoutControlItem4.Name = "layoutControlItem4";
            layoutControlItem4.Size = new System.Drawing.Size(288, 29);
            layoutControlItem4.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem4.TextVisible = false;
            // 
            // InitialLayoutControlItem
            // 
            InitialLayoutControlItem.AppearanceItemCaption.FontStyleDelta = System.Drawing.FontStyle.Bold;
            InitialLayoutControlItem.AppearanceItemCaption.Options.UseFont = true;
            InitialLayoutControlItem.Control = InitialDateEdit;
            InitialLayoutControlItem.Location = new System.Drawing.Point(449, 0);
            InitialLayoutControlItem.Name = "InitialLayoutControlItem";
            InitialLayoutControlItem.Size = new System.Drawing.Size(153, 29);
            InitialLayoutControlItem.Text = "De: ";
            InitialLayoutControlItem.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.AutoSize;
            InitialLayoutControlItem.TextSize = new System.Drawing.Size(21, 13);
            InitialLayoutControlItem.TextToControlDistance = 5;
            // 
            // FinalLayoutControlItem
            // 
            FinalLayoutControlItem.AppearanceItemCaption.FontStyleDelta = System.Drawing.FontStyle.Bold;
            FinalLayoutControlItem.AppearanceItemCaption.Options.UseFont = true;
            FinalLayoutControlItem.Control = FinalDateEdit;
            FinalLayoutControlItem.Location = new System.Drawing.Point(602, 0);
            FinalLayoutControlItem.Name = "FinalLayoutControlItem";
            FinalLayoutControlItem.Size = new System.Drawing.Size(143, 29);
            FinalLayoutControlItem.Text = "a: ";
            FinalLayoutControlItem.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.AutoSize;
            FinalLayoutControlItem.TextSize = new System.Drawing.Size(13, 13);
            FinalLayoutControlItem.TextToControlDistance = 5;
            // 
            // SyncDeclaracionesButton
            // 
            SyncDeclaracionesButton.Caption = "Sincronizar declaraciones";
            SyncDeclaracionesButton.Id = 10;
            SyncDeclaracionesButton.ImageOptions.Image = (System.Drawing.Image)resources.GetObject("SyncDeclaracionesButton.ImageOptions.Image");
            SyncDeclaracionesButton.ImageOptions.LargeImage = (System.Drawing.Image)resources.GetObject("SyncDeclaracionesButton.ImageOptions.LargeImage");
            SyncDeclaracionesButton.Name = "SyncDeclaracionesButton";
            toolTipTitleItem9.Text = "Sincronizar declaraciones";
            toolTipItem5.Text = "Permite obtener las declaraciones del buzón tributario.";
            toolTipTitleItem10.Text = "RalleNia";
            superToolTip5.Items.Add(toolTipTitleItem9);
            superToolTip5.Items.Add(toolTipItem5);
            superToolTip5.Items.Add(toolTipSeparatorItem5);
            superToolTip5.Items.Add(toolTipTitleItem10);
            SyncDeclaracionesButton.SuperTip = superToolTip5;
            // 
            // imageCollection1
            // 
            imageCollection1.ImageStream = (DevExpress.Utils.ImageCollectionStreamer)resources.GetObject("imageCollection1.ImageStream");
            imageCollection1.Images.SetKeyName(0, "moveup_16x16.png");
            // 
            // xBTP130010
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(1049, 599);
            IconOptions.Icon = (System.Drawing.Icon)resources.GetObject("xBTP130010.IconOptions.Icon");
            KeyPreview = true;
            Name = "xBTP130010";
            ProgramadorAutor = "Carlos Ramírez";
            Text = "Trámites de devolución y compensaciones";
            Load += new System.EventHandler(xBTP130010_Load);
            ((System.ComponentModel.ISupportInitialize)RibbonControl).EndInit();
            ((System.ComponentModel.ISupportInitialize)ClientPanel).EndInit();
            ClientPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)GeneralSmallImageCollection).EndInit();
            ((System.ComponentModel.ISupportInitialize)RepositoryItemProgressBar1).EndInit();
            ((System.ComponentModel.ISupportInitialize)layoutControl1).EndInit();
            layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)FilterRadioGroup.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)TramitesGridControl).EndInit();
            ((System.ComponentModel.ISupportInitialize)TramitesGridView).EndInit();
            ((System.ComponentModel.ISupportInitialize)DownloadAcuseButtonEdit).EndInit();
            ((System.ComponentModel.ISupportInitialize)DownloadAcuseReciboButtonEdit).EndInit();
            ((System.ComponentModel.ISupportInitialize)EjercicioComboBox.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)InitialDateEdit.Properties.CalendarTimeProperties).EndInit();
            ((System.ComponentModel.ISupportInitialize)InitialDateEdit.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)FinalDateEdit.Properties.CalendarTimeProperties).EndInit();
            ((System.ComponentModel.ISupportInitialize)FinalDateEdit.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)Root).EndInit();
            ((System.ComponentModel.ISupportInitialize)layoutControlItem1).EndInit();
            ((System.ComponentModel.ISupportInitialize)layoutControlGroup1).EndInit();
            ((System.ComponentModel.ISupportInitialize)EjercicioLayoutControlItem).EndInit();
            ((System.ComponentModel.ISupportInitialize)emptySpaceItem1).EndInit();
            ((System.ComponentModel.ISupportInitialize)layoutControlItem3).EndInit();
            ((System.ComponentModel.ISupportInitialize)layoutControlItem4).EndInit();
            ((System.ComponentModel.ISupportInitialize)InitialLayoutControlItem).EndInit();
            ((System.ComponentModel.ISupportInitialize)FinalLayoutControlItem).EndInit();
            ((System.ComponentModel.ISupportInitialize)imageCollection1).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion Designer
    }
}
