/*
 * Maps a menu option key to an action and runs it: opening forms, starting SAT synchronisations
 * through CLS_Execute, running table verification, opening dashboards and subsets, showing stored
 * PDFs, or repairing records. PerformOption first calls VerifySelectProject, which can take a
 * "[ProjectId=" entry out of m_ParameterList and rewrite the static CONFIG connection strings.
 * Every later handler therefore sees the trimmed list and the chosen databases. Most helpers wrap
 * a failure in a new Exception whose message starts with a method label and rethrow it, and
 * PerformOption's catch shows that text. ChkAuto instead runs verification with no window, reports
 * progress and errors as ASCII text over a named pipe, and ends the process.
 */
using LORVAVEX.MINETRA.CoreFoundation.Chk_Net.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataAccess;
using LORVAVEX.MINETRA.CoreFoundation.eFACT.EntityObjects;
using LORVAVEX.MINETRA.WinForms;
using LORVAVEX.MINETRA.WinForms.eBOOK;
using LORVAVEX.MINETRA.WinForms.eMail;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using static LORVAVEX.EVRERA.GLOBAL;

namespace BuzonTributario.Classes
{
    /// <summary>
    /// OptionKeys, m_ParameterList and ParentForm are used here but not declared here, so they come
    /// from BaseMenuOptions; one instance handles the single key string it was built with.
    /// </summary>
    public class CLS_MenuOptions : LORVAVEX.MINETRA.WinForms.Common.BaseMenuOptions
    {
        #region Pipes
        /// <summary>
        /// Cliente de tubería de nombre. 
        /// </summary>
        private static System.IO.Pipes.NamedPipeClientStream _clientStream;
        /// <summary>
        /// Nombre de servidor que se encargará de procesar los mensajes
        /// </summary>
        public const string Server = "ConnectionServer"; 
        #endregion
        
        /// <summary>
        /// Hands the key string to the base constructor; PerformOption later reads the key back
        /// through OptionKeys.
        /// </summary>
        public CLS_MenuOptions(string MenuOptionKeys) : base(MenuOptionKeys) { }

