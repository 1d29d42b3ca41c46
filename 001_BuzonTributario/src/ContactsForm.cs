/*
 * Shows the company's contacts in a read-only grid, lets the user synchronize them through an
 * external process, and lets the user mark the focused contact as validated. Grid loading runs on
 * a background thread: LoadData sends step-tagged responses through callBack, and
 * CallBack_GralCallBack turns each step into a UI change, so ContactsForm_Load must create
 * contactoBAL, callBack and loadingSplash before any load starts. Synchronization uses a separate
 * wait form handled by SetMessageToSplash and CloseSplash, and it reloads the grid when the
 * process reports it has finished. Grid events blank minimum dates and color in red the rows whose
 * Valid text is "No válido".
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using DevExpress.Utils.Menu;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Controls;
using DevExpress.XtraGrid.Views.Grid;
using LORVAVEX.MINETRA.WinForms;
using LORVAVEX.MINETRA.Miscelaneos;
using LORVAVEX.EVRERA.BackgroundTask;
using LORVAVEX.EVRERA.Controls;
using BuzonTributarioCore.Classes;
using BuzonTributarioCore.EntityObjects;
using BuzonTributarioCore.BusinessLayer;
using DevExpress.XtraEditors;
using DevExpress.XtraSplashScreen;

namespace BuzonTributario
{
    public partial class ContactsForm : eBookGeneralRibbonForm
    {
        #region Declaracion variables
        /// <summary>
        /// Created in ContactsForm_Load. LoadData reports its steps through it, and
        /// CallBack_GralCallBack receives them through GralCallBack.
        /// </summary>
        private CLS_BackgroundCallBack callBack;
        /// <summary>
        /// Loading animation for grid loads only. It is shown on SHOWSPLASH and hidden on ERROR and
        /// FINISHED.
        /// </summary>
        private CTRL_LoadingSplash loadingSplash;
        /// <summary>
        /// Wait form used during synchronization. SetMessageToSplash creates it on first use, and
        /// CloseSplash disposes it and sets it back to null, so each sync gets a new one.
        /// </summary>
        SplashScreenManager splash;
        #endregion
        #region Declaracion de Objetos
        /// <summary>
        /// Supplies the grid's report rows and saves validations. It stays null until the Load
        /// event runs.
        /// </summary>
        private CLS_Contacto_BAL contactoBAL;
        #endregion

        /// <summary>
        /// Builds only the designer controls. The data and thread objects are created in
        /// ContactsForm_Load.
        /// </summary>
        public ContactsForm()
        {
            InitializeComponent();
        }

        #region Metodos

        #region Generales   
        /// <summary>
        /// Runs on the thread handed to callBack.RunMethod and touches no control itself. It fires
        /// SHOWSPLASH, then either SHOWFORM with the rows or ERROR with the message, and always
        /// FINISHED last.
        /// </summary>
        private void LoadData()
        {
            try
            {
                //Mostramos la pantalla de carga
                callBack.FireEvent(new CLS_BackgroundResponseInfo()
                {
                    StepCustom = "SHOWSPLASH",
                    MssgGral = "Cargando Datos...",
                });

                //Cargamos la informacion en una lista para poder mandarla al grid por medio de DataSource, y no por medio de Bindings ya que internamente Devexpress lo hace asi.
                List<CLS_ContactoReport_Info> listContactos = new List<CLS_ContactoReport_Info>();
                // The returned list goes unchanged into the grid's DataSource. Validation and row
                // styling cast grid rows back to CLS_ContactoReport_Info, so the element type must
                // stay the same.
                listContactos = contactoBAL.GetEntityObjectsForReport();

                //Mostramos la informacion en el grid
                callBack.FireEvent(new CLS_BackgroundResponseInfo()
                {
                    StepCustom = "SHOWFORM",
                    Obj = listContactos
                });

            }
            catch (Exception ex)
            {
                // The handler hides the animation and shows this text in an "Error" box. The
                // method name prefix tells the user where the failure happened.
                callBack.FireEvent(new CLS_BackgroundResponseInfo()
                {
                    StepCustom = "ERROR",
                    MssgGral = $"LoadData: {ex.Message}",
                });
            }
            finally
            {
                // Runs after both success and failure, so an ERROR step is always followed by
                // FINISHED, which repeats the cursor and animation cleanup.
                callBack.FireEvent(new CLS_BackgroundResponseInfo()
                {
                    StepCustom = "FINISHED"
                });
            }
        }

        /// <summary>
        /// Starts the process with WaitForFinish false and returns without waiting. The click
        /// handler's finally therefore resets bEnableEvents and the cursor while the sync is still
        /// running, and progress, errors and completion arrive later through the three subscribed
        /// events.
        /// </summary>
        private void SyncContacts()
        {
            try
            {
                // Opens the wait form before Start so it is already visible when the first
                // progress report arrives.
                SetMessageToSplash("Por favor espere...", "Sincronizando Contactos");
                CLS_SATContactos SATProcess = new CLS_SATContactos
                {
                    TimeOut = 0,
                    WaitForFinish = false
                };
                // Each progress report overwrites the caption and description on the same wait
                // form. If CloseSplash has already run, SetMessageToSplash builds a new one.
                SATProcess.OnProgressChanged += (s, e) =>
                {
                    SetMessageToSplash(e.Caption, e.Description);
                };
                // Closes the wait form before showing the process's ErrorMessage, so the message
                // box is not left behind the wait form.
                SATProcess.OnError += (s, e) =>
                {
                    CloseSplash();
                    MessageBox.Show("SyncContacts: " + SATProcess.ErrorMessage, "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
                };
                // Reloads through the same background path as Load, so LoadData's own animation
                // takes over while the wait form closes. The success box appears only when
                // ErrorMessage is empty, so a finish that follows an error shows no success
                // message.
                SATProcess.OnFinished += (s, e) =>
                {
                    // Cargamos la informacion
                    callBack.RunMethod(new Thread(() => { LoadData(); }));
                    //Cerramos la pantalla de carga
                    CloseSplash();
                    //Mostramos un mensaje
                    if (String.IsNullOrEmpty(SATProcess.ErrorMessage)) MessageBox.Show("Contactos sincronizados satisfactoriamente", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
                };
                SATProcess.Start();
            }
            catch (Exception ex)
            {
                // Closes the wait form before rethrowing so a setup failure does not leave it
                // open. The click handler then displays the prefixed message.
                CloseSplash();
                throw new Exception("SyncContacts: " + ex.Message);
            }
        }

        private string GenerateValidationMessage(CLS_ContactoReport_Info contactInfo)
        {
            string message = "¿Desea validar ";
            if (!String.IsNullOrEmpty(contactInfo.Email) && !String.IsNullOrEmpty(contactInfo.Phone)) message += "el email: " + contactInfo.Email + " y el teléfono: " + contactInfo.Phone + " ";
            else if (!String.IsNullOrEmpty(contactInfo.Email)) message += "el email: " + contactInfo.Email + " ";
            else message += "el teléfono: " + contactInfo.Phone + " ";
            message += "para el usuario " + contactInfo.User + "? Antes de validar asegúrese de que los datos del contacto sean correctos.";
            return message;
        }
        #endregion

        #region Splash
        /// <summary>
        /// Binds the manager to this form with WaitForm1 on first use. It calls ShowWaitForm only
        /// when the form is not visible, so repeated progress calls just update the text.
        /// </summary>
        private void SetMessageToSplash(string Caption, string Description)
        {
            if (splash == null) splash = new SplashScreenManager(this, typeof(WaitForm1), false, false);
            if (!splash.IsSplashFormVisible)
                splash.ShowWaitForm();
            splash.SetWaitFormCaption(Caption);
            splash.SetWaitFormDescription(Description);
        }
        /// <summary>
        /// Does nothing when no manager exists, so the error handler, the finish handler and the
        /// catch in SyncContacts can each call it. Setting the field to null makes the next
        /// SetMessageToSplash build a new manager.
        /// </summary>
        private void CloseSplash()
        {
            if (splash != null)
            {
                if (splash.IsSplashFormVisible)
                    splash.CloseWaitForm();
                splash.Dispose();
                splash = null;
            }
        }
        #endregion

        #endregion Metodos

        #region Eventos

        /// <summary>
        /// Subscribes to GralCallBack before starting LoadData so that no step is missed. The
        /// finally resets the cursor while loading may still be running; the FINISHED step resets
        /// it again later.
        /// </summary>
        private void ContactsForm_Load(object sender, EventArgs e)
        {
            if (!bEnableEvents) return;
            try
            {
                bEnableEvents = false;
                //Mostramos el cursor de sistema ocupado
                this.Cursor = Cursors.WaitCursor;
                //Mostramos el nombre del formulario
                FormNameBarStaticItem.Caption = Name;
                //Limpiamos la barra de estado
                SetProgramMessage("");
                //Instanciamos la clase                
                contactoBAL = new CLS_Contacto_BAL();
                //Instanciamos la clase para manejar hilos
                callBack = new CLS_BackgroundCallBack();
                //Evento al terminar el proceso
                callBack.GralCallBack += CallBack_GralCallBack;
                //Instanciamos la clase para manejar la animacion de carga
                loadingSplash = new CTRL_LoadingSplash(this, CTRL_LoadingSplash.eLoadingType.FrmLoad, HorzAlignment.Default);


                // Cargamos la informacion
                callBack.RunMethod(new Thread(() =>  LoadData() ));
            }
            catch (Exception ex)
            {
                // Catches only setup failures. Errors inside LoadData arrive later as an ERROR
                // step.
                MessageBox.Show("ContactsForm_Load: " + ex.Message, "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                bEnableEvents = true;
                //Mostramos el cursor de sistema desocupado
                this.Cursor = Cursors.Default;
                //Limpiamos la barra de estado
                SetProgramMessage("");
            }
        }

        /// <summary>
        /// Dispatches on the StepCustom string, and any step not listed is ignored. SETMESSAGE and
        /// SHOWMESSAGEBOX are handled here but are not fired by any code in this file.
        /// </summary>
        private void CallBack_GralCallBack(object sender, CLS_BackgroundResponse e)
        {
            try
            {
                switch (e.Response.StepCustom)
                {
                    case "SHOWSPLASH":
                        loadingSplash.Show();
                        loadingSplash.SetCaption(e.Response.MssgGral);
                        loadingSplash.SetDescription(e.Response.MssgDet);
                        break;
                    case "SHOWFORM":
                        // Assigning DataSource rebinds every row. BestFitColumns then sizes the
                        // columns to the new contents.
                        ContactosGridControl.DataSource = e.Response.Obj;
                        ContactosGridControl.Refresh();
                        ContactosGridView.BestFitColumns();
                        break;
                    case "SETMESSAGE":
                        // IntValue is used as a grid row handle to focus, and StrValue goes to the
                        // status bar.
                        ContactosGridView.FocusedRowHandle = e.Response.IntValue;
                        SetProgramMessage(e.Response.StrValue);
                        break;

                    case "SHOWMESSAGEBOX":
                        MessageBox.Show(e.Response.MssgGral, "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        break;
                    case "ERROR":
                        // Re-enables events and resets the cursor here as well, because this step
                        // can arrive after Load's finally has already run.
                        bEnableEvents = true;
                        loadingSplash.Hide();
                        //Mostramos el cursor de sistema desocupado
                        this.Cursor = Cursors.Default;
                        MessageBox.Show(e.Response.MssgGral, "Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        break;
                    case "FINISHED":
                        bEnableEvents = true;
                        //Mostramos el cursor de sistema desocupado
                        this.Cursor = Cursors.Default;
                        loadingSplash.Hide();
                        break;
                }
            }

            catch (Exception ex)
            {
                MessageBox.Show(String.Format("CallBack_GralCallBack: {0}", ex.Message), "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void SyncContactsButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!bEnableEvents) return;
            try
            {
                bEnableEvents = false;
                //Mostramos el cursor de sistema ocupado
                this.Cursor = Cursors.WaitCursor;
                //Limpiamos la barra de estado
                SetProgramMessage("Sincronizando contactos...");
                //Sincronizamos
                SyncContacts();
            }
            catch (Exception ex)
            {
                MessageBox.Show("SyncContactsButtonItem_ItemClick: " + ex.Message, "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                bEnableEvents = true;
                //Mostramos el cursor de sistema desocupado
                this.Cursor = Cursors.Default;
                //Limpiamos la barra de estado
                SetProgramMessage("");
            }
        }

        /// <summary>
        /// Blanks the cells in the three date columns that hold DateTime.MinValue. Without this
        /// they would show as 01/01/0001 00:00:00 under the dd/MM/yyyy HH:mm:ss format. Any
        /// exception is caught and ignored, so the grid keeps drawing.
        /// </summary>
        private void ContactosGridView_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            try
            {
                //En caso de no encontrar una columna indicada porque este vacia la información regresamos vacio sin ninguna acción
                if (e.ListSourceRowIndex == Int32.MinValue) return;

                //Si alguna columna especificada tiene la fecha minima. 
                //No mostramos nada en la celda.
                if (e.Column.FieldName == "ValidationDate" || e.Column.FieldName == "UpdateDateEmail" || e.Column.FieldName == "UpdateDatePhone")
                {
                    // The is-check lets null or non-date values keep their default text instead of
                    // failing on the cast.
                    if (e.Value is DateTime && (DateTime)e.Value == DateTime.MinValue) //Se valida el tipo de dato debido a que DateTime tiene valor por defecto.
                    {
                        e.DisplayText = "";
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Validates the focused contact after the user confirms. On success it updates the bound
        /// row object in place rather than reloading the whole list.
        /// </summary>
        private void ValidateContactButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!bEnableEvents) return;
            try
            {
                //Desabilitamos los enventos del formulario
                bEnableEvents = false;
                //Mostramos el cursor de sistema ocupado
                this.Cursor = Cursors.WaitCursor;
                //Limpiamos la barra de estado
                SetProgramMessage("Validando contacto...");


                //Obtenemos el contacto a validar
                CLS_ContactoReport_Info contactInfo = (ContactosGridView.GetFocusedRow() as CLS_ContactoReport_Info);
                // When no row is focused, nothing happens and no message is shown.
                if (contactInfo != null)
                {
                    // The catch below shows this text to the user.
                    if (String.IsNullOrEmpty(contactInfo.User)) throw new Exception("No se puede validar este contacto debido a que no hay ningún usuario registrado en el sistema con el Email o Teléfono del contacto seleccionado.");
                    //El usuario confirma la validacion del contacto
                    if (MessageBox.Show(GenerateValidationMessage(contactInfo), "Información", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
                    // Only Email, Phone, the current user's initials and the current time are set;
                    // every other property keeps its default value.
                    CLS_ContactoReport_Info UpdatedInfo = new CLS_ContactoReport_Info
                    {
                        Email = contactInfo.Email,
                        Phone = contactInfo.Phone,
                        UserValidate = LORVAVEX.EVRERA.GLOBAL.gUsuario.Iniciales,
                        ValidationDate = DateTime.Now
                    };
                    // On success, the saved initials and time are copied into the row object
                    // already in the grid, and RefreshData redraws it. The Valid field is not
                    // changed here.
                    if (contactoBAL.UpdateValidation(UpdatedInfo))
                    {
                        //Actualizamos el registro
                        contactInfo.UserValidate = UpdatedInfo.UserValidate;
                        contactInfo.ValidationDate = UpdatedInfo.ValidationDate; 
                        ContactosGridView.RefreshData();
                        //Mostramos un mensaje
                        MessageBox.Show("Contacto validado correctamente.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else
                    {
                        // Shown when UpdateValidation returns false. The row object is left
                        // unchanged.
                        MessageBox.Show("No se logro Validar el contacto, favor de re-intentar.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("ValidateContactButtonItem_ItemClick: " + ex.Message, "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                // Also runs after the early return when the user answers No, so the flag, the
                // cursor and the status bar are always restored.
                bEnableEvents = true;
                //Mostramos el cursor de sistema desocupado
                this.Cursor = Cursors.Default;
                //Limpiamos la barra de estado
                SetProgramMessage("");
            }
        }

        /// <summary>
        /// Matches Valid exactly (case-sensitive) against "No válido" and paints those rows with a
        /// red gradient and white text. HighPriority lets this appearance take precedence over the
        /// view's focus and selection styling.
        /// </summary>
        private void ContactosGridView_RowStyle(object sender, RowStyleEventArgs e)
        {
            try
            {
                // A row handle that does not map to a CLS_ContactoReport_Info gives null, and that
                // row keeps its default style.
                CLS_ContactoReport_Info contactInfo = (sender as GridView).GetRow(e.RowHandle) as CLS_ContactoReport_Info;
                if(contactInfo != null)
                {
                    if(contactInfo.Valid == "No válido")
                    {
                        e.Appearance.BackColor = ColorTranslator.FromHtml("#FF655B");
                        e.Appearance.BackColor2 = ColorTranslator.FromHtml("#FF2618");
                        e.Appearance.ForeColor = ColorTranslator.FromHtml("#FFFFFF");
                        e.HighPriority = true;
                    }
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show("ContactosGridView_CustomColumnDisplayText: " + ex.Message, "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        #endregion
    }
}
