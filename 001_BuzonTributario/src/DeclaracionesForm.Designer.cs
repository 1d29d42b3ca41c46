namespace BuzonTributario
{
    partial class DeclaracionesForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeclaracionesForm));
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions1 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject3 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject4 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.XtraGrid.GridLevelNode gridLevelNode1 = new DevExpress.XtraGrid.GridLevelNode();
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions2 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject5 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject6 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject7 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject8 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions3 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject9 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject10 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject11 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject12 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions4 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject13 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject14 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject15 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject16 = new DevExpress.Utils.SerializableAppearanceObject();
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
            DevExpress.Utils.SuperToolTip superToolTip10 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem19 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.ToolTipItem toolTipItem10 = new DevExpress.Utils.ToolTipItem();
            DevExpress.Utils.ToolTipSeparatorItem toolTipSeparatorItem10 = new DevExpress.Utils.ToolTipSeparatorItem();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem20 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.SuperToolTip superToolTip11 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem21 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.ToolTipItem toolTipItem11 = new DevExpress.Utils.ToolTipItem();
            DevExpress.Utils.ToolTipSeparatorItem toolTipSeparatorItem11 = new DevExpress.Utils.ToolTipSeparatorItem();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem22 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.SuperToolTip superToolTip12 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem23 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.ToolTipItem toolTipItem12 = new DevExpress.Utils.ToolTipItem();
            DevExpress.Utils.ToolTipSeparatorItem toolTipSeparatorItem12 = new DevExpress.Utils.ToolTipSeparatorItem();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem24 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.SuperToolTip superToolTip13 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem25 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.ToolTipItem toolTipItem13 = new DevExpress.Utils.ToolTipItem();
            DevExpress.Utils.ToolTipSeparatorItem toolTipSeparatorItem13 = new DevExpress.Utils.ToolTipSeparatorItem();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem26 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.SuperToolTip superToolTip14 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem27 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.ToolTipItem toolTipItem14 = new DevExpress.Utils.ToolTipItem();
            DevExpress.Utils.ToolTipSeparatorItem toolTipSeparatorItem14 = new DevExpress.Utils.ToolTipSeparatorItem();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem28 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.SuperToolTip superToolTip15 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem29 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.ToolTipItem toolTipItem15 = new DevExpress.Utils.ToolTipItem();
            DevExpress.Utils.ToolTipSeparatorItem toolTipSeparatorItem15 = new DevExpress.Utils.ToolTipSeparatorItem();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem30 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.SuperToolTip superToolTip16 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem31 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.ToolTipItem toolTipItem16 = new DevExpress.Utils.ToolTipItem();
            DevExpress.Utils.ToolTipSeparatorItem toolTipSeparatorItem16 = new DevExpress.Utils.ToolTipSeparatorItem();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem32 = new DevExpress.Utils.ToolTipTitleItem();
            this.DetailsGridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.IdDetailGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.NoOperacionGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.ConceptoGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.ArchivoGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.DownloadDetailButton = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
            this.SaldoCargoDetGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.SaldoFavorDetGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.DeclaracionesGridControl = new DevExpress.XtraGrid.GridControl();
            this.DeclaracionesBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.DeclaracionesGridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.IdColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.RFCColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.RazonSocialColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.TipoDeclaracionColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.TipoComplementariaColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.LineaCapturaColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.EjercicioColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.PeriodoColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.FechaPresentacionColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.NumeroOperacionColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.DeclaracionColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.DownloadFileButton = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
            this.AcuseColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.DownloadAcuseButton = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
            this.PagoColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.DownloadPagoButton = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
            this.AntiguedadgridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.SaldoFavorgridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.SaldoCargogridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.TramitegridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemCheckEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.ObservacionesgridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.OrigenDeclaracionGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.IvaFavorGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.IvaCargoGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.ISRFavorFridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.ISRCargoGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.IEPSFavorGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.IEPSCargoGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.GeneralPage = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.ribbonPageGroup1 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.ObservacionesBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.ExportarExcelButton = new DevExpress.XtraBars.BarButtonItem();
            this.SoloconSaldoBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.SyncDeclaracionesButton = new DevExpress.XtraBars.BarButtonItem();
            this.SyncAcusesButton = new DevExpress.XtraBars.BarButtonItem();
            this.SyncPagadasButton = new DevExpress.XtraBars.BarButtonItem();
            this.SyncMandatoryDeclarationsButton = new DevExpress.XtraBars.BarButtonItem();
            this.SyncDIOTButton = new DevExpress.XtraBars.BarButtonItem();
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            this.FilterRadioGroup = new DevExpress.XtraEditors.RadioGroup();
            this.PeriodoComboBox = new DevExpress.XtraEditors.ComboBoxEdit();
            this.EjercicioComboBox = new DevExpress.XtraEditors.ComboBoxEdit();
            this.BuscarButton = new DevExpress.XtraEditors.SimpleButton();
            this.InitialDateEdit = new DevExpress.XtraEditors.DateEdit();
            this.FinalDateEdit = new DevExpress.XtraEditors.DateEdit();
            this.Root = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.FiltrosControlGroup = new DevExpress.XtraLayout.LayoutControlGroup();
            this.PeriodolayoutControlItem = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.EjerciciolayoutControlItem = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem6 = new DevExpress.XtraLayout.LayoutControlItem();
            this.FinalLayoutControlItem = new DevExpress.XtraLayout.LayoutControlItem();
            this.InitialLayoutControlItem = new DevExpress.XtraLayout.LayoutControlItem();
            this.SyncPage = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.provisionalPageGroup = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.ribbonPageGroup2 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.anualPageGroup = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.SyncDeclaracionAnualButton = new DevExpress.XtraBars.BarButtonItem();
            this.SyncAcusesAnualButton = new DevExpress.XtraBars.BarButtonItem();
            this.SyncPagosAnualButton = new DevExpress.XtraBars.BarButtonItem();
            this.SyncObligatoriasAnualButton = new DevExpress.XtraBars.BarButtonItem();
            ((System.ComponentModel.ISupportInitialize)(this.RibbonControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ClientPanel)).BeginInit();
            this.ClientPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.GeneralSmallImageCollection)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.RepositoryItemProgressBar1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DetailsGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DownloadDetailButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DeclaracionesGridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DeclaracionesBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DeclaracionesGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DownloadFileButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DownloadAcuseButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DownloadPagoButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.FilterRadioGroup.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PeriodoComboBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.EjercicioComboBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.InitialDateEdit.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.InitialDateEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.FinalDateEdit.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.FinalDateEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Root)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.FiltrosControlGroup)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PeriodolayoutControlItem)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.EjerciciolayoutControlItem)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.FinalLayoutControlItem)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.InitialLayoutControlItem)).BeginInit();
            this.SuspendLayout();
            // 
            // RibbonControl
            // 
            this.RibbonControl.ApplicationButtonImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("RibbonControl.ApplicationButtonImageOptions.Image")));
            // 
            // 
            // 
            this.RibbonControl.ExpandCollapseItem.Id = 0;
            this.RibbonControl.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.ExportarExcelButton,
            this.SyncDeclaracionesButton,
            this.SyncAcusesButton,
            this.SyncMandatoryDeclarationsButton,
            this.SyncPagadasButton,
            this.ObservacionesBarButtonItem,
            this.SoloconSaldoBarButtonItem,
            this.SyncDIOTButton,
            this.SyncDeclaracionAnualButton,
            this.SyncAcusesAnualButton,
            this.SyncPagosAnualButton,
            this.SyncObligatoriasAnualButton});
            this.RibbonControl.MaxItemId = 21;
            this.RibbonControl.Pages.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPage[] {
            this.GeneralPage,
            this.SyncPage});
            // 
            // 
            // 
            this.RibbonControl.SearchEditItem.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
            this.RibbonControl.SearchEditItem.EditWidth = 150;
            this.RibbonControl.SearchEditItem.Id = -5000;
            this.RibbonControl.SearchEditItem.ImageOptions.AllowGlyphSkinning = DevExpress.Utils.DefaultBoolean.True;
            this.RibbonControl.Size = new System.Drawing.Size(998, 130);
            this.RibbonControl.Toolbar.ShowCustomizeItem = false;
            // 
            // ClientPanel
            // 
            this.ClientPanel.Controls.Add(this.layoutControl1);
            this.ClientPanel.Location = new System.Drawing.Point(0, 130);
            this.ClientPanel.Size = new System.Drawing.Size(998, 438);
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
            // DetailsGridView
            // 
            this.DetailsGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.IdDetailGridColumn,
            this.NoOperacionGridColumn,
            this.ConceptoGridColumn,
            this.ArchivoGridColumn,
            this.SaldoCargoDetGridColumn,
            this.SaldoFavorDetGridColumn});
            this.DetailsGridView.GridControl = this.DeclaracionesGridControl;
            this.DetailsGridView.Name = "DetailsGridView";
            this.DetailsGridView.RowCellStyle += new DevExpress.XtraGrid.Views.Grid.RowCellStyleEventHandler(this.DetailsGridView_RowCellStyle);
            // 
            // IdDetailGridColumn
            // 
            this.IdDetailGridColumn.Caption = "Folio del detalle";
            this.IdDetailGridColumn.FieldName = "Id";
            this.IdDetailGridColumn.Name = "IdDetailGridColumn";
            this.IdDetailGridColumn.OptionsColumn.AllowEdit = false;
            this.IdDetailGridColumn.OptionsColumn.ReadOnly = true;
            this.IdDetailGridColumn.Visible = true;
            this.IdDetailGridColumn.VisibleIndex = 0;
            // 
            // NoOperacionGridColumn
            // 
            this.NoOperacionGridColumn.Caption = "No. Operación";
            this.NoOperacionGridColumn.FieldName = "NoOperacion";
            this.NoOperacionGridColumn.Name = "NoOperacionGridColumn";
            this.NoOperacionGridColumn.OptionsColumn.AllowEdit = false;
            this.NoOperacionGridColumn.OptionsColumn.ReadOnly = true;
            this.NoOperacionGridColumn.Visible = true;
            this.NoOperacionGridColumn.VisibleIndex = 1;
            // 
            // ConceptoGridColumn
            // 
            this.ConceptoGridColumn.Caption = "Concepto";
            this.ConceptoGridColumn.FieldName = "Concepto";
            this.ConceptoGridColumn.Name = "ConceptoGridColumn";
            this.ConceptoGridColumn.OptionsColumn.AllowEdit = false;
            this.ConceptoGridColumn.OptionsColumn.ReadOnly = true;
            this.ConceptoGridColumn.Visible = true;
            this.ConceptoGridColumn.VisibleIndex = 2;
            // 
            // ArchivoGridColumn
            // 
            this.ArchivoGridColumn.Caption = "Archivo";
            this.ArchivoGridColumn.ColumnEdit = this.DownloadDetailButton;
            this.ArchivoGridColumn.FieldName = "Archivo";
            this.ArchivoGridColumn.Name = "ArchivoGridColumn";
            this.ArchivoGridColumn.OptionsColumn.ReadOnly = true;
            this.ArchivoGridColumn.Visible = true;
            this.ArchivoGridColumn.VisibleIndex = 3;
            // 
            // DownloadDetailButton
            // 
            this.DownloadDetailButton.AutoHeight = false;
            editorButtonImageOptions1.Image = ((System.Drawing.Image)(resources.GetObject("editorButtonImageOptions1.Image")));
            this.DownloadDetailButton.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "", -1, true, true, false, editorButtonImageOptions1, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, serializableAppearanceObject2, serializableAppearanceObject3, serializableAppearanceObject4, "", null, null, DevExpress.Utils.ToolTipAnchor.Default)});
            this.DownloadDetailButton.Name = "DownloadDetailButton";
            this.DownloadDetailButton.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.DownloadDetailButton.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.DownloadDetailButtonEdit_ButtonClick);
            // 
            // SaldoCargoDetGridColumn
            // 
            this.SaldoCargoDetGridColumn.Caption = "Saldo Cargo";
            this.SaldoCargoDetGridColumn.DisplayFormat.FormatString = "c2";
            this.SaldoCargoDetGridColumn.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.SaldoCargoDetGridColumn.FieldName = "SaldoCargo";
            this.SaldoCargoDetGridColumn.Name = "SaldoCargoDetGridColumn";
            this.SaldoCargoDetGridColumn.OptionsColumn.AllowEdit = false;
            this.SaldoCargoDetGridColumn.OptionsColumn.ReadOnly = true;
            this.SaldoCargoDetGridColumn.Visible = true;
            this.SaldoCargoDetGridColumn.VisibleIndex = 4;
            // 
            // SaldoFavorDetGridColumn
            // 
            this.SaldoFavorDetGridColumn.Caption = "Saldo Favor";
            this.SaldoFavorDetGridColumn.DisplayFormat.FormatString = "c2";
            this.SaldoFavorDetGridColumn.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.SaldoFavorDetGridColumn.FieldName = "SaldoFavor";
            this.SaldoFavorDetGridColumn.Name = "SaldoFavorDetGridColumn";
            this.SaldoFavorDetGridColumn.OptionsColumn.AllowEdit = false;
            this.SaldoFavorDetGridColumn.OptionsColumn.ReadOnly = true;
            this.SaldoFavorDetGridColumn.Visible = true;
            this.SaldoFavorDetGridColumn.VisibleIndex = 5;
            // 
            // DeclaracionesGridControl
            // 
            this.DeclaracionesGridControl.DataSource = this.DeclaracionesBindingSource;
            gridLevelNode1.LevelTemplate = this.DetailsGridView;
            gridLevelNode1.RelationName = "Obligaciones";
            this.DeclaracionesGridControl.LevelTree.Nodes.AddRange(new DevExpress.XtraGrid.GridLevelNode[] {
            gridLevelNode1});
            this.DeclaracionesGridControl.Location = new System.Drawing.Point(12, 83);
            this.DeclaracionesGridControl.MainView = this.DeclaracionesGridView;
            this.DeclaracionesGridControl.MenuManager = this.RibbonControl;
            this.DeclaracionesGridControl.Name = "DeclaracionesGridControl";
            this.DeclaracionesGridControl.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.DownloadFileButton,
            this.DownloadAcuseButton,
            this.DownloadPagoButton,
            this.DownloadDetailButton,
            this.repositoryItemCheckEdit1});
            this.DeclaracionesGridControl.Size = new System.Drawing.Size(974, 343);
            this.DeclaracionesGridControl.TabIndex = 4;
            this.DeclaracionesGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.DeclaracionesGridView,
            this.DetailsGridView});
            // 
            // DeclaracionesBindingSource
            // 
            this.DeclaracionesBindingSource.DataSource = typeof(BuzonTributarioCore.EntityObjects.CLS_Declaracion_Info);
            // 
            // DeclaracionesGridView
            // 
            this.DeclaracionesGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.IdColumn,
            this.RFCColumn,
            this.RazonSocialColumn,
            this.TipoDeclaracionColumn,
            this.TipoComplementariaColumn,
            this.LineaCapturaColumn,
            this.EjercicioColumn,
            this.PeriodoColumn,
            this.FechaPresentacionColumn,
            this.NumeroOperacionColumn,
            this.DeclaracionColumn,
            this.AcuseColumn,
            this.PagoColumn,
            this.AntiguedadgridColumn,
            this.SaldoFavorgridColumn,
            this.SaldoCargogridColumn,
            this.TramitegridColumn,
            this.ObservacionesgridColumn,
            this.OrigenDeclaracionGridColumn,
            this.IvaFavorGridColumn,
            this.IvaCargoGridColumn,
            this.ISRFavorFridColumn,
            this.ISRCargoGridColumn,
            this.IEPSFavorGridColumn,
            this.IEPSCargoGridColumn});
            this.DeclaracionesGridView.GridControl = this.DeclaracionesGridControl;
            this.DeclaracionesGridView.Name = "DeclaracionesGridView";
            this.DeclaracionesGridView.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
            this.DeclaracionesGridView.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
            this.DeclaracionesGridView.OptionsView.ColumnAutoWidth = false;
            this.DeclaracionesGridView.OptionsView.ShowFooter = true;
            this.DeclaracionesGridView.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.PeriodoColumn, DevExpress.Data.ColumnSortOrder.Ascending)});
            this.DeclaracionesGridView.RowCellStyle += new DevExpress.XtraGrid.Views.Grid.RowCellStyleEventHandler(this.DeclaracionesGridView_RowCellStyle_1);
            this.DeclaracionesGridView.RowStyle += new DevExpress.XtraGrid.Views.Grid.RowStyleEventHandler(this.DeclaracionesGridView_RowStyle);
            this.DeclaracionesGridView.ShowingEditor += new System.ComponentModel.CancelEventHandler(this.DeclaracionesGridView_ShowingEditor);
            this.DeclaracionesGridView.CustomColumnSort += new DevExpress.XtraGrid.Views.Base.CustomColumnSortEventHandler(this.DeclaracionesGridView_CustomColumnSort);
            // 
            // IdColumn
            // 
            this.IdColumn.Caption = "Folio";
            this.IdColumn.FieldName = "Id";
            this.IdColumn.Name = "IdColumn";
            this.IdColumn.OptionsColumn.AllowEdit = false;
            this.IdColumn.OptionsColumn.ReadOnly = true;
            this.IdColumn.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Count, "Id", "{0}")});
            this.IdColumn.Visible = true;
            this.IdColumn.VisibleIndex = 0;
            // 
            // RFCColumn
            // 
            this.RFCColumn.Caption = "RFC";
            this.RFCColumn.FieldName = "RFC";
            this.RFCColumn.Name = "RFCColumn";
            this.RFCColumn.OptionsColumn.AllowEdit = false;
            this.RFCColumn.OptionsColumn.ReadOnly = true;
            // 
            // RazonSocialColumn
            // 
            this.RazonSocialColumn.Caption = "Razón social";
            this.RazonSocialColumn.FieldName = "RazonSocial";
            this.RazonSocialColumn.Name = "RazonSocialColumn";
            this.RazonSocialColumn.OptionsColumn.AllowEdit = false;
            this.RazonSocialColumn.OptionsColumn.ReadOnly = true;
            // 
            // TipoDeclaracionColumn
            // 
            this.TipoDeclaracionColumn.Caption = "Tipo de declaración";
            this.TipoDeclaracionColumn.FieldName = "TipoDeclaracion";
            this.TipoDeclaracionColumn.Name = "TipoDeclaracionColumn";
            this.TipoDeclaracionColumn.OptionsColumn.AllowFocus = false;
            this.TipoDeclaracionColumn.OptionsColumn.ReadOnly = true;
            this.TipoDeclaracionColumn.Visible = true;
            this.TipoDeclaracionColumn.VisibleIndex = 2;
            this.TipoDeclaracionColumn.Width = 106;
            // 
            // TipoComplementariaColumn
            // 
            this.TipoComplementariaColumn.Caption = "Tipo de complementaria";
            this.TipoComplementariaColumn.FieldName = "TipoComplementaria";
            this.TipoComplementariaColumn.Name = "TipoComplementariaColumn";
            this.TipoComplementariaColumn.OptionsColumn.AllowEdit = false;
            this.TipoComplementariaColumn.OptionsColumn.AllowFocus = false;
            this.TipoComplementariaColumn.OptionsColumn.ReadOnly = true;
            this.TipoComplementariaColumn.Visible = true;
            this.TipoComplementariaColumn.VisibleIndex = 3;
            this.TipoComplementariaColumn.Width = 127;
            // 
            // LineaCapturaColumn
            // 
            this.LineaCapturaColumn.Caption = "Linea de captura";
            this.LineaCapturaColumn.FieldName = "LineaCaptura";
            this.LineaCapturaColumn.Name = "LineaCapturaColumn";
            this.LineaCapturaColumn.OptionsColumn.AllowEdit = false;
            this.LineaCapturaColumn.OptionsColumn.AllowFocus = false;
            this.LineaCapturaColumn.OptionsColumn.ReadOnly = true;
            this.LineaCapturaColumn.Visible = true;
            this.LineaCapturaColumn.VisibleIndex = 9;
            this.LineaCapturaColumn.Width = 104;
            // 
            // EjercicioColumn
            // 
            this.EjercicioColumn.Caption = "Ejercicio";
            this.EjercicioColumn.FieldName = "Ejercicio";
            this.EjercicioColumn.Name = "EjercicioColumn";
            this.EjercicioColumn.OptionsColumn.AllowEdit = false;
            this.EjercicioColumn.OptionsColumn.ReadOnly = true;
            this.EjercicioColumn.Visible = true;
            this.EjercicioColumn.VisibleIndex = 5;
            // 
            // PeriodoColumn
            // 
            this.PeriodoColumn.Caption = "Periodo";
            this.PeriodoColumn.FieldName = "Periodo";
            this.PeriodoColumn.Name = "PeriodoColumn";
            this.PeriodoColumn.OptionsColumn.AllowEdit = false;
            this.PeriodoColumn.OptionsColumn.ReadOnly = true;
            this.PeriodoColumn.SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom;
            this.PeriodoColumn.Visible = true;
            this.PeriodoColumn.VisibleIndex = 6;
            // 
            // FechaPresentacionColumn
            // 
            this.FechaPresentacionColumn.Caption = "Fecha de presentación";
            this.FechaPresentacionColumn.DisplayFormat.FormatString = "dd/MM/yyyy HH:mm:ss";
            this.FechaPresentacionColumn.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.FechaPresentacionColumn.FieldName = "FechaPresentacion";
            this.FechaPresentacionColumn.Name = "FechaPresentacionColumn";
            this.FechaPresentacionColumn.OptionsColumn.AllowEdit = false;
            this.FechaPresentacionColumn.OptionsColumn.ReadOnly = true;
            this.FechaPresentacionColumn.Visible = true;
            this.FechaPresentacionColumn.VisibleIndex = 7;
            this.FechaPresentacionColumn.Width = 117;
            // 
            // NumeroOperacionColumn
            // 
            this.NumeroOperacionColumn.Caption = "Numero de operación";
            this.NumeroOperacionColumn.FieldName = "NoOperacion";
            this.NumeroOperacionColumn.Name = "NumeroOperacionColumn";
            this.NumeroOperacionColumn.OptionsColumn.AllowEdit = false;
            this.NumeroOperacionColumn.OptionsColumn.ReadOnly = true;
            this.NumeroOperacionColumn.Visible = true;
            this.NumeroOperacionColumn.VisibleIndex = 4;
            this.NumeroOperacionColumn.Width = 116;
            // 
            // DeclaracionColumn
            // 
            this.DeclaracionColumn.Caption = "Declaración";
            this.DeclaracionColumn.ColumnEdit = this.DownloadFileButton;
            this.DeclaracionColumn.FieldName = "Declaracion";
            this.DeclaracionColumn.Name = "DeclaracionColumn";
            this.DeclaracionColumn.Visible = true;
            this.DeclaracionColumn.VisibleIndex = 19;
            // 
            // DownloadFileButton
            // 
            this.DownloadFileButton.AutoHeight = false;
            editorButtonImageOptions2.Image = ((System.Drawing.Image)(resources.GetObject("editorButtonImageOptions2.Image")));
            this.DownloadFileButton.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "", -1, true, true, false, editorButtonImageOptions2, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject5, serializableAppearanceObject6, serializableAppearanceObject7, serializableAppearanceObject8, "", null, null, DevExpress.Utils.ToolTipAnchor.Default)});
            this.DownloadFileButton.Name = "DownloadFileButton";
            this.DownloadFileButton.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.DownloadFileButton.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.DownloadFileButton_ButtonClick);
            // 
            // AcuseColumn
            // 
            this.AcuseColumn.Caption = "Acuse";
            this.AcuseColumn.ColumnEdit = this.DownloadAcuseButton;
            this.AcuseColumn.FieldName = "Acuse";
            this.AcuseColumn.Name = "AcuseColumn";
            this.AcuseColumn.Visible = true;
            this.AcuseColumn.VisibleIndex = 20;
            // 
            // DownloadAcuseButton
            // 
            this.DownloadAcuseButton.AutoHeight = false;
            editorButtonImageOptions3.Image = ((System.Drawing.Image)(resources.GetObject("editorButtonImageOptions3.Image")));
            this.DownloadAcuseButton.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "", -1, true, true, false, editorButtonImageOptions3, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject9, serializableAppearanceObject10, serializableAppearanceObject11, serializableAppearanceObject12, "", null, null, DevExpress.Utils.ToolTipAnchor.Default)});
            this.DownloadAcuseButton.Name = "DownloadAcuseButton";
            this.DownloadAcuseButton.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.DownloadAcuseButton.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.DownloadAcuseButton_ButtonClick);
            // 
            // PagoColumn
            // 
            this.PagoColumn.Caption = "Pago";
            this.PagoColumn.ColumnEdit = this.DownloadPagoButton;
            this.PagoColumn.FieldName = "Pago";
            this.PagoColumn.Name = "PagoColumn";
            this.PagoColumn.Visible = true;
            this.PagoColumn.VisibleIndex = 21;
            // 
            // DownloadPagoButton
            // 
            this.DownloadPagoButton.AutoHeight = false;
            editorButtonImageOptions4.Image = ((System.Drawing.Image)(resources.GetObject("editorButtonImageOptions4.Image")));
            this.DownloadPagoButton.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "", -1, true, true, false, editorButtonImageOptions4, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject13, serializableAppearanceObject14, serializableAppearanceObject15, serializableAppearanceObject16, "", null, null, DevExpress.Utils.ToolTipAnchor.Default)});
            this.DownloadPagoButton.Name = "DownloadPagoButton";
            this.DownloadPagoButton.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.DownloadPagoButton.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.DownloadPagoButton_ButtonClick);
            // 
            // AntiguedadgridColumn
            // 
            this.AntiguedadgridColumn.Caption = "Antigüedad (Días)";
            this.AntiguedadgridColumn.FieldName = "Antiguedad";
            this.AntiguedadgridColumn.Name = "AntiguedadgridColumn";
            this.AntiguedadgridColumn.OptionsColumn.AllowEdit = false;
            this.AntiguedadgridColumn.OptionsColumn.ReadOnly = true;
            this.AntiguedadgridColumn.Visible = true;
            this.AntiguedadgridColumn.VisibleIndex = 8;
            this.AntiguedadgridColumn.Width = 95;
            // 
            // SaldoFavorgridColumn
            // 
            this.SaldoFavorgridColumn.Caption = "Saldo a Favor";
            this.SaldoFavorgridColumn.DisplayFormat.FormatString = "c2";
            this.SaldoFavorgridColumn.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.SaldoFavorgridColumn.FieldName = "SaldoFavor";
            this.SaldoFavorgridColumn.Name = "SaldoFavorgridColumn";
            this.SaldoFavorgridColumn.OptionsColumn.AllowEdit = false;
            this.SaldoFavorgridColumn.OptionsColumn.ReadOnly = true;
            this.SaldoFavorgridColumn.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "SaldoFavor", "Total: {0:c2}")});
            this.SaldoFavorgridColumn.Visible = true;
            this.SaldoFavorgridColumn.VisibleIndex = 17;
            this.SaldoFavorgridColumn.Width = 122;
            // 
            // SaldoCargogridColumn
            // 
            this.SaldoCargogridColumn.Caption = "Saldo a Cargo";
            this.SaldoCargogridColumn.DisplayFormat.FormatString = "c2";
            this.SaldoCargogridColumn.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.SaldoCargogridColumn.FieldName = "SaldoCargo";
            this.SaldoCargogridColumn.Name = "SaldoCargogridColumn";
            this.SaldoCargogridColumn.OptionsColumn.AllowEdit = false;
            this.SaldoCargogridColumn.OptionsColumn.ReadOnly = true;
            this.SaldoCargogridColumn.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "SaldoCargo", "Total: {0:c2}")});
            this.SaldoCargogridColumn.Visible = true;
            this.SaldoCargogridColumn.VisibleIndex = 18;
            this.SaldoCargogridColumn.Width = 129;
            // 
            // TramitegridColumn
            // 
            this.TramitegridColumn.Caption = "Tramite Devolución";
            this.TramitegridColumn.ColumnEdit = this.repositoryItemCheckEdit1;
            this.TramitegridColumn.FieldName = "HasTramite";
            this.TramitegridColumn.Name = "TramitegridColumn";
            this.TramitegridColumn.OptionsColumn.AllowEdit = false;
            this.TramitegridColumn.OptionsColumn.ReadOnly = true;
            this.TramitegridColumn.Visible = true;
            this.TramitegridColumn.VisibleIndex = 10;
            this.TramitegridColumn.Width = 103;
            // 
            // repositoryItemCheckEdit1
            // 
            this.repositoryItemCheckEdit1.AutoHeight = false;
            this.repositoryItemCheckEdit1.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.SvgToggle1;
            this.repositoryItemCheckEdit1.ImageOptions.ImageChecked = ((System.Drawing.Image)(resources.GetObject("repositoryItemCheckEdit1.ImageOptions.ImageChecked")));
            this.repositoryItemCheckEdit1.ImageOptions.ImageGrayed = ((System.Drawing.Image)(resources.GetObject("repositoryItemCheckEdit1.ImageOptions.ImageGrayed")));
            this.repositoryItemCheckEdit1.ImageOptions.ImageUnchecked = ((System.Drawing.Image)(resources.GetObject("repositoryItemCheckEdit1.ImageOptions.ImageUnchecked")));
            this.repositoryItemCheckEdit1.Name = "repositoryItemCheckEdit1";
            // 
            // ObservacionesgridColumn
            // 
            this.ObservacionesgridColumn.Caption = "Nota";
            this.ObservacionesgridColumn.FieldName = "Observaciones";
            this.ObservacionesgridColumn.Name = "ObservacionesgridColumn";
            this.ObservacionesgridColumn.OptionsColumn.AllowEdit = false;
            this.ObservacionesgridColumn.OptionsColumn.ReadOnly = true;
            this.ObservacionesgridColumn.Visible = true;
            this.ObservacionesgridColumn.VisibleIndex = 22;
            // 
            // OrigenDeclaracionGridColumn
            // 
            this.OrigenDeclaracionGridColumn.Caption = "Origen declaración";
            this.OrigenDeclaracionGridColumn.FieldName = "OrigenDeclaracion";
            this.OrigenDeclaracionGridColumn.Name = "OrigenDeclaracionGridColumn";
            this.OrigenDeclaracionGridColumn.OptionsColumn.AllowEdit = false;
            this.OrigenDeclaracionGridColumn.OptionsColumn.ReadOnly = true;
            this.OrigenDeclaracionGridColumn.Visible = true;
            this.OrigenDeclaracionGridColumn.VisibleIndex = 1;
            this.OrigenDeclaracionGridColumn.Width = 97;
            // 
            // IvaFavorGridColumn
            // 
            this.IvaFavorGridColumn.Caption = "Iva Favor";
            this.IvaFavorGridColumn.DisplayFormat.FormatString = "c2";
            this.IvaFavorGridColumn.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.IvaFavorGridColumn.FieldName = "IvaFavor";
            this.IvaFavorGridColumn.Name = "IvaFavorGridColumn";
            this.IvaFavorGridColumn.OptionsColumn.AllowEdit = false;
            this.IvaFavorGridColumn.OptionsColumn.ReadOnly = true;
            this.IvaFavorGridColumn.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "IvaFavor", "{0:c2}")});
            this.IvaFavorGridColumn.Visible = true;
            this.IvaFavorGridColumn.VisibleIndex = 11;
            // 
            // IvaCargoGridColumn
            // 
            this.IvaCargoGridColumn.Caption = "Iva Cargo";
            this.IvaCargoGridColumn.DisplayFormat.FormatString = "c2";
            this.IvaCargoGridColumn.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.IvaCargoGridColumn.FieldName = "IvaCargo";
            this.IvaCargoGridColumn.Name = "IvaCargoGridColumn";
            this.IvaCargoGridColumn.OptionsColumn.AllowEdit = false;
            this.IvaCargoGridColumn.OptionsColumn.ReadOnly = true;
            this.IvaCargoGridColumn.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "IvaCargo", "{0:c2}")});
            this.IvaCargoGridColumn.Visible = true;
            this.IvaCargoGridColumn.VisibleIndex = 12;
            // 
            // ISRFavorFridColumn
            // 
            this.ISRFavorFridColumn.Caption = "ISR Favor";
            this.ISRFavorFridColumn.DisplayFormat.FormatString = "c2";
            this.ISRFavorFridColumn.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.ISRFavorFridColumn.FieldName = "ISRFavor";
            this.ISRFavorFridColumn.Name = "ISRFavorFridColumn";
            this.ISRFavorFridColumn.OptionsColumn.AllowEdit = false;
            this.ISRFavorFridColumn.OptionsColumn.ReadOnly = true;
            this.ISRFavorFridColumn.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "ISRFavor", "{0:c2}")});
            this.ISRFavorFridColumn.Visible = true;
            this.ISRFavorFridColumn.VisibleIndex = 13;
            // 
            // ISRCargoGridColumn
            // 
            this.ISRCargoGridColumn.Caption = "ISR Cargo";
            this.ISRCargoGridColumn.DisplayFormat.FormatString = "c2";
            this.ISRCargoGridColumn.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.ISRCargoGridColumn.FieldName = "ISRCargo";
            this.ISRCargoGridColumn.Name = "ISRCargoGridColumn";
            this.ISRCargoGridColumn.OptionsColumn.AllowEdit = false;
            this.ISRCargoGridColumn.OptionsColumn.ReadOnly = true;
            this.ISRCargoGridColumn.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "ISRCargo", "{0:c2}")});
            this.ISRCargoGridColumn.Visible = true;
            this.ISRCargoGridColumn.VisibleIndex = 14;
            // 
            // IEPSFavorGridColumn
            // 
            this.IEPSFavorGridColumn.Caption = "IEPS Favor";
            this.IEPSFavorGridColumn.DisplayFormat.FormatString = "c2";
            this.IEPSFavorGridColumn.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.IEPSFavorGridColumn.FieldName = "IEPSFavor";
            this.IEPSFavorGridColumn.Name = "IEPSFavorGridColumn";
            this.IEPSFavorGridColumn.OptionsColumn.AllowEdit = false;
            this.IEPSFavorGridColumn.OptionsColumn.ReadOnly = true;
            this.IEPSFavorGridColumn.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "IEPSFavor", "{0:c2}")});
            this.IEPSFavorGridColumn.Visible = true;
            this.IEPSFavorGridColumn.VisibleIndex = 15;
            // 
            // IEPSCargoGridColumn
            // 
            this.IEPSCargoGridColumn.Caption = "IEPS Cargo";
            this.IEPSCargoGridColumn.DisplayFormat.FormatString = "c2";
            this.IEPSCargoGridColumn.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.IEPSCargoGridColumn.FieldName = "IEPSCargo";
            this.IEPSCargoGridColumn.Name = "IEPSCargoGridColumn";
            this.IEPSCargoGridColumn.OptionsColumn.AllowEdit = false;
            this.IEPSCargoGridColumn.OptionsColumn.ReadOnly = true;
            this.IEPSCargoGridColumn.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "IEPSCargo", "{0:c2}")});
            this.IEPSCargoGridColumn.Visible = true;
            this.IEPSCargoGridColumn.VisibleIndex = 16;
            // 
            // GeneralPage
            // 
            this.GeneralPage.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.ribbonPageGroup1});
            this.GeneralPage.Name = "GeneralPage";
            this.GeneralPage.Text = "General";
            // 
            // ribbonPageGroup1
            // 
            this.ribbonPageGroup1.ItemLinks.Add(this.ObservacionesBarButtonItem);
            this.ribbonPageGroup1.ItemLinks.Add(this.ExportarExcelButton);
            this.ribbonPageGroup1.ItemLinks.Add(this.SoloconSaldoBarButtonItem);
            this.ribbonPageGroup1.Name = "ribbonPageGroup1";
            this.ribbonPageGroup1.Text = "General";
            // 
            // ObservacionesBarButtonItem
            // 
            this.ObservacionesBarButtonItem.Caption = "Nota";
            this.ObservacionesBarButtonItem.Id = 14;
            this.ObservacionesBarButtonItem.ImageOptions.Image = global::BuzonTributario.Properties.Resources.bofileattachment_32x32;
            this.ObservacionesBarButtonItem.Name = "ObservacionesBarButtonItem";
            this.ObservacionesBarButtonItem.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.All;
            toolTipTitleItem1.Text = "Nota de Declaración";
            toolTipItem1.Text = "Permite establecer notas a la declaración seleccionada.";
            toolTipTitleItem2.Text = "RalleNia";
            superToolTip1.Items.Add(toolTipTitleItem1);
            superToolTip1.Items.Add(toolTipItem1);
            superToolTip1.Items.Add(toolTipSeparatorItem1);
            superToolTip1.Items.Add(toolTipTitleItem2);
            this.ObservacionesBarButtonItem.SuperTip = superToolTip1;
            this.ObservacionesBarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ObservacionesBarButtonItem_ItemClick);
            // 
            // ExportarExcelButton
            // 
            this.ExportarExcelButton.Caption = "Exportar a Excel";
            this.ExportarExcelButton.Id = 9;
            this.ExportarExcelButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("ExportarExcelButton.ImageOptions.Image")));
            this.ExportarExcelButton.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("ExportarExcelButton.ImageOptions.LargeImage")));
            this.ExportarExcelButton.Name = "ExportarExcelButton";
            toolTipTitleItem3.Text = "Exportar a Excel";
            toolTipItem2.Text = "Permite exportar las declaraciones a formato Excel";
            toolTipTitleItem4.Text = "RalleNia";
            superToolTip2.Items.Add(toolTipTitleItem3);
            superToolTip2.Items.Add(toolTipItem2);
            superToolTip2.Items.Add(toolTipSeparatorItem2);
            superToolTip2.Items.Add(toolTipTitleItem4);
            this.ExportarExcelButton.SuperTip = superToolTip2;
            this.ExportarExcelButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ExportarExcelButton_ItemClick);
            // 
            // SoloconSaldoBarButtonItem
            // 
            this.SoloconSaldoBarButtonItem.Caption = "Sólo saldo favor";
            this.SoloconSaldoBarButtonItem.Id = 15;
            this.SoloconSaldoBarButtonItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("SoloconSaldoBarButtonItem.ImageOptions.Image")));
            this.SoloconSaldoBarButtonItem.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("SoloconSaldoBarButtonItem.ImageOptions.LargeImage")));
            this.SoloconSaldoBarButtonItem.ItemAppearance.Normal.BackColor = System.Drawing.Color.Transparent;
            this.SoloconSaldoBarButtonItem.ItemAppearance.Normal.Options.UseBackColor = true;
            this.SoloconSaldoBarButtonItem.Name = "SoloconSaldoBarButtonItem";
            this.SoloconSaldoBarButtonItem.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
            toolTipTitleItem5.Text = "Sólo saldo favor/ Todos";
            toolTipItem3.Text = "Filtra las consultas para solo retornar las declaraciones que presenten un saldo" +
    " a favor.\r\nFiltra las consultas para retornar las declaraciones independientemen" +
    "te si cuenta con saldo a favor.";
            toolTipTitleItem6.Text = "RalleNia";
            superToolTip3.Items.Add(toolTipTitleItem5);
            superToolTip3.Items.Add(toolTipItem3);
            superToolTip3.Items.Add(toolTipSeparatorItem3);
            superToolTip3.Items.Add(toolTipTitleItem6);
            this.SoloconSaldoBarButtonItem.SuperTip = superToolTip3;
            this.SoloconSaldoBarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.SoloSaldoAFavorButtonItem_ItemClick);
            // 
            // SyncDeclaracionesButton
            // 
            this.SyncDeclaracionesButton.Caption = "Sincronizar declaraciones";
            this.SyncDeclaracionesButton.Id = 10;
            this.SyncDeclaracionesButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("SyncDeclaracionesButton.ImageOptions.Image")));
            this.SyncDeclaracionesButton.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("SyncDeclaracionesButton.ImageOptions.LargeImage")));
            this.SyncDeclaracionesButton.Name = "SyncDeclaracionesButton";
            toolTipTitleItem7.Text = "Sincronizar declaraciones";
            toolTipItem4.Text = "Permite obtener las declaraciones del buzón tributario.";
            toolTipTitleItem8.Text = "RalleNia";
            superToolTip4.Items.Add(toolTipTitleItem7);
            superToolTip4.Items.Add(toolTipItem4);
            superToolTip4.Items.Add(toolTipSeparatorItem4);
            superToolTip4.Items.Add(toolTipTitleItem8);
            this.SyncDeclaracionesButton.SuperTip = superToolTip4;
            this.SyncDeclaracionesButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.SyncDeclaracionesButton_ItemClick);
            // 
            // SyncAcusesButton
            // 
            this.SyncAcusesButton.Caption = "Sincronizar acuses";
            this.SyncAcusesButton.Id = 11;
            this.SyncAcusesButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("SyncAcusesButton.ImageOptions.Image")));
            this.SyncAcusesButton.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("SyncAcusesButton.ImageOptions.LargeImage")));
            this.SyncAcusesButton.Name = "SyncAcusesButton";
            toolTipTitleItem9.Text = "Sincronizar acuses de declaraciones";
            toolTipItem5.Text = "Permite obtener los acuses de las declaraciones del buzón tributario.";
            toolTipTitleItem10.Text = "RalleNia";
            superToolTip5.Items.Add(toolTipTitleItem9);
            superToolTip5.Items.Add(toolTipItem5);
            superToolTip5.Items.Add(toolTipSeparatorItem5);
            superToolTip5.Items.Add(toolTipTitleItem10);
            this.SyncAcusesButton.SuperTip = superToolTip5;
            this.SyncAcusesButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.SyncAcusesButton_ItemClick);
            // 
            // SyncPagadasButton
            // 
            this.SyncPagadasButton.Caption = "Sincronizar acuses de pago";
            this.SyncPagadasButton.Id = 13;
            this.SyncPagadasButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("SyncPagadasButton.ImageOptions.Image")));
            this.SyncPagadasButton.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("SyncPagadasButton.ImageOptions.LargeImage")));
            this.SyncPagadasButton.Name = "SyncPagadasButton";
            toolTipTitleItem11.Text = "Sincronizar acuses de pago";
            toolTipItem6.Text = "Permite obtener los acuses de pago de declaraciones del buzón tributario.";
            toolTipTitleItem12.Text = "RalleNia";
            superToolTip6.Items.Add(toolTipTitleItem11);
            superToolTip6.Items.Add(toolTipItem6);
            superToolTip6.Items.Add(toolTipSeparatorItem6);
            superToolTip6.Items.Add(toolTipTitleItem12);
            this.SyncPagadasButton.SuperTip = superToolTip6;
            this.SyncPagadasButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.SyncPagadasButton_ItemClick);
            // 
            // SyncMandatoryDeclarationsButton
            // 
            this.SyncMandatoryDeclarationsButton.Caption = "Sincronizar obligaciones";
            this.SyncMandatoryDeclarationsButton.Id = 12;
            this.SyncMandatoryDeclarationsButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("SyncMandatoryDeclarationsButton.ImageOptions.Image")));
            this.SyncMandatoryDeclarationsButton.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("SyncMandatoryDeclarationsButton.ImageOptions.LargeImage")));
            this.SyncMandatoryDeclarationsButton.Name = "SyncMandatoryDeclarationsButton";
            toolTipTitleItem13.Text = "Sincronizar obligaciones por declaración";
            toolTipItem7.Text = "Permite sincronizar los acuses de cada obligación por las declaraciones del perio" +
    "do a elegir.";
            toolTipTitleItem14.Text = "RalleNia";
            superToolTip7.Items.Add(toolTipTitleItem13);
            superToolTip7.Items.Add(toolTipItem7);
            superToolTip7.Items.Add(toolTipSeparatorItem7);
            superToolTip7.Items.Add(toolTipTitleItem14);
            this.SyncMandatoryDeclarationsButton.SuperTip = superToolTip7;
            this.SyncMandatoryDeclarationsButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.SyncMandatoryDeclarationsButton_ItemClick);
            // 
            // SyncDIOTButton
            // 
            this.SyncDIOTButton.Caption = "Sincronizar Metadatos DIOT";
            this.SyncDIOTButton.Id = 16;
            this.SyncDIOTButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("SyncDIOTButton.ImageOptions.Image")));
            this.SyncDIOTButton.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("SyncDIOTButton.ImageOptions.LargeImage")));
            this.SyncDIOTButton.Name = "SyncDIOTButton";
            toolTipTitleItem15.Text = "Sincronizar medatadtos DIOT";
            toolTipItem8.Text = "Permite sincronizar los medatados de las declaraciones informativas de operacion" +
    "es con terceros del buzón tributario con el sistema.";
            toolTipTitleItem16.Text = "RalleNia";
            superToolTip8.Items.Add(toolTipTitleItem15);
            superToolTip8.Items.Add(toolTipItem8);
            superToolTip8.Items.Add(toolTipSeparatorItem8);
            superToolTip8.Items.Add(toolTipTitleItem16);
            this.SyncDIOTButton.SuperTip = superToolTip8;
            this.SyncDIOTButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.SyncDIOTButton_ItemClick);
            // 
            // layoutControl1
            // 
            this.layoutControl1.Controls.Add(this.FilterRadioGroup);
            this.layoutControl1.Controls.Add(this.DeclaracionesGridControl);
            this.layoutControl1.Controls.Add(this.PeriodoComboBox);
            this.layoutControl1.Controls.Add(this.EjercicioComboBox);
            this.layoutControl1.Controls.Add(this.BuscarButton);
            this.layoutControl1.Controls.Add(this.InitialDateEdit);
            this.layoutControl1.Controls.Add(this.FinalDateEdit);
            this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl1.Location = new System.Drawing.Point(0, 0);
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(-8, -8, 1370, 772);
            this.layoutControl1.Root = this.Root;
            this.layoutControl1.Size = new System.Drawing.Size(998, 438);
            this.layoutControl1.TabIndex = 0;
            this.layoutControl1.Text = "layoutControl1";
            // 
            // FilterRadioGroup
            // 
            this.FilterRadioGroup.Location = new System.Drawing.Point(24, 42);
            this.FilterRadioGroup.MenuManager = this.RibbonControl;
            this.FilterRadioGroup.Name = "FilterRadioGroup";
            this.FilterRadioGroup.Properties.Columns = 2;
            this.FilterRadioGroup.Properties.Items.AddRange(new DevExpress.XtraEditors.Controls.RadioGroupItem[] {
            new DevExpress.XtraEditors.Controls.RadioGroupItem(null, "Específico"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(null, "Rangos")});
            this.FilterRadioGroup.Size = new System.Drawing.Size(285, 25);
            this.FilterRadioGroup.StyleController = this.layoutControl1;
            toolTipTitleItem17.Text = "Filtros";
            toolTipItem9.Text = "Seleccione el tipo de filtro para obtener los resultados que desee.";
            toolTipTitleItem18.Text = "RalleNia";
            superToolTip9.Items.Add(toolTipTitleItem17);
            superToolTip9.Items.Add(toolTipItem9);
            superToolTip9.Items.Add(toolTipSeparatorItem9);
            superToolTip9.Items.Add(toolTipTitleItem18);
            this.FilterRadioGroup.SuperTip = superToolTip9;
            this.FilterRadioGroup.TabIndex = 9;
            this.FilterRadioGroup.SelectedIndexChanged += new System.EventHandler(this.FilterRadioGroup_SelectedIndexChanged);
            // 
            // PeriodoComboBox
            // 
            this.PeriodoComboBox.Cursor = System.Windows.Forms.Cursors.Default;
            this.PeriodoComboBox.Location = new System.Drawing.Point(516, 42);
            this.PeriodoComboBox.MenuManager = this.RibbonControl;
            this.PeriodoComboBox.Name = "PeriodoComboBox";
            this.PeriodoComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.PeriodoComboBox.Properties.Items.AddRange(new object[] {
            "",
            "Enero",
            "Febrero",
            "Marzo",
            "Abril",
            "Mayo",
            "Junio",
            "Julio",
            "Agosto",
            "Septiembre",
            "Octubre",
            "Noviembre",
            "Diciembre"});
            this.PeriodoComboBox.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.PeriodoComboBox.Size = new System.Drawing.Size(93, 20);
            this.PeriodoComboBox.StyleController = this.layoutControl1;
            toolTipTitleItem19.Text = "Periodo";
            toolTipItem10.Text = "Permite seleccionar el periodo para buscar las Declaraciones que correspondan al" +
    " periodo seleccionado.";
            toolTipTitleItem20.Text = "RalleNia";
            superToolTip10.Items.Add(toolTipTitleItem19);
            superToolTip10.Items.Add(toolTipItem10);
            superToolTip10.Items.Add(toolTipSeparatorItem10);
            superToolTip10.Items.Add(toolTipTitleItem20);
            this.PeriodoComboBox.SuperTip = superToolTip10;
            this.PeriodoComboBox.TabIndex = 5;
            // 
            // EjercicioComboBox
            // 
            this.EjercicioComboBox.Cursor = System.Windows.Forms.Cursors.Default;
            this.EjercicioComboBox.Location = new System.Drawing.Point(366, 42);
            this.EjercicioComboBox.MenuManager = this.RibbonControl;
            this.EjercicioComboBox.Name = "EjercicioComboBox";
            this.EjercicioComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.EjercicioComboBox.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.EjercicioComboBox.Size = new System.Drawing.Size(93, 20);
            this.EjercicioComboBox.StyleController = this.layoutControl1;
            toolTipTitleItem21.Text = "Ejercicio";
            toolTipItem11.Text = "Permite seleccionar el Ejercicio fiscal para buscar las Declaraciones que coincid" +
    "an con este ejercicio fiscal.";
            toolTipTitleItem22.Text = "RalleNia";
            superToolTip11.Items.Add(toolTipTitleItem21);
            superToolTip11.Items.Add(toolTipItem11);
            superToolTip11.Items.Add(toolTipSeparatorItem11);
            superToolTip11.Items.Add(toolTipTitleItem22);
            this.EjercicioComboBox.SuperTip = superToolTip11;
            this.EjercicioComboBox.TabIndex = 6;
            // 
            // BuscarButton
            // 
            this.BuscarButton.Cursor = System.Windows.Forms.Cursors.Default;
            this.BuscarButton.Location = new System.Drawing.Point(865, 42);
            this.BuscarButton.Name = "BuscarButton";
            this.BuscarButton.Size = new System.Drawing.Size(65, 22);
            this.BuscarButton.StyleController = this.layoutControl1;
            toolTipTitleItem23.Text = "Buscar";
            toolTipItem12.Text = "Permite buscar las Declaraciones que correspondan el Ejercicio fiscal y Periodo s" +
    "eleccionados.";
            toolTipTitleItem24.Text = "RalleNia";
            superToolTip12.Items.Add(toolTipTitleItem23);
            superToolTip12.Items.Add(toolTipItem12);
            superToolTip12.Items.Add(toolTipSeparatorItem12);
            superToolTip12.Items.Add(toolTipTitleItem24);
            this.BuscarButton.SuperTip = superToolTip12;
            this.BuscarButton.TabIndex = 7;
            this.BuscarButton.Text = "Buscar";
            this.BuscarButton.Click += new System.EventHandler(this.BuscarButton_Click);
            // 
            // InitialDateEdit
            // 
            this.InitialDateEdit.EditValue = new System.DateTime(2021, 6, 9, 0, 0, 0, 0);
            this.InitialDateEdit.Location = new System.Drawing.Point(634, 42);
            this.InitialDateEdit.MenuManager = this.RibbonControl;
            this.InitialDateEdit.Name = "InitialDateEdit";
            this.InitialDateEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.InitialDateEdit.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.InitialDateEdit.Properties.DisplayFormat.FormatString = "";
            this.InitialDateEdit.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.InitialDateEdit.Properties.EditFormat.FormatString = "";
            this.InitialDateEdit.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.InitialDateEdit.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
            this.InitialDateEdit.Properties.Mask.EditMask = "T";
            this.InitialDateEdit.Size = new System.Drawing.Size(106, 20);
            this.InitialDateEdit.StyleController = this.layoutControl1;
            this.InitialDateEdit.TabIndex = 10;
            // 
            // FinalDateEdit
            // 
            this.FinalDateEdit.EditValue = new System.DateTime(2021, 6, 9, 0, 0, 0, 0);
            this.FinalDateEdit.Location = new System.Drawing.Point(757, 42);
            this.FinalDateEdit.MenuManager = this.RibbonControl;
            this.FinalDateEdit.Name = "FinalDateEdit";
            this.FinalDateEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.FinalDateEdit.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.FinalDateEdit.Properties.DisplayFormat.FormatString = "";
            this.FinalDateEdit.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.FinalDateEdit.Properties.EditFormat.FormatString = "";
            this.FinalDateEdit.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.FinalDateEdit.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
            this.FinalDateEdit.Properties.Mask.EditMask = "T";
            this.FinalDateEdit.Size = new System.Drawing.Size(104, 20);
            this.FinalDateEdit.StyleController = this.layoutControl1;
            this.FinalDateEdit.TabIndex = 11;
            // 
            // Root
            // 
            this.Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.Root.GroupBordersVisible = false;
            this.Root.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem1,
            this.FiltrosControlGroup});
            this.Root.Name = "Root";
            this.Root.Size = new System.Drawing.Size(998, 438);
            this.Root.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.DeclaracionesGridControl;
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 71);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(978, 347);
            this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem1.TextVisible = false;
            // 
            // FiltrosControlGroup
            // 
            this.FiltrosControlGroup.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.PeriodolayoutControlItem,
            this.layoutControlItem4,
            this.emptySpaceItem1,
            this.EjerciciolayoutControlItem,
            this.layoutControlItem6,
            this.FinalLayoutControlItem,
            this.InitialLayoutControlItem});
            this.FiltrosControlGroup.Location = new System.Drawing.Point(0, 0);
            this.FiltrosControlGroup.Name = "FiltrosControlGroup";
            this.FiltrosControlGroup.Size = new System.Drawing.Size(978, 71);
            this.FiltrosControlGroup.Text = "Filtros";
            // 
            // PeriodolayoutControlItem
            // 
            this.PeriodolayoutControlItem.AppearanceItemCaption.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.PeriodolayoutControlItem.AppearanceItemCaption.Options.UseFont = true;
            this.PeriodolayoutControlItem.AppearanceItemCaption.Options.UseTextOptions = true;
            this.PeriodolayoutControlItem.AppearanceItemCaption.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.PeriodolayoutControlItem.Control = this.PeriodoComboBox;
            this.PeriodolayoutControlItem.Location = new System.Drawing.Point(439, 0);
            this.PeriodolayoutControlItem.MaxSize = new System.Drawing.Size(150, 0);
            this.PeriodolayoutControlItem.MinSize = new System.Drawing.Size(150, 24);
            this.PeriodolayoutControlItem.Name = "PeriodolayoutControlItem";
            this.PeriodolayoutControlItem.Size = new System.Drawing.Size(150, 29);
            this.PeriodolayoutControlItem.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.PeriodolayoutControlItem.Text = "Periodo:";
            this.PeriodolayoutControlItem.TextSize = new System.Drawing.Size(50, 13);
            // 
            // layoutControlItem4
            // 
            this.layoutControlItem4.Control = this.BuscarButton;
            this.layoutControlItem4.Location = new System.Drawing.Point(841, 0);
            this.layoutControlItem4.MaxSize = new System.Drawing.Size(69, 26);
            this.layoutControlItem4.MinSize = new System.Drawing.Size(69, 26);
            this.layoutControlItem4.Name = "layoutControlItem4";
            this.layoutControlItem4.Size = new System.Drawing.Size(69, 29);
            this.layoutControlItem4.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem4.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem4.TextVisible = false;
            // 
            // emptySpaceItem1
            // 
            this.emptySpaceItem1.AllowHotTrack = false;
            this.emptySpaceItem1.Location = new System.Drawing.Point(910, 0);
            this.emptySpaceItem1.Name = "emptySpaceItem1";
            this.emptySpaceItem1.Size = new System.Drawing.Size(44, 29);
            this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            // 
            // EjerciciolayoutControlItem
            // 
            this.EjerciciolayoutControlItem.AppearanceItemCaption.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.EjerciciolayoutControlItem.AppearanceItemCaption.Options.UseFont = true;
            this.EjerciciolayoutControlItem.AppearanceItemCaption.Options.UseTextOptions = true;
            this.EjerciciolayoutControlItem.AppearanceItemCaption.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.EjerciciolayoutControlItem.Control = this.EjercicioComboBox;
            this.EjerciciolayoutControlItem.Location = new System.Drawing.Point(289, 0);
            this.EjerciciolayoutControlItem.MaxSize = new System.Drawing.Size(150, 0);
            this.EjerciciolayoutControlItem.MinSize = new System.Drawing.Size(150, 24);
            this.EjerciciolayoutControlItem.Name = "EjerciciolayoutControlItem";
            this.EjerciciolayoutControlItem.Size = new System.Drawing.Size(150, 29);
            this.EjerciciolayoutControlItem.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.EjerciciolayoutControlItem.Text = "Ejercicio:";
            this.EjerciciolayoutControlItem.TextSize = new System.Drawing.Size(50, 13);
            // 
            // layoutControlItem6
            // 
            this.layoutControlItem6.Control = this.FilterRadioGroup;
            this.layoutControlItem6.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem6.Name = "layoutControlItem6";
            this.layoutControlItem6.Size = new System.Drawing.Size(289, 29);
            this.layoutControlItem6.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem6.TextVisible = false;
            // 
            // FinalLayoutControlItem
            // 
            this.FinalLayoutControlItem.AppearanceItemCaption.FontStyleDelta = System.Drawing.FontStyle.Bold;
            this.FinalLayoutControlItem.AppearanceItemCaption.Options.UseFont = true;
            this.FinalLayoutControlItem.Control = this.FinalDateEdit;
            this.FinalLayoutControlItem.Location = new System.Drawing.Point(720, 0);
            this.FinalLayoutControlItem.Name = "FinalLayoutControlItem";
            this.FinalLayoutControlItem.Size = new System.Drawing.Size(121, 29);
            this.FinalLayoutControlItem.Text = "a: ";
            this.FinalLayoutControlItem.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.CustomSize;
            this.FinalLayoutControlItem.TextSize = new System.Drawing.Size(13, 13);
            this.FinalLayoutControlItem.TextToControlDistance = 0;
            // 
            // InitialLayoutControlItem
            // 
            this.InitialLayoutControlItem.AppearanceItemCaption.FontStyleDelta = System.Drawing.FontStyle.Bold;
            this.InitialLayoutControlItem.AppearanceItemCaption.Options.UseFont = true;
            this.InitialLayoutControlItem.Control = this.InitialDateEdit;
            this.InitialLayoutControlItem.Location = new System.Drawing.Point(589, 0);
            this.InitialLayoutControlItem.Name = "InitialLayoutControlItem";
            this.InitialLayoutControlItem.Size = new System.Drawing.Size(131, 29);
            this.InitialLayoutControlItem.Text = "De: ";
            this.InitialLayoutControlItem.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.CustomSize;
            this.InitialLayoutControlItem.TextSize = new System.Drawing.Size(21, 13);
            this.InitialLayoutControlItem.TextToControlDistance = 0;
            // 
            // SyncPage
            // 
            this.SyncPage.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.provisionalPageGroup,
            this.ribbonPageGroup2,
            this.anualPageGroup});
            this.SyncPage.Name = "SyncPage";
            this.SyncPage.Text = "Sincronizaciones";
            // 
            // provisionalPageGroup
            // 
            this.provisionalPageGroup.ItemLinks.Add(this.SyncDeclaracionesButton);
            this.provisionalPageGroup.ItemLinks.Add(this.SyncAcusesButton);
            this.provisionalPageGroup.ItemLinks.Add(this.SyncPagadasButton);
            this.provisionalPageGroup.ItemLinks.Add(this.SyncMandatoryDeclarationsButton);
            this.provisionalPageGroup.Name = "provisionalPageGroup";
            this.provisionalPageGroup.Text = "Provisional";
            // 
            // ribbonPageGroup2
            // 
            this.ribbonPageGroup2.ItemLinks.Add(this.SyncDIOTButton);
            this.ribbonPageGroup2.Name = "ribbonPageGroup2";
            this.ribbonPageGroup2.Text = "Informativa";
            // 
            // anualPageGroup
            // 
            this.anualPageGroup.ItemLinks.Add(this.SyncDeclaracionAnualButton);
            this.anualPageGroup.ItemLinks.Add(this.SyncAcusesAnualButton);
            this.anualPageGroup.ItemLinks.Add(this.SyncPagosAnualButton);
            this.anualPageGroup.ItemLinks.Add(this.SyncObligatoriasAnualButton);
            this.anualPageGroup.Name = "anualPageGroup";
            this.anualPageGroup.Text = "Anual";
            // 
            // SyncDeclaracionAnualButton
            // 
            this.SyncDeclaracionAnualButton.Caption = "Sincronizar declaraciones anual";
            this.SyncDeclaracionAnualButton.Id = 17;
            this.SyncDeclaracionAnualButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("SyncDeclaracionAnualButton.ImageOptions.Image")));
            this.SyncDeclaracionAnualButton.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("SyncDeclaracionAnualButton.ImageOptions.LargeImage")));
            this.SyncDeclaracionAnualButton.Name = "SyncDeclaracionAnualButton";
            toolTipTitleItem25.Text = "Sincronizar declaraciones anual";
            toolTipItem13.Text = "Permite obtener las declaraciones anuales del buzón tributario.";
            toolTipTitleItem26.Text = "RalleNia";
            superToolTip13.Items.Add(toolTipTitleItem25);
            superToolTip13.Items.Add(toolTipItem13);
            superToolTip13.Items.Add(toolTipSeparatorItem13);
            superToolTip13.Items.Add(toolTipTitleItem26);
            this.SyncDeclaracionAnualButton.SuperTip = superToolTip13;
            this.SyncDeclaracionAnualButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.SyncDeclaracionAnualButton_ItemClick);
            // 
            // SyncAcusesAnualButton
            // 
            this.SyncAcusesAnualButton.Caption = "Sincronizar acuses anual";
            this.SyncAcusesAnualButton.Id = 18;
            this.SyncAcusesAnualButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("SyncAcusesAnualButton.ImageOptions.Image")));
            this.SyncAcusesAnualButton.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("SyncAcusesAnualButton.ImageOptions.LargeImage")));
            this.SyncAcusesAnualButton.Name = "SyncAcusesAnualButton";
            toolTipTitleItem27.Text = "Sincronizar acuses anual";
            toolTipItem14.Text = "Permite obtener los acuses de las declaraciones anuales del buzón tributario.";
            toolTipTitleItem28.Text = "RalleNia";
            superToolTip14.Items.Add(toolTipTitleItem27);
            superToolTip14.Items.Add(toolTipItem14);
            superToolTip14.Items.Add(toolTipSeparatorItem14);
            superToolTip14.Items.Add(toolTipTitleItem28);
            this.SyncAcusesAnualButton.SuperTip = superToolTip14;
            this.SyncAcusesAnualButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.SyncAcusesAnualButton_ItemClick);
            // 
            // SyncPagosAnualButton
            // 
            this.SyncPagosAnualButton.Caption = "Sincronizar acuse de pago anual";
            this.SyncPagosAnualButton.Id = 19;
            this.SyncPagosAnualButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("SyncPagosAnualButton.ImageOptions.Image")));
            this.SyncPagosAnualButton.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("SyncPagosAnualButton.ImageOptions.LargeImage")));
            this.SyncPagosAnualButton.Name = "SyncPagosAnualButton";
            toolTipTitleItem29.Text = "Sincronizar acuses de pago anual";
            toolTipItem15.Text = "Permite obtener los acuses de pago de las declaraciones anuales del buzón tributa" +
    "rio.";
            toolTipTitleItem30.Text = "RalleNia";
            superToolTip15.Items.Add(toolTipTitleItem29);
            superToolTip15.Items.Add(toolTipItem15);
            superToolTip15.Items.Add(toolTipSeparatorItem15);
            superToolTip15.Items.Add(toolTipTitleItem30);
            this.SyncPagosAnualButton.SuperTip = superToolTip15;
            this.SyncPagosAnualButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.SyncPagosAnualButton_ItemClick);
            // 
            // SyncObligatoriasAnualButton
            // 
            this.SyncObligatoriasAnualButton.Caption = "Sincronizar obligaciones anual";
            this.SyncObligatoriasAnualButton.Id = 20;
            this.SyncObligatoriasAnualButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("SyncObligatoriasAnualButton.ImageOptions.Image")));
            this.SyncObligatoriasAnualButton.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("SyncObligatoriasAnualButton.ImageOptions.LargeImage")));
            this.SyncObligatoriasAnualButton.Name = "SyncObligatoriasAnualButton";
            toolTipTitleItem31.Text = "Sincronizar obligaciones anual";
            toolTipItem16.Text = "Permite sincronizar los acuses de cada obligación por las declaraciones anuales.";
            toolTipTitleItem32.Text = "RalleNia";
            superToolTip16.Items.Add(toolTipTitleItem31);
            superToolTip16.Items.Add(toolTipItem16);
            superToolTip16.Items.Add(toolTipSeparatorItem16);
            superToolTip16.Items.Add(toolTipTitleItem32);
            this.SyncObligatoriasAnualButton.SuperTip = superToolTip16;
            this.SyncObligatoriasAnualButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.SyncObligatoriasAnualButton_ItemClick);
            // 
            // DeclaracionesForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(998, 599);
            this.IconOptions.Icon = ((System.Drawing.Icon)(resources.GetObject("xBTP120010.IconOptions.Icon")));
            this.Name = "xBTP120010";
            this.Text = "Declaraciones";
            this.Load += new System.EventHandler(this.DeclaracionesForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.RibbonControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ClientPanel)).EndInit();
            this.ClientPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.GeneralSmallImageCollection)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.RepositoryItemProgressBar1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DetailsGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DownloadDetailButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DeclaracionesGridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DeclaracionesBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DeclaracionesGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DownloadFileButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DownloadAcuseButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DownloadPagoButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.FilterRadioGroup.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PeriodoComboBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.EjercicioComboBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.InitialDateEdit.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.InitialDateEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.FinalDateEdit.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.FinalDateEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Root)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.FiltrosControlGroup)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PeriodolayoutControlItem)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.EjerciciolayoutControlItem)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.FinalLayoutControlItem)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.InitialLayoutControlItem)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private DevExpress.XtraBars.Ribbon.RibbonPage GeneralPage;
        private DevExpress.XtraBars.BarButtonItem ExportarExcelButton;
        private DevExpress.XtraBars.BarButtonItem SyncDeclaracionesButton;
        private DevExpress.XtraBars.BarButtonItem SyncAcusesButton;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroup1;
        private DevExpress.XtraBars.BarButtonItem SyncMandatoryDeclarationsButton;
        private DevExpress.XtraBars.BarButtonItem SyncPagadasButton;
        private DevExpress.XtraBars.BarButtonItem ObservacionesBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem SoloconSaldoBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem SyncDIOTButton;
        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraEditors.RadioGroup FilterRadioGroup;
        private DevExpress.XtraEditors.ComboBoxEdit PeriodoComboBox;
        private DevExpress.XtraEditors.ComboBoxEdit EjercicioComboBox;
        private DevExpress.XtraEditors.SimpleButton BuscarButton;
        private DevExpress.XtraEditors.DateEdit InitialDateEdit;
        private DevExpress.XtraEditors.DateEdit FinalDateEdit;
        private DevExpress.XtraLayout.LayoutControlGroup Root;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraGrid.GridControl DeclaracionesGridControl;
        private DevExpress.XtraGrid.Views.Grid.GridView DeclaracionesGridView;
        private DevExpress.XtraGrid.Columns.GridColumn IdColumn;
        private DevExpress.XtraGrid.Columns.GridColumn RFCColumn;
        private DevExpress.XtraGrid.Columns.GridColumn RazonSocialColumn;
        private DevExpress.XtraGrid.Columns.GridColumn TipoDeclaracionColumn;
        private DevExpress.XtraGrid.Columns.GridColumn EjercicioColumn;
        private DevExpress.XtraGrid.Columns.GridColumn PeriodoColumn;
        private DevExpress.XtraGrid.Columns.GridColumn FechaPresentacionColumn;
        private DevExpress.XtraGrid.Columns.GridColumn NumeroOperacionColumn;
        private DevExpress.XtraGrid.Columns.GridColumn DeclaracionColumn;
        private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit DownloadFileButton;
        private DevExpress.XtraGrid.Columns.GridColumn AcuseColumn;
        private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit DownloadAcuseButton;
        private DevExpress.XtraGrid.Columns.GridColumn TipoComplementariaColumn;
        private DevExpress.XtraGrid.Columns.GridColumn LineaCapturaColumn;
        private DevExpress.XtraGrid.Columns.GridColumn PagoColumn;
        private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit DownloadPagoButton;
        private System.Windows.Forms.BindingSource DeclaracionesBindingSource;
        private DevExpress.XtraGrid.Views.Grid.GridView DetailsGridView;
        private DevExpress.XtraGrid.Columns.GridColumn IdDetailGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn NoOperacionGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn ConceptoGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn ArchivoGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn SaldoCargoDetGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn SaldoFavorDetGridColumn;
        private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit DownloadDetailButton;
        private DevExpress.XtraGrid.Columns.GridColumn AntiguedadgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn SaldoFavorgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn SaldoCargogridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn TramitegridColumn;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit1;
        private DevExpress.XtraGrid.Columns.GridColumn ObservacionesgridColumn;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem6;
        private DevExpress.XtraLayout.LayoutControlItem InitialLayoutControlItem;
        private DevExpress.XtraLayout.LayoutControlItem FinalLayoutControlItem;
        private DevExpress.XtraGrid.Columns.GridColumn OrigenDeclaracionGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn IvaFavorGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn IvaCargoGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn ISRFavorFridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn ISRCargoGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn IEPSFavorGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn IEPSCargoGridColumn;
        private DevExpress.XtraBars.Ribbon.RibbonPage SyncPage;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup provisionalPageGroup;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroup2;
        private DevExpress.XtraBars.BarButtonItem SyncDeclaracionAnualButton;
        private DevExpress.XtraBars.BarButtonItem SyncAcusesAnualButton;
        private DevExpress.XtraBars.BarButtonItem SyncPagosAnualButton;
        private DevExpress.XtraBars.BarButtonItem SyncObligatoriasAnualButton;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup anualPageGroup;
        private DevExpress.XtraLayout.LayoutControlGroup FiltrosControlGroup;
        private DevExpress.XtraLayout.LayoutControlItem PeriodolayoutControlItem;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem4;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
        private DevExpress.XtraLayout.LayoutControlItem EjerciciolayoutControlItem;
    }
}
