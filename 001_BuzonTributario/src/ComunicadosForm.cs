/*
 * Shows tax communications in a grid, filtered either to priority items or to a date range, and
 * lets the user view one, change its priority, open its attachment or pull new ones through
 * CLS_SATComunicados. Loading runs on a thread started by callBack.RunMethod, and LoadFilteredData
 * reports back through callBack.FireEvent with string tags that CallBack_GralCallBack turns into
 * splash, grid and message updates. Every handler checks the shared bEnableEvents flag, clears it
 * while working and restores it in finally, so events raised meanwhile are ignored.
 * ComunicadosForm_Load has to run first because it creates callBack, comunicadoBAL and the
 * priority input box.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;
using DevExpress.XtraEditors;
using DevExpress.XtraSplashScreen;
using System.Threading;
using LORVAVEX.EVRERA.BackgroundTask;
using LORVAVEX.EVRERA.Controls;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Columns;
using BuzonTributarioCore.BusinessLayer;
using BuzonTributarioCore.EntityObjects;
using BuzonTributarioCore.Classes;
using LORVAVEX.MINETRA.WinForms;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;

namespace BuzonTributario
{
	public partial class ComunicadosForm : eBookGeneralRibbonForm
	{
		#region Propiedades
		/// <summary>
		/// Business layer behind every data operation here: both queries, the last-Id read, saving
		/// a new priority and opening an attachment.
		/// </summary>
		private CLS_Comunicado_BAL comunicadoBAL;
		private CLS_Book bookBAL;
		private CLS_BookInfo bookInfo;
		private CLS_BackgroundCallBack callBack;
		private CTRL_LoadingSplash loadingSplashControl;
		/// <summary>
		/// Holds -1 until a sync starts, and RowStyle skips highlighting while it is negative.
		/// Afterwards it holds the highest Id stored before that sync, so a row with Id 123 is
		/// painted green when this is 120.
		/// </summary>
		private int lastRecordId;
		/// <summary>
		/// Built once in LoadInputBox and reused for every priority change; only DefaultResponse is
		/// set again on each use.
		/// </summary>
		private XtraInputBoxArgs inputBoxArgs;
		private ComboBoxEdit prioridadesComboBoxEdit;
		/// <summary>
		/// Wait form used only during sync, separate from loadingSplashControl; SetMessageToSplash
		/// creates it on demand and CloseSplash disposes it and sets it back to null.
		/// </summary>
		private SplashScreenManager splashControl;

		#endregion
		public ComunicadosForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// IndexCase is the radio group index: 1 selects the date range, and any other value,
		/// including -1 when nothing is selected, selects the priority list. The finally block
		/// always sends FINISHED, even after ERROR, so the splash hides and bEnableEvents comes
		/// back on every path.
		/// </summary>
		private void LoadFilteredData(int IndexCase)
		{
			try
			{
				callBack.FireEvent(new CLS_BackgroundResponseInfo()
				{
					StepCustom = "SHOWSPLASH",
					MssgGral = "Cargando Datos",
				});

				List<CLS_Comunicado_Info> comunicadosInfoList = null;

				if (IndexCase == 1)
				{
					// With the defaults from Load this covers today from 00:00:00 to 23:59:59.
					comunicadosInfoList = comunicadoBAL.GetEntityObjectsByDateRange(FechaInicioDateEdit.DateTime, FechaTerminoDateEdit.DateTime);
				}
				else
				{
					comunicadosInfoList = comunicadoBAL.GetPriorityEntityObjects();
				}


				// The list travels as Obj and becomes the grid's DataSource in the SHOWFORM case.
				callBack.FireEvent(new CLS_BackgroundResponseInfo()
				{
					StepCustom = "SHOWFORM",
					Obj = comunicadosInfoList,
				});

			}
			catch (Exception ex)
			{
				callBack.FireEvent(new CLS_BackgroundResponseInfo()
				{
					StepCustom = "ERROR",
					MssgGral = $"LoadData: {ex.Message}",
				});
			}
			finally
			{
				callBack.FireEvent(new CLS_BackgroundResponseInfo()
				{
					StepCustom = "FINISHED",
				});
			}
		}

		private void SincronizarComunicados()
		{
			try
			{
				// Creando objeto webbrowser hacia el SAT para leer los comunicados.
				SetMessageToSplash("Por favor espere...", "Buscando nuevos comunicados.");

				// Read before the sync starts, so communications stored by this sync get larger
				// Ids and RowStyle highlights them after the reload.
				lastRecordId = comunicadoBAL.GetLastId();

				var SATProcess = new CLS_SATComunicados()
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
					MessageBox.Show($"SincronizarComunicados: {SATProcess.ErrorMessage}", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
				};

				// On finish the splash closes and the grid reloads with the current filter through
				// the same background path that the Buscar button uses.
				SATProcess.OnFinished += (s, e) =>
				{
					CloseSplash();
					callBack.RunMethod(new Thread((ThreadStart)(() =>
					{
						LoadFilteredData(FiltrosRadioGroup.SelectedIndex);
					})));

					// The success message appears only when ErrorMessage is empty.
					if (string.IsNullOrEmpty(SATProcess.ErrorMessage))
					{
						MessageBox.Show("Sincronización completada satisfactoriamente", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
					}
				};

				SATProcess.Start();
			}
			catch (Exception ex)
			{
				// Closes the wait form opened by the first SetMessageToSplash call above, if it
				// got that far.
				CloseSplash();
				MessageBox.Show($"SincronizarComunicados: {ex.Message}", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		/// <summary>
		/// Reuses the current manager and shows the wait form only when it is not already visible,
		/// so repeated progress events just replace the caption and description.
		/// </summary>
		private void SetMessageToSplash(string Caption, string Description)
		{
			if (splashControl == null)
			{
				splashControl = new SplashScreenManager(this, typeof(WaitForm1), false, false);
			}

			if (!splashControl.IsSplashFormVisible)
			{
				splashControl.ShowWaitForm();
			}

			splashControl.SetWaitFormCaption(Caption);
			splashControl.SetWaitFormDescription(Description);
		}

		/// <summary>
		/// Disposing and nulling means the next SetMessageToSplash builds a new manager; a second
		/// call when nothing is open does nothing because of the null check.
		/// </summary>
		private void CloseSplash()
		{
			if (splashControl != null)
			{
				if (splashControl.IsSplashFormVisible)
				{
					splashControl.CloseWaitForm();
				}

				splashControl.Dispose();
				splashControl = null;
			}
		}

		/// <summary>
		/// The combo lists the names of the Priority enum and text typing is disabled, so the value
		/// returned is one of those names, which ModificarPrioridadButtonItem_ItemClick parses back
		/// with Enum.Parse. Failures are rethrown with a prefix and reach the catch in
		/// ComunicadosForm_Load.
		/// </summary>
		private void LoadInputBox()
		{
			try
			{
				inputBoxArgs = new XtraInputBoxArgs()
				{
					Caption = "Modificar prioridad de comunicado.",
					Prompt = "Seleccione una opción:"
				};

				inputBoxArgs.Showing += XtraMessageShowingArgs_Showing;

				prioridadesComboBoxEdit = new ComboBoxEdit();
				prioridadesComboBoxEdit.Properties.Items.AddRange(Enum.GetNames(typeof(CLS_Comunicado_Info.Priority)));
				prioridadesComboBoxEdit.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
				inputBoxArgs.Editor = prioridadesComboBoxEdit;
			}
			catch (Exception ex)
			{
				throw new Exception("LoadInputBox: " + ex.Message);
			}
		}

		private void ComunicadosForm_Load(object sender, EventArgs e)
		{
			try
			{
				if (bEnableEvents)
				{
					bEnableEvents = false;
					Cursor = Cursors.WaitCursor;

					FormNameBarStaticItem.Caption = this.Name;

					lastRecordId = -1;

					callBack = new CLS_BackgroundCallBack();
					comunicadoBAL = new CLS_Comunicado_BAL();
					bookBAL = new CLS_Book();
					bookInfo = bookBAL.GetBook("BTComunicados");

					// Subscribed before any load runs, so no event from callBack is missed.
					callBack.GralCallBack += CallBack_GralCallBack;

					//Asignamos Control Splash
					loadingSplashControl = new CTRL_LoadingSplash(this, CTRL_LoadingSplash.eLoadingType.PleaseWaitv2, DevExpress.Utils.HorzAlignment.Default);

					LoadInputBox();

					FechaInicioDateEdit.DateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0);
					FechaTerminoDateEdit.DateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 23, 59, 59);

					// This raises SelectedIndexChanged, but bEnableEvents is false at this point,
					// so that handler does nothing; that is why the date items are hidden
					// explicitly below.
					FiltrosRadioGroup.SelectedIndex = 0;
					layoutControlItemInitialDate.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
					layoutControlItemEndDate.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show("ComunicadosForm_Load: " + ex.Message, "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			finally
			{
				bEnableEvents = true;
				Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Runs once for each FireEvent call and dispatches on StepCustom; tags not listed below
		/// are ignored.
		/// </summary>
		private void CallBack_GralCallBack(object sender, CLS_BackgroundResponse e)
		{
			try
			{
				switch (e.Response.StepCustom)
				{
					case "SHOWSPLASH":
						loadingSplashControl.Show();
						loadingSplashControl.SetCaption(e.Response.MssgGral);
						loadingSplashControl.SetDescription(e.Response.MssgDet);
						break;
					case "SHOWFORM":
						// Replaces the whole data source, so the grid's sort by Prioridad and then
						// Total is applied again to the new list.
						ComunicadosGridControl.DataSource = e.Response.Obj;
						ComunicadosGridControl.Refresh();
						break;
					case "SETMESSAGE":
						ComunicadosGridView.FocusedRowHandle = e.Response.IntValue;
						SetProgramMessage(e.Response.StrValue);
						break;
					case "SHOWMESSAGEBOX":
						MessageBox.Show(e.Response.MssgGral, "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
						break;
					case "ERROR":
						// Restores the flag here as well as in FINISHED, because LoadFilteredData
						// sends ERROR before FINISHED.
						bEnableEvents = true;
						loadingSplashControl.Hide();
						MessageBox.Show(e.Response.MssgGral, "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
						break;
					case "FINISHED":
						bEnableEvents = true;
						Cursor = Cursors.Default;
						loadingSplashControl.Hide();
						break;
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show($"CallBack_GralCallBack: {ex.Message}", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		private void SincronizarComunicadosButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			try
			{
				if (bEnableEvents)
				{
					bEnableEvents = false;
					Cursor = Cursors.WaitCursor;
					SetProgramMessage("Sincronizando comunicados...");
					// Once this call returns, the finally block restores the flag, the cursor and
					// the status text; the sync events then drive the wait form.
					SincronizarComunicados();
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show("SincronizarComunicadosButton_ItemClick: " + ex.Message, "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			finally
			{
				bEnableEvents = true;
				Cursor = Cursors.Default;
				SetProgramMessage("");
			}
		}

		private void ComunicadosGridView_RowStyle(object sender, RowStyleEventArgs e)
		{
			try
			{
				// Negative handles belong to group rows, since the view groups by one column. A
				// negative lastRecordId means no sync has run yet, so nothing is highlighted.
				if (e.RowHandle < 0 || lastRecordId < 0) return;

				//Si el comunicado recibido es mayor que el ultimo registrado en DB
				if (Convert.ToInt32(ComunicadosGridView.GetRowCellDisplayText(e.RowHandle, "Id")) > lastRecordId)
				{
					// The Id is read from display text and converted, so text that is not a number
					// throws into the catch below.
					e.Appearance.BackColor = ColorTranslator.FromHtml("#3BC14A");
					e.Appearance.ForeColor = Color.White;
					e.HighPriority = true;
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show("ComunicadosGridView_RowStyle: " + ex.Message, "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		private void VisualizarComunicadoButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			try
			{
				if (bEnableEvents)
				{
					bEnableEvents = false;
					Cursor = Cursors.WaitCursor;

					// Nothing happens when no row is focused.
					if (ComunicadosGridView.GetFocusedRow() != null)
					{
						var selectedComunicadoInfo = ComunicadosGridView.GetFocusedRow() as CLS_Comunicado_Info;
						// Shown modally and disposed when it closes.
						using (xBTR100010 visualizarComunicadoForm = new xBTR100010())
						{
							visualizarComunicadoForm.ComunicadoInfo = selectedComunicadoInfo;
							visualizarComunicadoForm.ShowDialog();
						}
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show("VisualizarComunicadoButtonItem_ItemClick: " + ex.Message, "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			finally
			{
				bEnableEvents = true;
				Cursor = Cursors.Default;
			}
		}

		private void ModificarPrioridadButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			try
			{
				if (bEnableEvents)
				{
					bEnableEvents = false;
					Cursor = Cursors.WaitCursor;
					if (ComunicadosGridView.GetFocusedRow() != null)
					{
						var selectedComunicadoInfo = ComunicadosGridView.GetFocusedRow() as CLS_Comunicado_Info;
						// Preselects the communication's current priority in the combo.
						inputBoxArgs.DefaultResponse = selectedComunicadoInfo.Prioridad.ToString();

						var returned_value = XtraInputBox.Show(inputBoxArgs);
						// Null means the user cancelled; the return still passes through finally,
						// which restores the flag.
						if (returned_value == null)
							return;

						selectedComunicadoInfo.Prioridad = (CLS_Comunicado_Info.Priority)Enum.Parse(typeof(CLS_Comunicado_Info.Priority), returned_value.ToString());

						// Saves the changed object, and RefreshData redraws the grid from that
						// same object so the new priority shows and sorting applies again.
						comunicadoBAL.Save(selectedComunicadoInfo);
						ComunicadosGridView.RefreshData();

						MessageBox.Show($"Se ha modificado la prioridad del comunicado con folio {selectedComunicadoInfo.Id}.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show("ModificarPrioridadButtonItem_ItemClick: " + ex.Message, "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			finally
			{
				bEnableEvents = true;
				Cursor = Cursors.Default;
			}
		}

		private void XtraMessageShowingArgs_Showing(object sender, XtraMessageShowingArgs e)
		{
			e.Form.Icon = this.Icon;
		}

		private void FiltrosRadioGroup_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				if (bEnableEvents)
				{
					bEnableEvents = false;
					Cursor = Cursors.WaitCursor;

					RadioGroup filter = sender as RadioGroup;

					// Index 1 is the date-range filter, the only one that needs the date editors;
					// any other index hides them.
					if (filter.SelectedIndex == 1)
					{
						layoutControlItemInitialDate.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
						layoutControlItemEndDate.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;

					}
					else
					{
						layoutControlItemInitialDate.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
						layoutControlItemEndDate.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show("FiltrosRadioGroup_SelectedIndexChanged: " + ex.Message, "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			finally
			{
				bEnableEvents = true;
				Cursor = Cursors.Default;
				SetProgramMessage("");
			}
		}

		private void BuscarButton_Click(object sender, EventArgs e)
		{
			try
			{
				if (bEnableEvents)
				{
					bEnableEvents = false;
					Cursor = Cursors.WaitCursor;

					// The thread reports through callBack just as the sync reload does. This
					// finally restores the flag as soon as the thread starts, and FINISHED
					// restores it again later.
					callBack.RunMethod(new Thread((ThreadStart)delegate
					{
						LoadFilteredData(FiltrosRadioGroup.SelectedIndex);
					}));
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show("BuscarButton_Click: " + ex.Message, "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			finally
			{
				bEnableEvents = true;
				Cursor = Cursors.Default;
				SetProgramMessage("");
			}
		}

		private void ComunicadosGridView_CustomColumnDisplayText(object sender, DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventArgs e)
		{
			try
			{
				// Rows whose ListSourceRowIndex is int.MinValue are skipped, so only rows backed
				// by a list item are formatted.
				if (e.ListSourceRowIndex == int.MinValue)
					return;

				if (e.Column.FieldName == "FechaDeteccionLectura")
				{
					object val = e.Value;
					if (val is DateTime)
					{
						DateTime date = (DateTime)val;
						// DateTime.MinValue marks a communication with no read date, and it is
						// shown blank instead of as a year-1 date.
						if (date == DateTime.MinValue)
							e.DisplayText = "";
					}
				}
			}
			catch
			{
			}
		}

		private void ComunicadosGridView_RowCellStyle(object sender, RowCellStyleEventArgs e)
		{
			try
			{
				if (e.RowHandle < 0) return;

				// Greys the attachment cell when it has no Acuse value; ShowingEditor below keeps
				// its button from opening for those rows.
				if (e.Column.FieldName == "Acuse" && e.CellValue == null)
				{
					e.Appearance.BackColor = ColorTranslator.FromHtml("#dddddd");
				}
			}
			catch
			{
			}
		}

		private void DownloadcuseButtonEdit_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
		{
			// The check comes before try so that an ignored click does not reach the finally block
			// and turn the flag back on while another handler is still running.
			if (!bEnableEvents) return;
			try
			{
				bEnableEvents = false;
				Cursor = Cursors.WaitCursor;
				SetProgramMessage("Abriendo Acuse...");
				// Lets the status message paint before OpenAttachment runs.
				Application.DoEvents();

				if (ComunicadosGridView.GetFocusedRow() != null)
				{
					var selectedComunicadoInfo = ComunicadosGridView.GetFocusedRow() as CLS_Comunicado_Info;

					if (selectedComunicadoInfo != null)
					{
						comunicadoBAL.OpenAttachment(selectedComunicadoInfo);
					}


				}
			}
			catch (Exception ex)
			{
				MessageBox.Show("VerAcuseBarButtonItem_ItemClick: " + ex.Message, "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			finally
			{
				SetProgramMessage("");
				bEnableEvents = true;
				Cursor = Cursors.Default;
			}
		}

		private void ComunicadosGridView_ShowingEditor(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				var view = sender as GridView;

				// Cancelling the editor for a null Acuse hides the download button, so
				// DownloadcuseButtonEdit_ButtonClick runs only for rows that have an attachment.
				if (view.FocusedColumn.FieldName == "Acuse")
				{
					if (view.GetRowCellValue(view.FocusedRowHandle, "Acuse") == null)
					{
						e.Cancel = true;
					}
				}
			}
			catch
			{
			}
		}
	}
}
