namespace BuzonTributario
{
	partial class ComunicadosForm
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ComunicadosForm));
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
			DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions1 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
			DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
			DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
			DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject3 = new DevExpress.Utils.SerializableAppearanceObject();
			DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject4 = new DevExpress.Utils.SerializableAppearanceObject();
			DevExpress.Utils.SuperToolTip superToolTip8 = new DevExpress.Utils.SuperToolTip();
			DevExpress.Utils.ToolTipTitleItem toolTipTitleItem15 = new DevExpress.Utils.ToolTipTitleItem();
			DevExpress.Utils.ToolTipItem toolTipItem8 = new DevExpress.Utils.ToolTipItem();
			DevExpress.Utils.ToolTipSeparatorItem toolTipSeparatorItem8 = new DevExpress.Utils.ToolTipSeparatorItem();
			DevExpress.Utils.ToolTipTitleItem toolTipTitleItem16 = new DevExpress.Utils.ToolTipTitleItem();
			this.GeneralRibbonPage = new DevExpress.XtraBars.Ribbon.RibbonPage();
			this.GeneralPageGroup = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
			this.VisualizarComunicadoButtonItem = new DevExpress.XtraBars.BarButtonItem();
			this.ModificarPrioridadButtonItem = new DevExpress.XtraBars.BarButtonItem();
			this.ProcesosPageGroup = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
			this.SincronizarComunicadosButton = new DevExpress.XtraBars.BarButtonItem();
			this.RefrescarDatosButton = new DevExpress.XtraBars.BarButtonItem();
			this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
			this.FechaTerminoDateEdit = new DevExpress.XtraEditors.DateEdit();
			this.FechaInicioDateEdit = new DevExpress.XtraEditors.DateEdit();
			this.FiltrosRadioGroup = new DevExpress.XtraEditors.RadioGroup();
			this.ComunicadosGridControl = new DevExpress.XtraGrid.GridControl();
			this.ComunicadosGridView = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.IdGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
			this.FechaRecuperacionGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
			this.EncabezadoGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
			this.ContenidoGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
			this.ContenidoHtmlGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
			this.PrioridadGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
			this.LeidoGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
			this.LeidoCheckEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
			this.RFCgridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
			this.FechaLecturagridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
			this.AntiguedadColumn = new DevExpress.XtraGrid.Columns.GridColumn();
			this.TotalColumn = new DevExpress.XtraGrid.Columns.GridColumn();
			this.CanceladoColumn = new DevExpress.XtraGrid.Columns.GridColumn();
			this.AcuseColumn = new DevExpress.XtraGrid.Columns.GridColumn();
			this.DownloadcuseButtonEdit = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
			this.BuscarButton = new DevExpress.XtraEditors.SimpleButton();
			this.Root = new DevExpress.XtraLayout.LayoutControlGroup();
			this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
			this.layoutControlItemInitialDate = new DevExpress.XtraLayout.LayoutControlItem();
			this.layoutControlItemEndDate = new DevExpress.XtraLayout.LayoutControlItem();
			this.layoutControlItem6 = new DevExpress.XtraLayout.LayoutControlItem();
			this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
			this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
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
			((System.ComponentModel.ISupportInitialize)(this.ComunicadosGridControl)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ComunicadosGridView)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.LeidoCheckEdit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.DownloadcuseButtonEdit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.Root)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItemInitialDate)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItemEndDate)).BeginInit();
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
			this.SincronizarComunicadosButton,
			this.VisualizarComunicadoButtonItem,
			this.ModificarPrioridadButtonItem,
			this.RefrescarDatosButton});
			this.RibbonControl.MaxItemId = 14;
			this.RibbonControl.Pages.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPage[] {
			this.GeneralRibbonPage});
			this.RibbonControl.SearchEditItem.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
			this.RibbonControl.SearchEditItem.EditWidth = 150;
			this.RibbonControl.SearchEditItem.Id = -5000;
			this.RibbonControl.SearchEditItem.ImageOptions.AllowGlyphSkinning = DevExpress.Utils.DefaultBoolean.True;
			this.RibbonControl.Size = new System.Drawing.Size(898, 141);
			this.RibbonControl.Toolbar.ShowCustomizeItem = false;
			// 
			// ClientPanel
			// 
			this.ClientPanel.Controls.Add(this.layoutControl1);
			this.ClientPanel.Location = new System.Drawing.Point(0, 141);
			this.ClientPanel.Size = new System.Drawing.Size(898, 434);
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
			this.GeneralPageGroup.ItemLinks.Add(this.VisualizarComunicadoButtonItem);
			this.GeneralPageGroup.ItemLinks.Add(this.ModificarPrioridadButtonItem);
			this.GeneralPageGroup.Name = "GeneralPageGroup";
			this.GeneralPageGroup.Text = "General";
			// 
			// VisualizarComunicadoButtonItem
			// 
			this.VisualizarComunicadoButtonItem.Caption = "Ver comunicado";
			this.VisualizarComunicadoButtonItem.Id = 10;
			this.VisualizarComunicadoButtonItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("VisualizarComunicadoButtonItem.ImageOptions.Image")));
			this.VisualizarComunicadoButtonItem.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("VisualizarComunicadoButtonItem.ImageOptions.LargeImage")));
			this.VisualizarComunicadoButtonItem.Name = "VisualizarComunicadoButtonItem";
			toolTipTitleItem1.Text = "Ver comunicado";
			toolTipItem1.Text = "Permite visualizar el comunicado y su contenido.";
			toolTipTitleItem2.Text = "RalleNia";
			superToolTip1.Items.Add(toolTipTitleItem1);
			superToolTip1.Items.Add(toolTipItem1);
			superToolTip1.Items.Add(toolTipSeparatorItem1);
			superToolTip1.Items.Add(toolTipTitleItem2);
			this.VisualizarComunicadoButtonItem.SuperTip = superToolTip1;
			this.VisualizarComunicadoButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.VisualizarComunicadoButtonItem_ItemClick);
			// 
			// ModificarPrioridadButtonItem
			// 
			this.ModificarPrioridadButtonItem.Caption = "Cambiar prioridad";
			this.ModificarPrioridadButtonItem.Id = 11;
			this.ModificarPrioridadButtonItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("ModificarPrioridadButtonItem.ImageOptions.Image")));
			this.ModificarPrioridadButtonItem.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("ModificarPrioridadButtonItem.ImageOptions.LargeImage")));
			this.ModificarPrioridadButtonItem.Name = "ModificarPrioridadButtonItem";
			toolTipTitleItem3.Text = "Cambiar Prioridad";
			toolTipItem2.Text = "Permite cambiar la prioridad del comunicado seleccionado.";
			toolTipTitleItem4.Text = "RalleNia";
			superToolTip2.Items.Add(toolTipTitleItem3);
			superToolTip2.Items.Add(toolTipItem2);
			superToolTip2.Items.Add(toolTipSeparatorItem2);
			superToolTip2.Items.Add(toolTipTitleItem4);
			this.ModificarPrioridadButtonItem.SuperTip = superToolTip2;
			this.ModificarPrioridadButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ModificarPrioridadButtonItem_ItemClick);
			// 
			// ProcesosPageGroup
			// 
			this.ProcesosPageGroup.ItemLinks.Add(this.SincronizarComunicadosButton);
			this.ProcesosPageGroup.Name = "ProcesosPageGroup";
			this.ProcesosPageGroup.Text = "Procesos";
			// 
			// SincronizarComunicadosButton
			// 
			this.SincronizarComunicadosButton.Caption = "Sincronizar comunicados";
			this.SincronizarComunicadosButton.Id = 9;
			this.SincronizarComunicadosButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("SincronizarComunicadosButton.ImageOptions.Image")));
			this.SincronizarComunicadosButton.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("SincronizarComunicadosButton.ImageOptions.LargeImage")));
			this.SincronizarComunicadosButton.Name = "SincronizarComunicadosButton";
			toolTipTitleItem5.Text = "Sincronizar comunicados";
			toolTipItem3.Text = "Permite obtener los comunicados de SAT hacia empresa.";
			toolTipTitleItem6.Text = "RalleNia";
			superToolTip3.Items.Add(toolTipTitleItem5);
			superToolTip3.Items.Add(toolTipItem3);
			superToolTip3.Items.Add(toolTipSeparatorItem3);
			superToolTip3.Items.Add(toolTipTitleItem6);
			this.SincronizarComunicadosButton.SuperTip = superToolTip3;
			this.SincronizarComunicadosButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.SincronizarComunicadosButton_ItemClick);
			// 
			// RefrescarDatosButton
			// 
			this.RefrescarDatosButton.Caption = "Refrescar datos";
			this.RefrescarDatosButton.Id = 12;
			this.RefrescarDatosButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("RefrescarDatosButton.ImageOptions.Image")));
			this.RefrescarDatosButton.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("RefrescarDatosButton.ImageOptions.LargeImage")));
			this.RefrescarDatosButton.Name = "RefrescarDatosButton";
			toolTipTitleItem7.Text = "Refrescar datos";
			toolTipItem4.Text = "Permite recargar todos los comunicados.";
			toolTipTitleItem8.Text = "RalleNia";
			superToolTip4.Items.Add(toolTipTitleItem7);
			superToolTip4.Items.Add(toolTipItem4);
			superToolTip4.Items.Add(toolTipSeparatorItem4);
			superToolTip4.Items.Add(toolTipTitleItem8);
			this.RefrescarDatosButton.SuperTip = superToolTip4;
			// 
			// layoutControl1
			// 
			this.layoutControl1.Controls.Add(this.FechaTerminoDateEdit);
			this.layoutControl1.Controls.Add(this.FechaInicioDateEdit);
			this.layoutControl1.Controls.Add(this.FiltrosRadioGroup);
			this.layoutControl1.Controls.Add(this.ComunicadosGridControl);
			this.layoutControl1.Controls.Add(this.BuscarButton);
			this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.layoutControl1.Location = new System.Drawing.Point(0, 0);
			this.layoutControl1.Name = "layoutControl1";
			this.layoutControl1.Root = this.Root;
			this.layoutControl1.Size = new System.Drawing.Size(898, 434);
			this.layoutControl1.TabIndex = 0;
			this.layoutControl1.Text = "layoutControl1";
			// 
			// FechaTerminoDateEdit
			// 
			this.FechaTerminoDateEdit.EditValue = null;
			this.FechaTerminoDateEdit.Location = new System.Drawing.Point(492, 12);
			this.FechaTerminoDateEdit.MenuManager = this.RibbonControl;
			this.FechaTerminoDateEdit.Name = "FechaTerminoDateEdit";
			this.FechaTerminoDateEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.FechaTerminoDateEdit.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.FechaTerminoDateEdit.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			this.FechaTerminoDateEdit.Size = new System.Drawing.Size(132, 20);
			this.FechaTerminoDateEdit.StyleController = this.layoutControl1;
			toolTipTitleItem9.Text = "Fecha final";
			toolTipItem5.Text = "Permite seleccionar la fecha final  para la búsqueda de los comunicados.";
			toolTipTitleItem10.Text = "RalleNia";
			superToolTip5.Items.Add(toolTipTitleItem9);
			superToolTip5.Items.Add(toolTipItem5);
			superToolTip5.Items.Add(toolTipSeparatorItem5);
			superToolTip5.Items.Add(toolTipTitleItem10);
			this.FechaTerminoDateEdit.SuperTip = superToolTip5;
			this.FechaTerminoDateEdit.TabIndex = 7;
			// 
			// FechaInicioDateEdit
			// 
			this.FechaInicioDateEdit.EditValue = null;
			this.FechaInicioDateEdit.Location = new System.Drawing.Point(339, 12);
			this.FechaInicioDateEdit.MenuManager = this.RibbonControl;
			this.FechaInicioDateEdit.Name = "FechaInicioDateEdit";
			this.FechaInicioDateEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.FechaInicioDateEdit.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.FechaInicioDateEdit.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			this.FechaInicioDateEdit.Size = new System.Drawing.Size(132, 20);
			this.FechaInicioDateEdit.StyleController = this.layoutControl1;
			toolTipTitleItem11.Text = "Fecha de inicio";
			toolTipItem6.Text = "Permite seleccionar la fecha de inicio para la búsqueda de los comunicados.";
			toolTipTitleItem12.Text = "RalleNia";
			superToolTip6.Items.Add(toolTipTitleItem11);
			superToolTip6.Items.Add(toolTipItem6);
			superToolTip6.Items.Add(toolTipSeparatorItem6);
			superToolTip6.Items.Add(toolTipTitleItem12);
			this.FechaInicioDateEdit.SuperTip = superToolTip6;
			this.FechaInicioDateEdit.TabIndex = 6;
			// 
			// FiltrosRadioGroup
			// 
			this.FiltrosRadioGroup.Location = new System.Drawing.Point(12, 12);
			this.FiltrosRadioGroup.MenuManager = this.RibbonControl;
			this.FiltrosRadioGroup.Name = "FiltrosRadioGroup";
			this.FiltrosRadioGroup.Properties.GlyphAlignment = DevExpress.Utils.HorzAlignment.Default;
			this.FiltrosRadioGroup.Properties.Items.AddRange(new DevExpress.XtraEditors.Controls.RadioGroupItem[] {
			new DevExpress.XtraEditors.Controls.RadioGroupItem(null, "Prioritarios"),
			new DevExpress.XtraEditors.Controls.RadioGroupItem(null, "Por fecha de recuperación")});
			this.FiltrosRadioGroup.Size = new System.Drawing.Size(299, 34);
			this.FiltrosRadioGroup.StyleController = this.layoutControl1;
			toolTipTitleItem13.Text = "Filtros";
			toolTipItem7.Text = "Seleccione el tipo de filtro para obtener los resultados que desee.";
			toolTipTitleItem14.Text = "RalleNia";
			superToolTip7.Items.Add(toolTipTitleItem13);
			superToolTip7.Items.Add(toolTipItem7);
			superToolTip7.Items.Add(toolTipSeparatorItem7);
			superToolTip7.Items.Add(toolTipTitleItem14);
			this.FiltrosRadioGroup.SuperTip = superToolTip7;
			this.FiltrosRadioGroup.TabIndex = 5;
			this.FiltrosRadioGroup.SelectedIndexChanged += new System.EventHandler(this.FiltrosRadioGroup_SelectedIndexChanged);
			// 
			// ComunicadosGridControl
			// 
			this.ComunicadosGridControl.Location = new System.Drawing.Point(12, 50);
			this.ComunicadosGridControl.MainView = this.ComunicadosGridView;
			this.ComunicadosGridControl.MenuManager = this.RibbonControl;
			this.ComunicadosGridControl.Name = "ComunicadosGridControl";
			this.ComunicadosGridControl.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
			this.LeidoCheckEdit,
			this.DownloadcuseButtonEdit});
			this.ComunicadosGridControl.Size = new System.Drawing.Size(874, 372);
			this.ComunicadosGridControl.TabIndex = 4;
			this.ComunicadosGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
			this.ComunicadosGridView});
			// 
			// ComunicadosGridView
			// 
			this.ComunicadosGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
			this.IdGridColumn,
			this.FechaRecuperacionGridColumn,
			this.EncabezadoGridColumn,
			this.ContenidoGridColumn,
			this.ContenidoHtmlGridColumn,
			this.PrioridadGridColumn,
			this.LeidoGridColumn,
			this.RFCgridColumn,
			this.FechaLecturagridColumn,
			this.AntiguedadColumn,
			this.TotalColumn,
			this.CanceladoColumn,
			this.AcuseColumn});
			this.ComunicadosGridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFullFocus;
			this.ComunicadosGridView.GridControl = this.ComunicadosGridControl;
			this.ComunicadosGridView.GroupCount = 1;
			this.ComunicadosGridView.HorzScrollVisibility = DevExpress.XtraGrid.Views.Base.ScrollVisibility.Always;
			this.ComunicadosGridView.Name = "ComunicadosGridView";
			this.ComunicadosGridView.OptionsBehavior.AutoExpandAllGroups = true;
			this.ComunicadosGridView.OptionsPrint.AutoWidth = false;
			this.ComunicadosGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
			this.ComunicadosGridView.OptionsView.ColumnAutoWidth = false;
			this.ComunicadosGridView.OptionsView.ShowDetailButtons = false;
			this.ComunicadosGridView.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
			new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.PrioridadGridColumn, DevExpress.Data.ColumnSortOrder.Ascending),
			new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.TotalColumn, DevExpress.Data.ColumnSortOrder.Descending)});
			this.ComunicadosGridView.RowCellStyle += new DevExpress.XtraGrid.Views.Grid.RowCellStyleEventHandler(this.ComunicadosGridView_RowCellStyle);
			this.ComunicadosGridView.RowStyle += new DevExpress.XtraGrid.Views.Grid.RowStyleEventHandler(this.ComunicadosGridView_RowStyle);
			this.ComunicadosGridView.ShowingEditor += new System.ComponentModel.CancelEventHandler(this.ComunicadosGridView_ShowingEditor);
			this.ComunicadosGridView.CustomColumnDisplayText += new DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventHandler(this.ComunicadosGridView_CustomColumnDisplayText);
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
			this.IdGridColumn.Width = 71;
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
			this.FechaRecuperacionGridColumn.Width = 136;
			// 
			// EncabezadoGridColumn
			// 
			this.EncabezadoGridColumn.Caption = "Título";
			this.EncabezadoGridColumn.FieldName = "Encabezado";
			this.EncabezadoGridColumn.Name = "EncabezadoGridColumn";
			this.EncabezadoGridColumn.OptionsColumn.AllowEdit = false;
			this.EncabezadoGridColumn.OptionsColumn.ReadOnly = true;
			this.EncabezadoGridColumn.Visible = true;
			this.EncabezadoGridColumn.VisibleIndex = 2;
			this.EncabezadoGridColumn.Width = 238;
			// 
			// ContenidoGridColumn
			// 
			this.ContenidoGridColumn.Caption = "Contenido";
			this.ContenidoGridColumn.FieldName = "Contenido";
			this.ContenidoGridColumn.Name = "ContenidoGridColumn";
			this.ContenidoGridColumn.OptionsColumn.AllowEdit = false;
			this.ContenidoGridColumn.OptionsColumn.ReadOnly = true;
			this.ContenidoGridColumn.Visible = true;
			this.ContenidoGridColumn.VisibleIndex = 3;
			this.ContenidoGridColumn.Width = 163;
			// 
			// ContenidoHtmlGridColumn
			// 
			this.ContenidoHtmlGridColumn.Caption = "Contenido html";
			this.ContenidoHtmlGridColumn.FieldName = "ContenidoHtml";
			this.ContenidoHtmlGridColumn.Name = "ContenidoHtmlGridColumn";
			this.ContenidoHtmlGridColumn.OptionsColumn.AllowEdit = false;
			this.ContenidoHtmlGridColumn.OptionsColumn.ReadOnly = true;
			this.ContenidoHtmlGridColumn.Width = 135;
			// 
			// PrioridadGridColumn
			// 
			this.PrioridadGridColumn.Caption = "Prioridad";
			this.PrioridadGridColumn.FieldName = "Prioridad";
			this.PrioridadGridColumn.Name = "PrioridadGridColumn";
			this.PrioridadGridColumn.OptionsColumn.AllowEdit = false;
			this.PrioridadGridColumn.OptionsColumn.ReadOnly = true;
			this.PrioridadGridColumn.Visible = true;
			this.PrioridadGridColumn.VisibleIndex = 5;
			this.PrioridadGridColumn.Width = 134;
			// 
			// LeidoGridColumn
			// 
			this.LeidoGridColumn.Caption = "Leído";
			this.LeidoGridColumn.ColumnEdit = this.LeidoCheckEdit;
			this.LeidoGridColumn.FieldName = "Leido";
			this.LeidoGridColumn.Name = "LeidoGridColumn";
			this.LeidoGridColumn.OptionsColumn.AllowEdit = false;
			this.LeidoGridColumn.OptionsColumn.ReadOnly = true;
			this.LeidoGridColumn.Visible = true;
			this.LeidoGridColumn.VisibleIndex = 4;
			this.LeidoGridColumn.Width = 124;
			// 
			// LeidoCheckEdit
			// 
			this.LeidoCheckEdit.AutoHeight = false;
			this.LeidoCheckEdit.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.Custom;
			this.LeidoCheckEdit.ImageOptions.ImageChecked = ((System.Drawing.Image)(resources.GetObject("LeidoCheckEdit.ImageOptions.ImageChecked")));
			this.LeidoCheckEdit.ImageOptions.ImageGrayed = ((System.Drawing.Image)(resources.GetObject("LeidoCheckEdit.ImageOptions.ImageGrayed")));
			this.LeidoCheckEdit.ImageOptions.ImageUnchecked = ((System.Drawing.Image)(resources.GetObject("LeidoCheckEdit.ImageOptions.ImageUnchecked")));
			this.LeidoCheckEdit.Name = "LeidoCheckEdit";
			// 
			// RFCgridColumn
			// 
			this.RFCgridColumn.Caption = "RFC Empresa";
			this.RFCgridColumn.FieldName = "RFCEmpresa";
			this.RFCgridColumn.Name = "RFCgridColumn";
			this.RFCgridColumn.OptionsColumn.AllowEdit = false;
			this.RFCgridColumn.OptionsColumn.ReadOnly = true;
			this.RFCgridColumn.Width = 90;
			// 
			// FechaLecturagridColumn
			// 
			this.FechaLecturagridColumn.Caption = "Fecha Detectada Lectura";
			this.FechaLecturagridColumn.DisplayFormat.FormatString = "dd/MM/yyyy HH:mm:ss";
			this.FechaLecturagridColumn.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
			this.FechaLecturagridColumn.FieldName = "FechaDeteccionLectura";
			this.FechaLecturagridColumn.Name = "FechaLecturagridColumn";
			this.FechaLecturagridColumn.OptionsColumn.AllowEdit = false;
			this.FechaLecturagridColumn.OptionsColumn.ReadOnly = true;
			this.FechaLecturagridColumn.Visible = true;
			this.FechaLecturagridColumn.VisibleIndex = 5;
			this.FechaLecturagridColumn.Width = 105;
			// 
			// AntiguedadColumn
			// 
			this.AntiguedadColumn.Caption = "Antigüedad (Días)";
			this.AntiguedadColumn.FieldName = "Antiguedad";
			this.AntiguedadColumn.Name = "AntiguedadColumn";
			this.AntiguedadColumn.OptionsColumn.AllowEdit = false;
			this.AntiguedadColumn.OptionsColumn.ReadOnly = true;
			this.AntiguedadColumn.Visible = true;
			this.AntiguedadColumn.VisibleIndex = 6;
			// 
			// TotalColumn
			// 
			this.TotalColumn.Caption = "Total";
			this.TotalColumn.DisplayFormat.FormatString = "c2";
			this.TotalColumn.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
			this.TotalColumn.FieldName = "Total";
			this.TotalColumn.Name = "TotalColumn";
			this.TotalColumn.OptionsColumn.AllowEdit = false;
			this.TotalColumn.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.True;
			this.TotalColumn.OptionsColumn.ReadOnly = true;
			this.TotalColumn.Visible = true;
			this.TotalColumn.VisibleIndex = 7;
			// 
			// CanceladoColumn
			// 
			this.CanceladoColumn.Caption = "Cancelado";
			this.CanceladoColumn.FieldName = "CanceladoSAT";
			this.CanceladoColumn.Name = "CanceladoColumn";
			this.CanceladoColumn.OptionsColumn.AllowEdit = false;
			this.CanceladoColumn.OptionsColumn.ReadOnly = true;
			this.CanceladoColumn.Visible = true;
			this.CanceladoColumn.VisibleIndex = 8;
			// 
			// AcuseColumn
			// 
			this.AcuseColumn.Caption = "Documento adjunto";
			this.AcuseColumn.ColumnEdit = this.DownloadcuseButtonEdit;
			this.AcuseColumn.FieldName = "Acuse";
			this.AcuseColumn.Name = "AcuseColumn";
			this.AcuseColumn.Visible = true;
			this.AcuseColumn.VisibleIndex = 9;
			// 
			// DownloadcuseButtonEdit
			// 
			this.DownloadcuseButtonEdit.AutoHeight = false;
			editorButtonImageOptions1.Image = ((System.Drawing.Image)(resources.GetObject("editorButtonImageOptions3.Image")));
			this.DownloadcuseButtonEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "", -1, true, true, false, editorButtonImageOptions1, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, serializableAppearanceObject2, serializableAppearanceObject3, serializableAppearanceObject4, "", null, null, DevExpress.Utils.ToolTipAnchor.Default)});
			this.DownloadcuseButtonEdit.Name = "DownloadcuseButtonEdit";
			this.DownloadcuseButtonEdit.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
			this.DownloadcuseButtonEdit.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.DownloadcuseButtonEdit_ButtonClick);
			// 
			// BuscarButton
			// 
			this.BuscarButton.Location = new System.Drawing.Point(628, 12);
			this.BuscarButton.Name = "BuscarButton";
			this.BuscarButton.Size = new System.Drawing.Size(63, 22);
			this.BuscarButton.StyleController = this.layoutControl1;
			toolTipTitleItem15.Text = "Buscar";
			toolTipItem8.Text = "Permite buscar los comunicados que cumplan la condición del filtro que se haya ingresado.";
			toolTipTitleItem16.Text = "RalleNia";
			superToolTip8.Items.Add(toolTipTitleItem15);
			superToolTip8.Items.Add(toolTipItem8);
			superToolTip8.Items.Add(toolTipSeparatorItem8);
			superToolTip8.Items.Add(toolTipTitleItem16);
			this.BuscarButton.SuperTip = superToolTip8;
			this.BuscarButton.TabIndex = 9;
			this.BuscarButton.Text = "Buscar";
			this.BuscarButton.Click += new System.EventHandler(this.BuscarButton_Click);
			// 
			// Root
			// 
			this.Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
			this.Root.GroupBordersVisible = false;
			this.Root.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
			this.layoutControlItem2,
			this.layoutControlItemInitialDate,
			this.layoutControlItemEndDate,
			this.layoutControlItem6,
			this.emptySpaceItem1,
			this.layoutControlItem1});
			this.Root.Name = "Root";
			this.Root.Size = new System.Drawing.Size(898, 434);
			this.Root.TextVisible = false;
			// 
			// layoutControlItem2
			// 
			this.layoutControlItem2.Control = this.FiltrosRadioGroup;
			this.layoutControlItem2.Location = new System.Drawing.Point(0, 0);
			this.layoutControlItem2.Name = "layoutControlItem2";
			this.layoutControlItem2.Size = new System.Drawing.Size(303, 38);
			this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem2.TextVisible = false;
			// 
			// layoutControlItemInitialDate
			// 
			this.layoutControlItemInitialDate.Control = this.FechaInicioDateEdit;
			this.layoutControlItemInitialDate.Location = new System.Drawing.Point(303, 0);
			this.layoutControlItemInitialDate.MaxSize = new System.Drawing.Size(178, 24);
			this.layoutControlItemInitialDate.MinSize = new System.Drawing.Size(78, 24);
			this.layoutControlItemInitialDate.Name = "layoutControlItemInitialDate";
			this.layoutControlItemInitialDate.Size = new System.Drawing.Size(160, 38);
			this.layoutControlItemInitialDate.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.layoutControlItemInitialDate.Text = "Del:";
			this.layoutControlItemInitialDate.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.AutoSize;
			this.layoutControlItemInitialDate.TextSize = new System.Drawing.Size(19, 13);
			this.layoutControlItemInitialDate.TextToControlDistance = 5;
			// 
			// layoutControlItemEndDate
			// 
			this.layoutControlItemEndDate.Control = this.FechaTerminoDateEdit;
			this.layoutControlItemEndDate.Location = new System.Drawing.Point(463, 0);
			this.layoutControlItemEndDate.MaxSize = new System.Drawing.Size(171, 24);
			this.layoutControlItemEndDate.MinSize = new System.Drawing.Size(71, 24);
			this.layoutControlItemEndDate.Name = "layoutControlItemEndDate";
			this.layoutControlItemEndDate.Size = new System.Drawing.Size(153, 38);
			this.layoutControlItemEndDate.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.layoutControlItemEndDate.Text = "al:";
			this.layoutControlItemEndDate.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.AutoSize;
			this.layoutControlItemEndDate.TextSize = new System.Drawing.Size(12, 13);
			this.layoutControlItemEndDate.TextToControlDistance = 5;
			// 
			// layoutControlItem6
			// 
			this.layoutControlItem6.Control = this.BuscarButton;
			this.layoutControlItem6.Location = new System.Drawing.Point(616, 0);
			this.layoutControlItem6.MaxSize = new System.Drawing.Size(75, 26);
			this.layoutControlItem6.MinSize = new System.Drawing.Size(43, 26);
			this.layoutControlItem6.Name = "layoutControlItem6";
			this.layoutControlItem6.Size = new System.Drawing.Size(67, 38);
			this.layoutControlItem6.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.layoutControlItem6.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.CustomSize;
			this.layoutControlItem6.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem6.TextToControlDistance = 0;
			this.layoutControlItem6.TextVisible = false;
			// 
			// emptySpaceItem1
			// 
			this.emptySpaceItem1.AllowHotTrack = false;
			this.emptySpaceItem1.Location = new System.Drawing.Point(683, 0);
			this.emptySpaceItem1.Name = "emptySpaceItem1";
			this.emptySpaceItem1.Size = new System.Drawing.Size(195, 38);
			this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
			// 
			// layoutControlItem1
			// 
			this.layoutControlItem1.Control = this.ComunicadosGridControl;
			this.layoutControlItem1.Location = new System.Drawing.Point(0, 38);
			this.layoutControlItem1.Name = "layoutControlItem1";
			this.layoutControlItem1.Size = new System.Drawing.Size(878, 376);
			this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem1.TextVisible = false;
			// 
			// ComunicadosForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(898, 599);
			this.IconOptions.Icon = ((System.Drawing.Icon)(resources.GetObject("xBTP100010.IconOptions.Icon")));
			this.KeyPreview = true;
			this.Name = "xBTP100010";
			this.ProgramadorAutor = "Luis Mendoza";
			this.Text = "Comunicados";
			this.Load += new System.EventHandler(this.ComunicadosForm_Load);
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
			((System.ComponentModel.ISupportInitialize)(this.ComunicadosGridControl)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ComunicadosGridView)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.LeidoCheckEdit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.DownloadcuseButtonEdit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.Root)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItemInitialDate)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItemEndDate)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private DevExpress.XtraBars.BarButtonItem SincronizarComunicadosButton;
		private DevExpress.XtraBars.Ribbon.RibbonPage GeneralRibbonPage;
		private DevExpress.XtraBars.Ribbon.RibbonPageGroup ProcesosPageGroup;
		private DevExpress.XtraLayout.LayoutControl layoutControl1;
		private DevExpress.XtraGrid.GridControl ComunicadosGridControl;
		private DevExpress.XtraGrid.Views.Grid.GridView ComunicadosGridView;
		private DevExpress.XtraLayout.LayoutControlGroup Root;
		private DevExpress.XtraGrid.Columns.GridColumn IdGridColumn;
		private DevExpress.XtraGrid.Columns.GridColumn FechaRecuperacionGridColumn;
		private DevExpress.XtraGrid.Columns.GridColumn EncabezadoGridColumn;
		private DevExpress.XtraGrid.Columns.GridColumn ContenidoGridColumn;
		private DevExpress.XtraGrid.Columns.GridColumn ContenidoHtmlGridColumn;
		private DevExpress.XtraGrid.Columns.GridColumn LeidoGridColumn;
		private DevExpress.XtraGrid.Columns.GridColumn PrioridadGridColumn;
		private DevExpress.XtraBars.Ribbon.RibbonPageGroup GeneralPageGroup;
		private DevExpress.XtraBars.BarButtonItem VisualizarComunicadoButtonItem;
		private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit LeidoCheckEdit;
		private DevExpress.XtraBars.BarButtonItem ModificarPrioridadButtonItem;
		private DevExpress.XtraEditors.RadioGroup FiltrosRadioGroup;
		private DevExpress.XtraEditors.DateEdit FechaTerminoDateEdit;
		private DevExpress.XtraEditors.DateEdit FechaInicioDateEdit;
		private DevExpress.XtraEditors.SimpleButton BuscarButton;
		private DevExpress.XtraBars.BarButtonItem RefrescarDatosButton;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItemInitialDate;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItemEndDate;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem6;
		private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
		private DevExpress.XtraGrid.Columns.GridColumn RFCgridColumn;
		private DevExpress.XtraGrid.Columns.GridColumn FechaLecturagridColumn;
		private DevExpress.XtraGrid.Columns.GridColumn AcuseColumn;
		private DevExpress.XtraGrid.Columns.GridColumn TotalColumn;
		private DevExpress.XtraGrid.Columns.GridColumn AntiguedadColumn;
		private DevExpress.XtraGrid.Columns.GridColumn CanceladoColumn;
		private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit DownloadcuseButtonEdit;
	}
}
