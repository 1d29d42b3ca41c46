/*
 * Shows tax-mailbox notifications in a ribbon form grid, filtered either by priority or by a
 * retrieval-date range. The user can sync new notifications, change a row's priority, open its
 * attached documents and validate it in an embedded browser. Grid loads run on a thread started
 * through callBack. That thread reports step strings ("SHOWSPLASH", "SHOWFORM", "ERROR",
 * "FINISHED"), which CallBack_GralCallBack turns into UI changes. Before syncing, the form stores
 * the highest stored Id so RowStyle can highlight rows above it. Load must run first because it
 * creates callBack, notificacionBAL and the priority input box, and most handlers share
 * bEnableEvents as a guard against re-entry.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Collections.Generic;
using LORVAVEX.MINETRA.Classes;
using LORVAVEX.MINETRA.WinForms;
using LORVAVEX.EVRERA.BackgroundTask;
using LORVAVEX.EVRERA.Controls;
using BuzonTributarioCore.EntityObjects;
using BuzonTributarioCore.BusinessLayer;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraSplashScreen;
using BuzonTributarioCore.Classes;


namespace BuzonTributario
{
    /// <summary>
    /// Notifications form; the designer section at the bottom builds and wires the controls, and
    /// the Eventos region holds the logic.
    /// </summary>
    public class xBTP110010 : eBookGeneralRibbonForm
    {
        #region Variables
        /// <summary>
        /// Overlay shown and hidden through the background step messages during grid loads; it is
        /// separate from the sync wait form kept in splash.
        /// </summary>
        private CTRL_LoadingSplash loadingSplash;
        /// <summary>
        /// Starts LoadFilteredData threads and raises GralCallBack for each step message; it is
        /// created in Load, so using it before Load throws.
        /// </summary>
        private CLS_BackgroundCallBack callBack;
        /// <summary>
        /// Built once by LoadInputBox and reused for every priority change; only DefaultResponse is
        /// rewritten per use.
        /// </summary>
        private XtraInputBoxArgs inputBoxArgs;
        /// <summary>
        /// Lists the Priority enum names with typing disabled, so the chosen text matches a name
        /// that Enum.Parse can read back.
        /// </summary>
        private ComboBoxEdit prioridadesComboBoxEdit;
        /// <summary>
        /// Wait form for the sync process, created lazily by SetMessageToSplash and disposed and
        /// nulled by CloseSplash.
        /// </summary>
        private SplashScreenManager splash;
        /// <summary>
        /// Data layer used for loading lists, saving rows, reading the last Id, opening documents
        /// and extracting validation data.
        /// </summary>
        private CLS_Notificacion_BAL notificacionBAL;
        /// <summary>
        /// Highest Id stored before the last sync started, or -1 until then, which turns
        /// highlighting off; with 120 stored, rows 121 and 122 turn green after the reload.
        /// </summary>
        private int lastRecord;
        /// <summary>
        /// Limits the success message to one per sync run: set true when a sync starts and cleared
        /// after the message is shown once.
        /// </summary>
        private bool ShowMessaje = true;
        #endregion

        #region Componentes
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraGrid.GridControl NotificacionesGridControl;
        private DevExpress.XtraGrid.Views.Grid.GridView NotificacionesGridView;
        private DevExpress.XtraLayout.LayoutControlGroup Root;
        private DevExpress.XtraGrid.Columns.GridColumn IdGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn FechaRecuperacionGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn FolioAdministrativoGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn AutoridadEmisoraGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn ActoAdministrativoGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn FechaNotificacionGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn PrioridadGridColumn;
        private DevExpress.XtraBars.Ribbon.RibbonPage GeneralRibbonPage;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup GeneralPageGroup;
        private DevExpress.XtraBars.BarButtonItem CambiarPrioridadButtonItem;
        private DevExpress.XtraBars.BarButtonItem SincronizarNotificacionesButtonItem;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ProcesosPageGroup;
        private DevExpress.XtraEditors.RadioGroup FiltrosRadioGroup;
        private DevExpress.XtraEditors.DateEdit FechaInicioDateEdit;
        private DevExpress.XtraEditors.DateEdit FechaTerminoDateEdit;
        private DevExpress.XtraEditors.SimpleButton BuscarButton;
        private DevExpress.XtraBars.BarButtonItem RefrescarDatosButton;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
        private DevExpress.XtraLayout.LayoutControlItem InitialDateControlItem;
        private DevExpress.XtraLayout.LayoutControlItem EndDateControlItem;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem6;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraGrid.Columns.GridColumn RFCEmpresaGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn AvisoNotificacionFileGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn ActoAdministrativoFileGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn AcuseNotificacionFileGridColumn;
        private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit ButtonAvisoNotificacion;
        private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit ButtonActoAdministrativo;
        private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit ButtonAcuseNotificacion;
        private DevExpress.XtraGrid.Columns.GridColumn LeidoColumn;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit ReadCheckEdit;
        private DevExpress.XtraGrid.Columns.GridColumn AntiguedadColumn;
        private DevExpress.XtraBars.BarButtonItem ValidNotificationbarButtonItem;
        private DevExpress.XtraGrid.Columns.GridColumn ValidgridColumn;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit ValidrepositoryItemCheckEdit;
        private DevExpress.XtraBars.BarButtonItem ValidarAcusebarButtonItem;
        #endregion

        #region Constructor
        /// <summary>
        /// Only builds the designer controls; the data fields stay null until the Load event runs.
        /// </summary>
        public xBTP110010()
            : base()
        {
            InitializeComponent();
        }
        #endregion

        #region Métodos
        /// <summary>
        /// Runs on the thread started by callBack.RunMethod and reports only through step messages;
        /// IndexCase follows FiltrosRadioGroup, where 1 means date range and any other value means
        /// priority.
        /// </summary>
        private void LoadFilteredData(int IndexCase)
        {
            try
            {
                // Shows the loading overlay before the query so long loads are visible.
                callBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "SHOWSPLASH", MssgGral = "Cargando Datos" });

                // With IndexCase 1 the query uses the current start and end date editors, for
                // example today 00:00:00 to 23:59:59; with 0 it takes the priority list and
                // ignores the dates.
                List<CLS_Notificacion_Info> notificacionesList = IndexCase == 1 ?
                    notificacionBAL.GetEntityObjectsByDateRange(FechaInicioDateEdit.DateTime, FechaTerminoDateEdit.DateTime) :
                    notificacionBAL.GetPriorityEntityObjects();


                // The list travels in Obj, and the SHOWFORM handler binds it as the grid's
                // DataSource.
                callBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "SHOWFORM", Obj = notificacionesList });
            }
            catch (Exception ex)
            {
                // The error text carries the method name as a prefix; FINISHED still follows from
                // the finally block.
                callBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "ERROR", MssgGral = $"LoadData: {ex.Message}" });
            }
            finally { callBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "FINISHED" }); }
        }

        /// <summary>
        /// Carga el inputbox que me permite modificar la prioridad de la notificación actual
        /// </summary>
        private void LoadInputBox()
        {
            // Runs once from Load; an exception here is caught by Load and shown as a message box.
            try
            {
                inputBoxArgs = new XtraInputBoxArgs() { Caption = "Modificar prioridad de la notificación.", Prompt = "Seleccione una opción:" };
                // The Showing handler gives the input dialog this form's icon.
                inputBoxArgs.Showing += new EventHandler<XtraMessageShowingArgs>(XtraMessageShowingArgs_Showing);


                prioridadesComboBoxEdit = new ComboBoxEdit();
                // The items are the enum names, so CambiarPrioridadButtonItem_ItemClick can parse
                // the returned text straight back to Priority.
                prioridadesComboBoxEdit.Properties.Items.AddRange(Enum.GetNames(typeof(CLS_Notificacion_Info.Priority)));
                // Disabling the text editor keeps the user from typing values outside the listed
                // names.
                prioridadesComboBoxEdit.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;

                inputBoxArgs.Editor = prioridadesComboBoxEdit;
            }
            catch (Exception ex)
            {
                // Rewraps the error with the method name, so the caller's message reads
                // "LoadInputBox: ...".
                throw new Exception($"LoadInputBox: {ex.Message}");
            }
        }

        /// <summary>
        /// Incia el proceso de sincronización obteniendo las notificaciones del buzón tributario 
        /// </summary>
        private void SincronizarNotificaciones()
        {
            // Completion and errors come back through the OnFinished and OnError handlers below
            // rather than as a return value.
            try
            {
                // Creates and shows the wait form before any work so progress events have
                // somewhere to write.
                SetMessageToSplash("Por favor espere...", $"Buscando nuevas notificaciones.");
                ShowMessaje = true;

                // Captured before SATProcess starts, so rows stored by this sync have an Id above
                // lastRecord and RowStyle highlights them after the reload.
                lastRecord = notificacionBAL.GetLastId();

                // proceso
                CLS_SATNotificaciones SATProcess = new CLS_SATNotificaciones()
                {
                    TimeOut = 0,
                    WaitForFinish = false
                };

                // Each progress report updates the wait form, and SetMessageToSplash rebuilds it
                // if CloseSplash has already disposed it.
                SATProcess.OnProgressChanged += (s, e) => { SetMessageToSplash(e.Caption, e.Description); };

                // On error the grid is not reloaded, and only the process's ErrorMessage is shown.
                SATProcess.OnError += (s, e) =>
                {
                    CloseSplash();
                    MessageBox.Show($"SincronizarNotificaciones: {SATProcess.ErrorMessage}", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
                };

                // Closes the wait form, then reloads the grid on a background thread with the
                // current filter so new rows appear highlighted.
                SATProcess.OnFinished += (s, e) =>
                {
                    CloseSplash();
                    callBack.RunMethod(new Thread(() => { LoadFilteredData(FiltrosRadioGroup.SelectedIndex); }));

                    // The success box appears only when ErrorMessage is empty and it has not been
                    // shown yet in this sync run.
                    if (String.IsNullOrEmpty(SATProcess.ErrorMessage) && ShowMessaje)
                    {
                        MessageBox.Show("Sincronización completada satisfactoriamente", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        ShowMessaje = false;
                    }
                };

                // The click handler's finally block runs when this method returns, not when
                // OnFinished fires.
                SATProcess.Start();
            }
            catch (Exception ex)
            {
                // Rewrapped so the click handler shows "SincronizarNotificaciones: ..." in its
                // message box.
                throw new Exception($"SincronizarNotificaciones: {ex.Message}");
            }
        }

        /// <summary>
        /// Me permite modificar la barra del splash 
        /// </summary>
        /// <param name="Caption"></param>
        /// <param name="Description"></param>
        private void SetMessageToSplash(string Caption, string Description)
        {
            // Creates the manager on first use, or again after CloseSplash, and binds it to this
            // form with WaitForm1 as the wait form.
            if (this.splash == null)
            {
                this.splash = new SplashScreenManager(this, typeof(WaitForm1), false, false);
            }

            // Shows the wait form only when it is hidden, so repeated progress updates reuse the
            // one already open.
            if (!splash.IsSplashFormVisible) { splash.ShowWaitForm(); }

            splash.SetWaitFormCaption(Caption);
            splash.SetWaitFormDescription(Description);
        }

        /// <summary>
        /// Me permite cerrarm el splash 
        /// </summary>
        private void CloseSplash()
        {
            // The null check makes extra calls harmless, for example a close after the wait form
            // is already gone.
            if (splash != null)
            {
                if (splash.IsSplashFormVisible) { splash.CloseWaitForm(); }

                // Disposing and nulling the manager forces SetMessageToSplash to build a fresh one
                // on the next sync.
                splash.Dispose();
                splash = null;
            }
        }

        /// <summary>
        /// Se encarga de crear el formulario con el validador 
        /// </summary>
        /// <param name="IsByAcuse"></param>
        /// <param name="RFC"></param>
        /// <param name="data"></param>
        /// <returns>Si el documento es válido</returns>
        public bool? ValidarNotificacion(bool IsByAcuse, string RFC, CLS_Notificacion_BAL.ValidationData data)
        {
            // Returns true or false from the validation process, or null when no result is read.
            try
            {
                
                // Stays null if the dialog closes before the Shown handler assigns a result.
                bool? IsValid = null;
                using (Form frm = new Form()
                {
                    // configuramos la ventana 
                    Text = "Validación de Notificación",
                    Size = new System.Drawing.Size(855, 555),
                    StartPosition = FormStartPosition.CenterScreen,
                    Icon = Icon
                })
                {
                    // Crear Web Browser 
                    WebBrowser web_browser = new WebBrowser() { Dock = DockStyle.Fill };
                    // IsByAcuse true selects Acuse and false selects Constancia; the reference,
                    // e-signature and digital seal come from the row's extracted ValidationData.
                    CLS_SATValidaNotificacion validationProcess = new CLS_SATValidaNotificacion(web_browser)
                    {
                        RFC = RFC,
                        NoReferencia = data.NoReferencia,
                        FirmaElectronica = data.EFirma,
                        SelloDigital = data.SelloDigital,
                        ValidationBy = IsByAcuse ? 
                            CLS_SATValidaNotificacion.ValidationOptions.Acuse : CLS_SATValidaNotificacion.ValidationOptions.Constancia,
                    };

                    // The validation process receives the browser in its constructor, so the
                    // browser has to be hosted in the dialog before it is shown.
                    frm.Controls.Add(web_browser);
                    // Any close, whether by the user or by the Close call in Shown, stops the
                    // validation process.
                    frm.FormClosing += (s, ev) => validationProcess.ForceStop();
                    // Starting inside Shown means the process begins only once the window and its
                    // browser are on screen.
                    frm.Shown += (se, ev) =>
                    {
                        validationProcess.Start(); // inicio del proceso 
                        // The result is read after Start returns, then Close ends ShowDialog.
                        IsValid = validationProcess.IsValid;
                        frm.Close();
                    };
                    // Blocks until the dialog closes, and the using block then disposes the form
                    // and its browser.
                    frm.ShowDialog();
                }

                return IsValid;
            }
            catch (Exception ex)
            {
                // Any failure gives null, which SaveValidationResult stores as ValidStatus.NoValidado.
                return null;
            }
        }

        /// <summary>
        /// Guarda el resultado de la validación en la base de datos
        /// </summary>
        /// <param name="IsValid">Resulado de la validación ante el SAT</param>
        private void SaveValidationResult(CLS_Notificacion_Info notificacionInfo, bool? IsValid)
        {
            // Maps the three result states onto ValidStatus, saves the row and then reports the
            // outcome to the user.
            try
            {
                string Message = "";

                // null means the validation did not produce an answer, which differs from a false
                // answer that the document is invalid.
                if (!IsValid.HasValue)
                {
                    notificacionInfo.Valido = CLS_Notificacion_Info.ValidStatus.NoValidado;
                    Message = "El documento no se pudo validar.";
                }
                else
                {
                    if (IsValid == true)
                    {
                        notificacionInfo.Valido = CLS_Notificacion_Info.ValidStatus.Valido;
                        Message = "El documento es valido";
                    }
                    else
                    {
                        notificacionInfo.Valido = CLS_Notificacion_Info.ValidStatus.NoValido;
                        Message = "El documento no es valido";
                    }
                }

                // Saves the whole row object; the grid shows the new status through the same bound
                // object.
                notificacionBAL.Save(notificacionInfo);
                MessageBox.Show(Message, "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                // Rewrapped so the validate button handler shows "SaveValidationResult: ..." in
                // its message box.
                throw new Exception($"SaveValidationResult: {ex.Message}");
            }
        }
        #endregion
        #region Eventos
        /// <summary>
        /// The grid is not loaded here; data appears only after Buscar or a sync.
        /// </summary>
        private void xBTP110010_Load(object sender, EventArgs e)
        {
            if (!bEnableEvents) { return; }

            try
            {
                // Turned off so the SelectedIndex assignment below returns early from
                // FiltrosRadioGroup_SelectedIndexChanged; the date items are hidden by hand
                // instead.
                bEnableEvents = false;
                Cursor = Cursors.WaitCursor;

                FormNameBarStaticItem.Caption = Name;

                // Shared objects used by every later handler are created here.
                callBack = new CLS_BackgroundCallBack();
                notificacionBAL = new CLS_Notificacion_BAL();
                // -1 turns row highlighting off until a sync records a real Id.
                lastRecord = -1;


                callBack.GralCallBack += CallBack_GralCallBack;
                loadingSplash = new CTRL_LoadingSplash(this, CTRL_LoadingSplash.eLoadingType.eCircleDots);

                LoadInputBox();

                // The start and end editors cover today from 00:00:00 to 23:59:59, so a date
                // search run without changes returns today's retrievals.
                FechaInicioDateEdit.DateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0);
                FechaTerminoDateEdit.DateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 23, 59, 59);


                // Index 0 is the priority filter; the date editors are hidden because that query
                // ignores them.
                FiltrosRadioGroup.SelectedIndex = 0; // por prioridad
                InitialDateControlItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                EndDateControlItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;

            }
            catch (Exception ex) { MessageBox.Show($"xBTP110010_Load: {ex.Message}", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information); }
            finally
            {
                // Runs even after a failure, so the form never stays locked with events disabled.
                bEnableEvents = true;
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Handles each step reported by callBack and ignores unknown step strings.
        /// </summary>
        private void CallBack_GralCallBack(object sender, CLS_BackgroundResponse e)
        {
            try
            {
                switch (e.Response.StepCustom)
                {
                    case "SHOWSPLASH":
                        // Shows the overlay with the caption and detail from the step message.
                        loadingSplash.Show();
                        loadingSplash.SetCaption(e.Response.MssgGral);
                        loadingSplash.SetDescription(e.Response.MssgDet);
                        break;
                    case "SHOWFORM":
                        // Binds the list as the grid's DataSource, after which the designer's
                        // ascending sort on Prioridad and its single group level regroup the rows.
                        NotificacionesGridControl.DataSource = e.Response.Obj;
                        NotificacionesGridControl.Refresh();

                        NotificacionesGridView.BestFitColumns();
                        
                        break;
                    case "SETMESSAGE":
                        // Focuses the row handle given in IntValue and shows StrValue in the
                        // status area.
                        NotificacionesGridView.FocusedRowHandle = e.Response.IntValue;
                        SetProgramMessage(e.Response.StrValue);
                        break;
                    case "SHOWMESSAGEBOX":
                        MessageBox.Show(e.Response.MssgGral, "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        break;
                    case "ERROR":
                        // Like FINISHED, ERROR re-enables events and hides the overlay, so either
                        // step leaves the form usable.
                        bEnableEvents = true;
                        loadingSplash.Hide();
                        MessageBox.Show(e.Response.MssgGral, "Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        break;
                    case "FINISHED":
                        // Sent from LoadFilteredData's finally block, so it arrives after both
                        // successful and failed loads.
                        bEnableEvents = true;
                        Cursor = Cursors.Default;
                        loadingSplash.Hide();
                        break;
                }
            }
            catch (Exception ex) { MessageBox.Show($"CallBack_GralCallBack: {ex.Message}", "Información", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }

        private void SincronizarNotificacionesButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (!bEnableEvents) { return; }

            try
            {
                // Blocks other handlers while the sync is being started.
                bEnableEvents = false;
                Cursor = Cursors.WaitCursor;

                SetProgramMessage("Sincronizando notificaciones...");

                SincronizarNotificaciones();
            }
            catch (Exception ex) { MessageBox.Show($"SincronizarComunicadosButton_ItemClick: {ex.Message}", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information); }
            finally
            {
                // Runs when SincronizarNotificaciones returns, so later clicks are not blocked by
                // this handler while the process still reports through events.
                bEnableEvents = true;
                Cursor = Cursors.Default;
                SetProgramMessage("");
            }
        }

        private void CambiarPrioridadButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (!bEnableEvents) { return; }

            try
            {
                bEnableEvents = false;
                Cursor = Cursors.WaitCursor;

                // Returns early when no row is focused, for example on an empty grid; the finally
                // block still re-enables events.
                if (NotificacionesGridView.GetFocusedRow() == null) { return; }

                CLS_Notificacion_Info notificacionInfo = NotificacionesGridView.GetFocusedRow() as CLS_Notificacion_Info;
                // Preselects the row's current priority in the combo.
                inputBoxArgs.DefaultResponse = notificacionInfo.Prioridad.ToString();

                var result = XtraInputBox.Show(inputBoxArgs);
                // A null result means the dialog was cancelled, so nothing is saved.
                if (result == null) { return; }

                // Turns the chosen name back into the enum value, which works because the combo
                // only offers Enum.GetNames entries.
                notificacionInfo.Prioridad = (CLS_Notificacion_Info.Priority)Enum.Parse(typeof(CLS_Notificacion_Info.Priority), result.ToString());

                notificacionBAL.Save(notificacionInfo);
                // Refreshes the view so the row moves to its new priority group and sort position.
                NotificacionesGridView.RefreshData();

                MessageBox.Show($"Se ha modificado la prioridad de la notificación con folio {notificacionInfo.Id}.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);

            }
            catch (Exception ex) { MessageBox.Show($"CambiarPrioridadButtonItem_ItemClick: {ex.Message}", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information); }
            finally
            {
                bEnableEvents = true;
                Cursor = Cursors.Default;
            }
        }

        private void XtraMessageShowingArgs_Showing(object sender, XtraMessageShowingArgs e)
        {
            // Copies this form's icon onto the input dialog.
            e.Form.Icon = this.Icon;
        }

        /// <summary>
        /// Only shows or hides the date editors; the data is reloaded when Buscar is pressed.
        /// </summary>
        private void FiltrosRadioGroup_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!bEnableEvents) { return; }

            try
            {
                bEnableEvents = false;
                Cursor = Cursors.WaitCursor;

                // Index 1 is the retrieval-date filter, which needs both date editors visible.
                if ((sender as RadioGroup).SelectedIndex == 1) // por fecha recuperación 
                {
                    InitialDateControlItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
                    EndDateControlItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
                }
                else // por prioridad 
                {
                    InitialDateControlItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                    EndDateControlItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                }
            }
            catch (Exception ex) { MessageBox.Show($"FiltrosRadioGroup_SelectedIndexChanged: {ex.Message}", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information); }
            finally
            {
                bEnableEvents = true;
                Cursor = Cursors.Default;
                SetProgramMessage("");
            }
        }

        private void BuscarButton_Click(object sender, EventArgs e)
        {
            if (!bEnableEvents) { return; }

            try
            {
                bEnableEvents = false;
                Cursor = Cursors.WaitCursor;

                // Starts the load thread with the current filter index; the thread's FINISHED step
                // also re-enables events later.
                callBack.RunMethod(new Thread(() => { LoadFilteredData(FiltrosRadioGroup.SelectedIndex); }));
            }
            catch (Exception ex) { MessageBox.Show($"BuscarButton_Click: {ex.Message}", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information); }
            finally
            {
                // Re-enables events as soon as the thread is started, so a second click can start
                // another load.
                bEnableEvents = true;
                Cursor = Cursors.Default;
                SetProgramMessage("");
            }
        }

        /// <summary>
        /// Highlights rows whose Id is greater than lastRecord, marking them as new since the last
        /// sync.
        /// </summary>
        private void NotificacionesGridView_RowStyle(object sender, DevExpress.XtraGrid.Views.Grid.RowStyleEventArgs e)
        {
            try
            {
                // Negative handles are group rows, and a lastRecord of -1 means no sync has run
                // yet.
                if (e.RowHandle < 0 || this.lastRecord < 0) { return; }

                // Reads the Id from its display text; text that is not a number throws, the empty
                // catch swallows it, and the row keeps its default style.
                if (Convert.ToInt32(NotificacionesGridView.GetRowCellDisplayText(e.RowHandle, "Id")) > this.lastRecord)
                {
                    e.Appearance.BackColor = System.Drawing.ColorTranslator.FromHtml("#3BC14A");
                    e.Appearance.ForeColor = System.Drawing.Color.White;
                    // HighPriority lets this appearance override the focused and selected row
                    // styles.
                    e.HighPriority = true;
                }
            }
            catch { }
        }



        private void ButtonAvisoNotificacion_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            // Guard against re-entry shared with the other handlers.
            if (!bEnableEvents) { return; }
            try
            {
                bEnableEvents = false;
                Cursor = Cursors.WaitCursor;

                SetProgramMessage("Descargando Aviso de notificación");
                // The as cast yields null when no data row is focused, and the open call is then
                // skipped.
                CLS_Notificacion_Info notificacionInfo = NotificacionesGridView.GetFocusedRow() as CLS_Notificacion_Info;
                if (notificacionInfo != null) 
                {
                    // The data layer opens the notice document for the row.
                    notificacionBAL.OpenAvisoNotificacionDocument(notificacionInfo);
                }
            }
            catch (Exception ex) { MessageBox.Show($"ButtonAvisoNotificacion_ButtonClick: {ex.Message}", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information); }
            finally
            {
                bEnableEvents = true;
                Cursor = Cursors.Default;
                SetProgramMessage("");
            }
        }

        private void ButtonActoAdministrativo_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            if (!bEnableEvents) { return; }

            try
            {
                bEnableEvents = false;
                Cursor = Cursors.WaitCursor;

                SetProgramMessage("Descargando Aviso de notificación");
                CLS_Notificacion_Info notificacionInfo = NotificacionesGridView.GetFocusedRow() as CLS_Notificacion_Info;
                if (notificacionInfo != null)
                {
                    // The data layer opens the administrative-act document for the row.
                    notificacionBAL.OpenActoAdministrativoDocument(notificacionInfo);
                }
            }
            catch (Exception ex) { MessageBox.Show($"ButtonActoAdministrativo_ButtonClick: {ex.Message}", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information); }
            finally
            {
                bEnableEvents = true;
                Cursor = Cursors.Default;
                SetProgramMessage("");
            }
        }

        private void ButtonAcuseNotificacion_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            if (!bEnableEvents) { return; }

            try
            {
                bEnableEvents = false;
                Cursor = Cursors.WaitCursor;

                SetProgramMessage("Descargando Aviso de notificación");
                CLS_Notificacion_Info notificacionInfo = NotificacionesGridView.GetFocusedRow() as CLS_Notificacion_Info;
                if (notificacionInfo != null)
                {
                    // The data layer opens the acknowledgment document for the row.
                    notificacionBAL.OpenAcuseNotificationDocument(notificacionInfo);
                }
            }
            catch (Exception ex) { MessageBox.Show($"ButtonActoAdministrativo_ButtonClick: {ex.Message}", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information); }
            finally
            {
                bEnableEvents = true;
                Cursor = Cursors.Default;
                SetProgramMessage("");
            }
        }

        /// <summary>
        /// Validates the focused notification by its acknowledgment (Acuse) and saves the outcome.
        /// </summary>
        private void ValidNotificationbarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (!bEnableEvents) { return; }
            try
            {
                bEnableEvents = false;
                Cursor = Cursors.WaitCursor;
                SetProgramMessage("Validando Notificación.");

                // Returns early on an empty grid; the finally block still re-enables events.
                if (NotificacionesGridView.GetFocusedRow() == null) { return; }

                CLS_Notificacion_Info notificacionInfo = NotificacionesGridView.GetFocusedRow() as CLS_Notificacion_Info;
                // Pulls the reference number, e-signature and digital seal for the validation
                // process out of the row.
                CLS_Notificacion_BAL.ValidationData validationData = notificacionBAL.ExtractValidationData(notificacionInfo);

                // true selects validation by Acuse.
                bool? IsValid = ValidarNotificacion(true, notificacionInfo.RFCEmpresa, validationData);
                // An exception thrown while saving reaches the catch below and is shown as a
                // message box.
                SaveValidationResult(notificacionInfo,IsValid);

            }
            catch (Exception ex) { MessageBox.Show($"ValidNotificationbarButtonItem_ItemClick: {ex.Message}", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information); }
            finally
            {
                bEnableEvents = true;
                Cursor = Cursors.Default;
                SetProgramMessage("");
            }
        }

        /// <summary>
        /// Converts the stored ValidStatus into a three-state check box by its numeric value.
        /// </summary>
        private void ValidrepositoryItemCheckEdit_QueryCheckStateByValue(object sender, DevExpress.XtraEditors.Controls.QueryCheckStateByValueEventArgs e)
        {
            try
            {
                // Only enum or int values are converted; other values fall back to the editor's
                // ValueChecked, ValueUnchecked and ValueGrayed matching.
                if (!(e.Value is CLS_Notificacion_Info.ValidStatus) && !(e.Value is int)) { return; }

                // Normalises both value kinds to the enum, since an int and an enum value both
                // parse from their ToString text.
                CLS_Notificacion_Info.ValidStatus validValue = (CLS_Notificacion_Info.ValidStatus)(Enum.Parse(typeof(CLS_Notificacion_Info.ValidStatus), e.Value.ToString()));
                // Maps by number onto CheckState, where 0 is Unchecked, 1 is Checked and 2 is
                // Indeterminate; a status whose underlying value is 1 shows as checked.
                e.CheckState = (System.Windows.Forms.CheckState)Enum.Parse(typeof(System.Windows.Forms.CheckState), ((int)validValue).ToString());
                // Marking the event handled stops the editor from applying its own value matching.
                e.Handled = true;
            }
            catch { }
        }

        /// <summary>
        /// Same flow as validation by Acuse, but it selects validation by Constancia.
        /// </summary>
        private void ValidarAcusebarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (!bEnableEvents) { return; }
            try
            {
                bEnableEvents = false;
                Cursor = Cursors.WaitCursor;
                SetProgramMessage("Validando Notificación.");

                if (NotificacionesGridView.GetFocusedRow() == null) { return; }

                CLS_Notificacion_Info notificacionInfo = NotificacionesGridView.GetFocusedRow() as CLS_Notificacion_Info;
                CLS_Notificacion_BAL.ValidationData validationData = notificacionBAL.ExtractValidationData(notificacionInfo);

                // false selects validation by Constancia.
                bool? IsValid = ValidarNotificacion(false, notificacionInfo.RFCEmpresa, validationData);
                SaveValidationResult(notificacionInfo, IsValid);

            }
            catch (Exception ex) { MessageBox.Show($"ValidarAcusebarButtonItem_ItemClick: {ex.Message}", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information); }
            finally
            {
                bEnableEvents = true;
                Cursor = Cursors.Default;
                SetProgramMessage("");
            }
        }

        /// <summary>
        /// Greys out the three document-button cells when the row has no file for them.
        /// </summary>
        private void NotificacionesGridView_RowCellStyle(object sender, DevExpress.XtraGrid.Views.Grid.RowCellStyleEventArgs e)
        {
            try
            {
                // Skips group rows, which have negative handles.
                if (e.RowHandle < 0) { return; }

                if (e.Column.FieldName == "AcuseNotificacionFile"
                    || e.Column.FieldName == "ActoAdministrativoFile"
                    || e.Column.FieldName == "AvisoNotificacionFile")
                {
                    // A null file value means there is no document, so the cell is painted grey as
                    // a visual cue.
                    if (e.CellValue == null) { e.Appearance.BackColor = System.Drawing.ColorTranslator.FromHtml("#dddddd"); }
                    return;
                }
            }
            catch (Exception ex) { MessageBox.Show($"DeclaracionesGridView_RowCellStyle: {ex.Message}", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information); }
        }

        /// <summary>
        /// Cancels the button editor on an empty document cell, so its ButtonClick handler cannot
        /// run for a missing file.
        /// </summary>
        private void NotificacionesGridView_ShowingEditor(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                DevExpress.XtraGrid.Views.Grid.GridView gridView = sender as DevExpress.XtraGrid.Views.Grid.GridView;
                // Only the three file columns are checked; any other column opens its editor as
                // configured.
                switch (gridView.FocusedColumn.FieldName)
                {
                    case "AcuseNotificacionFile":
                        if (gridView.GetRowCellValue(gridView.FocusedRowHandle, "AcuseNotificacionFile") == null) { e.Cancel = true; }
                        break;
                    case "ActoAdministrativoFile":
                        if (gridView.GetRowCellValue(gridView.FocusedRowHandle, "ActoAdministrativoFile") == null) { e.Cancel = true; }
                        break;
                    case "AvisoNotificacionFile":
                        if (gridView.GetRowCellValue(gridView.FocusedRowHandle, "AvisoNotificacionFile") == null) { e.Cancel = true; }
                        break;
                }
            }
            catch { }
        }
        #endregion

        #region Diseñador
        /// <summary>
        /// Standard designer disposal of the components container before the base form is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components stays null unless the designer adds container-owned components.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The base class disposes the ribbon and the rest of the inherited controls.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-built layout: it creates the grid columns and editors, sets the ascending
        /// Prioridad sort with one group level and the check-box values for Valido, and wires every
        /// event handler above, including Load.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(xBTP110010));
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
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions4 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject3 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject4 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions5 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject5 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject6 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject7 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject8 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions6 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject9 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject10 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject11 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject12 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SuperToolTip superToolTip5 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem9 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.ToolTipItem toolTipItem5 = new DevExpress.Utils.ToolTipItem();
            DevExpress.Utils.ToolTipSeparatorItem toolTipSeparatorItem5 = new DevExpress.Utils.ToolTipSeparatorItem();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem10 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.SuperToolTip superToolTip6 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem11 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.ToolTipItem toolTipItem6 = new DevExpress.Utils.ToolTipItem();
            DevExpress.Utils.ToolTipSeparatorItem toolTipSeparatorItem6 = new DevExpress.Utils.ToolTipSeparatorItem();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem12 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.SuperToolTip superToolTip7 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem13 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.ToolTipItem toolTipItem7 = new DevExpress.Utils.ToolTipItem();
            DevExpress.Utils.ToolTipSeparatorItem toolTipSeparatorItem7 = new DevExpress.Utils.ToolTipSeparatorItem();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem14 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.SuperToolTip superToolTip8 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem15 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.ToolTipItem toolTipItem8 = new DevExpress.Utils.ToolTipItem();
            DevExpress.Utils.ToolTipSeparatorItem toolTipSeparatorItem8 = new DevExpress.Utils.ToolTipSeparatorItem();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem16 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.SuperToolTip superToolTip9 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem17 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.ToolTipItem toolTipItem9 = new DevExpress.Utils.ToolTipItem();
            DevExpress.Utils.ToolTipSeparatorItem toolTipSeparatorItem9 = new DevExpress.Utils.ToolTipSeparatorItem();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem18 = new DevExpress.Utils.ToolTipTitleItem();
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            this.BuscarButton = new DevExpress.XtraEditors.SimpleButton();
            this.FechaTerminoDateEdit = new DevExpress.XtraEditors.DateEdit();
            this.FechaInicioDateEdit = new DevExpress.XtraEditors.DateEdit();
            this.FiltrosRadioGroup = new DevExpress.XtraEditors.RadioGroup();
            this.NotificacionesGridControl = new DevExpress.XtraGrid.GridControl();
            this.NotificacionesGridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.IdGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.FechaRecuperacionGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.FolioAdministrativoGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.AutoridadEmisoraGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.ActoAdministrativoGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.FechaNotificacionGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.PrioridadGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.LeidoColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.ReadCheckEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.AntiguedadColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.RFCEmpresaGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.AvisoNotificacionFileGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.ButtonAvisoNotificacion = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
            this.ActoAdministrativoFileGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.ButtonActoAdministrativo = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
            this.AcuseNotificacionFileGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.ButtonAcuseNotificacion = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
            this.ValidgridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.ValidrepositoryItemCheckEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.Root = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.InitialDateControlItem = new DevExpress.XtraLayout.LayoutControlItem();
            this.EndDateControlItem = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem6 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.GeneralRibbonPage = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.GeneralPageGroup = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.CambiarPrioridadButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.ValidNotificationbarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.ValidarAcusebarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.ProcesosPageGroup = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.SincronizarNotificacionesButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.RefrescarDatosButton = new DevExpress.XtraBars.BarButtonItem();
            ((System.ComponentModel.ISupportInitialize)(this.RibbonControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ClientPanel)).BeginInit();
            this.ClientPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.GeneralSmallImageCollection)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.RepositoryItemProgressBar1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.FechaTerminoDateEdit.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.FechaTerminoDateEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.FechaInicioDateEdit.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.FechaInicioDateEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.FiltrosRadioGroup.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.NotificacionesGridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.NotificacionesGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ReadCheckEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ButtonAvisoNotificacion)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ButtonActoAdministrativo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ButtonAcuseNotificacion)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ValidrepositoryItemCheckEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Root)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.InitialDateControlItem)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.EndDateControlItem)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            this.SuspendLayout();
            // 
            // RibbonControl
            // 
            this.RibbonControl.ApplicationButtonImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("RibbonControl.ApplicationButtonImageOptions.Image")));
            this.RibbonControl.ExpandCollapseItem.Id = 0;
            this.RibbonControl.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.CambiarPrioridadButtonItem,
            this.SincronizarNotificacionesButtonItem,
            this.RefrescarDatosButton,
            this.ValidNotificationbarButtonItem,
            this.ValidarAcusebarButtonItem});
            this.RibbonControl.Margin = new System.Windows.Forms.Padding(4);
            this.RibbonControl.MaxItemId = 14;
            this.RibbonControl.Pages.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPage[] {
            this.GeneralRibbonPage});
            this.RibbonControl.SearchEditItem.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
            this.RibbonControl.SearchEditItem.EditWidth = 150;
            this.RibbonControl.SearchEditItem.Id = -5000;
            this.RibbonControl.SearchEditItem.ImageOptions.AllowGlyphSkinning = DevExpress.Utils.DefaultBoolean.True;
            this.RibbonControl.Size = new System.Drawing.Size(898, 130);
            this.RibbonControl.Toolbar.ShowCustomizeItem = false;
            // 
            // ClientPanel
            // 
            this.ClientPanel.Controls.Add(this.layoutControl1);
            this.ClientPanel.Location = new System.Drawing.Point(0, 130);
            this.ClientPanel.Margin = new System.Windows.Forms.Padding(4);
            this.ClientPanel.Size = new System.Drawing.Size(898, 436);
            // 
            // GeneralSmallImageCollection
            // 
            this.GeneralSmallImageCollection.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("GeneralSmallImageCollection.ImageStream")));
            this.GeneralSmallImageCollection.Images.SetKeyName(0, "exit_24_hot.png");
            this.GeneralSmallImageCollection.Images.SetKeyName(1, "user_32.png");
            this.GeneralSmallImageCollection.Images.SetKeyName(2, "win_32_hot.png");
            this.GeneralSmallImageCollection.Images.SetKeyName(3, "Help.png");
            this.GeneralSmallImageCollection.Images.SetKeyName(4, "1412975925_Revert.png");
            // 
            // layoutControl1
            // 
            this.layoutControl1.Controls.Add(this.BuscarButton);
            this.layoutControl1.Controls.Add(this.FechaTerminoDateEdit);
            this.layoutControl1.Controls.Add(this.FechaInicioDateEdit);
            this.layoutControl1.Controls.Add(this.FiltrosRadioGroup);
            this.layoutControl1.Controls.Add(this.NotificacionesGridControl);
            this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl1.Location = new System.Drawing.Point(0, 0);
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.Root = this.Root;
            this.layoutControl1.Size = new System.Drawing.Size(898, 436);
            this.layoutControl1.TabIndex = 0;
            this.layoutControl1.Text = "layoutControl1";
            // 
            // BuscarButton
            // 
            this.BuscarButton.Location = new System.Drawing.Point(675, 12);
            this.BuscarButton.Name = "BuscarButton";
            this.BuscarButton.Size = new System.Drawing.Size(71, 22);
            this.BuscarButton.StyleController = this.layoutControl1;
            toolTipTitleItem1.Text = "Buscar";
            toolTipItem1.Text = "Permite buscar las notificaciones que cumplan la condición del filtro que haya ingresado.";
            toolTipTitleItem2.Text = "RalleNia";
            superToolTip1.Items.Add(toolTipTitleItem1);
            superToolTip1.Items.Add(toolTipItem1);
            superToolTip1.Items.Add(toolTipSeparatorItem1);
            superToolTip1.Items.Add(toolTipTitleItem2);
            this.BuscarButton.SuperTip = superToolTip1;
            this.BuscarButton.TabIndex = 10;
            this.BuscarButton.Text = "Buscar";
            this.BuscarButton.Click += new System.EventHandler(this.BuscarButton_Click);
            // 
            // FechaTerminoDateEdit
            // 
            this.FechaTerminoDateEdit.EditValue = null;
            this.FechaTerminoDateEdit.Location = new System.Drawing.Point(521, 12);
            this.FechaTerminoDateEdit.Name = "FechaTerminoDateEdit";
            this.FechaTerminoDateEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.FechaTerminoDateEdit.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.FechaTerminoDateEdit.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.FechaTerminoDateEdit.Size = new System.Drawing.Size(150, 20);
            this.FechaTerminoDateEdit.StyleController = this.layoutControl1;
            toolTipTitleItem3.Text = "Fecha final";
            toolTipItem2.Text = "Permite seleccionar la fecha final  para la búsqueda de las notificaciones.";
            toolTipTitleItem4.Text = "RalleNia";
            superToolTip2.Items.Add(toolTipTitleItem3);
            superToolTip2.Items.Add(toolTipItem2);
            superToolTip2.Items.Add(toolTipSeparatorItem2);
            superToolTip2.Items.Add(toolTipTitleItem4);
            this.FechaTerminoDateEdit.SuperTip = superToolTip2;
            this.FechaTerminoDateEdit.TabIndex = 8;
            // 
            // FechaInicioDateEdit
            // 
            this.FechaInicioDateEdit.EditValue = null;
            this.FechaInicioDateEdit.Location = new System.Drawing.Point(350, 12);
            this.FechaInicioDateEdit.Name = "FechaInicioDateEdit";
            this.FechaInicioDateEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.FechaInicioDateEdit.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.FechaInicioDateEdit.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.FechaInicioDateEdit.Size = new System.Drawing.Size(150, 20);
            this.FechaInicioDateEdit.StyleController = this.layoutControl1;
            toolTipTitleItem5.Text = "Fecha de inicio";
            toolTipItem3.Text = "Permite seleccionar la fecha de inicio para la búsqueda de las notificaciones.";
            toolTipTitleItem6.Text = "RalleNia";
            superToolTip3.Items.Add(toolTipTitleItem5);
            superToolTip3.Items.Add(toolTipItem3);
            superToolTip3.Items.Add(toolTipSeparatorItem3);
            superToolTip3.Items.Add(toolTipTitleItem6);
            this.FechaInicioDateEdit.SuperTip = superToolTip3;
            this.FechaInicioDateEdit.TabIndex = 7;
            // 
            // FiltrosRadioGroup
            // 
            this.FiltrosRadioGroup.Location = new System.Drawing.Point(12, 12);
            this.FiltrosRadioGroup.Name = "FiltrosRadioGroup";
            this.FiltrosRadioGroup.Properties.Items.AddRange(new DevExpress.XtraEditors.Controls.RadioGroupItem[] {
            new DevExpress.XtraEditors.Controls.RadioGroupItem(null, "Por prioridad"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(null, "Por fecha de recuperación")});
            this.FiltrosRadioGroup.Size = new System.Drawing.Size(310, 25);
            this.FiltrosRadioGroup.StyleController = this.layoutControl1;
            toolTipTitleItem7.Text = "Filtros";
            toolTipItem4.Text = "Seleccione el tipo de filtro para obtener los resultados que desee.";
            toolTipTitleItem8.Text = "RalleNia";
            superToolTip4.Items.Add(toolTipTitleItem7);
            superToolTip4.Items.Add(toolTipItem4);
            superToolTip4.Items.Add(toolTipSeparatorItem4);
            superToolTip4.Items.Add(toolTipTitleItem8);
            this.FiltrosRadioGroup.SuperTip = superToolTip4;
            this.FiltrosRadioGroup.TabIndex = 6;
            this.FiltrosRadioGroup.SelectedIndexChanged += new System.EventHandler(this.FiltrosRadioGroup_SelectedIndexChanged);
            // 
            // NotificacionesGridControl
            // 
            this.NotificacionesGridControl.Location = new System.Drawing.Point(12, 41);
            this.NotificacionesGridControl.MainView = this.NotificacionesGridView;
            this.NotificacionesGridControl.MenuManager = this.RibbonControl;
            this.NotificacionesGridControl.Name = "NotificacionesGridControl";
            this.NotificacionesGridControl.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.ButtonAvisoNotificacion,
            this.ButtonActoAdministrativo,
            this.ButtonAcuseNotificacion,
            this.ReadCheckEdit,
            this.ValidrepositoryItemCheckEdit});
            this.NotificacionesGridControl.Size = new System.Drawing.Size(874, 383);
            this.NotificacionesGridControl.TabIndex = 4;
            this.NotificacionesGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.NotificacionesGridView});
            // 
            // NotificacionesGridView
            // 
            this.NotificacionesGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.IdGridColumn,
            this.FechaRecuperacionGridColumn,
            this.FolioAdministrativoGridColumn,
            this.AutoridadEmisoraGridColumn,
            this.ActoAdministrativoGridColumn,
            this.FechaNotificacionGridColumn,
            this.PrioridadGridColumn,
            this.LeidoColumn,
            this.AntiguedadColumn,
            this.RFCEmpresaGridColumn,
            this.AvisoNotificacionFileGridColumn,
            this.ActoAdministrativoFileGridColumn,
            this.AcuseNotificacionFileGridColumn,
            this.ValidgridColumn});
            this.NotificacionesGridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFullFocus;
            this.NotificacionesGridView.GridControl = this.NotificacionesGridControl;
            this.NotificacionesGridView.GroupCount = 1;
            this.NotificacionesGridView.Name = "NotificacionesGridView";
            this.NotificacionesGridView.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
            this.NotificacionesGridView.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
            this.NotificacionesGridView.OptionsBehavior.AutoExpandAllGroups = true;
            this.NotificacionesGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.NotificacionesGridView.OptionsView.ColumnAutoWidth = false;
            this.NotificacionesGridView.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.PrioridadGridColumn, DevExpress.Data.ColumnSortOrder.Ascending)});
            this.NotificacionesGridView.RowCellStyle += new DevExpress.XtraGrid.Views.Grid.RowCellStyleEventHandler(this.NotificacionesGridView_RowCellStyle);
            this.NotificacionesGridView.RowStyle += new DevExpress.XtraGrid.Views.Grid.RowStyleEventHandler(this.NotificacionesGridView_RowStyle);
            this.NotificacionesGridView.ShowingEditor += new System.ComponentModel.CancelEventHandler(this.NotificacionesGridView_ShowingEditor);
            // 
            // IdGridColumn
            // 
            this.IdGridColumn.Caption = "Folio";
            this.IdGridColumn.FieldName = "Id";
            this.IdGridColumn.Name = "IdGridColumn";
            this.IdGridColumn.OptionsColumn.AllowEdit = false;
            this.IdGridColumn.OptionsColumn.ReadOnly = true;
            this.IdGridColumn.Visible = true;
            this.IdGridColumn.VisibleIndex = 0;
            this.IdGridColumn.Width = 70;
            // 
            // FechaRecuperacionGridColumn
            // 
            this.FechaRecuperacionGridColumn.Caption = "Fecha de recuperación";
            this.FechaRecuperacionGridColumn.DisplayFormat.FormatString = "dd/MM/yyyy HH:mm:ss";
            this.FechaRecuperacionGridColumn.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.FechaRecuperacionGridColumn.FieldName = "FechaRecuperacion";
            this.FechaRecuperacionGridColumn.Name = "FechaRecuperacionGridColumn";
            this.FechaRecuperacionGridColumn.OptionsColumn.AllowEdit = false;
            this.FechaRecuperacionGridColumn.OptionsColumn.ReadOnly = true;
            this.FechaRecuperacionGridColumn.Visible = true;
            this.FechaRecuperacionGridColumn.VisibleIndex = 1;
            this.FechaRecuperacionGridColumn.Width = 164;
            // 
            // FolioAdministrativoGridColumn
            // 
            this.FolioAdministrativoGridColumn.Caption = "Folio administrativo";
            this.FolioAdministrativoGridColumn.FieldName = "FolioAdministrativo";
            this.FolioAdministrativoGridColumn.Name = "FolioAdministrativoGridColumn";
            this.FolioAdministrativoGridColumn.OptionsColumn.AllowEdit = false;
            this.FolioAdministrativoGridColumn.OptionsColumn.ReadOnly = true;
            this.FolioAdministrativoGridColumn.Visible = true;
            this.FolioAdministrativoGridColumn.VisibleIndex = 2;
            this.FolioAdministrativoGridColumn.Width = 136;
            // 
            // AutoridadEmisoraGridColumn
            // 
            this.AutoridadEmisoraGridColumn.Caption = "Autoridad emisora";
            this.AutoridadEmisoraGridColumn.FieldName = "AutoridadEmisora";
            this.AutoridadEmisoraGridColumn.Name = "AutoridadEmisoraGridColumn";
            this.AutoridadEmisoraGridColumn.OptionsColumn.AllowEdit = false;
            this.AutoridadEmisoraGridColumn.OptionsColumn.ReadOnly = true;
            this.AutoridadEmisoraGridColumn.Visible = true;
            this.AutoridadEmisoraGridColumn.VisibleIndex = 3;
            this.AutoridadEmisoraGridColumn.Width = 139;
            // 
            // ActoAdministrativoGridColumn
            // 
            this.ActoAdministrativoGridColumn.Caption = "Acto administrativo";
            this.ActoAdministrativoGridColumn.FieldName = "ActoAdministrativo";
            this.ActoAdministrativoGridColumn.Name = "ActoAdministrativoGridColumn";
            this.ActoAdministrativoGridColumn.OptionsColumn.AllowEdit = false;
            this.ActoAdministrativoGridColumn.OptionsColumn.ReadOnly = true;
            this.ActoAdministrativoGridColumn.Visible = true;
            this.ActoAdministrativoGridColumn.VisibleIndex = 4;
            this.ActoAdministrativoGridColumn.Width = 211;
            // 
            // FechaNotificacionGridColumn
            // 
            this.FechaNotificacionGridColumn.Caption = "Fecha de notificación";
            this.FechaNotificacionGridColumn.DisplayFormat.FormatString = "dd/MM/yyyy HH:mm:ss";
            this.FechaNotificacionGridColumn.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.FechaNotificacionGridColumn.FieldName = "FechaNotificacion";
            this.FechaNotificacionGridColumn.Name = "FechaNotificacionGridColumn";
            this.FechaNotificacionGridColumn.OptionsColumn.AllowEdit = false;
            this.FechaNotificacionGridColumn.OptionsColumn.ReadOnly = true;
            this.FechaNotificacionGridColumn.Visible = true;
            this.FechaNotificacionGridColumn.VisibleIndex = 5;
            this.FechaNotificacionGridColumn.Width = 182;
            // 
            // PrioridadGridColumn
            // 
            this.PrioridadGridColumn.Caption = "Prioridad";
            this.PrioridadGridColumn.FieldName = "Prioridad";
            this.PrioridadGridColumn.Name = "PrioridadGridColumn";
            this.PrioridadGridColumn.OptionsColumn.AllowEdit = false;
            this.PrioridadGridColumn.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.True;
            this.PrioridadGridColumn.OptionsColumn.ReadOnly = true;
            this.PrioridadGridColumn.Visible = true;
            this.PrioridadGridColumn.VisibleIndex = 6;
            this.PrioridadGridColumn.Width = 159;
            // 
            // LeidoColumn
            // 
            this.LeidoColumn.Caption = "Leído";
            this.LeidoColumn.ColumnEdit = this.ReadCheckEdit;
            this.LeidoColumn.FieldName = "Leido";
            this.LeidoColumn.Name = "LeidoColumn";
            this.LeidoColumn.OptionsColumn.AllowEdit = false;
            this.LeidoColumn.OptionsColumn.ReadOnly = true;
            this.LeidoColumn.Visible = true;
            this.LeidoColumn.VisibleIndex = 6;
            // 
            // ReadCheckEdit
            // 
            this.ReadCheckEdit.AutoHeight = false;
            this.ReadCheckEdit.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.Custom;
            this.ReadCheckEdit.ImageOptions.ImageChecked = ((System.Drawing.Image)(resources.GetObject("ReadCheckEdit.ImageOptions.ImageChecked")));
            this.ReadCheckEdit.ImageOptions.ImageGrayed = ((System.Drawing.Image)(resources.GetObject("ReadCheckEdit.ImageOptions.ImageGrayed")));
            this.ReadCheckEdit.ImageOptions.ImageUnchecked = ((System.Drawing.Image)(resources.GetObject("ReadCheckEdit.ImageOptions.ImageUnchecked")));
            this.ReadCheckEdit.Name = "ReadCheckEdit";
            this.ReadCheckEdit.ReadOnly = true;
            // 
            // AntiguedadColumn
            // 
            this.AntiguedadColumn.Caption = "Antigüedad (Días)";
            this.AntiguedadColumn.FieldName = "Antiguedad";
            this.AntiguedadColumn.Name = "AntiguedadColumn";
            this.AntiguedadColumn.OptionsColumn.AllowEdit = false;
            this.AntiguedadColumn.OptionsColumn.ReadOnly = true;
            this.AntiguedadColumn.Visible = true;
            this.AntiguedadColumn.VisibleIndex = 7;
            // 
            // RFCEmpresaGridColumn
            // 
            this.RFCEmpresaGridColumn.Caption = "RFC Empresa";
            this.RFCEmpresaGridColumn.FieldName = "RFCEmpresa";
            this.RFCEmpresaGridColumn.Name = "RFCEmpresaGridColumn";
            this.RFCEmpresaGridColumn.OptionsColumn.AllowEdit = false;
            this.RFCEmpresaGridColumn.OptionsColumn.ReadOnly = true;
            // 
            // AvisoNotificacionFileGridColumn
            // 
            this.AvisoNotificacionFileGridColumn.Caption = "Aviso de notificación";
            this.AvisoNotificacionFileGridColumn.ColumnEdit = this.ButtonAvisoNotificacion;
            this.AvisoNotificacionFileGridColumn.FieldName = "AvisoNotificacionFile";
            this.AvisoNotificacionFileGridColumn.Name = "AvisoNotificacionFileGridColumn";
            this.AvisoNotificacionFileGridColumn.Visible = true;
            this.AvisoNotificacionFileGridColumn.VisibleIndex = 8;
            // 
            // ButtonAvisoNotificacion
            // 
            this.ButtonAvisoNotificacion.Appearance.Options.UseImage = true;
            this.ButtonAvisoNotificacion.AutoHeight = false;
            editorButtonImageOptions4.Image = ((System.Drawing.Image)(resources.GetObject("editorButtonImageOptions4.Image")));
            this.ButtonAvisoNotificacion.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "", -1, true, true, false, editorButtonImageOptions4, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, serializableAppearanceObject2, serializableAppearanceObject3, serializableAppearanceObject4, "", null, null, DevExpress.Utils.ToolTipAnchor.Default)});
            this.ButtonAvisoNotificacion.Name = "ButtonAvisoNotificacion";
            this.ButtonAvisoNotificacion.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.ButtonAvisoNotificacion.UseReadOnlyAppearance = false;
            this.ButtonAvisoNotificacion.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.ButtonAvisoNotificacion_ButtonClick);
            // 
            // ActoAdministrativoFileGridColumn
            // 
            this.ActoAdministrativoFileGridColumn.Caption = "Acto administrativo";
            this.ActoAdministrativoFileGridColumn.ColumnEdit = this.ButtonActoAdministrativo;
            this.ActoAdministrativoFileGridColumn.FieldName = "ActoAdministrativoFile";
            this.ActoAdministrativoFileGridColumn.Name = "ActoAdministrativoFileGridColumn";
            this.ActoAdministrativoFileGridColumn.Visible = true;
            this.ActoAdministrativoFileGridColumn.VisibleIndex = 9;
            // 
            // ButtonActoAdministrativo
            // 
            this.ButtonActoAdministrativo.AutoHeight = false;
            editorButtonImageOptions5.Image = ((System.Drawing.Image)(resources.GetObject("editorButtonImageOptions5.Image")));
            this.ButtonActoAdministrativo.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "", -1, true, true, false, editorButtonImageOptions5, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject5, serializableAppearanceObject6, serializableAppearanceObject7, serializableAppearanceObject8, "", null, null, DevExpress.Utils.ToolTipAnchor.Default)});
            this.ButtonActoAdministrativo.Name = "ButtonActoAdministrativo";
            this.ButtonActoAdministrativo.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.ButtonActoAdministrativo.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.ButtonActoAdministrativo_ButtonClick);
            // 
            // AcuseNotificacionFileGridColumn
            // 
            this.AcuseNotificacionFileGridColumn.Caption = "Acuse de notificación";
            this.AcuseNotificacionFileGridColumn.ColumnEdit = this.ButtonAcuseNotificacion;
            this.AcuseNotificacionFileGridColumn.FieldName = "AcuseNotificacionFile";
            this.AcuseNotificacionFileGridColumn.Name = "AcuseNotificacionFileGridColumn";
            this.AcuseNotificacionFileGridColumn.Visible = true;
            this.AcuseNotificacionFileGridColumn.VisibleIndex = 10;
            // 
            // ButtonAcuseNotificacion
            // 
            this.ButtonAcuseNotificacion.AutoHeight = false;
            editorButtonImageOptions6.Image = ((System.Drawing.Image)(resources.GetObject("editorButtonImageOptions6.Image")));
            this.ButtonAcuseNotificacion.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "", -1, true, true, true, editorButtonImageOptions6, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject9, serializableAppearanceObject10, serializableAppearanceObject11, serializableAppearanceObject12, "", null, null, DevExpress.Utils.ToolTipAnchor.Default)});
            this.ButtonAcuseNotificacion.Name = "ButtonAcuseNotificacion";
            this.ButtonAcuseNotificacion.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.ButtonAcuseNotificacion.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.ButtonAcuseNotificacion_ButtonClick);
            // 
            // ValidgridColumn
            // 
            this.ValidgridColumn.Caption = "Validado";
            this.ValidgridColumn.ColumnEdit = this.ValidrepositoryItemCheckEdit;
            this.ValidgridColumn.FieldName = "Valido";
            this.ValidgridColumn.Name = "ValidgridColumn";
            this.ValidgridColumn.OptionsColumn.AllowEdit = false;
            this.ValidgridColumn.OptionsColumn.ReadOnly = true;
            this.ValidgridColumn.Visible = true;
            this.ValidgridColumn.VisibleIndex = 11;
            // 
            // ValidrepositoryItemCheckEdit
            // 
            this.ValidrepositoryItemCheckEdit.AutoHeight = false;
            this.ValidrepositoryItemCheckEdit.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.Custom;
            this.ValidrepositoryItemCheckEdit.ImageOptions.ImageChecked = ((System.Drawing.Image)(resources.GetObject("ValidrepositoryItemCheckEdit.ImageOptions.ImageChecked")));
            this.ValidrepositoryItemCheckEdit.ImageOptions.ImageGrayed = ((System.Drawing.Image)(resources.GetObject("ValidrepositoryItemCheckEdit.ImageOptions.ImageGrayed")));
            this.ValidrepositoryItemCheckEdit.ImageOptions.ImageUnchecked = ((System.Drawing.Image)(resources.GetObject("ValidrepositoryItemCheckEdit.ImageOptions.ImageUnchecked")));
            this.ValidrepositoryItemCheckEdit.Name = "ValidrepositoryItemCheckEdit";
            this.ValidrepositoryItemCheckEdit.ReadOnly = true;
            this.ValidrepositoryItemCheckEdit.ValueChecked = ((short)(1));
            this.ValidrepositoryItemCheckEdit.ValueGrayed = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.ValidrepositoryItemCheckEdit.ValueUnchecked = ((short)(0));
            this.ValidrepositoryItemCheckEdit.QueryCheckStateByValue += new DevExpress.XtraEditors.Controls.QueryCheckStateByValueEventHandler(this.ValidrepositoryItemCheckEdit_QueryCheckStateByValue);
            // 
            // Root
            // 
            this.Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.Root.GroupBordersVisible = false;
            this.Root.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem2,
            this.InitialDateControlItem,
            this.EndDateControlItem,
            this.layoutControlItem6,
            this.emptySpaceItem1,
            this.layoutControlItem1});
            this.Root.Name = "Root";
            this.Root.Size = new System.Drawing.Size(898, 436);
            this.Root.TextVisible = false;
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.FiltrosRadioGroup;
            this.layoutControlItem2.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Size = new System.Drawing.Size(314, 29);
            this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem2.TextVisible = false;
            // 
            // InitialDateControlItem
            // 
            this.InitialDateControlItem.Control = this.FechaInicioDateEdit;
            this.InitialDateControlItem.Location = new System.Drawing.Point(314, 0);
            this.InitialDateControlItem.MaxSize = new System.Drawing.Size(178, 24);
            this.InitialDateControlItem.MinSize = new System.Drawing.Size(178, 24);
            this.InitialDateControlItem.Name = "InitialDateControlItem";
            this.InitialDateControlItem.Size = new System.Drawing.Size(178, 29);
            this.InitialDateControlItem.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.InitialDateControlItem.Text = "Del:";
            this.InitialDateControlItem.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.AutoSize;
            this.InitialDateControlItem.TextSize = new System.Drawing.Size(19, 13);
            this.InitialDateControlItem.TextToControlDistance = 5;
            // 
            // EndDateControlItem
            // 
            this.EndDateControlItem.Control = this.FechaTerminoDateEdit;
            this.EndDateControlItem.Location = new System.Drawing.Point(492, 0);
            this.EndDateControlItem.MaxSize = new System.Drawing.Size(171, 24);
            this.EndDateControlItem.MinSize = new System.Drawing.Size(171, 24);
            this.EndDateControlItem.Name = "EndDateControlItem";
            this.EndDateControlItem.Size = new System.Drawing.Size(171, 29);
            this.EndDateControlItem.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.EndDateControlItem.Text = "al:";
            this.EndDateControlItem.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.AutoSize;
            this.EndDateControlItem.TextSize = new System.Drawing.Size(12, 13);
            this.EndDateControlItem.TextToControlDistance = 5;
            // 
            // layoutControlItem6
            // 
            this.layoutControlItem6.Control = this.BuscarButton;
            this.layoutControlItem6.Location = new System.Drawing.Point(663, 0);
            this.layoutControlItem6.MaxSize = new System.Drawing.Size(75, 26);
            this.layoutControlItem6.MinSize = new System.Drawing.Size(75, 26);
            this.layoutControlItem6.Name = "layoutControlItem6";
            this.layoutControlItem6.Size = new System.Drawing.Size(75, 29);
            this.layoutControlItem6.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem6.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem6.TextVisible = false;
            // 
            // emptySpaceItem1
            // 
            this.emptySpaceItem1.AllowHotTrack = false;
            this.emptySpaceItem1.Location = new System.Drawing.Point(738, 0);
            this.emptySpaceItem1.Name = "emptySpaceItem1";
            this.emptySpaceItem1.Size = new System.Drawing.Size(140, 29);
            this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.NotificacionesGridControl;
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 29);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(878, 387);
            this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem1.TextVisible = false;
            // 
            // GeneralRibbonPage
            // 
            this.GeneralRibbonPage.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.GeneralPageGroup,
            this.ProcesosPageGroup});
            this.GeneralRibbonPage.Name = "GeneralRibbonPage";
            this.GeneralRibbonPage.Text = "General";
            // 
            // GeneralPageGroup
            // 
            this.GeneralPageGroup.ItemLinks.Add(this.CambiarPrioridadButtonItem);
            this.GeneralPageGroup.ItemLinks.Add(this.ValidNotificationbarButtonItem);
            this.GeneralPageGroup.ItemLinks.Add(this.ValidarAcusebarButtonItem);
            this.GeneralPageGroup.Name = "GeneralPageGroup";
            this.GeneralPageGroup.Text = "General";
            // 
            // CambiarPrioridadButtonItem
            // 
            this.CambiarPrioridadButtonItem.Caption = "Cambiar prioridad";
            this.CambiarPrioridadButtonItem.Id = 9;
            this.CambiarPrioridadButtonItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("CambiarPrioridadButtonItem.ImageOptions.Image")));
            this.CambiarPrioridadButtonItem.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("CambiarPrioridadButtonItem.ImageOptions.LargeImage")));
            this.CambiarPrioridadButtonItem.Name = "CambiarPrioridadButtonItem";
            toolTipTitleItem9.Text = "Cambiar prioridad";
            toolTipItem5.Text = "Permite cambiar la prioridad de la notificación seleccionada.";
            toolTipTitleItem10.Text = "RalleNia";
            superToolTip5.Items.Add(toolTipTitleItem9);
            superToolTip5.Items.Add(toolTipItem5);
            superToolTip5.Items.Add(toolTipSeparatorItem5);
            superToolTip5.Items.Add(toolTipTitleItem10);
            this.CambiarPrioridadButtonItem.SuperTip = superToolTip5;
            this.CambiarPrioridadButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.CambiarPrioridadButtonItem_ItemClick);
            // 
            // ValidNotificationbarButtonItem
            // 
            this.ValidNotificationbarButtonItem.Caption = "Validar x Acuse";
            this.ValidNotificationbarButtonItem.Id = 12;
            this.ValidNotificationbarButtonItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("ValidNotificationbarButtonItem.ImageOptions.Image")));
            this.ValidNotificationbarButtonItem.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("ValidNotificationbarButtonItem.ImageOptions.LargeImage")));
            this.ValidNotificationbarButtonItem.Name = "ValidNotificationbarButtonItem";
            toolTipTitleItem11.Text = "Validar x Acuse";
            toolTipItem6.Text = "Permite la verificación de la autenticidad de la notificación ante el SAT, en base a los datos del Acuse de notiicación.";
            toolTipTitleItem12.Text = "RalleNia";
            superToolTip6.Items.Add(toolTipTitleItem11);
            superToolTip6.Items.Add(toolTipItem6);
            superToolTip6.Items.Add(toolTipSeparatorItem6);
            superToolTip6.Items.Add(toolTipTitleItem12);
            this.ValidNotificationbarButtonItem.SuperTip = superToolTip6;
            this.ValidNotificationbarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ValidNotificationbarButtonItem_ItemClick);
            // 
            // ValidarAcusebarButtonItem
            // 
            this.ValidarAcusebarButtonItem.Caption = "Validar x Constancia";
            this.ValidarAcusebarButtonItem.Id = 13;
            this.ValidarAcusebarButtonItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("ValidarAcusebarButtonItem.ImageOptions.Image")));
            this.ValidarAcusebarButtonItem.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("ValidarAcusebarButtonItem.ImageOptions.LargeImage")));
            this.ValidarAcusebarButtonItem.Name = "ValidarAcusebarButtonItem";
            toolTipTitleItem13.Text = "Validar x Constancia";
            toolTipItem7.Text = "Permite validar la autenticidad de la notificación en base a los datos de la Constancia de notificación.";
            toolTipTitleItem14.Text = "RalleNia";
            superToolTip7.Items.Add(toolTipTitleItem13);
            superToolTip7.Items.Add(toolTipItem7);
            superToolTip7.Items.Add(toolTipSeparatorItem7);
            superToolTip7.Items.Add(toolTipTitleItem14);
            this.ValidarAcusebarButtonItem.SuperTip = superToolTip7;
            this.ValidarAcusebarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ValidarAcusebarButtonItem_ItemClick);
            // 
            // ProcesosPageGroup
            // 
            this.ProcesosPageGroup.ItemLinks.Add(this.SincronizarNotificacionesButtonItem);
            this.ProcesosPageGroup.Name = "ProcesosPageGroup";
            this.ProcesosPageGroup.Text = "Procesos";
            // 
            // SincronizarNotificacionesButtonItem
            // 
            this.SincronizarNotificacionesButtonItem.Caption = "Sincronizar notificaciones";
            this.SincronizarNotificacionesButtonItem.Id = 10;
            this.SincronizarNotificacionesButtonItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("SincronizarNotificacionesButtonItem.ImageOptions.Image")));
            this.SincronizarNotificacionesButtonItem.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("SincronizarNotificacionesButtonItem.ImageOptions.LargeImage")));
            this.SincronizarNotificacionesButtonItem.Name = "SincronizarNotificacionesButtonItem";
            toolTipTitleItem15.Text = "Sincronizar notificaciones";
            toolTipItem8.Text = "Permite obtener las notificaciones del buzón tributario.";
            toolTipTitleItem16.Text = "RalleNia";
            superToolTip8.Items.Add(toolTipTitleItem15);
            superToolTip8.Items.Add(toolTipItem8);
            superToolTip8.Items.Add(toolTipSeparatorItem8);
            superToolTip8.Items.Add(toolTipTitleItem16);
            this.SincronizarNotificacionesButtonItem.SuperTip = superToolTip8;
            this.SincronizarNotificacionesButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.SincronizarNotificacionesButtonItem_ItemClick);
            // 
            // RefrescarDatosButton
            // 
            this.RefrescarDatosButton.Caption = "Refrescar datos";
            this.RefrescarDatosButton.Id = 11;
            this.RefrescarDatosButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("RefrescarDatosButton.ImageOptions.Image")));
            this.RefrescarDatosButton.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("RefrescarDatosButton.ImageOptions.LargeImage")));
            this.RefrescarDatosButton.Name = "RefrescarDatosButton";
            toolTipTitleItem17.Text = "Refrescar datos";
            toolTipItem9.Text = "Permite recargar todas las notificaciones.";
            toolTipTitleItem18.Text = "RalleNia";
            superToolTip9.Items.Add(toolTipTitleItem17);
            superToolTip9.Items.Add(toolTipItem9);
            superToolTip9.Items.Add(toolTipSeparatorItem9);
            superToolTip9.Items.Add(toolTipTitleItem18);
            this.RefrescarDatosButton.SuperTip = superToolTip9;
            // 
            // xBTP110010
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(898, 599);
            this.IconOptions.Icon = ((System.Drawing.Icon)(resources.GetObject("xBTP110010.IconOptions.Icon")));
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "xBTP110010";
            this.ProgramadorAutor = "Mario Torres";
            this.Text = "Notificaciones";
            this.Load += new System.EventHandler(this.xBTP110010_Load);
            ((System.ComponentModel.ISupportInitialize)(this.RibbonControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ClientPanel)).EndInit();
            this.ClientPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.GeneralSmallImageCollection)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.RepositoryItemProgressBar1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.FechaTerminoDateEdit.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.FechaTerminoDateEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.FechaInicioDateEdit.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.FechaInicioDateEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.FiltrosRadioGroup.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.NotificacionesGridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.NotificacionesGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ReadCheckEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ButtonAvisoNotificacion)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ButtonActoAdministrativo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ButtonAcuseNotificacion)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ValidrepositoryItemCheckEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Root)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.InitialDateControlItem)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.EndDateControlItem)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