        /// <summary>
        /// Runs the action for OptionKeys; unless a case below says otherwise, any exception from
        /// project selection or from a handler ends in the message box of the catch at the bottom.
        /// </summary>
        public override void PerformOption()
        {
            try
            {
                // Must run before the switch because it removes the project marker from
                // m_ParameterList; otherwise handlers that read m_ParameterList[0], such as BTAM's
                // "AUTO" check or TEST's enum name, would receive the marker instead.
                VerifySelectProject();

                // Upper-casing makes the key match case-insensitive, so "btk" and "BTK" reach the
                // same case; only the key is upper-cased, the parameters are compared as given.
                switch (OptionKeys.ToUpper())
                {
                    case "CHK":
                        PerformBookVerification();
                        break;
                    case "CHKAUTO":
                        // ChkAuto ends the whole process through Environment.Exit in its finally
                        // block, so control does not come back here.
                        ChkAuto();
                        break;
                    case "CHKM": //Verificar estructura con Multiempresa
                        PerformBookVerificationMultiempresa();
                        break;
                    case "BTA": //Contactos
                        // Synchronisation cases pass the inherited parameter list unchanged,
                        // already without any project marker, to the matching CLS_Execute call.
                        PerformGetContacts(m_ParameterList);
                        break;
                    case "BTB": //Envio Contactos
                        // Form cases go through PerformForm, which shows the form as an MDI child
                        // when a parent form exists and as a modal dialog otherwise.
                        PerformForm(new ContactsForm());
                        break;
                    case "BTC": //Comunicados
                        PerformGetComunicados(m_ParameterList);
                        break;
                    case "BTD": //Envio de Comunicados
                        PerformForm(new ComunicadosForm());
                        break;
                    case "BTE": //Notificaciones
                        PerformGetNotifications(m_ParameterList);
                        break;
                    case "BTF": //FIEL
                        // PerformFielConfig shows its own error box and does not rethrow, so
                        // failures here never reach the outer catch.
                        PerformFielConfig();
                        break;
                    case "BTG": //Envío de Notificaciones
                        PerformForm(new xBTP110010());
                        break;
                    case "BTH": //Sincronizar Buzon del SAT
                        PerformSyncBuzonSAT();
                        break;
                    case "BTI":
                        PerformForm(new GeneralConfigForm());
                        break;
                    case "BTJ":
                        // Shows the certificate expiry summary and the list of contacts not found;
                        // no parameters are used.
                        ValidateGeneralInformation();
                        break;
                    case "BTK": //Declaraciones
                        PerformGetDeclarations(m_ParameterList);
                        break;
                    case "BTL": //Envío de Declaraciones
                        PerformForm(new DeclaracionesForm());
                        break;
                    case "BTM": //Validar Fechas de vencimiento
                        PerformValidateFieldsMultiempresa();
                        break;
                    case "BTN": //Configurar RFC
                        PerformCompanyConfig();
                        break;
                    case "BTO":
                        PerformForm(new xBTP130010());
                        break;
                    case "BTP": //Sincronizar tramites del sat
                        PerformGetTramites(m_ParameterList);
                        break;
                    case "BTQ": //Sincronizar contactos en todas las empresas
                        PerformContactsMultiCompany();
                        break;
                    case "BTR":
                        PerformFielSat(m_ParameterList);
                        break;
                    case "BTS": //Sincronizacion acuses
                        PerformGetAcuses(m_ParameterList);
                        break;
                    case "BTT":
                        PerformFielsMultiempresaSAT();
                        break;
                    case "BTU":
                        PerformSyncPayment(m_ParameterList);
                        break;
                    case "BTV":
                        PerformGetMandatoryDeclarations(m_ParameterList);
                        break;
                    case "BTW":
                        PerformSyncInfoFiscal(m_ParameterList);
                        break;
                    case "BTX":
                        PerformForm(new xBTR110010());
                        break;
                    case "BTY": //PerformCertificados
                        PerformCertificadosSubset();
                        break;
                    case "BTAA":
                        PerformDashboardDeclaraciones();
                        break;
                    case "BTAB":
                        PerformDashboardTramites();
                        break;
                    case "BTAC":
                        PerformOpinionCumplimientoSubset();
                        break;
                    case "BTAD":
                        PerformRequestOpinion();
                        break;
                    case "BTAE":
                        PerformGeneralReportProcess(m_ParameterList);
                        break;
                    case "BTAF":
                        PerformDashboardGeneral();
                        break;
                    case "BTAG":
                        PerformSyncDIOT(m_ParameterList);
                        break;
                    case "BTAH":
                        PerformSyncDeclaracionAnual(m_ParameterList);
                        break;
                    case "BTAI":
                        PerformSyncAcusesAnual(m_ParameterList);
                        break;
                    case "BTAJ":
                        PerformSyncPagosAnual(m_ParameterList);
                        break;
                    case "BTAK":
                        PerformSyncObligatoriasAnual(m_ParameterList);
                        break;
                    case "BTAL": //Sincronizar Acuses de Recibo
                        PerformAcusesRecibo(m_ParameterList);
                        break;
                    case "BTAM": //Diagnostico
                        BuzonTributario.Dalnolio.xBTP160010 frm = new BuzonTributario.Dalnolio.xBTP160010();
                        // IsAuto becomes true only when the first remaining parameter is exactly
                        // "AUTO" in upper case; a null or empty list leaves the form's default
                        // value.
                        if (this.m_ParameterList != null && m_ParameterList.Count > 0)
                            frm.IsAuto = this.m_ParameterList[0] == "AUTO";
                        PerformForm(frm);
                        break;
                    case "VER_DECLARACION": //Ver Declaracion PDF
                        // Both PDF viewers report their own errors in a message box, so a bad or
                        // missing Id does not reach the outer catch.
                        PerformDeclarationPDF(this.m_ParameterList);
                        break;
                    case "VER_OPINION": //Ver Opinion de cumplimiento PDF
                        PerformOpinionPDF(this.m_ParameterList);
                        break;
                    case "FIX_DECLARATIONS"://Reparar Registros de Declaraciones
                        // The whole parameter list goes to the business layer; how entries are
                        // read there is decided by CLS_Declaracion_BAL.
                        FixDeclarations(this.m_ParameterList);
                        break;
                    case "FIX_ACUSES":
                        FixAcuses(m_ParameterList);
                        break;
                    case "FIX_TRAMITES":
                        FixTramites(this.m_ParameterList);
                        break;
                    case "TEST":

                        // The first parameter must name a TEST.BuzonProcess member, or be its
                        // numeric value, for Enum.Parse; the second must be an integer string for
                        // Ejercicio. A missing entry or an unknown name throws and is shown by the
                        // outer catch.
                        PerformForm(new TEST() { Proceso = (TEST.BuzonProcess)Enum.Parse(typeof(TEST.BuzonProcess), m_ParameterList[0]), Ejercicio = Convert.ToInt32(this.m_ParameterList[1]) });
                        break;
                    default:
                        // Reports the key as it was received, before upper-casing, so the user
                        // sees exactly what was passed in.
                        MessageBox.Show(string.Format("No existe la opción <{0}>.", OptionKeys), "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Only the Message text is shown, and helpers have already added their own label,
                // so a failed sync reads for example "PerformOption: PerformSyncBuzonSAT: <error
                // text>".
                MessageBox.Show(string.Format("PerformOption: {0}", ex.Message), "Información", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Gets the Id of the indicator dashboard from CLS_Indicador_BAL, which creates the
        /// dashboard when needed, and opens it through CLS_DashboardReal.
        /// </summary>
        private void PerformDashboardGeneral()
        {
            try
            {
                LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks.CLS_DashboardBAL dashboard = new LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks.CLS_DashboardBAL();
                LORVAVEX.MINETRA.WinForms.eBOOK.CLS_DashboardReal clsDashboard = new CLS_DashboardReal();
                BuzonTributarioCore.BusinessLayer.CLS_Indicador_BAL indicadorBAL = new BuzonTributarioCore.BusinessLayer.CLS_Indicador_BAL();
                // The Id comes from the indicator business layer, not from a lookup by name as in
                // the Trámites and Declaraciones dashboards.
                int IdDashboardIndicadores = indicadorBAL.GetOrCreateDashboardIndicadores();

                // The second argument is passed as null; the dashboard is opened with no extra
                // filter values from this class.
                clsDashboard.PerformDashboard(IdDashboardIndicadores, null);
            }
            catch (Exception ex)
            {
                throw new Exception("PerformDashboardGeneral: " + ex.Message);
            }
        }
        /// <summary>
        /// Reads only the first parameter as a flag and delegates to CalculateKpis; the argument
        /// shadows the inherited field of the same name, so callers decide which list is used.
        /// </summary>
        private void PerformGeneralReportProcess(System.Collections.Generic.List<string> m_ParameterList)
        {
            try
            {
                // A null or empty list stops here with an exception, before any indicator is
                // touched.
                if (m_ParameterList == null || m_ParameterList.Count == 0)
                {
                    throw new Exception("No se recuperaron todos los parámetros necesarios.");
                }

                // Only the exact string "1" turns reporting on; "0", "true" or " 1" all give false
                // and make CalculateKpis run silently.
                bool showReport = m_ParameterList[0] == "1";

                CalculateKpis(showReport);
            }
            catch (Exception ex)
            {
                throw new Exception("PerformGeneralReportProcess: " + ex.Message);
            }
        }
        /// <summary>
        /// Public so that callers outside the switch can refresh the indicators. The splash form
        /// appears only once UpdateIndicators reports progress through the callback, and the
        /// general dashboard opens afterwards only on success with showReport set.
        /// </summary>
        public void CalculateKpis(bool showReport)
        {
            try
            {
                BuzonTributarioCore.BusinessLayer.CLS_Indicador_BAL indicadorBAL = new BuzonTributarioCore.BusinessLayer.CLS_Indicador_BAL();
                var splash = this.GenerateSplash();
                // UpdateIndicators receives a callback taking a caption and a description and
                // returns whether indicators were updated; the lambda turns each call into a
                // change to the wait form's text.
                bool Updated = indicadorBAL.UpdateIndicators((caption, description) =>
                {
                    // The wait form is shown on the first progress call only; if UpdateIndicators
                    // never calls back, no wait window appears at all.
                    if (!splash.IsSplashFormVisible)
                    {
                        splash.ShowWaitForm();
                    }

                    splash.SetWaitFormCaption(caption);
                    splash.SetWaitFormDescription(description);

                    // DoEvents processes pending window messages so the wait form repaints with
                    // the new caption while the calling thread stays busy with the update.
                    Application.DoEvents();
                });
                // Disposing the manager also fires the Disposed handler set in GenerateSplash,
                // which closes the small host form.
                splash.Dispose();

                // Both conditions are needed: with showReport false, or when UpdateIndicators
                // returns false, no dashboard window opens.
                if (Updated && showReport)
                {
                    this.PerformDashboardGeneral();
                }
            }
            catch (Exception ex)
            {
                // In silent mode (showReport false) errors are swallowed so an unattended run ends
                // quietly; with reporting on they are rethrown with the "CalculateKpis: " prefix.
                if (showReport)
                {
                    throw new Exception("CalculateKpis: " + ex.Message);
                }
            }
        }
        /// <summary>
        /// Builds a SplashScreenManager bound to a tiny visible host form that uses the WaitForm1
        /// wait-form type; the caller owns the manager and must dispose it to close both windows.
        /// </summary>
        private DevExpress.XtraSplashScreen.SplashScreenManager GenerateSplash()
        {
            try
            {
                // The host form is 10 by 10 pixels and placed at the centre of the primary working
                // area; with a 1920 by 1040 working area the location is ((1920-10)/2,
                // (1040-10)/2) = (955, 515).
                System.Windows.Forms.Form frm = new System.Windows.Forms.Form()
                {
                    Visible = true,
                    Text = "",
                    Size = new Size(10, 10),
                    StartPosition = FormStartPosition.CenterScreen,
                    Location = new Point(
                                    (System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width - 10) / 2,
                                    (System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height - 10) / 2),
                    Icon = Icon.ExtractAssociatedIcon(System.Reflection.Assembly.GetExecutingAssembly().Location)
                };

                // The manager is tied to the host form, so the wait form has an owner window even
                // when no main form is open.
                DevExpress.XtraSplashScreen.SplashScreenManager splash = new DevExpress.XtraSplashScreen.SplashScreenManager(frm, typeof(LORVAVEX.MINETRA.WinForms.WaitForm1), false, false);

                // Ties the host form's lifetime to the manager: one Dispose call on the returned
                // object closes the form too.
                splash.Disposed += (s, e) => { frm.Close(); };
                return splash;
            }
            catch (Exception ex)
            {
                throw new Exception("GenerateSplash: " + ex.Message);
            }
        }
        /// <summary>
        /// Opens the stored compliance-opinion document whose Id is the first parameter; errors are
        /// shown here rather than rethrown.
        /// </summary>
        private void PerformOpinionPDF(List<string> parametros)
        {
            try
            {
                // Guards against a null or empty list before indexing element 0.
                if (parametros == null || parametros.Count == 0)
                    throw new Exception("No se recuperaron los parámetros necesarios.");

                var bal = new BuzonTributarioCore.BusinessLayer.CLS_OpinionCumplimiento_BAL();
                // Convert.ToInt32 throws a FormatException for input such as "abc", which the
                // catch below turns into a message box.
                var entity = bal.GetEntityObject(Convert.ToInt32(parametros[0]));

                // A well-formed Id that matches no record is reported by name, for example "No
                // existe la opinion con Id 15."
                if (entity == null)
                    throw new Exception("No existe la opinion con Id " + parametros[0] + ".");

                // The whole entity is passed to OpenDocument, unlike PerformDeclarationPDF, which
                // passes an Id and a document kind.
                bal.OpenDocument(entity);
            }
            catch (Exception ex)
            {
                MessageBox.Show("PerformOpinionPDF: " + ex.Message, "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        /// <summary>
        /// Uses the inherited parameter list directly, after VerifySelectProject has removed any
        /// project marker.
        /// </summary>
        private void PerformRequestOpinion()
        {
            try
            {
                CLS_Execute exec = new CLS_Execute();
                exec.RequestOpinion(this.m_ParameterList);

                // CLS_Execute reports failure through ErrorMessage instead of throwing, so a
                // non-empty text is turned into an exception here.
                if (!string.IsNullOrEmpty(exec.ErrorMessage))
                {
                    throw new Exception(exec.ErrorMessage);
                }

                // The success box is reached only when ErrorMessage is null or empty.
                MessageBox.Show("Opinion de cumplimiento recuperada correctamente.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                throw new Exception("PerformRequestOpinion: " + ex.Message);
            }
        }
        /// <summary>
        /// Looks up the dashboard Id by its fixed key name through CLS_DashboardBAL and opens it
        /// with no filter values.
        /// </summary>
        private void PerformDashboardTramites()
        {
            try
            {
                LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks.CLS_DashboardBAL dashboard = new LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks.CLS_DashboardBAL();
                LORVAVEX.MINETRA.WinForms.eBOOK.CLS_DashboardReal clsDashboard = new CLS_DashboardReal();

                // The key string must match a dashboard that exists in the current project's
                // database; GetId decides what happens when it does not.
                int Id = dashboard.GetId("eDash_EstadisticasTramitesDevolucion");
                clsDashboard.PerformDashboard(Id, null);
            }
            catch (Exception ex)
            {
                throw new Exception("PerformDashboardTramites: " + ex.Message);
            }
        }
        /// <summary>
        /// Same lookup-and-open sequence as PerformDashboardTramites, with a different dashboard
        /// key.
        /// </summary>
        private void PerformDashboardDeclaraciones()
        {
            try
            {
                LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks.CLS_DashboardBAL dashboard = new LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks.CLS_DashboardBAL();
                LORVAVEX.MINETRA.WinForms.eBOOK.CLS_DashboardReal clsDashboard = new CLS_DashboardReal();

                // Dashboard key for this option; a changed key here has to exist in the database
                // as well.
                int Id = dashboard.GetId("eDash_HistoricoDeclaraciones");
                clsDashboard.PerformDashboard(Id, null);
            }
            catch (Exception ex)
            {
                throw new Exception("PerformDashboardDeclaraciones: " + ex.Message);
            }
        }
        /// <summary>
        /// Ejecuta un proceso de verificación de tablas
        /// </summary>
        private void PerformBookVerificationMultiempresa()
        {
            try
            {
                // Answering No returns without any message or further work.
                if (MessageBox.Show("¿Confirma que desea ejecutar el proceso de Verificación de tablas multiempresa?", "Pregunta", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // Uses the multi-company verifier; the single-company variant in
                    // PerformBookVerification follows the same steps with ChkBuzonTributario.
                    BuzonTributarioCore.BusinessLayer.ChkBuzonTributarioMultiempresa bookVerification = new BuzonTributarioCore.BusinessLayer.ChkBuzonTributarioMultiempresa();

                    // The progress form is built on the verifier's ProgressTable and shown without
                    // blocking before the verification starts; the using block disposes it even if
                    // the verification throws.
                    using (xFrmProgress frmProgress = new xFrmProgress(bookVerification.ProgressTable))
                    {
                        frmProgress.Show();
                        //Ejecuta la verificacion final
                        bookVerification.ExecuteAssemblyBookStructure();
                        frmProgress.Close();
                    }

                    // Shown only when ExecuteAssemblyBookStructure returns without an exception.
                    MessageBox.Show("Proceso terminado correctamente.", "Aviso", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                // Errors are shown here and not rethrown, so PerformOption's catch never sees a
                // failure from this method.
                MessageBox.Show(string.Format("PerformBookVerification: {0}", ex.Message), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        /// <summary>
        /// Same pattern as the other sync methods: the parameter list goes unchanged to
        /// CLS_Execute, and a non-empty ErrorMessage afterwards is turned into an exception.
        /// </summary>
        private void PerformSyncInfoFiscal(System.Collections.Generic.List<string> m_ParameterList)
        {
            try
            {
                CLS_Execute exec = new CLS_Execute();
                // No success message is shown; a finished sync is silent and only failures become
                // visible through the outer catch.
                exec.SyncInfoFiscal(m_ParameterList);
                if (!string.IsNullOrEmpty(exec.ErrorMessage))
                {
                    throw new Exception(exec.ErrorMessage);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("PerformSyncInfoFiscal: " + ex.Message);
            }
        }
        /// <summary>
        /// Delegates to CLS_Execute.SyncPayments and reports failure only through ErrorMessage
        /// converted to an exception.
        /// </summary>
        private void PerformSyncPayment(System.Collections.Generic.List<string> m_ParameterList)
        {
            try
            {
                CLS_Execute exec = new CLS_Execute();
                exec.SyncPayments(m_ParameterList);
                if (!string.IsNullOrEmpty(exec.ErrorMessage))
                {
                    throw new Exception(exec.ErrorMessage);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("PerformSyncPayment: " + ex.Message);
            }
        }
        /// <summary>
        /// Repair action: CLS_Declaracion_BAL.FixDeclarations receives the whole list, and a
        /// success box follows only if no exception was thrown.
        /// </summary>
        private void FixDeclarations(System.Collections.Generic.List<string> m_ParameterList)
        {
            try
            {
                BuzonTributarioCore.BusinessLayer.CLS_Declaracion_BAL declaracionBAL = new BuzonTributarioCore.BusinessLayer.CLS_Declaracion_BAL();

                declaracionBAL.FixDeclarations(m_ParameterList);

                MessageBox.Show("Proceso finalizado correctamente.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("FixDeclaration: {0}", ex.Message));
            }
        }
        /// <summary>
        /// Uses the same declaration business layer as FixDeclarations but calls its FixAcuses
        /// method.
        /// </summary>
        private void FixAcuses(System.Collections.Generic.List<string> m_ParameterList)
        {
            try
            {
                BuzonTributarioCore.BusinessLayer.CLS_Declaracion_BAL declaracionBal = new BuzonTributarioCore.BusinessLayer.CLS_Declaracion_BAL();

                declaracionBal.FixAcuses(m_ParameterList);

                MessageBox.Show("Proceso finalizado correctamente.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                throw new Exception("FixAcuses: " + ex.Message);
            }
        }
        /// <summary>
        /// Repairs go through the devolución/compensación trámite business layer instead of the
        /// declaration one.
        /// </summary>
        private void FixTramites(System.Collections.Generic.List<string> m_ParameterList)
        {
            try
            {
                BuzonTributarioCore.BusinessLayer.CLS_TramiteDevolucionCompensacion_BAL tramiteBAL = new BuzonTributarioCore.BusinessLayer.CLS_TramiteDevolucionCompensacion_BAL();

                tramiteBAL.FixTramites(m_ParameterList);

                MessageBox.Show("Proceso finalizado correctamente.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                throw new Exception("FixAcuses: " + ex.Message);
            }
        }
        /// <summary>
        /// Takes no parameters; CLS_CertificadoMultiempresa_BAL.SyncCertificates does the work and
        /// the success box follows only if it does not throw.
        /// </summary>
        private void PerformFielsMultiempresaSAT()
        {
            try
            {
                BuzonTributarioCore.BusinessLayer.CLS_CertificadoMultiempresa_BAL fielMultiempresaBal = new BuzonTributarioCore.BusinessLayer.CLS_CertificadoMultiempresa_BAL();
                fielMultiempresaBal.SyncCertificates();

                MessageBox.Show("Proceso finalizado correctamente.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("PerformFielsMultiempresaSAT: {0}", ex.Message));
            }
        }
        /// <summary>
        /// Same CLS_Execute pattern as the other syncs, with SyncFielSat and the list passed as
        /// parameters.
        /// </summary>
        private void PerformFielSat(List<string> parameters)
        {
            try
            {
                CLS_Execute exec = new CLS_Execute();
                exec.SyncFielSat(parameters);
                if (!string.IsNullOrEmpty(exec.ErrorMessage))
                {
                    throw new Exception(exec.ErrorMessage);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("PerformFielSat: {0}", ex.Message));
            }
        }
        /// <summary>
        /// Takes no parameters; VerifyMultiCompany runs on the contact business layer and success
        /// is confirmed with a message box.
        /// </summary>
        private void PerformContactsMultiCompany()
        {
            try
            {
                BuzonTributarioCore.BusinessLayer.CLS_ContactoMultiempresa_BAL contactMulti = new BuzonTributarioCore.BusinessLayer.CLS_ContactoMultiempresa_BAL();

                contactMulti.VerifyMultiCompany();

                MessageBox.Show("Proceso finalizado correctamente.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("PerformContactsMultiCompany: {0}", ex.Message));
            }
        }
        /// <summary>
        /// Opens the stored declaration document for the Id in the first parameter; errors are
        /// shown here, not rethrown.
        /// </summary>
        private void PerformDeclarationPDF(List<string> Parametros)
        {
            try
            {
                if (Parametros == null || Parametros.Count == 0) throw new Exception("No se recuperaron los parámetros necesarios.");

                BuzonTributarioCore.BusinessLayer.CLS_Declaracion_BAL declaracionBal = new BuzonTributarioCore.BusinessLayer.CLS_Declaracion_BAL();
                // A non-numeric first entry makes Convert.ToInt32 throw, which ends in the message
                // box below.
                BuzonTributarioCore.EntityObjects.CLS_Declaracion_Info objDeclaracion = declaracionBal.GetEntityObject(Convert.ToInt32(Parametros[0]));

                if (objDeclaracion == null) throw new Exception("No existe la declaración con Id " + Parametros[0] + ".");

                // Passes the Id read from the loaded entity, not the raw parameter text, together
                // with the document kind string "Declaracion".
                declaracionBal.OpenDocument(objDeclaracion.Id, "Declaracion");
            }
            catch (Exception ex)
            {
                MessageBox.Show("PerformDeclarationPDF: " + ex.Message, "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        #region Verificación de TBL
        /// <summary>
        /// Abre la configuración del RFC y el email
        /// </summary>
        private void PerformCompanyConfig()
        {
            // Opens the single company-info record in the generic book editor as a modal dialog.
            try
            {
                // CLS_Book is used with its default connection here, whereas PerformFielConfig
                // sets ConnectionString explicitly before its lookup.
                LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.CLS_BookInfo Libro = new LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.CLS_Book().GetBook("eFact_CompanyInfo");
                using (LORVAVEX.MINETRA.WinForms.eBook.xEBC110014 frmSub = new LORVAVEX.MINETRA.WinForms.eBook.xEBC110014())
                {
                    frmSub.OnlyOneDocument = true;
                    frmSub.BookId = Libro.Id;
                    // The document opened is the one numbered one below the book's ActualFolio: an
                    // ActualFolio of 8 gives DocumentNumber 7.
                    frmSub.DocumentNumber = Libro.ActualFolio - 1;
                    // ShowDialog blocks until the editor closes; the using block then disposes it.
                    frmSub.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("PerformCompanyConfig: " + ex.Message);
            }
        }
        /// <summary>
        /// Valida las fechas de vencimiento para todos los contactos
        /// </summary>
        private void PerformValidateFieldsMultiempresa()
        {
            // Runs the expiration check on CLS_FielTemporal_BAL and confirms with a message box
            // when it returns without throwing.
            try
            {
                BuzonTributarioCore.BusinessLayer.CLS_FielTemporal_BAL fielMulti = new BuzonTributarioCore.BusinessLayer.CLS_FielTemporal_BAL();

                fielMulti.VerifyExpirationDateFiels();

                MessageBox.Show("Proceso finalizado", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("PerformValidateFieldsMultiempresa: {0}", ex.Message));
            }
        }
        #endregion
        #region EVRERA

        /// <summary>
        /// Establece la conexión al proyecto indicado en los parámetros
        /// </summary>
        private void VerifySelectProject()
        {
            // With no parameters there is nothing to inspect, and the current CONFIG stays as it
            // is.
            if (this.m_ParameterList != null && this.m_ParameterList.Count > 0)
            {
                // Find returns the first entry that contains "[ProjectId=" anywhere, for example
                // "[ProjectId=42]"; later matching entries are ignored.
                string ProjectCommand = this.m_ParameterList.Find(x => x.Contains("[ProjectId="));

                if (!string.IsNullOrEmpty(ProjectCommand))
                {
                    // The regex takes the first run of digits, so "[ProjectId=42]" yields "42". A
                    // marker with no digits yields "", and Convert.ToInt32 then throws a
                    // FormatException that reaches PerformOption's catch.
                    string ProjectId = System.Text.RegularExpressions.Regex.Match(ProjectCommand, @"\d+").Value;
                    var Project = new CLS_Project().GetProjectFromSys(Convert.ToInt32(ProjectId));

                    // The marker is removed before the null check, so even an unknown project Id
                    // never reaches the option handlers as a parameter.
                    this.m_ParameterList.Remove(ProjectCommand);

                    // An Id with no matching project keeps the current CONFIG and lets the option
                    // run against the existing connection.
                    if (Project == null) return;

                    // These assignments change the static global CONFIG, so every data access
                    // after this point in the process uses the selected project's settings.
                    CONFIG.DbEstuder = Project.EstuderDatabase;
                    CONFIG.DbPass = Project.PasswordDatabase;
                    CONFIG.DbSystem = Project.EbookDatabase;
                    CONFIG.Password = Project.PasswordPassword;
                    CONFIG.ProjectName = Project.ConfigurationName;
                    CONFIG.Server = Project.PasswordServer;
                    CONFIG.Username = Project.PasswordUser;
                    CONFIG.LicenseCode = Project.IdSerial.ToString();
                    CONFIG.ProjectCode = Project.Id.ToString();
                    CONFIG.LicenseObjectId = Project.LicenseObjectId;
                    CONFIG.LicenseSerial = Project.LicenseSerial;

                    // A non-empty user name selects SQL login strings (server, uid, pwd,
                    // database); an empty one selects Integrated Security strings built from the
                    // same server and database names.
                    if (!String.IsNullOrEmpty(CONFIG.Username))
                    {
                        CONFIG.SystemConnectionString = string.Format("server={0};uid={1};pwd={2};database={3}", CONFIG.Server.ToString().Trim(), CONFIG.Username.ToString().Trim(), CONFIG.Password.ToString().Trim(), CONFIG.DbSystem.ToString().Trim());
                        CONFIG.PassConnectionString = string.Format("server={0};uid={1};pwd={2};database={3}", CONFIG.Server.ToString().Trim(), CONFIG.Username.ToString().Trim(), CONFIG.Password.ToString().Trim(), CONFIG.DbPass.ToString().Trim());
                        CONFIG.EstuderConnectionString = string.Format("server={0};uid={1};pwd={2};database={3}", CONFIG.Server.ToString().Trim(), CONFIG.Username.ToString().Trim(), CONFIG.Password.ToString().Trim(), CONFIG.DbEstuder.ToString().Trim());
                    }
                    else
                    {
                        CONFIG.SystemConnectionString = string.Format(@"Persist Security Info=False; Integrated Security=True; Initial Catalog={0}; Server={1}", CONFIG.DbSystem.ToString().Trim(), CONFIG.Server.ToString().Trim());
                        CONFIG.PassConnectionString = string.Format(@"Persist Security Info=False; Integrated Security=True; Initial Catalog={0}; Server={1}", CONFIG.DbPass.ToString().Trim(), CONFIG.Server.ToString().Trim());
                        CONFIG.EstuderConnectionString = string.Format(@"Persist Security Info=False; Integrated Security=True; Initial Catalog={0}; Server={1}", CONFIG.DbEstuder.ToString().Trim(), CONFIG.Server.ToString().Trim());
                    }

                    // The pairing is deliberate to keep as written: CONN_STRING_SIST receives the
                    // Estuder string and CONN_STRING_BOOK receives the System string.
                    CONFIG.CONN_STRING_SIST = CONFIG.EstuderConnectionString;
                    CONFIG.CONN_STRING_PASS = CONFIG.PassConnectionString;
                    CONFIG.CONN_STRING_BOOK = CONFIG.SystemConnectionString;
                    // The system key comes from the program's resource string ProgramName, not
                    // from the project record.
                    CONFIG.CLAVE_SISTEMA = BuzonTributario.Properties.Resources.ProgramName;

                    // Only the System connection string is tested; if it fails, the user sees the
                    // project Id and the process ends with exit code 0 before any option runs.
                    if (!LORVAVEX.EVRERA.DataAccess.SqlHelper.VerifyDatabaseConnection(LORVAVEX.EVRERA.GLOBAL.CONFIG.SystemConnectionString))
                    {
                        MessageBox.Show(string.Format("No fue posible conectarse al proyecto especificado: {0}", ProjectId));
                        Environment.Exit(0);
                    }
                }
            }
        }
        /// <summary>
        /// Abre la configuración de la FIEL y la contraseña
        /// </summary>
        private void PerformFielConfig()
        {
            // Errors are shown in a plain message box and not rethrown, which is why the FIEL case
            // never reaches PerformOption's catch.
            try
            {
                LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.CLS_Book clsBook = new LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.CLS_Book();
                // Points the book lookup at the System connection string currently in CONFIG, so
                // the result follows any project chosen by VerifySelectProject.
                clsBook.ConnectionString = LORVAVEX.EVRERA.GLOBAL.CONFIG.SystemConnectionString;

                // The record is found through the book named "Aud_FielTemporal"; as in
                // PerformCompanyConfig, the editor opens the document one below ActualFolio.
                LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.CLS_BookInfo Libro = clsBook.GetBook("Aud_FielTemporal");
                using (LORVAVEX.MINETRA.WinForms.eBook.xEBC110014 frmSub = new LORVAVEX.MINETRA.WinForms.eBook.xEBC110014())
                {
                    frmSub.OnlyOneDocument = true;
                    frmSub.BookId = Libro.Id;
                    frmSub.DocumentNumber = Libro.ActualFolio - 1;
                    frmSub.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("PerformFielConfig: " + ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// Verifica si Debe mostrar la ventana y opción o ejecutar en segundo plano
        /// </summary>
        /// <param name="frm">Formulario a mostrar</param>
        private void PerformForm(Form frm)
        {
            // A non-null ParentForm makes the form a non-blocking MDI child, so PerformOption
            // returns at once; without one, ShowDialog blocks until the user closes the form.
            if (ParentForm != null)
            {
                frm.MdiParent = ParentForm;
                frm.Show();
            }
            else
            {
                frm.ShowDialog();
            }
        }

        /// <summary>
        /// Elabora un cálculo de días para expiración de FIEL
        /// </summary>
        private void ValidateGeneralInformation()
        {
            // Builds one message with the certificate's expiry date and day count, then appends
            // contacts that were not found, and shows it once.
            try
            {
                BuzonTributarioCore.BusinessLayer.CLS_FielTemporal_BAL fielBAL = new BuzonTributarioCore.BusinessLayer.CLS_FielTemporal_BAL();
                string Mensaje = string.Empty;

                BuzonTributarioCore.EntityObjects.CLS_FielTemporalInfo FielInfo = fielBAL.GetFielInfo();

                // The true argument is passed as received to GetExpirationDate; the date returned
                // drives both message texts.
                DateTime Vencimiento = fielBAL.GetExpirationDate(FielInfo, true);
                // TimeSpan.Days truncates toward zero: 1 day and 23 hours gives 1, and anything
                // less than a full day ahead gives 0, which uses the second message.
                int Dias = (Vencimiento - DateTime.Now).Days;

                if (Dias > 0)
                {
                    Mensaje = string.Format("El certificado vence el: {0:f} \nLe restan: {1} días.", Vencimiento, Dias);
                }
                else
                {
                    // Math.Abs turns a negative count such as -3 into 3 for the "days ago"
                    // wording.
                    Mensaje = string.Format("El certificado ha vencido el: {0:f}, hace: {1} días atrás.", Vencimiento, Math.Abs(Dias));
                }

                // ContactsDontFound may return null or an empty list; either way nothing is
                // appended.
                var notfound = new BuzonTributarioCore.BusinessLayer.CLS_Contacto_BAL().ContactsDontFound();
                if (notfound != null && notfound.Count > 0)
                    Mensaje += "\n\nAlgunos contactos registrados en el buzon tributario, no se encontraron en el sistema: " + string.Join(",\n", notfound);

                MessageBox.Show(Mensaje, "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                // Failures from any step, including the contact lookup, are rethrown with a single
                // prefix.
                throw new Exception(string.Format("GetExpirationDate: {0}", ex.Message));
            }
        }
        /// <summary>
        /// Gets or creates the default certificate subset and opens it through the WinForms subset
        /// runner with an empty parameter table.
        /// </summary>
        private void PerformCertificadosSubset()
        {
            try
            {
                BuzonTributarioCore.BusinessLayer.CLS_Certificado_BAL certBAL = new BuzonTributarioCore.BusinessLayer.CLS_Certificado_BAL();

                LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks.CLS_SubsetInfo objSubsetInfo = certBAL.GetOrCreateDefaultSubset();
                LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks.CLS_SubSet clsSubSet = new LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks.CLS_SubSet();

                // Processes is reloaded from the database by subset Id only when it is already
                // non-null; a null list is left as it is.
                if (objSubsetInfo.Processes != null)
                {
                    objSubsetInfo.Processes = clsSubSet.GetSubsetProcessList(objSubsetInfo.Id);
                }

                LORVAVEX.MINETRA.WinForms.eBOOK.CLS_Subset clsSubset = new CLS_Subset();
                // Only the subset Id reaches PerformSubSet, together with a new empty Hashtable
                // and true.
                clsSubset.PerformSubSet(objSubsetInfo.Id, new System.Collections.Hashtable(), true);
            }
            catch (Exception ex)
            {
                throw new Exception("PerformCertificadosSubset: " + ex.Message);
            }
        }
        /// <summary>
        /// Same steps as PerformCertificadosSubset, but the default subset comes from the
        /// compliance-opinion business layer.
        /// </summary>
        private void PerformOpinionCumplimientoSubset()
        {
            try
            {
                BuzonTributarioCore.BusinessLayer.CLS_OpinionCumplimiento_BAL opinionBAL = new BuzonTributarioCore.BusinessLayer.CLS_OpinionCumplimiento_BAL();

                LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks.CLS_SubsetInfo objSubsetInfo = opinionBAL.GetOrCreateDefaultSubset();
                LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks.CLS_SubSet clsSubSet = new LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks.CLS_SubSet();

                if (objSubsetInfo.Processes != null)
                {
                    objSubsetInfo.Processes = clsSubSet.GetSubsetProcessList(objSubsetInfo.Id);
                }

                LORVAVEX.MINETRA.WinForms.eBOOK.CLS_Subset clsSubset = new CLS_Subset();
                // Opens the subset by Id with an empty Hashtable, as in the certificate case.
                clsSubset.PerformSubSet(objSubsetInfo.Id, new System.Collections.Hashtable(), true);
            }
            catch (Exception ex)
            {
                throw new Exception("PerformOpinionCumplimientoSubset: " + ex.Message);
            }
        }

        #region Sincronización - Accesar al SAT
        /// <summary>
        /// Envía la solicitud de recuperación de los contactos
        /// </summary>
        /// <param name="m_ParameterList">Parámetros necesarios</param>
        public void PerformGetContacts(List<string> m_ParameterList)
        {
            try
            {
                // CLS_Execute does the SAT call; this wrapper only checks ErrorMessage afterwards
                // and adds a label before rethrowing.
                CLS_Execute exec = new CLS_Execute();
                exec.SyncContacts(m_ParameterList);
                if (!string.IsNullOrEmpty(exec.ErrorMessage))
                {
                    throw new Exception(exec.ErrorMessage);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("PerformNotification: {0}", ex.Message));
            }
        }
        /// <summary>
        /// Elabora la recuperación de las notificaciones
        /// </summary>
        public void PerformGetNotifications(List<string> m_ParameterList)
        {
            try
            {
                CLS_Execute exec = new CLS_Execute();
                // Notifications follow the same contract: the list is passed unchanged, and
                // success means an empty ErrorMessage with no message box.
                exec.SyncNotifications(m_ParameterList);
                if (!string.IsNullOrEmpty(exec.ErrorMessage))
                {
                    throw new Exception(exec.ErrorMessage);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("PerformGetNotifications: {0}", ex.Message));
            }
        }
        /// <summary>
        /// Elabora la recuperación de los comunicados
        /// </summary>
        public void PerformGetComunicados(List<string> m_ParameterList)
        {
            try
            {
                CLS_Execute exec = new CLS_Execute();
                // Comunicados use SyncComunicados with the same error contract as the other sync
                // wrappers.
                exec.SyncComunicados(m_ParameterList);
                if (!string.IsNullOrEmpty(exec.ErrorMessage))
                {
                    throw new Exception(exec.ErrorMessage);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("PerformGetComunicados: {0}", ex.Message));
            }
        }
        /// <summary>
        /// Ejecuta la sincronización de las declaraciones
        /// </summary>
        public void PerformGetDeclarations(List<string> m_ParameterList)
        {
            try
            {
                CLS_Execute exec = new CLS_Execute();
                // Declarations sync; the parameter list is forwarded unchanged to
                // SyncDeclarations.
                exec.SyncDeclarations(m_ParameterList);
                if (!string.IsNullOrEmpty(exec.ErrorMessage))
                {
                    throw new Exception(exec.ErrorMessage);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("PerformGetDeclarations: " + ex.Message);
            }
        }
        /// <summary>
        /// Ejecuta la sincronización de las declaraciones obligatorias recientes
        /// </summary>
        public void PerformGetMandatoryDeclarations(System.Collections.Generic.List<string> m_ParameterList)
        {
            try
            {
                CLS_Execute exec = new CLS_Execute();
                // Mandatory declarations use their own CLS_Execute entry point,
                // SyncMandatoryDeclarations, with the same list.
                exec.SyncMandatoryDeclarations(m_ParameterList);
                if (!string.IsNullOrEmpty(exec.ErrorMessage))
                {
                    throw new Exception(exec.ErrorMessage);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("PerformGetDeclarations: " + ex.Message);
            }
        }
        /// <summary>
        /// Ejecuta la sincronización de los acuses
        /// </summary>
        public void PerformGetAcuses(System.Collections.Generic.List<string> m_ParameterList)
        {
            try
            {
                CLS_Execute exec = new CLS_Execute();
                // Acuses are synchronised through SyncAcuses; a failure surfaces only as an
                // exception built from ErrorMessage.
                exec.SyncAcuses(m_ParameterList);
                if (!string.IsNullOrEmpty(exec.ErrorMessage))
                {
                    throw new Exception(exec.ErrorMessage);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("PerformGetDeclarations: " + ex.Message);
            }
        }
        /// <summary>
        /// Elabora la recuperación de los trámites
        /// </summary>
        public void PerformGetTramites(List<string> m_ParameterList)
        {
            try
            {
                CLS_Execute exec = new CLS_Execute();
                // Trámites sync through SyncTramites, following the same ErrorMessage-to-exception
                // rule.
                exec.SyncTramites(m_ParameterList);
                if (!string.IsNullOrEmpty(exec.ErrorMessage))
                {
                    throw new Exception(exec.ErrorMessage);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("PerformGetComunicados: {0}", ex.Message));
            }
        }

        public void PerformSyncDIOT(List<string> m_ParameterList)
        {
            try
            {
                CLS_Execute exec = new CLS_Execute();
                // DIOT sync through SyncDIOT; nothing is shown on success.
                exec.SyncDIOT(m_ParameterList);
                if (!string.IsNullOrEmpty(exec.ErrorMessage))
                {
                    throw new Exception(exec.ErrorMessage);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("PerformGetComunicados: {0}", ex.Message));
            }
        }
        public void PerformSyncDeclaracionAnual(List<string> m_ParameterList)
        {
            try
            {
                CLS_Execute exec = new CLS_Execute();
                // Annual declarations go through SyncDeclarationAnual with the list forwarded
                // unchanged.
                exec.SyncDeclarationAnual(m_ParameterList);
                if (!string.IsNullOrEmpty(exec.ErrorMessage))
                {
                    throw new Exception(exec.ErrorMessage);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("PerformSyncDeclaracionAnual: {0}", ex.Message));
            }
        }
        private void PerformSyncPagosAnual(System.Collections.Generic.List<string> m_ParameterList)
        {
            try
            {
                CLS_Execute exec = new CLS_Execute();
                // Annual payments go through SyncPaymentsAnual; the wrapper adds no checks of its
                // own on the parameters.
                exec.SyncPaymentsAnual(m_ParameterList);
                if (!string.IsNullOrEmpty(exec.ErrorMessage))
                {
                    throw new Exception(exec.ErrorMessage);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("PerformSyncDeclaracionAnual: {0}", ex.Message));
            }
        }
        private void PerformSyncAcusesAnual(System.Collections.Generic.List<string> m_ParameterList)
        {
            try
            {
                CLS_Execute exec = new CLS_Execute();
                // Annual acuses go through SyncAcuseAnual; any parameter checking is left to
                // CLS_Execute.
                exec.SyncAcuseAnual(m_ParameterList);
                if (!string.IsNullOrEmpty(exec.ErrorMessage))
                {
                    throw new Exception(exec.ErrorMessage);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("PerformSyncDeclaracionAnual: {0}", ex.Message));
            }
        }
        private void PerformSyncObligatoriasAnual(System.Collections.Generic.List<string> m_ParameterList)
        {
            try
            {
                CLS_Execute exec = new CLS_Execute();
                // Annual mandatory declarations go through SyncObligatoriasAnual.
                exec.SyncObligatoriasAnual(m_ParameterList);
                if (!string.IsNullOrEmpty(exec.ErrorMessage))
                {
                    throw new Exception(exec.ErrorMessage);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("PerformSyncDeclaracionAnual: {0}", ex.Message));
            }
        }

        private void PerformAcusesRecibo(List<string> m_ParameterList)
        {
            try
            {
                CLS_Execute exec = new CLS_Execute();
                // Acuses de recibo go through SyncAcusesRecibo with the same ErrorMessage
                // contract.
                exec.SyncAcusesRecibo(m_ParameterList);
                if (!string.IsNullOrEmpty(exec.ErrorMessage))
                {
                    throw new Exception(exec.ErrorMessage);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("PerformSyncDeclaracionAnual: {0}", ex.Message));
            }
        }
        /// <summary>
        /// Ejecuta la sincronización del Buzon Tributario del SAT
        /// </summary>
        private void PerformSyncBuzonSAT()
        {
            try
            {
                CLS_Execute exec = new CLS_Execute();
                // This sync takes no parameters; everything it needs comes from CLS_Execute and
                // the current CONFIG.
                exec.SyncBuzonSAT();
                if (!string.IsNullOrEmpty(exec.ErrorMessage))
                {
                    throw new Exception(exec.ErrorMessage);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("PerformSyncBuzonSAT: {0}", ex.Message));
            }
        }
        #endregion
        #region ChkBuzonTBS
        /// <summary>
        /// Ejecuta un proceso de verificación de tablas
        /// </summary>
        public void PerformBookVerification()
        {
            try
            {
                // Answering No ends the method with no message and no work.
                if (MessageBox.Show("¿Confirma que desea ejecutar el proceso de Verificación de tablas?", "Pregunta", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // Single-company verifier; its ProgressTable feeds the progress form, and
                    // ChkAuto uses the same class through its ProgressPercent event instead.
                    BuzonTributarioCore.BusinessLayer.ChkBuzonTributario bookVerification = new BuzonTributarioCore.BusinessLayer.ChkBuzonTributario();

                    // The progress form is shown without blocking before the verification runs,
                    // and the using block disposes it even if ExecuteAssemblyBookStructure throws.
                    using (xFrmProgress frmProgress = new xFrmProgress(bookVerification.ProgressTable))
                    {
                        frmProgress.Show();
                        //Ejecuta la verificacion final
                        bookVerification.ExecuteAssemblyBookStructure();
                        frmProgress.Close();
                    }

                    MessageBox.Show("Proceso terminado correctamente.", "Aviso", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                // Errors are shown here and not rethrown.
                MessageBox.Show(string.Format("PerformBookVerification: {0}", ex.Message), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        #endregion
        #region Automatizar Verificacion
        /// <summary>
        /// Runs the single-company verification with no window, streaming progress and errors to
        /// the pipe server, then exits the process whatever the outcome.
        /// </summary>
        private void ChkAuto()
        {
            try
            {
                // The stream is stored in the static field so SendMessage, called from the
                // progress handler and from the catch, writes to the same connection.
                _clientStream = new System.IO.Pipes.NamedPipeClientStream(Server);

                // Connect() on the next line takes no timeout, so the process waits there until a
                // server opens a pipe named by Server on the local machine.
                BuzonTributarioCore.BusinessLayer.ChkBuzonTributario bookVerification = new BuzonTributarioCore.BusinessLayer.ChkBuzonTributario();

                //Conecta al cliente con el stream
                _clientStream.Connect();

                // Subscribed after Connect, so every progress report is written to a pipe that is
                // already connected.
                bookVerification.ProgressPercent += ProgressPercent;

                //Ejecuta la verificacion
                bookVerification.ExecuteAssemblyBookStructure();
            }
            catch (Exception ex)
            {
                // Errors go to the pipe as "[ERROR]:" followed by the message, for example
                // "[ERROR]:Timeout"; no message box is shown in this mode.
                SendMessage(string.Format("[ERROR]:{0}", ex.Message));
            }
            finally
            {
                // The process ends with exit code 0 on success and on failure, so the pipe server
                // can tell them apart only from the messages it received.
                Environment.Exit(0);
            }
        }
        /// <summary>
        /// Formats each progress value as "[PROGRESS]" followed directly by the number, so 45
        /// becomes "[PROGRESS]45".
        /// </summary>
        private void ProgressPercent(int Percent)
        {
            SendMessage("[PROGRESS]" + Percent.ToString());
        }
        /// <summary>
        /// Envía mensajes a través de la tubería conectada
        /// </summary>
        /// <param name="Message"></param>
        private void SendMessage(string Message)
        {
            // ASCII encoding turns every non-ASCII character, such as an accented letter in a
            // Spanish exception message, into '?'.
            byte[] bytes = System.Text.Encoding.ASCII.GetBytes(Message);
            // Writes the whole buffer with no delimiter or length prefix, so the reader receives
            // consecutive messages as one continuous byte stream.
            _clientStream.Write(bytes, 0, bytes.Length);
        }
        #endregion
    }
}
