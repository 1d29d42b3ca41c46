namespace BuzonTributario
{
    partial class ContactsForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ContactsForm));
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
            this.GeneralPage = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.ProcesosPageGroup = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.SyncContactsButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.ValidateContactButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            this.ContactosGridControl = new DevExpress.XtraGrid.GridControl();
            this.ContactosGridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.UserColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.EmailColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.PhoneColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.UpdateDateEmailColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.UpdateDatePhoneColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.ValidColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.UserValidateColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.ValidationDateColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.Root = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            ((System.ComponentModel.ISupportInitialize)(this.RibbonControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ClientPanel)).BeginInit();
            this.ClientPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.GeneralSmallImageCollection)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.RepositoryItemProgressBar1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ContactosGridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ContactosGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Root)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            this.SuspendLayout();
            // 
            // RibbonControl
            // 
            this.RibbonControl.ApplicationButtonImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("RibbonControl.ApplicationButtonImageOptions.Image")));
            this.RibbonControl.ExpandCollapseItem.Id = 0;
            this.RibbonControl.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.SyncContactsButtonItem,
            this.ValidateContactButtonItem});
            this.RibbonControl.MaxItemId = 11;
            this.RibbonControl.Pages.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPage[] {
            this.GeneralPage});
            this.RibbonControl.SearchEditItem.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Left;
            this.RibbonControl.SearchEditItem.EditWidth = 150;
            this.RibbonControl.SearchEditItem.Id = -5000;
            this.RibbonControl.SearchEditItem.ImageOptions.AllowGlyphSkinning = DevExpress.Utils.DefaultBoolean.True;
            this.RibbonControl.Size = new System.Drawing.Size(798, 141);
            this.RibbonControl.Toolbar.ShowCustomizeItem = false;
            // 
            // ClientPanel
            // 
            this.ClientPanel.Controls.Add(this.layoutControl1);
            this.ClientPanel.Location = new System.Drawing.Point(0, 141);
            this.ClientPanel.Size = new System.Drawing.Size(798, 434);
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
            // GeneralPage
            // 
            this.GeneralPage.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.ProcesosPageGroup});
            this.GeneralPage.Name = "GeneralPage";
            this.GeneralPage.Text = "General";
            // 
            // ProcesosPageGroup
            // 
            this.ProcesosPageGroup.ItemLinks.Add(this.SyncContactsButtonItem);
            this.ProcesosPageGroup.ItemLinks.Add(this.ValidateContactButtonItem);
            this.ProcesosPageGroup.Name = "ProcesosPageGroup";
            this.ProcesosPageGroup.Text = "Procesos";
            // 
            // SyncContactsButtonItem
            // 
            this.SyncContactsButtonItem.Caption = "Sincronizar Contactos";
            this.SyncContactsButtonItem.Id = 9;
            this.SyncContactsButtonItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("SyncContactsButtonItem.ImageOptions.Image")));
            this.SyncContactsButtonItem.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("SyncContactsButtonItem.ImageOptions.LargeImage")));
            this.SyncContactsButtonItem.Name = "SyncContactsButtonItem";
            toolTipTitleItem1.Text = "Sincronizar Contactos";
            toolTipItem1.Text = "Permite sincronizar los contactos de su empresa a través del Buzón Tributario del SAT";
            toolTipTitleItem2.Text = "Northwind Soft";
            superToolTip1.Items.Add(toolTipTitleItem1);
            superToolTip1.Items.Add(toolTipItem1);
            superToolTip1.Items.Add(toolTipSeparatorItem1);
            superToolTip1.Items.Add(toolTipTitleItem2);
            this.SyncContactsButtonItem.SuperTip = superToolTip1;
            this.SyncContactsButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.SyncContactsButtonItem_ItemClick);
            // 
            // ValidateContactButtonItem
            // 
            this.ValidateContactButtonItem.Caption = "Validar Contacto";
            this.ValidateContactButtonItem.Id = 10;
            this.ValidateContactButtonItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("ValidateContactButtonItem.ImageOptions.Image")));
            this.ValidateContactButtonItem.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("ValidateContactButtonItem.ImageOptions.LargeImage")));
            this.ValidateContactButtonItem.Name = "ValidateContactButtonItem";
            toolTipTitleItem3.Text = "Validar Contacto";
            toolTipItem2.Text = "Le permite validar el contacto seleccionado.";
            toolTipTitleItem4.Text = "Northwind Soft";
            superToolTip2.Items.Add(toolTipTitleItem3);
            superToolTip2.Items.Add(toolTipItem2);
            superToolTip2.Items.Add(toolTipSeparatorItem2);
            superToolTip2.Items.Add(toolTipTitleItem4);
            this.ValidateContactButtonItem.SuperTip = superToolTip2;
            this.ValidateContactButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ValidateContactButtonItem_ItemClick);
            // 
            // layoutControl1
            // 
            this.layoutControl1.Controls.Add(this.ContactosGridControl);
            this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl1.Location = new System.Drawing.Point(0, 0);
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.Root = this.Root;
            this.layoutControl1.Size = new System.Drawing.Size(798, 434);
            this.layoutControl1.TabIndex = 0;
            this.layoutControl1.Text = "layoutControl1";
            // 
            // ContactosGridControl
            // 
            this.ContactosGridControl.Location = new System.Drawing.Point(12, 12);
            this.ContactosGridControl.MainView = this.ContactosGridView;
            this.ContactosGridControl.MenuManager = this.RibbonControl;
            this.ContactosGridControl.Name = "ContactosGridControl";
            this.ContactosGridControl.Size = new System.Drawing.Size(774, 410);
            this.ContactosGridControl.TabIndex = 4;
            this.ContactosGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.ContactosGridView});
            // 
            // ContactosGridView
            // 
            this.ContactosGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.UserColumn,
            this.EmailColumn,
            this.PhoneColumn,
            this.UpdateDateEmailColumn,
            this.UpdateDatePhoneColumn,
            this.ValidColumn,
            this.UserValidateColumn,
            this.ValidationDateColumn});
            this.ContactosGridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFullFocus;
            this.ContactosGridView.GridControl = this.ContactosGridControl;
            this.ContactosGridView.Name = "ContactosGridView";
            this.ContactosGridView.OptionsBehavior.Editable = false;
            this.ContactosGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.ContactosGridView.RowStyle += new DevExpress.XtraGrid.Views.Grid.RowStyleEventHandler(this.ContactosGridView_RowStyle);
            this.ContactosGridView.CustomColumnDisplayText += new DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventHandler(this.ContactosGridView_CustomColumnDisplayText);
            // 
            // UserColumn
            // 
            this.UserColumn.Caption = "Usuario";
            this.UserColumn.FieldName = "User";
            this.UserColumn.Name = "UserColumn";
            this.UserColumn.Visible = true;
            this.UserColumn.VisibleIndex = 0;
            // 
            // EmailColumn
            // 
            this.EmailColumn.Caption = "Email";
            this.EmailColumn.FieldName = "Email";
            this.EmailColumn.Name = "EmailColumn";
            this.EmailColumn.Visible = true;
            this.EmailColumn.VisibleIndex = 1;
            // 
            // PhoneColumn
            // 
            this.PhoneColumn.Caption = "Teléfono";
            this.PhoneColumn.FieldName = "Phone";
            this.PhoneColumn.Name = "PhoneColumn";
            this.PhoneColumn.Visible = true;
            this.PhoneColumn.VisibleIndex = 2;
            // 
            // UpdateDateEmailColumn
            // 
            this.UpdateDateEmailColumn.Caption = "Fecha actualización email";
            this.UpdateDateEmailColumn.DisplayFormat.FormatString = "dd/MM/yyyy HH:mm:ss";
            this.UpdateDateEmailColumn.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.UpdateDateEmailColumn.FieldName = "UpdateDateEmail";
            this.UpdateDateEmailColumn.Name = "UpdateDateEmailColumn";
            this.UpdateDateEmailColumn.Visible = true;
            this.UpdateDateEmailColumn.VisibleIndex = 3;
            // 
            // UpdateDatePhoneColumn
            // 
            this.UpdateDatePhoneColumn.Caption = "Fecha actualización teléfono";
            this.UpdateDatePhoneColumn.DisplayFormat.FormatString = "dd/MM/yyyy HH:mm:ss";
            this.UpdateDatePhoneColumn.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.UpdateDatePhoneColumn.FieldName = "UpdateDatePhone";
            this.UpdateDatePhoneColumn.Name = "UpdateDatePhoneColumn";
            this.UpdateDatePhoneColumn.Visible = true;
            this.UpdateDatePhoneColumn.VisibleIndex = 4;
            // 
            // ValidColumn
            // 
            this.ValidColumn.Caption = "Validado";
            this.ValidColumn.FieldName = "Valid";
            this.ValidColumn.Name = "ValidColumn";
            this.ValidColumn.Visible = true;
            this.ValidColumn.VisibleIndex = 5;
            // 
            // UserValidateColumn
            // 
            this.UserValidateColumn.Caption = "Usuario valida";
            this.UserValidateColumn.FieldName = "UserValidate";
            this.UserValidateColumn.Name = "UserValidateColumn";
            this.UserValidateColumn.Visible = true;
            this.UserValidateColumn.VisibleIndex = 6;
            // 
            // ValidationDateColumn
            // 
            this.ValidationDateColumn.Caption = "Fecha validación";
            this.ValidationDateColumn.DisplayFormat.FormatString = "dd/MM/yyyy HH:mm:ss";
            this.ValidationDateColumn.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.ValidationDateColumn.FieldName = "ValidationDate";
            this.ValidationDateColumn.Name = "ValidationDateColumn";
            this.ValidationDateColumn.Visible = true;
            this.ValidationDateColumn.VisibleIndex = 7;
            // 
            // Root
            // 
            this.Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.Root.GroupBordersVisible = false;
            this.Root.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem1});
            this.Root.Name = "Root";
            this.Root.Size = new System.Drawing.Size(798, 434);
            this.Root.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.ContactosGridControl;
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(778, 414);
            this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem1.TextVisible = false;
            // 
            // ContactsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(798, 599);
            this.IconOptions.Icon = ((System.Drawing.Icon)(resources.GetObject("ContactsForm.IconOptions.Icon")));
            this.KeyPreview = true;
            this.Name = "ContactsForm";
            this.ProgramadorAutor = "Carlos Ramirez";
            this.Text = "Contactos";
            this.Load += new System.EventHandler(this.ContactsForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.RibbonControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ClientPanel)).EndInit();
            this.ClientPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.GeneralSmallImageCollection)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.RepositoryItemProgressBar1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ContactosGridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ContactosGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Root)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private DevExpress.XtraBars.Ribbon.RibbonPage GeneralPage;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ProcesosPageGroup;
        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraGrid.GridControl ContactosGridControl;
        private DevExpress.XtraGrid.Views.Grid.GridView ContactosGridView;
        private DevExpress.XtraLayout.LayoutControlGroup Root;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraBars.BarButtonItem SyncContactsButtonItem;
        private DevExpress.XtraGrid.Columns.GridColumn UserColumn;
        private DevExpress.XtraGrid.Columns.GridColumn EmailColumn;
        private DevExpress.XtraGrid.Columns.GridColumn PhoneColumn;
        private DevExpress.XtraGrid.Columns.GridColumn UpdateDateEmailColumn;
        private DevExpress.XtraGrid.Columns.GridColumn UpdateDatePhoneColumn;
        private DevExpress.XtraGrid.Columns.GridColumn UserValidateColumn;
        private DevExpress.XtraGrid.Columns.GridColumn ValidationDateColumn;
        private DevExpress.XtraGrid.Columns.GridColumn ValidColumn;
        private DevExpress.XtraBars.BarButtonItem ValidateContactButtonItem;
    }
}
