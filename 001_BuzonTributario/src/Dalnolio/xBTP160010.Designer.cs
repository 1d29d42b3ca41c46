namespace BuzonTributario.Dalnolio
{
    partial class xBTP160010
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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(xBTP160010));
            DevExpress.XtraGrid.GridLevelNode gridLevelNode1 = new DevExpress.XtraGrid.GridLevelNode();
            DevExpress.XtraGrid.GridLevelNode gridLevelNode2 = new DevExpress.XtraGrid.GridLevelNode();
            this.TramitesGridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.IdProyectoTramitegridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.NumControlgridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.NoOperacionDeclaraciongridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.EjercicioDetallegridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.PeriodoDetallegridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.MontoDevolvergridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.FechaPresentacionDetgridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.MontoPagadogridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.EstatusDetgridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.FechaDeclaracionDetgridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.FechaPagogridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.DeclaracionesGridControl = new DevExpress.XtraGrid.GridControl();
            this.DeclaracionesGridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.NombreEmpresagridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.IdProyectogridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.IdEmpresagridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.EjerciciogridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.PeriodogridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.TipoDeclaraciongridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.FechaPresentaciongridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.SaldoFavorDeclaraciongridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.SaldoFavorgridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.NoOperaciongridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.NumeroControlgridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.TramiteGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.TramiterepositoryItemCheckEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.EstatusgridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.AcusegridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.ribbonPage1 = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.ribbonPageGroup1 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.EjecutarbarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.ConfigRibbonPageGroup = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.ConnectionBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            this.ProjectsSearchLookUpEdit = new DevExpress.XtraEditors.SearchLookUpEdit();
            this.searchLookUpEdit1View = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.NamegridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.IsComplementariasCheckEdit = new DevExpress.XtraEditors.CheckEdit();
            this.GetEmpresasButton = new DevExpress.XtraEditors.SimpleButton();
            this.AniocomboBoxEdit = new DevExpress.XtraEditors.ComboBoxEdit();
            this.PeriodocomboBoxEdit = new DevExpress.XtraEditors.ComboBoxEdit();
            this.Root = new DevExpress.XtraLayout.LayoutControlGroup();
            this.AniolayoutControlItem = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.PeriodolayoutControlItem = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
            this.ProjectsLayoutControlItem = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem2 = new DevExpress.XtraLayout.EmptySpaceItem();
            ((System.ComponentModel.ISupportInitialize)(this.RibbonControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ClientPanel)).BeginInit();
            this.ClientPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.GeneralSmallImageCollection)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.RepositoryItemProgressBar1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TramitesGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DeclaracionesGridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DeclaracionesGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TramiterepositoryItemCheckEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ProjectsSearchLookUpEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.searchLookUpEdit1View)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.IsComplementariasCheckEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.AniocomboBoxEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PeriodocomboBoxEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Root)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.AniolayoutControlItem)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PeriodolayoutControlItem)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ProjectsLayoutControlItem)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).BeginInit();
            this.SuspendLayout();
            // 
            // RibbonControl
            // 
            this.RibbonControl.ApplicationButtonImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("RibbonControl.ApplicationButtonImageOptions.Image")));
            this.RibbonControl.ExpandCollapseItem.Id = 0;
            this.RibbonControl.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.EjecutarbarButtonItem,
            this.ConnectionBarButtonItem});
            this.RibbonControl.MaxItemId = 12;
            this.RibbonControl.Pages.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPage[] {
            this.ribbonPage1});
            this.RibbonControl.SearchEditItem.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
            this.RibbonControl.SearchEditItem.EditWidth = 150;
            this.RibbonControl.SearchEditItem.Id = -5000;
            this.RibbonControl.SearchEditItem.ImageOptions.AllowGlyphSkinning = DevExpress.Utils.DefaultBoolean.True;
            this.RibbonControl.Size = new System.Drawing.Size(800, 141);
            this.RibbonControl.Toolbar.ShowCustomizeItem = false;
            // 
            // ClientPanel
            // 
            this.ClientPanel.Controls.Add(this.layoutControl1);
            this.ClientPanel.Location = new System.Drawing.Point(0, 141);
            this.ClientPanel.Size = new System.Drawing.Size(800, 434);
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
            // TramitesGridView
            // 
            this.TramitesGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.IdProyectoTramitegridColumn,
            this.NumControlgridColumn,
            this.NoOperacionDeclaraciongridColumn,
            this.EjercicioDetallegridColumn,
            this.PeriodoDetallegridColumn,
            this.MontoDevolvergridColumn,
            this.FechaPresentacionDetgridColumn,
            this.MontoPagadogridColumn,
            this.EstatusDetgridColumn,
            this.FechaDeclaracionDetgridColumn,
            this.FechaPagogridColumn,
            this.gridColumn1});
            this.TramitesGridView.GridControl = this.DeclaracionesGridControl;
            this.TramitesGridView.Name = "TramitesGridView";
            this.TramitesGridView.OptionsView.ColumnAutoWidth = false;
            this.TramitesGridView.OptionsView.ShowViewCaption = true;
            this.TramitesGridView.ViewCaption = "Tramites";
            // 
            // IdProyectoTramitegridColumn
            // 
            this.IdProyectoTramitegridColumn.Caption = "Id del Proyecto";
            this.IdProyectoTramitegridColumn.FieldName = "IdProyecto";
            this.IdProyectoTramitegridColumn.Name = "IdProyectoTramitegridColumn";
            this.IdProyectoTramitegridColumn.Visible = true;
            this.IdProyectoTramitegridColumn.VisibleIndex = 0;
            // 
            // NumControlgridColumn
            // 
            this.NumControlgridColumn.Caption = "Número de control";
            this.NumControlgridColumn.FieldName = "NumeroControl";
            this.NumControlgridColumn.Name = "NumControlgridColumn";
            this.NumControlgridColumn.OptionsColumn.AllowEdit = false;
            this.NumControlgridColumn.OptionsColumn.ReadOnly = true;
            this.NumControlgridColumn.Visible = true;
            this.NumControlgridColumn.VisibleIndex = 1;
            // 
            // NoOperacionDeclaraciongridColumn
            // 
            this.NoOperacionDeclaraciongridColumn.Caption = "No Operación";
            this.NoOperacionDeclaraciongridColumn.FieldName = "NoDeclaracion";
            this.NoOperacionDeclaraciongridColumn.Name = "NoOperacionDeclaraciongridColumn";
            this.NoOperacionDeclaraciongridColumn.Visible = true;
            this.NoOperacionDeclaraciongridColumn.VisibleIndex = 2;
            // 
            // EjercicioDetallegridColumn
            // 
            this.EjercicioDetallegridColumn.Caption = "Ejercicio";
            this.EjercicioDetallegridColumn.FieldName = "Ejercicio";
            this.EjercicioDetallegridColumn.Name = "EjercicioDetallegridColumn";
            this.EjercicioDetallegridColumn.OptionsColumn.AllowEdit = false;
            this.EjercicioDetallegridColumn.OptionsColumn.ReadOnly = true;
            this.EjercicioDetallegridColumn.Visible = true;
            this.EjercicioDetallegridColumn.VisibleIndex = 3;
            // 
            // PeriodoDetallegridColumn
            // 
            this.PeriodoDetallegridColumn.Caption = "Periodo";
            this.PeriodoDetallegridColumn.FieldName = "Periodo";
            this.PeriodoDetallegridColumn.Name = "PeriodoDetallegridColumn";
            this.PeriodoDetallegridColumn.OptionsColumn.AllowEdit = false;
            this.PeriodoDetallegridColumn.OptionsColumn.ReadOnly = true;
            this.PeriodoDetallegridColumn.Visible = true;
            this.PeriodoDetallegridColumn.VisibleIndex = 4;
            // 
            // MontoDevolvergridColumn
            // 
            this.MontoDevolvergridColumn.Caption = "Monto a Devolver";
            this.MontoDevolvergridColumn.DisplayFormat.FormatString = "c2";
            this.MontoDevolvergridColumn.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.MontoDevolvergridColumn.FieldName = "MontoDevolver";
            this.MontoDevolvergridColumn.Name = "MontoDevolvergridColumn";
            this.MontoDevolvergridColumn.OptionsColumn.AllowEdit = false;
            this.MontoDevolvergridColumn.OptionsColumn.ReadOnly = true;
            this.MontoDevolvergridColumn.Visible = true;
            this.MontoDevolvergridColumn.VisibleIndex = 5;
            // 
            // FechaPresentacionDetgridColumn
            // 
            this.FechaPresentacionDetgridColumn.Caption = "Fecha de Presentación";
            this.FechaPresentacionDetgridColumn.FieldName = "FechaPresentacion";
            this.FechaPresentacionDetgridColumn.Name = "FechaPresentacionDetgridColumn";
            this.FechaPresentacionDetgridColumn.OptionsColumn.AllowEdit = false;
            this.FechaPresentacionDetgridColumn.OptionsColumn.ReadOnly = true;
            this.FechaPresentacionDetgridColumn.Visible = true;
            this.FechaPresentacionDetgridColumn.VisibleIndex = 6;
            // 
            // MontoPagadogridColumn
            // 
            this.MontoPagadogridColumn.Caption = "Monto Pagado";
            this.MontoPagadogridColumn.DisplayFormat.FormatString = "c2";
            this.MontoPagadogridColumn.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.MontoPagadogridColumn.FieldName = "MontoPagado";
            this.MontoPagadogridColumn.Name = "MontoPagadogridColumn";
            this.MontoPagadogridColumn.OptionsColumn.AllowEdit = false;
            this.MontoPagadogridColumn.OptionsColumn.ReadOnly = true;
            this.MontoPagadogridColumn.Visible = true;
            this.MontoPagadogridColumn.VisibleIndex = 7;
            // 
            // EstatusDetgridColumn
            // 
            this.EstatusDetgridColumn.Caption = "Estatus";
            this.EstatusDetgridColumn.FieldName = "Estatus";
            this.EstatusDetgridColumn.Name = "EstatusDetgridColumn";
            this.EstatusDetgridColumn.OptionsColumn.AllowEdit = false;
            this.EstatusDetgridColumn.OptionsColumn.ReadOnly = true;
            this.EstatusDetgridColumn.Visible = true;
            this.EstatusDetgridColumn.VisibleIndex = 8;
            // 
            // FechaDeclaracionDetgridColumn
            // 
            this.FechaDeclaracionDetgridColumn.Caption = "Fecha de Declaración";
            this.FechaDeclaracionDetgridColumn.FieldName = "FechaDeclaracion";
            this.FechaDeclaracionDetgridColumn.Name = "FechaDeclaracionDetgridColumn";
            this.FechaDeclaracionDetgridColumn.OptionsColumn.AllowEdit = false;
            this.FechaDeclaracionDetgridColumn.OptionsColumn.ReadOnly = true;
            this.FechaDeclaracionDetgridColumn.Visible = true;
            this.FechaDeclaracionDetgridColumn.VisibleIndex = 9;
            // 
            // FechaPagogridColumn
            // 
            this.FechaPagogridColumn.Caption = "Fecha de Pago";
            this.FechaPagogridColumn.FieldName = "FechaPago";
            this.FechaPagogridColumn.Name = "FechaPagogridColumn";
            this.FechaPagogridColumn.OptionsColumn.AllowEdit = false;
            this.FechaPagogridColumn.OptionsColumn.ReadOnly = true;
            this.FechaPagogridColumn.Visible = true;
            this.FechaPagogridColumn.VisibleIndex = 10;
            // 
            // gridColumn1
            // 
            this.gridColumn1.Caption = "Fecha Actualización";
            this.gridColumn1.FieldName = "FHA_CAMBIO";
            this.gridColumn1.Name = "gridColumn1";
            // 
            // DeclaracionesGridControl
            // 
            gridLevelNode1.LevelTemplate = this.TramitesGridView;
            gridLevelNode1.RelationName = "Tramites";
            gridLevelNode2.RelationName = "Level1";
            this.DeclaracionesGridControl.LevelTree.Nodes.AddRange(new DevExpress.XtraGrid.GridLevelNode[] {
            gridLevelNode1,
            gridLevelNode2});
            this.DeclaracionesGridControl.Location = new System.Drawing.Point(12, 86);
            this.DeclaracionesGridControl.MainView = this.DeclaracionesGridView;
            this.DeclaracionesGridControl.MenuManager = this.RibbonControl;
            this.DeclaracionesGridControl.Name = "DeclaracionesGridControl";
            this.DeclaracionesGridControl.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.TramiterepositoryItemCheckEdit});
            this.DeclaracionesGridControl.Size = new System.Drawing.Size(776, 336);
            this.DeclaracionesGridControl.TabIndex = 16;
            this.DeclaracionesGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.DeclaracionesGridView,
            this.TramitesGridView});
            // 
            // DeclaracionesGridView
            // 
            this.DeclaracionesGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.NombreEmpresagridColumn,
            this.IdProyectogridColumn,
            this.IdEmpresagridColumn,
            this.EjerciciogridColumn,
            this.PeriodogridColumn,
            this.TipoDeclaraciongridColumn,
            this.FechaPresentaciongridColumn,
            this.SaldoFavorDeclaraciongridColumn,
            this.SaldoFavorgridColumn,
            this.NoOperaciongridColumn,
            this.NumeroControlgridColumn,
            this.TramiteGridColumn,
            this.EstatusgridColumn,
            this.AcusegridColumn});
            this.DeclaracionesGridView.GridControl = this.DeclaracionesGridControl;
            this.DeclaracionesGridView.GroupCount = 1;
            this.DeclaracionesGridView.Name = "DeclaracionesGridView";
            this.DeclaracionesGridView.OptionsView.ColumnAutoWidth = false;
            this.DeclaracionesGridView.OptionsView.ShowViewCaption = true;
            this.DeclaracionesGridView.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.NombreEmpresagridColumn, DevExpress.Data.ColumnSortOrder.Ascending)});
            this.DeclaracionesGridView.ViewCaption = "Declaraciones";
            // 
            // NombreEmpresagridColumn
            // 
            this.NombreEmpresagridColumn.Caption = "Nombre de la empresa";
            this.NombreEmpresagridColumn.FieldName = "NombreEmpresa";
            this.NombreEmpresagridColumn.Name = "NombreEmpresagridColumn";
            this.NombreEmpresagridColumn.OptionsColumn.AllowEdit = false;
            this.NombreEmpresagridColumn.OptionsColumn.ReadOnly = true;
            this.NombreEmpresagridColumn.Visible = true;
            this.NombreEmpresagridColumn.VisibleIndex = 2;
            // 
            // IdProyectogridColumn
            // 
            this.IdProyectogridColumn.Caption = "Id del Proyecto";
            this.IdProyectogridColumn.FieldName = "IdProyecto";
            this.IdProyectogridColumn.Name = "IdProyectogridColumn";
            this.IdProyectogridColumn.OptionsColumn.AllowEdit = false;
            this.IdProyectogridColumn.OptionsColumn.ReadOnly = true;
            // 
            // IdEmpresagridColumn
            // 
            this.IdEmpresagridColumn.Caption = "Id Empresa";
            this.IdEmpresagridColumn.FieldName = "IdEmpresa";
            this.IdEmpresagridColumn.Name = "IdEmpresagridColumn";
            this.IdEmpresagridColumn.OptionsColumn.AllowEdit = false;
            this.IdEmpresagridColumn.OptionsColumn.ReadOnly = true;
            // 
            // EjerciciogridColumn
            // 
            this.EjerciciogridColumn.Caption = "Ejercicio";
            this.EjerciciogridColumn.FieldName = "Ejercicio";
            this.EjerciciogridColumn.Name = "EjerciciogridColumn";
            this.EjerciciogridColumn.OptionsColumn.AllowEdit = false;
            this.EjerciciogridColumn.OptionsColumn.ReadOnly = true;
            this.EjerciciogridColumn.Visible = true;
            this.EjerciciogridColumn.VisibleIndex = 0;
            // 
            // PeriodogridColumn
            // 
            this.PeriodogridColumn.Caption = "Periodo";
            this.PeriodogridColumn.FieldName = "Periodo";
            this.PeriodogridColumn.Name = "PeriodogridColumn";
            this.PeriodogridColumn.OptionsColumn.AllowEdit = false;
            this.PeriodogridColumn.OptionsColumn.ReadOnly = true;
            this.PeriodogridColumn.Visible = true;
            this.PeriodogridColumn.VisibleIndex = 1;
            // 
            // TipoDeclaraciongridColumn
            // 
            this.TipoDeclaraciongridColumn.Caption = "Tipo de Declaración";
            this.TipoDeclaraciongridColumn.FieldName = "TipoDeclaracion";
            this.TipoDeclaraciongridColumn.Name = "TipoDeclaraciongridColumn";
            this.TipoDeclaraciongridColumn.OptionsColumn.AllowEdit = false;
            this.TipoDeclaraciongridColumn.OptionsColumn.ReadOnly = true;
            this.TipoDeclaraciongridColumn.Visible = true;
            this.TipoDeclaraciongridColumn.VisibleIndex = 2;
            // 
            // FechaPresentaciongridColumn
            // 
            this.FechaPresentaciongridColumn.Caption = "Fecha Declaración";
            this.FechaPresentaciongridColumn.FieldName = "FechaPresentacion";
            this.FechaPresentaciongridColumn.Name = "FechaPresentaciongridColumn";
            this.FechaPresentaciongridColumn.OptionsColumn.AllowEdit = false;
            this.FechaPresentaciongridColumn.OptionsColumn.ReadOnly = true;
            this.FechaPresentaciongridColumn.Visible = true;
            this.FechaPresentaciongridColumn.VisibleIndex = 3;
            // 
            // SaldoFavorDeclaraciongridColumn
            // 
            this.SaldoFavorDeclaraciongridColumn.Caption = "Saldo a Favor [Declaración]";
            this.SaldoFavorDeclaraciongridColumn.DisplayFormat.FormatString = "C2";
            this.SaldoFavorDeclaraciongridColumn.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.SaldoFavorDeclaraciongridColumn.FieldName = "SaldoFavorDeclaracion";
            this.SaldoFavorDeclaraciongridColumn.Name = "SaldoFavorDeclaraciongridColumn";
            this.SaldoFavorDeclaraciongridColumn.OptionsColumn.AllowEdit = false;
            this.SaldoFavorDeclaraciongridColumn.OptionsColumn.ReadOnly = true;
            this.SaldoFavorDeclaraciongridColumn.Visible = true;
            this.SaldoFavorDeclaraciongridColumn.VisibleIndex = 4;
            // 
            // SaldoFavorgridColumn
            // 
            this.SaldoFavorgridColumn.Caption = "Saldo a Favor Trámite";
            this.SaldoFavorgridColumn.DisplayFormat.FormatString = "c2";
            this.SaldoFavorgridColumn.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.SaldoFavorgridColumn.FieldName = "SaldoFavor";
            this.SaldoFavorgridColumn.Name = "SaldoFavorgridColumn";
            this.SaldoFavorgridColumn.OptionsColumn.AllowEdit = false;
            this.SaldoFavorgridColumn.OptionsColumn.ReadOnly = true;
            this.SaldoFavorgridColumn.Visible = true;
            this.SaldoFavorgridColumn.VisibleIndex = 5;
            // 
            // NoOperaciongridColumn
            // 
            this.NoOperaciongridColumn.Caption = "No. Operación";
            this.NoOperaciongridColumn.FieldName = "NoOperacion";
            this.NoOperaciongridColumn.Name = "NoOperaciongridColumn";
            this.NoOperaciongridColumn.OptionsColumn.AllowEdit = false;
            this.NoOperaciongridColumn.OptionsColumn.ReadOnly = true;
            this.NoOperaciongridColumn.Visible = true;
            this.NoOperaciongridColumn.VisibleIndex = 6;
            // 
            // NumeroControlgridColumn
            // 
            this.NumeroControlgridColumn.Caption = "Número de Control";
            this.NumeroControlgridColumn.FieldName = "NumeroControl";
            this.NumeroControlgridColumn.Name = "NumeroControlgridColumn";
            this.NumeroControlgridColumn.OptionsColumn.AllowEdit = false;
            this.NumeroControlgridColumn.OptionsColumn.ReadOnly = true;
            // 
            // TramiteGridColumn
            // 
            this.TramiteGridColumn.Caption = "Trámite";
            this.TramiteGridColumn.ColumnEdit = this.TramiterepositoryItemCheckEdit;
            this.TramiteGridColumn.FieldName = "Tramite";
            this.TramiteGridColumn.Name = "TramiteGridColumn";
            this.TramiteGridColumn.Visible = true;
            this.TramiteGridColumn.VisibleIndex = 7;
            // 
            // TramiterepositoryItemCheckEdit
            // 
            this.TramiterepositoryItemCheckEdit.AutoHeight = false;
            this.TramiterepositoryItemCheckEdit.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.Custom;
            this.TramiterepositoryItemCheckEdit.ImageOptions.ImageChecked = ((System.Drawing.Image)(resources.GetObject("TramiterepositoryItemCheckEdit.ImageOptions.ImageChecked")));
            this.TramiterepositoryItemCheckEdit.ImageOptions.ImageUnchecked = ((System.Drawing.Image)(resources.GetObject("TramiterepositoryItemCheckEdit.ImageOptions.ImageUnchecked")));
            this.TramiterepositoryItemCheckEdit.Name = "TramiterepositoryItemCheckEdit";
            // 
            // EstatusgridColumn
            // 
            this.EstatusgridColumn.Caption = "Estatus";
            this.EstatusgridColumn.FieldName = "Estatus";
            this.EstatusgridColumn.Name = "EstatusgridColumn";
            this.EstatusgridColumn.OptionsColumn.AllowEdit = false;
            this.EstatusgridColumn.OptionsColumn.ReadOnly = true;
            this.EstatusgridColumn.Visible = true;
            this.EstatusgridColumn.VisibleIndex = 8;
            // 
            // AcusegridColumn
            // 
            this.AcusegridColumn.Caption = "Acuse";
            this.AcusegridColumn.FieldName = "Acuse";
            this.AcusegridColumn.Name = "AcusegridColumn";
            this.AcusegridColumn.OptionsColumn.AllowEdit = false;
            this.AcusegridColumn.OptionsColumn.ReadOnly = true;
            // 
            // ribbonPage1
            // 
            this.ribbonPage1.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.ribbonPageGroup1,
            this.ConfigRibbonPageGroup});
            this.ribbonPage1.Name = "ribbonPage1";
            this.ribbonPage1.Text = "General";
            // 
            // ribbonPageGroup1
            // 
            this.ribbonPageGroup1.ItemLinks.Add(this.EjecutarbarButtonItem);
            this.ribbonPageGroup1.Name = "ribbonPageGroup1";
            // 
            // EjecutarbarButtonItem
            // 
            this.EjecutarbarButtonItem.Caption = "Sincronizar";
            this.EjecutarbarButtonItem.Id = 9;
            this.EjecutarbarButtonItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("EjecutarbarButtonItem.ImageOptions.Image")));
            this.EjecutarbarButtonItem.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("EjecutarbarButtonItem.ImageOptions.LargeImage")));
            this.EjecutarbarButtonItem.Name = "EjecutarbarButtonItem";
            this.EjecutarbarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.EjecutarbarButtonItem_ItemClick);
            // 
            // ConfigRibbonPageGroup
            // 
            this.ConfigRibbonPageGroup.ItemLinks.Add(this.ConnectionBarButtonItem);
            this.ConfigRibbonPageGroup.Name = "ConfigRibbonPageGroup";
            this.ConfigRibbonPageGroup.Text = "Configuración";
            // 
            // ConnectionBarButtonItem
            // 
            this.ConnectionBarButtonItem.Caption = "Configuración";
            this.ConnectionBarButtonItem.Id = 10;
            this.ConnectionBarButtonItem.ImageOptions.Image = global::BuzonTributario.Properties.Resources.properties_32x32;
            this.ConnectionBarButtonItem.ImageOptions.LargeImage = global::BuzonTributario.Properties.Resources.properties_32x32;
            this.ConnectionBarButtonItem.Name = "ConnectionBarButtonItem";
            this.ConnectionBarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ConnectionBarButtonItem_ItemClick);
            // 
            // layoutControl1
            // 
            this.layoutControl1.Controls.Add(this.ProjectsSearchLookUpEdit);
            this.layoutControl1.Controls.Add(this.IsComplementariasCheckEdit);
            this.layoutControl1.Controls.Add(this.GetEmpresasButton);
            this.layoutControl1.Controls.Add(this.DeclaracionesGridControl);
            this.layoutControl1.Controls.Add(this.AniocomboBoxEdit);
            this.layoutControl1.Controls.Add(this.PeriodocomboBoxEdit);
            this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl1.Location = new System.Drawing.Point(0, 0);
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(716, 145, 650, 400);
            this.layoutControl1.Root = this.Root;
            this.layoutControl1.Size = new System.Drawing.Size(800, 434);
            this.layoutControl1.TabIndex = 0;
            this.layoutControl1.Text = "layoutControl1";
            // 
            // ProjectsSearchLookUpEdit
            // 
            this.ProjectsSearchLookUpEdit.Location = new System.Drawing.Point(58, 38);
            this.ProjectsSearchLookUpEdit.MenuManager = this.RibbonControl;
            this.ProjectsSearchLookUpEdit.Name = "ProjectsSearchLookUpEdit";
            this.ProjectsSearchLookUpEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.ProjectsSearchLookUpEdit.Properties.PopupView = this.searchLookUpEdit1View;
            this.ProjectsSearchLookUpEdit.Size = new System.Drawing.Size(419, 20);
            this.ProjectsSearchLookUpEdit.StyleController = this.layoutControl1;
            this.ProjectsSearchLookUpEdit.TabIndex = 19;
            // 
            // searchLookUpEdit1View
            // 
            this.searchLookUpEdit1View.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.NamegridColumn});
            this.searchLookUpEdit1View.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.searchLookUpEdit1View.Name = "searchLookUpEdit1View";
            this.searchLookUpEdit1View.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.searchLookUpEdit1View.OptionsView.ShowGroupPanel = false;
            // 
            // NamegridColumn
            // 
            this.NamegridColumn.Caption = "Proyecto";
            this.NamegridColumn.FieldName = "Name";
            this.NamegridColumn.Name = "NamegridColumn";
            this.NamegridColumn.Visible = true;
            this.NamegridColumn.VisibleIndex = 0;
            // 
            // IsComplementariasCheckEdit
            // 
            this.IsComplementariasCheckEdit.EditValue = true;
            this.IsComplementariasCheckEdit.Location = new System.Drawing.Point(12, 62);
            this.IsComplementariasCheckEdit.MenuManager = this.RibbonControl;
            this.IsComplementariasCheckEdit.Name = "IsComplementariasCheckEdit";
            this.IsComplementariasCheckEdit.Properties.Caption = "Incluir Declaraciones Complementarias";
            this.IsComplementariasCheckEdit.Size = new System.Drawing.Size(776, 20);
            this.IsComplementariasCheckEdit.StyleController = this.layoutControl1;
            this.IsComplementariasCheckEdit.TabIndex = 18;
            // 
            // GetEmpresasButton
            // 
            this.GetEmpresasButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("GetEmpresasButton.ImageOptions.Image")));
            this.GetEmpresasButton.Location = new System.Drawing.Point(359, 12);
            this.GetEmpresasButton.Name = "GetEmpresasButton";
            this.GetEmpresasButton.Size = new System.Drawing.Size(118, 22);
            this.GetEmpresasButton.StyleController = this.layoutControl1;
            this.GetEmpresasButton.TabIndex = 17;
            this.GetEmpresasButton.Text = "Consultar";
            this.GetEmpresasButton.Click += new System.EventHandler(this.GetEmpresasButton_Click);
            // 
            // AniocomboBoxEdit
            // 
            this.AniocomboBoxEdit.Location = new System.Drawing.Point(58, 12);
            this.AniocomboBoxEdit.MenuManager = this.RibbonControl;
            this.AniocomboBoxEdit.Name = "AniocomboBoxEdit";
            this.AniocomboBoxEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.AniocomboBoxEdit.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.AniocomboBoxEdit.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.AniocomboBoxEdit.Size = new System.Drawing.Size(121, 20);
            this.AniocomboBoxEdit.StyleController = this.layoutControl1;
            this.AniocomboBoxEdit.TabIndex = 10;
            // 
            // PeriodocomboBoxEdit
            // 
            this.PeriodocomboBoxEdit.Location = new System.Drawing.Point(229, 12);
            this.PeriodocomboBoxEdit.MenuManager = this.RibbonControl;
            this.PeriodocomboBoxEdit.Name = "PeriodocomboBoxEdit";
            this.PeriodocomboBoxEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.PeriodocomboBoxEdit.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.PeriodocomboBoxEdit.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.PeriodocomboBoxEdit.Size = new System.Drawing.Size(126, 20);
            this.PeriodocomboBoxEdit.StyleController = this.layoutControl1;
            this.PeriodocomboBoxEdit.TabIndex = 4;
            // 
            // Root
            // 
            this.Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.Root.GroupBordersVisible = false;
            this.Root.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.AniolayoutControlItem,
            this.layoutControlItem2,
            this.PeriodolayoutControlItem,
            this.layoutControlItem1,
            this.emptySpaceItem1,
            this.layoutControlItem3,
            this.ProjectsLayoutControlItem,
            this.emptySpaceItem2});
            this.Root.Name = "Root";
            this.Root.Size = new System.Drawing.Size(800, 434);
            this.Root.TextVisible = false;
            // 
            // AniolayoutControlItem
            // 
            this.AniolayoutControlItem.AppearanceItemCaption.ForeColor = System.Drawing.Color.Red;
            this.AniolayoutControlItem.AppearanceItemCaption.Options.UseForeColor = true;
            this.AniolayoutControlItem.Control = this.AniocomboBoxEdit;
            this.AniolayoutControlItem.Location = new System.Drawing.Point(0, 0);
            this.AniolayoutControlItem.MaxSize = new System.Drawing.Size(171, 26);
            this.AniolayoutControlItem.MinSize = new System.Drawing.Size(171, 26);
            this.AniolayoutControlItem.Name = "AniolayoutControlItem";
            this.AniolayoutControlItem.Size = new System.Drawing.Size(171, 26);
            this.AniolayoutControlItem.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.AniolayoutControlItem.Text = "Año";
            this.AniolayoutControlItem.TextSize = new System.Drawing.Size(43, 13);
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.DeclaracionesGridControl;
            this.layoutControlItem2.Location = new System.Drawing.Point(0, 74);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Size = new System.Drawing.Size(780, 340);
            this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem2.TextVisible = false;
            // 
            // PeriodolayoutControlItem
            // 
            this.PeriodolayoutControlItem.AppearanceItemCaption.ForeColor = System.Drawing.Color.Red;
            this.PeriodolayoutControlItem.AppearanceItemCaption.Options.UseForeColor = true;
            this.PeriodolayoutControlItem.Control = this.PeriodocomboBoxEdit;
            this.PeriodolayoutControlItem.Location = new System.Drawing.Point(171, 0);
            this.PeriodolayoutControlItem.MaxSize = new System.Drawing.Size(176, 26);
            this.PeriodolayoutControlItem.MinSize = new System.Drawing.Size(176, 26);
            this.PeriodolayoutControlItem.Name = "PeriodolayoutControlItem";
            this.PeriodolayoutControlItem.Size = new System.Drawing.Size(176, 26);
            this.PeriodolayoutControlItem.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.PeriodolayoutControlItem.Text = "Periodo";
            this.PeriodolayoutControlItem.TextSize = new System.Drawing.Size(43, 13);
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.GetEmpresasButton;
            this.layoutControlItem1.Location = new System.Drawing.Point(347, 0);
            this.layoutControlItem1.MaxSize = new System.Drawing.Size(122, 26);
            this.layoutControlItem1.MinSize = new System.Drawing.Size(122, 26);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(122, 26);
            this.layoutControlItem1.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem1.TextVisible = false;
            // 
            // emptySpaceItem1
            // 
            this.emptySpaceItem1.AllowHotTrack = false;
            this.emptySpaceItem1.Location = new System.Drawing.Point(469, 0);
            this.emptySpaceItem1.Name = "emptySpaceItem1";
            this.emptySpaceItem1.Size = new System.Drawing.Size(311, 26);
            this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlItem3
            // 
            this.layoutControlItem3.Control = this.IsComplementariasCheckEdit;
            this.layoutControlItem3.Location = new System.Drawing.Point(0, 50);
            this.layoutControlItem3.Name = "layoutControlItem3";
            this.layoutControlItem3.Size = new System.Drawing.Size(780, 24);
            this.layoutControlItem3.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem3.TextVisible = false;
            // 
            // ProjectsLayoutControlItem
            // 
            this.ProjectsLayoutControlItem.Control = this.ProjectsSearchLookUpEdit;
            this.ProjectsLayoutControlItem.Location = new System.Drawing.Point(0, 26);
            this.ProjectsLayoutControlItem.Name = "ProjectsLayoutControlItem";
            this.ProjectsLayoutControlItem.Size = new System.Drawing.Size(469, 24);
            this.ProjectsLayoutControlItem.Text = "Proyecto";
            this.ProjectsLayoutControlItem.TextSize = new System.Drawing.Size(43, 13);
            // 
            // emptySpaceItem2
            // 
            this.emptySpaceItem2.AllowHotTrack = false;
            this.emptySpaceItem2.Location = new System.Drawing.Point(469, 26);
            this.emptySpaceItem2.Name = "emptySpaceItem2";
            this.emptySpaceItem2.Size = new System.Drawing.Size(311, 24);
            this.emptySpaceItem2.TextSize = new System.Drawing.Size(0, 0);
            // 
            // xBTP160010
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 599);
            this.FechaCreacionFormulario = new System.DateTime(2021, 5, 17, 0, 0, 0, 0);
            this.IconOptions.Icon = ((System.Drawing.Icon)(resources.GetObject("xBTP160010.IconOptions.Icon")));
            this.Name = "xBTP160010";
            this.ProgramadorAutor = "Ing. Juan Pérez";
            this.Text = "Proceso de Devolucion de IVA";
            this.Load += new System.EventHandler(this.xBTP160010_Load);
            ((System.ComponentModel.ISupportInitialize)(this.RibbonControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ClientPanel)).EndInit();
            this.ClientPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.GeneralSmallImageCollection)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.RepositoryItemProgressBar1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TramitesGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DeclaracionesGridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DeclaracionesGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TramiterepositoryItemCheckEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ProjectsSearchLookUpEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.searchLookUpEdit1View)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.IsComplementariasCheckEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.AniocomboBoxEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PeriodocomboBoxEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Root)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.AniolayoutControlItem)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PeriodolayoutControlItem)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ProjectsLayoutControlItem)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private DevExpress.XtraBars.Ribbon.RibbonPage ribbonPage1;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroup1;
        private DevExpress.XtraBars.BarButtonItem EjecutarbarButtonItem;
        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraLayout.LayoutControlGroup Root;
        private DevExpress.XtraLayout.LayoutControlItem PeriodolayoutControlItem;
        private DevExpress.XtraLayout.LayoutControlItem AniolayoutControlItem;
        private DevExpress.XtraGrid.GridControl DeclaracionesGridControl;
        private DevExpress.XtraGrid.Views.Grid.GridView DeclaracionesGridView;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
        private DevExpress.XtraEditors.ComboBoxEdit AniocomboBoxEdit;
        private DevExpress.XtraEditors.ComboBoxEdit PeriodocomboBoxEdit;
        private DevExpress.XtraEditors.SimpleButton GetEmpresasButton;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraGrid.Columns.GridColumn EjerciciogridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn PeriodogridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn TipoDeclaraciongridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn FechaPresentaciongridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn SaldoFavorgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn NoOperaciongridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn NumeroControlgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn EstatusgridColumn;
        private DevExpress.XtraGrid.Views.Grid.GridView TramitesGridView;
        private DevExpress.XtraGrid.Columns.GridColumn NumControlgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn EjercicioDetallegridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn PeriodoDetallegridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn MontoDevolvergridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn FechaPresentacionDetgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn MontoPagadogridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn EstatusDetgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn FechaDeclaracionDetgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn FechaPagogridColumn;
        private DevExpress.XtraBars.BarButtonItem ConnectionBarButtonItem;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ConfigRibbonPageGroup;
        private DevExpress.XtraGrid.Columns.GridColumn IdEmpresagridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn NombreEmpresagridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn IdProyectogridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn IdProyectoTramitegridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn AcusegridColumn;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn1;
        private DevExpress.XtraEditors.CheckEdit IsComplementariasCheckEdit;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3;
        private DevExpress.XtraGrid.Columns.GridColumn NoOperacionDeclaraciongridColumn;
        private DevExpress.XtraEditors.SearchLookUpEdit ProjectsSearchLookUpEdit;
        private DevExpress.XtraGrid.Views.Grid.GridView searchLookUpEdit1View;
        private DevExpress.XtraLayout.LayoutControlItem ProjectsLayoutControlItem;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem2;
        private DevExpress.XtraGrid.Columns.GridColumn NamegridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn TramiteGridColumn;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit TramiterepositoryItemCheckEdit;
        private DevExpress.XtraGrid.Columns.GridColumn SaldoFavorDeclaraciongridColumn;
    }
}
