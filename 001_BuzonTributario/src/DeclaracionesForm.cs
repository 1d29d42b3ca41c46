/*
 * Drives a ribbon form that lists declarations in a master-detail grid, where each row can expand
 * into its Obligaciones, filtered either by fiscal year and optional month or by a month range. A
 * search runs LoadDataEspecifico or LoadDataRangos inside a thread handed to callBack, and those
 * methods report back through StepCustom strings (SHOWSPLASH, SHOWFORM, ERROR, FINISHED) that
 * CallBack_GralCallBack turns into splash, grid-binding and cursor changes. The sync buttons start
 * a process object whose progress, error and finished events drive a wait form kept in splash; the
 * non-annual ones first ask for a year through the shared input box. Every click handler is gated
 * by the inherited bEnableEvents flag, cleared on entry and restored in finally, so clicks that
 * arrive while a handler runs are ignored. DeclaracionesForm_Load must run before anything else,
 * because it creates the business objects, the callback, the year lists and the input box that the
 * other handlers rely on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using System.Globalization;

using MinetraCore;
using MinetraLogic;
using MinetraPresentation;
using LORVAVEX.EVRERA.BackgroundTask;
using LORVAVEX.EVRERA.Utils;
using LORVAVEX.EVRERA.Controls;

using BuzonTributarioCore.EntityObjects;
using BuzonTributarioCore.BusinessLayer;
using BuzonTributarioCore.Classes;
using DevExpress.XtraSplashScreen;
using LORVAVEX.MINETRA.WinForms;

namespace BuzonTributario
{
    public partial class DeclaracionesForm : LORVAVEX.MINETRA.WinForms.eBookGeneralRibbonForm
    {
        #region Attributes
        /// <summary>
        /// Relays the background search steps to CallBack_GralCallBack; it is created and
        /// subscribed in DeclaracionesForm_Load, so every search depends on Load having run first.
        /// </summary>
        CLS_BackgroundCallBack callBack;
        /// <summary>
        /// Loading overlay that is shown on SHOWSPLASH and hidden on ERROR or FINISHED during grid
        /// searches; it is separate from splash, which only the sync processes use.
        /// </summary>
        CTRL_LoadingSplash loadingSplash;
        /// <summary>
        /// Wait form used by the sync processes. SetMessageToSplash creates it on demand and
        /// CloseSplash disposes it and sets it back to null, so it only exists while a sync is
        /// showing progress.
        /// </summary>
        SplashScreenManager splash;
        /// <summary>
        /// Dialog settings shared by all the non-annual sync buttons; they are built once in
        /// InitEjercicioInputBox and reused on every click.
        /// </summary>
        DevExpress.XtraEditors.XtraInputBoxArgs xtraInputBoxArgs;
        /// <summary>
        /// Year picker shown inside the input box; InitEjercicioComboBox creates it and fills it
        /// with the same years as EjercicioComboBox.
        /// </summary>
        DevExpress.XtraEditors.ComboBoxEdit ejercicioInput;
        /// <summary>
        /// Data access for declarations: queries by year, period or range, tax calculation, and
        /// opening the stored Declaracion, Acuse and Pago files.
        /// </summary>
        CLS_Declaracion_BAL declaracionBAL;
        /// <summary>
        /// Data access for the detail rows; it is used only to open the Archivo file of a focused
        /// obligation.
        /// </summary>
        CLS_DeclaracionObligacion_BAL declaracionDET_BAL;
        /// <summary>
        /// When true, searches ask the business layer for declarations with a balance in favour
        /// only; SoloSaldoAFavorButtonItem_ItemClick flips it and then runs the search again.
        /// </summary>
        bool soloSaldoAFavor = false;
        #endregion

        #region Constructor
        /// <summary>
        /// Only builds the designer controls here; the business objects, the year lists and the
        /// callback wiring are deferred to DeclaracionesForm_Load.
        /// </summary>
        public DeclaracionesForm()
        {
            InitializeComponent();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Prepares the dialog the non-annual sync buttons show to ask for a fiscal year.
        /// ejercicioInput must already exist (InitEjercicioComboBox creates it), otherwise the
        /// Properties access below throws and the exception is rethrown with this method's name.
        /// </summary>
        private void InitEjercicioInputBox()
        {
            try
            {
                xtraInputBoxArgs = new DevExpress.XtraEditors.XtraInputBoxArgs();
                xtraInputBoxArgs.Caption = "Selección de Ejercicio fiscal";
                xtraInputBoxArgs.Prompt = "Ejercicio fiscal:";
                // Uses the prefilled year combo as the dialog's editor, so the value the dialog
                // returns is one of the int years added in InitEjercicioComboBox, which
                // Convert.ToInt32 later reads back.
                xtraInputBoxArgs.Editor = ejercicioInput;
                xtraInputBoxArgs.DefaultResponse = DateTime.Now.Year;

                ejercicioInput.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
                // Gives the dialog window the same icon as this form each time it is shown.
                xtraInputBoxArgs.Showing += (s, e) =>
                    e.Form.Icon = base.Icon;
            }
            catch (Exception exception)
            {
                throw new Exception($"InitEjercicioInputBox: {exception.Message}");
            }
        }
        /// <summary>
        /// Fills both year pickers in descending order from the current year down to 2000 inclusive
        /// and selects the first entry. For a current year of 2030 that gives 31 items and selects
        /// 2030. It also creates ejercicioInput, which InitEjercicioInputBox needs.
        /// </summary>
        private void InitEjercicioComboBox()
        {
            try
            {
                var fecha = DateTime.Now;

                var current = fecha.Year;

                ejercicioInput = new DevExpress.XtraEditors.ComboBoxEdit();

                // Both lists are filled in the same loop, so their indexes line up: index 0 is
                // always the current year.
                for (int i = current; i >= 2000; i--)
                {
                    EjercicioComboBox.Properties.Items.Add(i);
                    ejercicioInput.Properties.Items.Add(i);
                }

                EjercicioComboBox.SelectedIndex = 0;
                ejercicioInput.SelectedIndex = 0;
            }
            catch (Exception exception)
            {
                throw new Exception($"InitEjercicioComboBox: {exception.Message}");
            }
        }
        /// <summary>
        /// Search for the "Específico" filter. It reads the year and month combos, queries either
        /// the whole year or a single month, runs CalculateTaxes over the result and posts it as
        /// SHOWFORM. Any failure is posted as ERROR, and FINISHED is always posted last so the
        /// handler restores the cursor and the splash.
        /// </summary>
        private void LoadDataEspecifico()
        {
            try
            {
                // Asks CallBack_GralCallBack to show the loading overlay with this caption;
                // MssgDet is not set here, so the description gets whatever that property holds by
                // default.
                this.callBack.FireEvent(new CLS_BackgroundResponseInfo
                {
                    StepCustom = "SHOWSPLASH",
                    MssgGral = "Cargando Datos..."
                });

                // EjercicioComboBox holds only ints from InitEjercicioComboBox. BuscarButton_Click
                // rejects empty text before this runs, so the conversion normally succeeds.
                var ejercicio = Convert.ToInt32(EjercicioComboBox.Text.Trim());
                var periodo = PeriodoComboBox.Text.Trim();
                // The first Periodo item is an empty string. Choosing it, or leaving the combo
                // blank, trims to empty and queries the whole fiscal year; any month name queries
                // that month alone.
                var data = string.IsNullOrEmpty(periodo) ? declaracionBAL.GetEntityObjectsByEjercicio(ejercicio, soloSaldoAFavor) :
                    declaracionBAL.GetEntityObjectsByEjercicioPeriodo(ejercicio, periodo, soloSaldoAFavor);
                // Taxes are calculated on the returned data before it is bound, so the IVA, ISR
                // and IEPS columns and their sums show the values CalculateTaxes produced.
                data = declaracionBAL.CalculateTaxes(data);

                // The data travels inside the response object, and CallBack_GralCallBack binds it
                // as the grid's DataSource.
                this.callBack.FireEvent(new CLS_BackgroundResponseInfo
                {
                    StepCustom = "SHOWFORM",
                    Obj = data
                });
            }
            catch (Exception ex)
            {
                // The exception message is prefixed with this method's name and shown by the ERROR
                // branch, which also re-enables events and hides the overlay.
                this.callBack.FireEvent(new CLS_BackgroundResponseInfo
                {
                    StepCustom = "ERROR",
                    MssgGral = $"LoadDataEspecifico: {ex.Message}"
                });
            }
            finally
            {
                // Runs after success and after failure alike, so the overlay is hidden and
                // bEnableEvents is restored in every case.
                this.callBack.FireEvent(new CLS_BackgroundResponseInfo
                {
                    StepCustom = "FINISHED"
                });
            }
        }
        /// <summary>
        /// Search for the "Rangos" filter. It expands the start to end date span into one (year,
        /// month name) pair per month and queries all the pairs at once. It posts the same
        /// SHOWSPLASH, SHOWFORM or ERROR, and FINISHED sequence as LoadDataEspecifico.
        /// </summary>
        private void LoadDataRangos()
        {
            try
            {
                this.callBack.FireEvent(new CLS_BackgroundResponseInfo
                {
                    StepCustom = "SHOWSPLASH",
                    MssgGral = "Cargando Datos..."
                });

                // Month names come from the es-MX culture so they are Spanish, matching the
                // Periodo values the combo offers and the values the custom sort parses.
                CultureInfo culture = new CultureInfo("es-MX", false);
                DateTimeFormatInfo dateTimeFormatInfo = culture.DateTimeFormat;
                var periodos = new List<string>();
                var ejercicios = new List<string>();

                // Only the date values of the two editors are read; LoadPropertiesDateEdit
                // restricts them to year and month selection, but the day of each date still takes
                // part in the comparison below.
                var initialDate = InitialDateEdit.DateTime;
                var finalDate = FinalDateEdit.DateTime;
                // The loop steps one month at a time while the date is on or before the end date.
                // Example: a start on day 15 of month M and an end on day 10 of month M+3 yields
                // M, M+1 and M+2; the next step lands on day 15 of M+3, after the end, so that
                // month is left out. If the start is after the end, both lists stay empty.
                while (initialDate <= finalDate)
                {
                    // The es-MX name is lowercase, for example "marzo", and the current culture's
                    // TextInfo makes it "Marzo", the form the Periodo combo lists. periodos[i] and
                    // ejercicios[i] always belong to the same month.
                    periodos.Add(CultureInfo.CurrentCulture.TextInfo.ToTitleCase(dateTimeFormatInfo.GetMonthName(initialDate.Month)));
                    ejercicios.Add(initialDate.ToString("yyyy"));
                    initialDate = initialDate.AddMonths(1);
                }


                // The two lists are passed side by side, so a range spanning two years gives pairs
                // such as ("2023","Diciembre") and ("2024","Enero").
                var data = declaracionBAL.GetEntityObjectsByEjercicioPeriodoRangos(ejercicios, periodos, soloSaldoAFavor);


                // Taxes are calculated inline here, which gives the same result shape as
                // LoadDataEspecifico.
                this.callBack.FireEvent(new CLS_BackgroundResponseInfo
                {
                    StepCustom = "SHOWFORM",
                    Obj = declaracionBAL.CalculateTaxes(data)
                });
            }
            catch (Exception ex)
            {
                this.callBack.FireEvent(new CLS_BackgroundResponseInfo
                {
                    StepCustom = "ERROR",
                    MssgGral = $"LoadDataRangos: {ex.Message}"
                });
            }
            finally
            {
                this.callBack.FireEvent(new CLS_BackgroundResponseInfo
                {
                    StepCustom = "FINISHED"
                });
            }
        }
        /// <summary>
        /// Starts the provisional-declarations sync for the given year and returns once Start
        /// returns. From then on the process events, not this method, close the wait form and
        /// report success or failure.
        /// </summary>
        private void SyncDeclarations(int Ejercicio)
        {
            try
            {
                SetMessageToSplash("Por favor espere...", "Sincronizando declaraciones");
                // Configures the process object. Ejercicio is the year chosen in the input box,
                // and CurrentProcess selects which kind of data this run fetches.
                CLS_SATDeclaraciones SATProcess = new CLS_SATDeclaraciones()
                {
                    CurrentProcess = CLS_SATDeclaraciones.Process.Declaraciones,
                    Ejercicio = Ejercicio,
                    IsHistoric = false,
                    TimeOut = 0,
                    WaitForFinish = false
                };
                // Each progress report replaces the wait form's caption and description;
                // SetMessageToSplash recreates the form if it has already been closed.
                SATProcess.OnProgressChanged += (s, e) =>
                {
                    SetMessageToSplash(e.Caption, e.Description);
                };
                // On error the wait form closes and the process's ErrorMessage is shown. The
                // finished handler checks the same property, so a failed run does not also show
                // the success message.
                SATProcess.OnError += (s, e) =>
                {
                    CloseSplash();
                    MessageBox.Show($"SyncDeclarations: {SATProcess.ErrorMessage}", "Información",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                };
                // CloseSplash may already have run in OnError; because splash is set back to null
                // there, a second call does nothing.
                SATProcess.OnFinished += (s, e) =>
                {
                    CloseSplash();
                    if (string.IsNullOrEmpty(SATProcess.ErrorMessage))
                    {
                        MessageBox.Show("Sincronización de declaraciones completada satisfactoriamente", "Información",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                };
                // The handlers are attached before Start so that early progress or error events
                // are not missed.
                SATProcess.Start();
            }
            catch (Exception exception)
            {
                // If building or starting the process throws, the wait form opened above is closed
                // before the exception is rethrown to the click handler, which shows it.
                CloseSplash();
                throw new Exception($"SyncDeclarations: {exception.Message}");
            }
        }

        /// <summary>
        /// Same flow as SyncDeclarations, but for the Obligaciones process, which fetches the
        /// per-obligation details that the grid shows as its detail level.
        /// </summary>
        private void SyncMandatoryDeclarations(int Ejercicio)
        {
            try
            {
                SetMessageToSplash("Por favor espere...", "Sincronizando obligaciones de declaraciones");
                CLS_SATDeclaraciones SATProcess = new CLS_SATDeclaraciones()
                {
                    CurrentProcess = CLS_SATDeclaraciones.Process.Obligaciones,
                    Ejercicio = Ejercicio,
                    IsHistoric = false,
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
                    MessageBox.Show($"SyncMandatoryDeclarations: {SATProcess.ErrorMessage}", "Información",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                };
                SATProcess.OnFinished += (s, e) =>
                {
                    CloseSplash();
                    if (string.IsNullOrEmpty(SATProcess.ErrorMessage))
                    {
                        MessageBox.Show("Sincronización de obligaciones completada satisfactoriamente", "Información",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                };
                SATProcess.Start();
            }
            catch (Exception exception)
            {
                CloseSplash();
                throw new Exception($"SyncMandatoryDeclarations: {exception.Message}");
            }
        }
        /// <summary>
        /// Syncs DIOT metadata for a whole calendar year. Instead of a year field, the process
        /// receives the first and last day of that year as a date range, for example 1 January to
        /// 31 December of the chosen year.
        /// </summary>
        private void SyncDIOT(int Ejercicio)
        {
            try
            {
                SetMessageToSplash("Por favor espere...", "Sincronizando Declaraciones Informativas de Operaciones con Terceros");
                var firstDate = new DateTime(Ejercicio, 1, 1);
                var lastDate = new DateTime(Ejercicio, 12, 31);
                CLS_SATDIOT SATProcess = new CLS_SATDIOT() 
                { 
                    InitialDate = firstDate,
                    EndDate = lastDate,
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
                    MessageBox.Show($"SyncDIOT: {SATProcess.ErrorMessage}", "Información",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                };
                SATProcess.OnFinished += (s, e) =>
                {
                    CloseSplash();
                    if (string.IsNullOrEmpty(SATProcess.ErrorMessage))
                    {
                        MessageBox.Show("Sincronización de declaraciones informativas de operaciones con terceros completada satisfactoriamente", 
                            "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);

                        // Only on success, the status bar shows how many statements the process
                        // reported finding for that year.
                        this.SetProgramMessage($"Ejercicio {Ejercicio}: {SATProcess.StatementsFoundCount} declaraciones sincronizadas");
                    }
                };
                SATProcess.Start();
            }
            catch (Exception exception)
            {
                CloseSplash();
                throw new Exception($"SyncDIOT: {exception.Message}");
            }
        }
        /// <summary>
        /// Same flow as SyncDeclarations, with CurrentProcess set to Acuses.
        /// </summary>
        private void SyncAcuses(int Ejercicio)
        {
            try
            {
                SetMessageToSplash("Por favor espere...", "Sincronizando acuses");
                CLS_SATDeclaraciones SATProcess = new CLS_SATDeclaraciones()
                {
                    CurrentProcess = CLS_SATDeclaraciones.Process.Acuses,
                    Ejercicio = Ejercicio,
                    IsHistoric = false,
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
                    MessageBox.Show($"SyncAcuses: {SATProcess.ErrorMessage}", "Información",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                };
                SATProcess.OnFinished += (s, e) =>
                {
                    CloseSplash();
                    if (string.IsNullOrEmpty(SATProcess.ErrorMessage))
                    {
                        MessageBox.Show("Sincronización de acuses completada satisfactoriamente", "Información",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                };
                SATProcess.Start();
            }
            catch (Exception exception)
            {
                CloseSplash();
                throw new Exception($"SyncAcuses: {exception.Message}");
            }
        }
        /// <summary>
        /// Same flow as SyncDeclarations, with CurrentProcess set to Pagadas; unlike the other
        /// year-based syncs it leaves WaitForFinish at the value the class starts with.
        /// </summary>
        private void SyncPagadas(int Ejercicio)
        {
            try
            {
                SetMessageToSplash("Por favor espere...", "Sincronizando acuses de pago");
                CLS_SATDeclaraciones SATProcess = new CLS_SATDeclaraciones()
                {
                    CurrentProcess = CLS_SATDeclaraciones.Process.Pagadas,
                    Ejercicio = Ejercicio,
                    IsHistoric = false,
                    TimeOut = 0
                };
                SATProcess.OnProgressChanged += (s, e) =>
                {
                    SetMessageToSplash(e.Caption, e.Description);
                };
                SATProcess.OnError += (s, e) =>
                {
                    CloseSplash();
                    MessageBox.Show($"SyncPagadas: {SATProcess.ErrorMessage}", "Información",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                };
                SATProcess.OnFinished += (s, e) =>
                {
                    CloseSplash();
                    if (string.IsNullOrEmpty(SATProcess.ErrorMessage))
                    {
                        MessageBox.Show("Sincronización de acuses de pago completada satisfactoriamente", "Información",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                };
                SATProcess.Start();
            }
            catch (Exception exception)
            {
                CloseSplash();
                throw new Exception($"SyncPagadas: {exception.Message}");
            }
        }
        /// <summary>
        /// Annual sync for declarations. It takes no year: CLS_SATDeclaracionAnual is configured
        /// only with the process kind and TimeOut, so its handler shows no input box.
        /// </summary>
        private void SyncDeclarationsAnual()
        {
            try
            {
                SetMessageToSplash("Por favor espere...", "Sincronizando declaraciones anual");
                CLS_SATDeclaracionAnual SATProcess = new CLS_SATDeclaracionAnual
                {
                    CurrentProcess = CLS_SATDeclaracionAnual.Process.Declaraciones,
                    TimeOut = 0
                };
                SATProcess.OnProgressChanged += (s, e) =>
                {
                    SetMessageToSplash(e.Caption, e.Description);
                };
                SATProcess.OnError += (s, e) =>
                {
                    CloseSplash();
                    MessageBox.Show($"SyncPagadas: {SATProcess.ErrorMessage}", "Información",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                };
                SATProcess.OnFinished += (s, e) =>
                {
                    CloseSplash();
                    if (string.IsNullOrEmpty(SATProcess.ErrorMessage))
                    {
                        MessageBox.Show("Sincronización de declaraciones anual completada satisfactoriamente", "Información",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                };
                SATProcess.Start();
            }
            catch (Exception exception)
            {
                CloseSplash();
                throw new Exception($"SyncPagadas: {exception.Message}");
            }
        }
        /// <summary>
        /// Annual sync for acknowledgements; it follows the same pattern as SyncDeclarationsAnual
        /// with the Acuses process.
        /// </summary>
        private void SyncAcusesAnual()
        {
            try
            {
                SetMessageToSplash("Por favor espere...", "Sincronizando acuses anual");
                CLS_SATDeclaracionAnual SATProcess = new CLS_SATDeclaracionAnual
                {
                    CurrentProcess = CLS_SATDeclaracionAnual.Process.Acuses,
                    TimeOut = 0
                };
                SATProcess.OnProgressChanged += (s, e) =>
                {
                    SetMessageToSplash(e.Caption, e.Description);
                };
                SATProcess.OnError += (s, e) =>
                {
                    CloseSplash();
                    MessageBox.Show($"SyncPagadas: {SATProcess.ErrorMessage}", "Información",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                };
                SATProcess.OnFinished += (s, e) =>
                {
                    CloseSplash();
                    if (string.IsNullOrEmpty(SATProcess.ErrorMessage))
                    {
                        MessageBox.Show("Sincronización de acuses anual completada satisfactoriamente", "Información",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                };
                SATProcess.Start();
            }
            catch (Exception exception)
            {
                CloseSplash();
                throw new Exception($"SyncPagadas: {exception.Message}");
            }
        }
        /// <summary>
        /// Annual sync for payment receipts, using the Pagadas process of the annual class.
        /// </summary>
        private void SyncPagadasAnual()
        {
            try
            {
                SetMessageToSplash("Por favor espere...", "Sincronizando acuses de pago anual");
                CLS_SATDeclaracionAnual SATProcess = new CLS_SATDeclaracionAnual
                {
                    CurrentProcess = CLS_SATDeclaracionAnual.Process.Pagadas,
                    TimeOut = 0
                };
                SATProcess.OnProgressChanged += (s, e) =>
                {
                    SetMessageToSplash(e.Caption, e.Description);
                };
                SATProcess.OnError += (s, e) =>
                {
                    CloseSplash();
                    MessageBox.Show($"SyncPagadas: {SATProcess.ErrorMessage}", "Información",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                };
                SATProcess.OnFinished += (s, e) =>
                {
                    CloseSplash();
                    if (string.IsNullOrEmpty(SATProcess.ErrorMessage))
                    {
                        MessageBox.Show("Sincronización de acuses de pago anual completada satisfactoriamente", "Información",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                };
                SATProcess.Start();
            }
            catch (Exception exception)
            {
                CloseSplash();
                throw new Exception($"SyncPagadas: {exception.Message}");
            }
        }
        /// <summary>
        /// Annual sync for obligations, using the Obligaciones process of the annual class.
        /// </summary>
        private void SyncObligatoriasAnual()
        {
            try
            {
                SetMessageToSplash("Por favor espere...", "Sincronizando obligaciones anual");
                CLS_SATDeclaracionAnual SATProcess = new CLS_SATDeclaracionAnual
                {
                    CurrentProcess = CLS_SATDeclaracionAnual.Process.Obligaciones,
                    TimeOut = 0
                };
                SATProcess.OnProgressChanged += (s, e) =>
                {
                    SetMessageToSplash(e.Caption, e.Description);
                };
                SATProcess.OnError += (s, e) =>
                {
                    CloseSplash();
                    MessageBox.Show($"SyncPagadas: {SATProcess.ErrorMessage}", "Información",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                };
                SATProcess.OnFinished += (s, e) =>
                {
                    CloseSplash();
                    if (string.IsNullOrEmpty(SATProcess.ErrorMessage))
                    {
                        MessageBox.Show("Sincronización de obligaciones anual completada satisfactoriamente", "Información",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                };
                SATProcess.Start();
            }
            catch (Exception exception)
            {
                CloseSplash();
                throw new Exception($"SyncPagadas: {exception.Message}");
            }
        }
        /// <summary>
        /// Decides whether a row with a balance in favour is highlighted. It returns true only for
        /// the latest-filed declaration of its year and month that has SaldoFavor &gt; 0 and the
        /// same IVA status as the row, or for rows at or after it. Example: declarations A, B and C
        /// of one period, filed in that order, where B and C qualify: B gets index 1 against last
        /// index 2, so false; C gets 2 against 2, so true.
        /// </summary>
        private bool DeclarationRowNeededPaint(CLS_Declaracion_Info declaracionInfo, bool hasIVA)
        {
            try
            {
                bool result = true;
                // Siblings are the bound rows with the same Ejercicio and Periodo, sorted by
                // filing date. If the DataSource is not a List<CLS_Declaracion_Info>, the as-cast
                // yields null and the method returns true.
                var declaraciones = (this.DeclaracionesGridControl.DataSource as List<CLS_Declaracion_Info>)
                    ?.FindAll(x => x.Ejercicio == declaracionInfo.Ejercicio
                    && x.Periodo == declaracionInfo.Periodo)?.OrderBy(x => x.FechaPresentacion).ToList();

                if (declaraciones == null || declaraciones.Count < 1)
                {
                    return result;
                }
                // The row itself is among its siblings, so this index is normally 0 or more.
                int indexActualRow = declaraciones.FindIndex(
                    declaracion => declaracion.Id == declaracionInfo.Id);
                // Finds the last sibling with a positive balance in favour whose IVA-obligation
                // presence equals hasIVA, so rows with and without IVA are ranked separately. When
                // none matches, the result is -1 and the comparison below returns true.
                int indexLastRow = declaraciones.FindLastIndex(
                    declaracion => declaracion.SaldoFavor > 0 && hasIVA == declaracion.Obligaciones.Exists(ob=> ob.Concepto.Contains("IMPUESTO AL VALOR AGREGADO")));

                result = indexActualRow >= indexLastRow;
                return result;
            }
            catch (Exception exception)
            {
                throw new Exception($"DeclarationRowNeedPaint: {exception.Message}");
            }
        }
        /// <summary>
        /// Shows progress on the shared wait form, creating it first if needed and opening it if it
        /// is hidden, so it can be called both before a sync starts and from its progress events.
        /// </summary>
        private void SetMessageToSplash(string Caption, string Description)
        {
            if (splash == null)
            {
                // The manager is bound to this form and WaitForm1; the two false flags are passed
                // as they stand.
                splash = new SplashScreenManager(this, typeof(WaitForm1), false, false);
            }
            if (!splash.IsSplashFormVisible)
            {
                splash.ShowWaitForm();
            }
            splash.SetWaitFormCaption(Caption);
            splash.SetWaitFormDescription(Description);
        }
        /// <summary>
        /// Closes the wait form if it is visible, then disposes and clears the manager so the next
        /// SetMessageToSplash builds a new one. Calling it when splash is null does nothing.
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

        /// <summary>
        /// Hides the date range items, because the form opens on the specific filter, and turns
        /// both date editors into year-month pickers: the "Y" year-month mask is used for display,
        /// typing is disabled, clearing is off and the calendar opens in year view.
        /// </summary>
        public void LoadPropertiesDateEdit()
        {
            try
            {
                this.InitialLayoutControlItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                this.FinalLayoutControlItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;

                // With typing disabled and clearing off, the editor always holds a DateTime, which
                // LoadDataRangos reads without checking.
                this.InitialDateEdit.Properties.Mask.EditMask = "Y";
                this.InitialDateEdit.Properties.ShowClear = false;
                this.InitialDateEdit.Properties.Mask.UseMaskAsDisplayFormat = true;
                this.InitialDateEdit.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
                this.InitialDateEdit.Properties.VistaCalendarViewStyle = DevExpress.XtraEditors.VistaCalendarViewStyle.YearView;

                this.FinalDateEdit.Properties.Mask.EditMask = "Y";
                this.FinalDateEdit.Properties.ShowClear = false;
                this.FinalDateEdit.Properties.Mask.UseMaskAsDisplayFormat = true;
                this.FinalDateEdit.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
                this.FinalDateEdit.Properties.VistaCalendarViewStyle =   DevExpress.XtraEditors.VistaCalendarViewStyle.YearView;
            }
            catch (Exception exception)
            {
                throw new Exception($"LoadPropertiesDateEdit: {exception.Message}");
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// One-time setup. It creates the business objects and the callback, binds an empty list,
        /// fills the year pickers and configures the editors; any failure is shown in a message
        /// box. The order matters: InitEjercicioComboBox creates ejercicioInput before
        /// InitEjercicioInputBox uses it.
        /// </summary>
        private void DeclaracionesForm_Load(object sender, EventArgs e)
        {
            // bEnableEvents is the inherited re-entrancy flag. Each handler returns at once while
            // another one has it cleared.
            if(!bEnableEvents)
            {
                return;
            }
            try
            {
                bEnableEvents = false;
                this.Cursor = Cursors.WaitCursor;
                FormNameBarStaticItem.Caption = this.Name;
                this.SetProgramMessage("");

                declaracionBAL = new CLS_Declaracion_BAL();
                declaracionDET_BAL = new CLS_DeclaracionObligacion_BAL();

                callBack = new CLS_BackgroundCallBack();
                loadingSplash = new CTRL_LoadingSplash(this);
                // An empty typed list makes the grid start empty and lets
                // DeclarationRowNeededPaint's cast succeed before any search has run.
                DeclaracionesGridControl.DataSource = new List<CLS_Declaracion_Info>();
                // Subscribed before any search can run, so every step the load methods post
                // reaches CallBack_GralCallBack.
                callBack.GralCallBack += CallBack_GralCallBack;

                InitEjercicioComboBox();
                InitEjercicioInputBox();
                LoadPropertiesDateEdit();
            }
            catch (Exception exception)
            {
                MessageBox.Show($"DeclaracionesForm_Load: {exception.Message}", "Información",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                // Restored even if setup failed, so the form's other buttons still respond
                // afterwards.
                bEnableEvents = true;
                this.Cursor = Cursors.Default;
                this.SetProgramMessage("");
            }
        }
        /// <summary>
        /// Validates the filter choice and hands the matching load method to callBack inside a new
        /// Thread. The grid itself is updated later, when the SHOWFORM step arrives.
        /// </summary>
        private void BuscarButton_Click(object sender, EventArgs e)
        {
            if(!bEnableEvents)
            {
                return;
            }
            try
            {
                bEnableEvents = false;
                this.Cursor = Cursors.WaitCursor;
                this.SetProgramMessage("Buscando Declaraciones...");
                // Index 0 is the "Específico" radio item; any other index runs the range search.
                if (FilterRadioGroup.SelectedIndex == 0)
                {
                    // A missing year is raised as an exception so that the catch below reports it
                    // in the usual message box.
                    if (string.IsNullOrEmpty(EjercicioComboBox.Text))
                    {
                        throw new Exception("Debe seleccionar el ejercicio fiscal.");
                    }
                    // The thread is only created here and passed to RunMethod; LoadDataEspecifico
                    // reads the combo values when it runs.
                    callBack.RunMethod(new Thread(() => { LoadDataEspecifico(); }));
                }
                else
                {
                    // The range search needs no validation here, because the date editors always
                    // hold a value.
                    callBack.RunMethod(new Thread(() => { LoadDataRangos(); }));
                }


            }
            catch (Exception exception)
            {
                MessageBox.Show($"BuscarButton_Click: {exception.Message}", "Información",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                // Events are re-enabled as soon as the search has been handed off; the FINISHED
                // step sets the flag to true again when the load ends.
                bEnableEvents = true;
                this.Cursor = Cursors.Default;
                this.SetProgramMessage("");
            }
        }
        /// <summary>
        /// Opens the stored declaration file of the focused master row. The string passed to
        /// OpenDocument matches the column's FieldName, "Declaracion".
        /// </summary>
        private void DownloadFileButton_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            if(!bEnableEvents)
            {
                return;
            }
            try
            {
                bEnableEvents = false;
                this.Cursor = Cursors.WaitCursor;
                this.SetProgramMessage("Descargando archivo...");
                // The focused row is used rather than the clicked cell; clicking the cell's button
                // focuses that row first.
                var focusedObject = this.DeclaracionesGridView.GetFocusedRow();
                if (focusedObject is CLS_Declaracion_Info declaracionInfo)
                {
                    // Rows whose Declaracion is null never reach this point, because
                    // DeclaracionesGridView_ShowingEditor cancels the editor for them.
                    declaracionBAL.OpenDocument(declaracionInfo.Id, "Declaracion");
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show($"DownloadFileButton_ButtonClick: {exception.Message}", "Información",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                bEnableEvents = true;
                this.Cursor = Cursors.Default;
                this.SetProgramMessage("");
            }
        }
        /// <summary>
        /// Applies on the form the steps posted by the load methods. Unknown step names are
        /// ignored, and exceptions thrown here are shown in a message box, not passed to the
        /// sender.
        /// </summary>
        private void CallBack_GralCallBack(object sender, CLS_BackgroundResponse e)
        {
            try
            {
                switch (e.Response.StepCustom)
                {
                    // Shows the overlay and copies the caption and description from the response.
                    case "SHOWSPLASH":
                        {
                            this.loadingSplash.Show();
                            this.loadingSplash.SetCaption(e.Response.MssgGral);
                            this.loadingSplash.SetDescription(e.Response.MssgDet);
                        }
                        break;
                    // Binds the returned data, refreshes the grid and resizes columns to their
                    // content. Binding it replaces the list that DeclarationRowNeededPaint reads
                    // its siblings from.
                    case "SHOWFORM":
                        {
                            this.DeclaracionesGridControl.DataSource = e.Response.Obj;
                            this.DeclaracionesGridControl.Refresh();
                            this.DeclaracionesGridView.BestFitColumns();
                        }
                        break;

                    // Focuses the row whose handle is in IntValue and shows StrValue on the status
                    // bar. Neither load method in this form posts this step.
                    case "SETMESSAGE":
                        {
                            this.DeclaracionesGridView.FocusedRowHandle = e.Response.IntValue;
                            this.SetProgramMessage(e.Response.StrValue);
                        }
                        break;
                    case "SHOWMESSAGEBOX":
                        {
                            MessageBox.Show(e.Response.MssgGral, "Información",
                                MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        break;
                    // ERROR does the same cleanup as FINISHED and also shows the message. The load
                    // methods post FINISHED right after it, so the cleanup runs twice.
                    case "ERROR":
                        {
                            bEnableEvents = true;
                            this.loadingSplash.Hide();
                            this.Cursor = Cursors.Default;
                            MessageBox.Show(e.Response.MssgGral, "Error",
                                MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        break;
                    // Always the last step a load method posts. It re-enables events, resets the
                    // cursor and hides the overlay.
                    case "FINISHED":
                        {
                            bEnableEvents = true;
                            this.Cursor = Cursors.Default;
                            this.loadingSplash.Hide();
                        }
                        break;
                    default: break;
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show($"CallBack_GralCallBack: {exception.Message}", "Información",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Asks for a fiscal year through the shared input box, then starts the declarations sync
        /// for it. A null result skips the sync. The year the dialog returns is one of the ints
        /// from InitEjercicioComboBox, which Convert.ToInt32 reads back.
        /// </summary>
        private void SyncDeclaracionesButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if(!bEnableEvents)
            {
                return;
            }
            try
            {
                bEnableEvents = false;
                this.Cursor = Cursors.WaitCursor;
                this.SetProgramMessage("Sincronizando declaraciones...");
                var result = DevExpress.XtraEditors.XtraInputBox.Show(xtraInputBoxArgs);
                if (result != null)
                {
                    SyncDeclarations(Convert.ToInt32(result));
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show($"SyncDeclaracionesButton_ItemClick: {exception.Message}", "Información",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                bEnableEvents = true;
                this.Cursor = Cursors.Default;
                this.SetProgramMessage("");
            }
        }

        /// <summary>
        /// Same as the declarations button, but runs SyncMandatoryDeclarations with the chosen
        /// year.
        /// </summary>
        private void SyncMandatoryDeclarationsButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if(!bEnableEvents)
            {
                return;
            }
            try
            {
                bEnableEvents = false;
                this.Cursor = Cursors.WaitCursor;
                this.SetProgramMessage("Sincronizando obligaciones por declaración...");
                var result = DevExpress.XtraEditors.XtraInputBox.Show(xtraInputBoxArgs);
                if (result != null)
                {
                    SyncMandatoryDeclarations(Convert.ToInt32(result));
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show($"SyncDeclaracionesButton_ItemClick: {exception.Message}", "Información",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                bEnableEvents = true;
                this.Cursor = Cursors.Default;
                this.SetProgramMessage("");
            }
        }

        /// <summary>
        /// Hands the whole grid control to the shared CLS_Excel helper, which exports it and opens
        /// the result.
        /// </summary>
        private void ExportarExcelButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if(!bEnableEvents)
            {
                return;
            }
            try
            {
                bEnableEvents = false;
                this.Cursor = Cursors.WaitCursor;
                this.SetProgramMessage("Exportando datos a Excel...");
                LORVAVEX.MINETRA.WinForms.Common.Classes.CLS_Excel.ExportAndOpenExcelFile(DeclaracionesGridControl);
            }
            catch (Exception exception)
            {
                MessageBox.Show($"ExportarExcelButton_ItemClick: {exception.Message}", "Información",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                bEnableEvents = true;
                this.Cursor = Cursors.Default;
                this.SetProgramMessage("");
            }
        }

        /// <summary>
        /// Opens the stored acknowledgement of the focused declaration by its Id, using the field
        /// name "Acuse". Rows where it is null are blocked earlier by ShowingEditor.
        /// </summary>
        private void DownloadAcuseButton_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            if(!bEnableEvents)
            {
                return;
            }
            try
            {
                bEnableEvents = false;
                this.Cursor = Cursors.WaitCursor;
                this.SetProgramMessage("Descargando archivo...");
                var focusedObject = this.DeclaracionesGridView.GetFocusedRow();
                if (focusedObject is CLS_Declaracion_Info declaracionInfo)
                {
                    declaracionBAL.OpenDocument(declaracionInfo.Id, "Acuse");
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show($"DownloadAcuseButton_ButtonClick: {exception.Message}", "Información",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                bEnableEvents = true;
                this.Cursor = Cursors.Default;
                this.SetProgramMessage("");
            }
        }

        /// <summary>
        /// Opens the stored payment receipt of the focused declaration, using the field name
        /// "Pago".
        /// </summary>
        private void DownloadPagoButton_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            if(!bEnableEvents)
            {
                return;
            }
            try
            {
                bEnableEvents = false;
                this.Cursor = Cursors.WaitCursor;
                this.SetProgramMessage("Descargando archivo...");
                var focusedObject = this.DeclaracionesGridView.GetFocusedRow();
                if (focusedObject is CLS_Declaracion_Info declaracionInfo)
                {
                    declaracionBAL.OpenDocument(declaracionInfo.Id, "Pago");
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show($"DownloadPagoButton_ButtonClick: {exception.Message}", "Información",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                bEnableEvents = true;
                this.Cursor = Cursors.Default;
                this.SetProgramMessage("");
            }
        }

        /// <summary>
        /// Prompts for a year and runs SyncAcuses with it; a null dialog result does nothing.
        /// </summary>
        private void SyncAcusesButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if(!bEnableEvents)
            {
                return;
            }
            try
            {
                bEnableEvents = false;
                this.Cursor = Cursors.WaitCursor;
                this.SetProgramMessage("Sincronizando acuses...");
                var result = DevExpress.XtraEditors.XtraInputBox.Show(xtraInputBoxArgs);
                if (result != null)
                {
                    SyncAcuses(Convert.ToInt32(result));
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show($"SyncDeclaracionesButton_ItemClick: {exception.Message}", "Información",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                bEnableEvents = true;
                this.Cursor = Cursors.Default;
                this.SetProgramMessage("");
            }
        }

        /// <summary>
        /// Prompts for a year and runs SyncPagadas with it.
        /// </summary>
        private void SyncPagadasButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if(!bEnableEvents)
            {
                return;
            }
            try
            {
                bEnableEvents = false;
                this.Cursor = Cursors.WaitCursor;
                this.SetProgramMessage("Sincronizando acuses de pago...");
                var result = DevExpress.XtraEditors.XtraInputBox.Show(xtraInputBoxArgs);
                if (result != null)
                {
                    SyncPagadas(Convert.ToInt32(result));
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show($"SyncDeclaracionesButton_ItemClick: {exception.Message}", "Información",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                bEnableEvents = true;
                this.Cursor = Cursors.Default;
                this.SetProgramMessage("");
            }
        }

        /// <summary>
        /// Prompts for a year and runs SyncDIOT, which turns it into a range from 1 January to 31
        /// December.
        /// </summary>
        private void SyncDIOTButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if(!bEnableEvents)
            {
                return;
            }
            try
            {
                bEnableEvents = false;
                this.Cursor = Cursors.WaitCursor;
                this.SetProgramMessage("Sincronizando declaraciones informativas de operaciones con terceros");
                var result = DevExpress.XtraEditors.XtraInputBox.Show(xtraInputBoxArgs); 
                if (result != null)
                {
                    SyncDIOT(Convert.ToInt32(result));
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show($"SyncDeclaracionesButton_ItemClick: {exception.Message}", "Información",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                bEnableEvents = true;
                this.Cursor = Cursors.Default;
                this.SetProgramMessage("");
            }
        }

        /// <summary>
        /// Runs the annual declarations sync straight away, without asking for a year.
        /// </summary>
        private void SyncDeclaracionAnualButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (!bEnableEvents)
            {
                return;
            }
            try
            {
                bEnableEvents = false;
                this.Cursor = Cursors.WaitCursor;
                this.SetProgramMessage("Sincronizando declaraciones anual");
                SyncDeclarationsAnual();
            }
            catch (Exception exception)
            {
                MessageBox.Show($"SyncDeclaracionesButton_ItemClick: {exception.Message}", "Información",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                bEnableEvents = true;
                this.Cursor = Cursors.Default;
                this.SetProgramMessage("");
            }
        }

        /// <summary>
        /// Runs the annual acknowledgements sync straight away, without asking for a year.
        /// </summary>
        private void SyncAcusesAnualButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (!bEnableEvents)
            {
                return;
            }
            try
            {
                bEnableEvents = false;
                this.Cursor = Cursors.WaitCursor;
                this.SetProgramMessage("Sincronizando acuses anual");
                SyncAcusesAnual();
            }
            catch (Exception exception)
            {
                MessageBox.Show($"SyncDeclaracionesButton_ItemClick: {exception.Message}", "Información",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                bEnableEvents = true;
                this.Cursor = Cursors.Default;
                this.SetProgramMessage("");
            }
        }

        /// <summary>
        /// Runs the annual payment receipts sync.
        /// </summary>
        private void SyncPagosAnualButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (!bEnableEvents)
            {
                return;
            }
            try
            {
                bEnableEvents = false;
                this.Cursor = Cursors.WaitCursor;
                this.SetProgramMessage("Sincronizando acuses de pago anual");
                SyncPagadasAnual();
            }
            catch (Exception exception)
            {
                MessageBox.Show($"SyncDeclaracionesButton_ItemClick: {exception.Message}", "Información",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                bEnableEvents = true;
                this.Cursor = Cursors.Default;
                this.SetProgramMessage("");
            }
        }

        /// <summary>
        /// Runs the annual obligations sync.
        /// </summary>
        private void SyncObligatoriasAnualButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (!bEnableEvents)
            {
                return;
            }
            try
            {
                bEnableEvents = false;
                this.Cursor = Cursors.WaitCursor;
                this.SetProgramMessage("Sincronizando obligaciones anual");
                SyncObligatoriasAnual();
            }
            catch (Exception exception)
            {
                MessageBox.Show($"SyncDeclaracionesButton_ItemClick: {exception.Message}", "Información",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                bEnableEvents = true;
                this.Cursor = Cursors.Default;
                this.SetProgramMessage("");
            }
        }
        /// <summary>
        /// Greys the Declaracion, Acuse and Pago cells that have no file, marking buttons that
        /// DeclaracionesGridView_ShowingEditor will refuse to open.
        /// </summary>
        private void DeclaracionesGridView_RowCellStyle_1(object sender, DevExpress.XtraGrid.Views.Grid.RowCellStyleEventArgs e)
        {

            try
            {
                // Negative handles (group or special rows) and cells that hold a value keep their
                // normal style.
                if (e.RowHandle < 0 || e.CellValue != null)
                    return;

                if (e.Column.FieldName == "Declaracion" || e.Column.FieldName == "Acuse" || e.Column.FieldName == "Pago")
                {
                    e.Appearance.BackColor = System.Drawing.ColorTranslator.FromHtml("#dddddd");
                    e.Appearance.BackColor2 = System.Drawing.ColorTranslator.FromHtml("#dddddd");
                }
            }
            catch { }
        }

        /// <summary>
        /// Greys the detail view's Archivo cell when it holds no file; any exception here is
        /// ignored so painting goes on.
        /// </summary>
        private void DetailsGridView_RowCellStyle(object sender, DevExpress.XtraGrid.Views.Grid.RowCellStyleEventArgs e)
        {
            try
            {
                if(e.RowHandle < 0 || e.CellValue != null)
                    return;

                if (e.Column.FieldName == "Archivo")
                {
                    e.Appearance.BackColor = System.Drawing.ColorTranslator.FromHtml("#dddddd");
                    e.Appearance.BackColor2 = System.Drawing.ColorTranslator.FromHtml("#dddddd");
                }
            }
            catch { }
        }

        /// <summary>
        /// Cancels the in-place button editor on a file column whose cell is null, so an empty cell
        /// offers nothing to click and the download handlers are never called for it. Other columns
        /// are left alone.
        /// </summary>
        private void DeclaracionesGridView_ShowingEditor(object sender, CancelEventArgs e)
        {
            try
            {
                var view = (sender as DevExpress.XtraGrid.Views.Grid.GridView);

                var focusedRowHandle = view.FocusedRowHandle;

                // The column names here must match the FieldName values of the designer's file
                // columns, or the check stops applying.
                switch (view.FocusedColumn.FieldName)
                {
                    case "Declaracion":
                        if (view.GetRowCellValue(focusedRowHandle, "Declaracion") == null)
                        {
                            e.Cancel = true;
                        }
                        break;
                    case "Acuse":
                        if (view.GetRowCellValue(focusedRowHandle, "Acuse") == null)
                        {
                            e.Cancel = true;
                        }
                        break;
                    case "Pago":
                        if (view.GetRowCellValue(focusedRowHandle, "Pago") == null)
                        {
                            e.Cancel = true;
                        }
                        break;
                }


            }
            catch (Exception exception)
            {
                MessageBox.Show($"DeclaracionesGridView_RowCellStyle: {exception.Message}", "Información",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Opens the Archivo file of the focused obligation inside the expanded detail of the
        /// focused declaration row. If GetDetailView returns null, the cast yields null and the
        /// next call throws, which the catch reports in a message box.
        /// </summary>
        private void DownloadDetailButtonEdit_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            if (!bEnableEvents)
            {
                return;
            }
            try
            {
                bEnableEvents = false;
                this.Cursor = Cursors.WaitCursor;
                this.SetProgramMessage("Descargando archivo...");
                var currentFocusedRowHandle = this.DeclaracionesGridView.FocusedRowHandle;
                // The detail view is found through the master's focused row and its visible
                // relation index, that is the Obligaciones level set in the designer.
                var details = this.DeclaracionesGridView.GetDetailView(currentFocusedRowHandle,
                    this.DeclaracionesGridView.GetVisibleDetailRelationIndex(currentFocusedRowHandle));
                // The obligation's Id, not the declaration's, is passed to the detail business
                // object.
                var focusedObject = (details as DevExpress.XtraGrid.Views.Grid.GridView).GetFocusedRow();
                if (focusedObject is CLS_DeclaracionObligacion_Info declaracionObligacion)
                {
                    declaracionDET_BAL.OpenDocument(declaracionObligacion.Id, "Archivo");
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show($"DownloadDetailButtonEdit_ButtonClick: {exception.Message}", "Información",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                bEnableEvents = true;
                this.Cursor = Cursors.Default;
                this.SetProgramMessage("");
            }
        }

        /// <summary>
        /// Opens the note editor as a modal dialog for the focused declaration; the using block
        /// disposes the dialog once it closes.
        /// </summary>
        private void ObservacionesBarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (!bEnableEvents)
            {
                return;
            }
            try
            {
                bEnableEvents = false;
                this.Cursor = Cursors.WaitCursor;
                this.SetProgramMessage("Agregando nota.");
                var focusedObject = this.DeclaracionesGridView.GetFocusedRow();
                if (focusedObject is CLS_Declaracion_Info declaracionInfo)
                {
                    using (NoteEditForm noteEditForm = new NoteEditForm())
                    {
                        noteEditForm.DeclaracionInfo = declaracionInfo;
                        noteEditForm.ShowDialog();
                    }
                }

            }
            catch (Exception exception)
            {
                MessageBox.Show($"ObservacionesBarButtonItem_ItemClick: {exception.Message}");
            }
            finally
            {
                bEnableEvents = true;
                this.Cursor = Cursors.Default;
                this.SetProgramMessage("");
            }
        }

        /// <summary>
        /// Colours whole rows that have a balance in favour of at least 1 and no HasTramite, and
        /// only when DeclarationRowNeededPaint ranks them as the latest in their period. Rows with
        /// an IVA obligation get a red gradient, the others a yellow one.
        /// </summary>
        private void DeclaracionesGridView_RowStyle(object sender, DevExpress.XtraGrid.Views.Grid.RowStyleEventArgs e)
        {
            try
            {
                var declaracionInfo = (sender as DevExpress.XtraGrid.Views.Grid.GridView).GetRow(e.RowHandle) as CLS_Declaracion_Info;
                if (declaracionInfo is null)
                    return;

                // The check is SaldoFavor < 1, not <= 0: a balance of 0.50 is not highlighted,
                // while 1.00 can be.
                if (declaracionInfo.SaldoFavor < 1 || declaracionInfo.HasTramite)
                    return;

                // IVA is detected by a substring match on each obligation's Concepto; the same
                // test is repeated inside DeclarationRowNeededPaint to pick siblings of the same
                // kind.
                bool hasIVA = declaracionInfo.Obligaciones.Exists( ob => ob.Concepto.Contains("IMPUESTO AL VALOR AGREGADO"));

                // needPaint is computed against siblings with the same IVA status, so in one
                // period the latest IVA row and the latest non-IVA row can both be highlighted.
                bool needPaint = this.DeclarationRowNeededPaint(declaracionInfo, hasIVA);

                if(hasIVA && needPaint)
                {
                    e.Appearance.BackColor = System.Drawing.ColorTranslator.FromHtml("#FADBD8");
                    e.Appearance.BackColor2 = System.Drawing.ColorTranslator.FromHtml("#EF5350");
                    e.HighPriority = true;
                }
                else if( needPaint)
                {
                    // Yellow branch: a row without an IVA obligation that ranks as the latest of
                    // its kind. HighPriority lets this row colour take precedence over the grid's
                    // other row appearances.
                    e.Appearance.BackColor = System.Drawing.ColorTranslator.FromHtml("#FCF3CF");
                    e.Appearance.BackColor2 = System.Drawing.ColorTranslator.FromHtml("#FFEE58");
                    e.HighPriority = true;
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show($"DeclaracionesGridView_RowStyle: {exception.Message}", "Información",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Custom order for the Periodo column, which the designer marks for custom sorting and for
        /// the default ascending sort. It orders by calendar month and breaks ties by operation
        /// number. Other columns keep the grid's normal comparison.
        /// </summary>
        private void DeclaracionesGridView_CustomColumnSort(object sender, DevExpress.XtraGrid.Views.Base.CustomColumnSortEventArgs e)
        {
            try
            {
                // Returning without setting Handled leaves other columns, or other senders, to the
                // default sort.
                if (!(sender is DevExpress.XtraGrid.Views.Grid.GridView view) || e.Column.FieldName != "Periodo")
                    return;

                // Handled is set before parsing. If parsing throws, the empty catch swallows the
                // exception and Result keeps whatever value it already had.
                e.Handled = true;
                // Each value is parsed as a full es-MX month name and only its month number is
                // kept. For "Marzo" against "Enero", 3 > 1 gives 1, so Marzo sorts after Enero,
                // not alphabetically before it.
                int iMonth1 = DateTime.ParseExact(e.Value1.ToString(), "MMMM", new CultureInfo("es-MX")).Month;
                int iMonth2 = DateTime.ParseExact(e.Value2.ToString(), "MMMM", new CultureInfo("es-MX")).Month;

                if (iMonth1 > iMonth2)
                {
                    e.Result = 1;
                    return;
                }
                else if (iMonth1 < iMonth2)
                {
                    e.Result = -1;
                    return;
                }

                // Within the same month, rows are ordered by NoOperacion; the rows are cast to
                // CLS_Declaracion_Info without a check.
                long no1 = (e.RowObject1 as CLS_Declaracion_Info).NoOperacion;
                long no2 = (e.RowObject2 as CLS_Declaracion_Info).NoOperacion;
                // Comparer.Default compares the two long values and gives a negative, zero or
                // positive result.
                e.Result = System.Collections.Comparer.Default.Compare(no1, no2);
            }
            catch { }
        }

        /// <summary>
        /// Switches which filter inputs are visible: the "Específico" item shows year and month and
        /// hides the dates, the "Rangos" item does the reverse. BuscarButton_Click reads the same
        /// index to decide which search to run.
        /// </summary>
        private void FilterRadioGroup_SelectedIndexChanged(object sender, EventArgs e)
        {
            if(!bEnableEvents)
            {
                return;
            }
            try
            {
                bEnableEvents = false;
                this.Cursor = Cursors.WaitCursor;
                if ((sender as DevExpress.XtraEditors.RadioGroup).SelectedIndex == 0)
                {
                    this.InitialLayoutControlItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                    this.FinalLayoutControlItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                    this.PeriodolayoutControlItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
                    this.EjerciciolayoutControlItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;

                    // The early return still runs the finally block, so the flag and cursor are
                    // restored on both branches.
                    return;
                }
                this.InitialLayoutControlItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
                this.FinalLayoutControlItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
                this.PeriodolayoutControlItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                this.EjerciciolayoutControlItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            }
            catch (Exception exception)
            {
                MessageBox.Show($"FilterRadioGroup_SelectedIndexChanged: {exception.Message}", "Información",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                bEnableEvents = true;
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Returns "Obligaciones" as the relation name, the same name the designer's level node
        /// uses for the detail grid.
        /// </summary>
        private void DeclaracionesGridView_MasterRowGetRelationDisplayCaption(object sender, DevExpress.XtraGrid.Views.Grid.MasterRowGetRelationNameEventArgs e)
        {
            e.RelationName = "Obligaciones";
        }

        /// <summary>
        /// Toggles the balance-in-favour filter, updates the button's caption and background to
        /// show the new state, and then repeats the search with the current filter inputs.
        /// </summary>
        private void SoloSaldoAFavorButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (!bEnableEvents)
            {
                return;
            }
            bEnableEvents = false;
            this.Cursor = Cursors.WaitCursor;
            try
            {
                // Flipped before the search, so the search that follows already uses the new
                // value.
                soloSaldoAFavor = !soloSaldoAFavor;
                this.SoloconSaldoBarButtonItem.Caption = soloSaldoAFavor ? "Todos"
                    : "Solo saldo favor";

                this.SoloconSaldoBarButtonItem.ItemAppearance.Normal.BackColor = soloSaldoAFavor ? System.Drawing.Color.LightGray
                    : System.Drawing.Color.Transparent;

                // Must be reset before PerformClick; otherwise BuscarButton_Click would see the
                // flag cleared and return without searching.
                bEnableEvents = true;

                // Runs the same validation and thread hand-off as a manual click, so with the
                // specific filter and no year selected it shows the usual error.
                this.BuscarButton.PerformClick();
            }
            catch (Exception exception)
            {
                MessageBox.Show($"SoloSaldoAFavorButtonItem_ItemClick: {exception.Message}", "Información",
                   MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                bEnableEvents = true;
                this.Cursor = Cursors.Default;
            }
        }
        #endregion
    }
}
