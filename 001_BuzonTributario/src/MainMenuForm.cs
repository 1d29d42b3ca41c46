/*
 * Main MDI ribbon window that turns each ribbon button click into a menu option identified by a
 * short code string. Every click handler calls ExecuteOption. ExecuteOption blocks re-entry
 * through the inherited bEnableEvents flag and shows a wait cursor. It then builds a
 * BuzonTributario.Classes.CLS_MenuOptions for the code, attaches this form and a parameter list,
 * and runs it. Errors are shown in a message box instead of leaving the event handler.
 * InitializeComponent builds the two ribbon pages, their groups and buttons, and wires the click
 * events.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using LORVAVEX.MINETRA.WinForms;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.Utils;

namespace BuzonTributario
{
    /// <summary>
    /// RibbonControl, LargeImage, SmallImageStatus, XtraConsoftToolBar1 and bEnableEvents come from
    /// ConsoftMainMenuRibbonMDIForm; this class sets their properties and adds its own buttons.
    /// </summary>
    public class MainMenuForm : ConsoftMainMenuRibbonMDIForm
    {
        private System.ComponentModel.IContainer components;
        private BarButtonItem CHKbarButtonItem;
        private RibbonPage ribbonPage1;
        private RibbonPageGroup GeneralPageGroup;
        private BarButtonItem EmpresasButtonItem;
        private BarButtonItem ConfiguracionFIELButtonItem;
        private RibbonPageGroup ConfiguracionPageGroup;
        private BarButtonItem SincronizarContactosButton;
        private BarButtonItem SincronizarComunicadosButtonItem;
        private BarButtonItem SincronizarNotificacionesButtonItem;
        private BarButtonItem ComunicadosButtonItem;
        private BarButtonItem NotificacionesButtonItem;
        private BarButtonItem ContatosButtonItem;
        private RibbonPageGroup OperacionPageGroup;
        private BarButtonItem configuracionGeneralBarButtonItem;
        private BarButtonItem DeclaracionesbarButtonItem;
        private BarButtonItem TramitesbarButtonItem;
        private BarButtonItem SincronizarTramitesButton;
        private BarButtonItem InfoFiscalbarButtonItem;
        private BarButtonItem SyncCertificadobarButtonItem;
        private RibbonPage ribbonPage2;
        private RibbonPageGroup ribbonPageGroup1;
        private BarButtonItem SyncInfoFiscalbarButtonItem;
        private BarButtonItem DeclarationAnualbarButtonItem;

        public MainMenuForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Overload for options without arguments: it forwards a new empty list, so CLS_MenuOptions
        /// always gets a non-null ParameterList.
        /// </summary>
        private void ExecuteOption(string option, string invokeMethodName)
        {
            this.ExecuteOption(option, new List<string>(), invokeMethodName);
        }
        /// <summary>
        /// invokeMethodName is used only to label the error text; it does not affect which option
        /// runs.
        /// </summary>
        private void ExecuteOption(string option, List<string> parameters, string invokeMethodName)
        {
            // The flag stays false while an option runs, so a click handled before the finally
            // block is dropped, not queued.
            if (this.bEnableEvents)
            {
                this.bEnableEvents = false;
                this.Cursor = Cursors.WaitCursor;
                try
                {
                    // The option code picks the action; here each button has its own code, so
                    // changing a string changes what that button does.
                    BuzonTributario.Classes.CLS_MenuOptions menu = new BuzonTributario.Classes.CLS_MenuOptions(option);
                    // ParentForm and ParameterList are assigned before PerformOption is called, so
                    // both are set when it runs.
                    menu.ParentForm = this;
                    menu.ParameterList = parameters;
                    menu.PerformOption();
                }
                catch (Exception ex)
                {
                    // For example, if the contacts sync throws "timeout", the box reads
                    // "SincronizarContactosButton_ItemClick: timeout".
                    MessageBox.Show(invokeMethodName + ": " + ex.Message,
                                    "Información",
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Information);
                }
                finally
                {
                    // Runs whether PerformOption returns or throws, so a failed option does not
                    // leave all buttons ignored or the wait cursor showing.
                    this.bEnableEvents = true;
                    this.Cursor = Cursors.Default;
                }
            }
        }
        private void CHKbarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            this.ExecuteOption("CHK", "CHKbarButtonItem_ItemClick");
        }

        private void ContatosButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            this.ExecuteOption("BTB", "ContatosButtonItem_ItemClick");
        }

        private void ComunicadosButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            this.ExecuteOption("BTD", "ComunicadosButtonItem_ItemClick");
        }

        private void NotificacionesButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            this.ExecuteOption("BTG", "NotificacionesButtonItem_ItemClick");
        }

        private void ConfiguracionFIELButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            this.ExecuteOption("BTF", "ConfiguracionFIELButtonItem_ItemClick");
        }

        /// <summary>
        /// Sync options pass one parameter, "0", while the viewing options use the overload with no
        /// parameters.
        /// </summary>
        private void SincronizarContactosButton_ItemClick(object sender, ItemClickEventArgs e)
        {
            this.ExecuteOption("BTA", new List<string>() { "0" }, "SincronizarContactosButton_ItemClick");
        }

        private void SincronizarComunicadosButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            this.ExecuteOption("BTC", new List<string>() { "0" }, "SincronizarComunicadosButtonItem_ItemClick");
        }

        private void SincronizarNotificacionesButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            this.ExecuteOption("BTE", new List<string>() { "0" }, "SincronizarNotificacionesButtonItem_ItemClick");
        }

        private void ConfiguracionGeneralBarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            this.ExecuteOption("BTI", "ConfiguracionGeneralBarButtonItem_ItemClick");
        }

        private void DeclaracionesbarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            this.ExecuteOption("BTL", "DeclaracionesbarButtonItem_ItemClick");
        }

        private void TramitesbarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            this.ExecuteOption("BTO", "TramitesbarButtonItem_ItemClick");
        }

        private void SincronizarTramitesButton_ItemClick(object sender, ItemClickEventArgs e)
        {
            this.ExecuteOption("BTP", new List<string>() { "0" }, "SincronizarTramitesButton_ItemClick");
        }

        private void InfoFiscalbarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            this.ExecuteOption("BTX", "InfoFiscalbarButtonItem_ItemClick");
        }

        private void SyncCertificadobarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            this.ExecuteOption("BTR", new List<string>() { "0" }, "SyncCertificadobarButtonItem_ItemClick");
        }

        private void SyncInfoFiscalbarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            this.ExecuteOption("BTW", new List<string>() { "0" }, "SyncInfoFiscalbarButtonItem_ItemClick");
        }

        private void DeclarationAnualbarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            // BTAH is the only four-character code; codes are passed as plain strings, so their
            // length is never checked here.
            this.ExecuteOption("BTAH", new List<string>() { "0" }, "DeclarationAnualbarButtonItem_ItemClick");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Runs after the local components so the base form can release its own ribbon, images
            // and toolbar.
            base.Dispose(disposing);
        }

        /// <summary>
        /// BeginInit on the ribbon and image collections, and SuspendLayout, hold off processing
        /// while the properties are set; EndInit and ResumeLayout at the end apply them together.
        /// The General page holds the Configuración, Operación and Procesos groups, and the
        /// Sincronización page holds the certificate and fiscal-info sync buttons. MaxItemId is 66,
        /// one above the highest item Id (65), so a new button needs an unused Id and a higher
        /// MaxItemId.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainMenuForm));
            SuperToolTip superToolTip1 = new SuperToolTip();
            ToolTipTitleItem toolTipTitleItem1 = new ToolTipTitleItem();
            ToolTipItem toolTipItem1 = new ToolTipItem();
            ToolTipSeparatorItem toolTipSeparatorItem1 = new ToolTipSeparatorItem();
            ToolTipTitleItem toolTipTitleItem2 = new ToolTipTitleItem();
            SuperToolTip superToolTip2 = new SuperToolTip();
            ToolTipTitleItem toolTipTitleItem3 = new ToolTipTitleItem();
            ToolTipItem toolTipItem2 = new ToolTipItem();
            ToolTipSeparatorItem toolTipSeparatorItem2 = new ToolTipSeparatorItem();
            ToolTipTitleItem toolTipTitleItem4 = new ToolTipTitleItem();
            SuperToolTip superToolTip3 = new SuperToolTip();
            ToolTipTitleItem toolTipTitleItem5 = new ToolTipTitleItem();
            ToolTipItem toolTipItem3 = new ToolTipItem();
            ToolTipSeparatorItem toolTipSeparatorItem3 = new ToolTipSeparatorItem();
            ToolTipTitleItem toolTipTitleItem6 = new ToolTipTitleItem();
            SuperToolTip superToolTip4 = new SuperToolTip();
            ToolTipTitleItem toolTipTitleItem7 = new ToolTipTitleItem();
            ToolTipItem toolTipItem4 = new ToolTipItem();
            ToolTipSeparatorItem toolTipSeparatorItem4 = new ToolTipSeparatorItem();
            ToolTipTitleItem toolTipTitleItem8 = new ToolTipTitleItem();
            SuperToolTip superToolTip5 = new SuperToolTip();
            ToolTipTitleItem toolTipTitleItem9 = new ToolTipTitleItem();
            ToolTipItem toolTipItem5 = new ToolTipItem();
            ToolTipSeparatorItem toolTipSeparatorItem5 = new ToolTipSeparatorItem();
            ToolTipTitleItem toolTipTitleItem10 = new ToolTipTitleItem();
            SuperToolTip superToolTip6 = new SuperToolTip();
            ToolTipTitleItem toolTipTitleItem11 = new ToolTipTitleItem();
            ToolTipItem toolTipItem6 = new ToolTipItem();
            ToolTipSeparatorItem toolTipSeparatorItem6 = new ToolTipSeparatorItem();
            ToolTipTitleItem toolTipTitleItem12 = new ToolTipTitleItem();
            this.ribbonPage1 = new RibbonPage();
            this.ConfiguracionPageGroup = new RibbonPageGroup();
            this.ConfiguracionFIELButtonItem = new BarButtonItem();
            this.configuracionGeneralBarButtonItem = new BarButtonItem();
            this.OperacionPageGroup = new RibbonPageGroup();
            this.ContatosButtonItem = new BarButtonItem();
            this.ComunicadosButtonItem = new BarButtonItem();
            this.NotificacionesButtonItem = new BarButtonItem();
            this.DeclaracionesbarButtonItem = new BarButtonItem();
            this.TramitesbarButtonItem = new BarButtonItem();
            this.InfoFiscalbarButtonItem = new BarButtonItem();
            this.GeneralPageGroup = new RibbonPageGroup();
            this.CHKbarButtonItem = new BarButtonItem();
            this.SincronizarContactosButton = new BarButtonItem();
            this.SincronizarComunicadosButtonItem = new BarButtonItem();
            this.SincronizarNotificacionesButtonItem = new BarButtonItem();
            this.SincronizarTramitesButton = new BarButtonItem();
            this.EmpresasButtonItem = new BarButtonItem();
            this.ribbonPage2 = new RibbonPage();
            this.ribbonPageGroup1 = new RibbonPageGroup();
            this.SyncCertificadobarButtonItem = new BarButtonItem();
            this.SyncInfoFiscalbarButtonItem = new BarButtonItem();
            this.DeclarationAnualbarButtonItem = new BarButtonItem();
            ((System.ComponentModel.ISupportInitialize)(this.RibbonControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.LargeImage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.SmallImageStatus)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.MainApplicationMenu)).BeginInit();
            this.SuspendLayout();
            // 
            // RibbonControl
            // 
            this.RibbonControl.ApplicationButtonImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("RibbonControl.ApplicationButtonImageOptions.Image")));
            this.RibbonControl.ExpandCollapseItem.Id = 0;
            this.RibbonControl.Items.AddRange(new BarItem[] {
            this.CHKbarButtonItem,
            this.EmpresasButtonItem,
            this.ConfiguracionFIELButtonItem,
            this.SincronizarContactosButton,
            this.SincronizarComunicadosButtonItem,
            this.SincronizarNotificacionesButtonItem,
            this.ComunicadosButtonItem,
            this.NotificacionesButtonItem,
            this.ContatosButtonItem,
            this.configuracionGeneralBarButtonItem,
            this.DeclaracionesbarButtonItem,
            this.TramitesbarButtonItem,
            this.SincronizarTramitesButton,
            this.InfoFiscalbarButtonItem,
            this.SyncCertificadobarButtonItem,
            this.SyncInfoFiscalbarButtonItem,
            this.DeclarationAnualbarButtonItem});
            this.RibbonControl.Margin = new Padding(4, 4, 4, 4);
            this.RibbonControl.MaxItemId = 66;
            this.RibbonControl.Pages.AddRange(new RibbonPage[] {
            this.ribbonPage1,
            this.ribbonPage2});
            this.RibbonControl.SearchEditItem.Alignment = BarItemLinkAlignment.Right;
            this.RibbonControl.SearchEditItem.EditWidth = 150;
            this.RibbonControl.SearchEditItem.Id = -5000;
            this.RibbonControl.SearchEditItem.ImageOptions.AllowGlyphSkinning = DefaultBoolean.True;
            this.RibbonControl.Size = new System.Drawing.Size(800, 143);
            this.RibbonControl.Toolbar.ShowCustomizeItem = false;
            // 
            // MainDefaultLookAndFeel
            // 
            this.MainDefaultLookAndFeel.LookAndFeel.SkinName = "DevExpress Style";
            // 
            // LargeImage
            // 
            this.LargeImage.ImageStream = ((ImageCollectionStreamer)(resources.GetObject("LargeImage.ImageStream")));
            this.LargeImage.Images.SetKeyName(0, "Documents New_32x32.png");
            this.LargeImage.Images.SetKeyName(1, "Documents Timestamp_32x32.png");
            this.LargeImage.Images.SetKeyName(2, "Documents Check Out_32x32.png");
            this.LargeImage.Images.SetKeyName(3, "Documents Check_32x32.png");
            this.LargeImage.Images.SetKeyName(4, "Documents Delete_32x32.png");
            this.LargeImage.Images.SetKeyName(5, "Perspective Save Configuration_32x32.png");
            this.LargeImage.Images.SetKeyName(6, "Group_32x32.png");
            this.LargeImage.Images.SetKeyName(7, "Shipping 2.png");
            this.LargeImage.Images.SetKeyName(8, "Software.png");
            this.LargeImage.Images.SetKeyName(9, "Bank 2 Add_32x32.png");
            this.LargeImage.Images.SetKeyName(10, "Building_32x32.png");
            this.LargeImage.Images.SetKeyName(11, "Graphic-Design_32x32.png");
            this.LargeImage.Images.SetKeyName(12, "Industrial_32x32.png");
            this.LargeImage.Images.SetKeyName(13, "Industrial-2_32x32.png");
            this.LargeImage.Images.SetKeyName(14, "Mathematics_32x32.png");
            this.LargeImage.Images.SetKeyName(15, "Printing-and-Publishing_32x32.png");
            this.LargeImage.Images.SetKeyName(16, "Security_32x32.png");
            this.LargeImage.Images.SetKeyName(17, "Mail List.png");
            this.LargeImage.Images.SetKeyName(18, "Logout.png");
            this.LargeImage.Images.SetKeyName(19, "Check Book.png");
            this.LargeImage.Images.SetKeyName(20, "confg_32.png");
            // 
            // SmallImageStatus
            // 
            this.SmallImageStatus.ImageStream = ((ImageCollectionStreamer)(resources.GetObject("SmallImageStatus.ImageStream")));
            this.SmallImageStatus.Images.SetKeyName(0, "User 3_12x12.png");
            this.SmallImageStatus.Images.SetKeyName(1, "Software.png");
            this.SmallImageStatus.Images.SetKeyName(2, "Window.png");
            this.SmallImageStatus.Images.SetKeyName(3, "Symbol New.png");
            this.SmallImageStatus.Images.SetKeyName(4, "Symbol Information 2.png");
            this.SmallImageStatus.Images.SetKeyName(5, "Email Edit 2.png");
            this.SmallImageStatus.Images.SetKeyName(6, "Flag.png");
            // 
            // XtraConsoftToolBar1
            // 
            this.XtraConsoftToolBar1.Location = new System.Drawing.Point(695, 143);
            this.XtraConsoftToolBar1.Margin = new Padding(6, 6, 6, 6);
            this.XtraConsoftToolBar1.Size = new System.Drawing.Size(105, 276);
            // 
            // ribbonPage1
            // 
            this.ribbonPage1.Groups.AddRange(new RibbonPageGroup[] {
            this.ConfiguracionPageGroup,
            this.OperacionPageGroup,
            this.GeneralPageGroup});
            this.ribbonPage1.Name = "ribbonPage1";
            this.ribbonPage1.Text = "General";
            // 
            // ConfiguracionPageGroup
            // 
            this.ConfiguracionPageGroup.ItemLinks.Add(this.ConfiguracionFIELButtonItem);
            this.ConfiguracionPageGroup.ItemLinks.Add(this.configuracionGeneralBarButtonItem);
            this.ConfiguracionPageGroup.Name = "ConfiguracionPageGroup";
            this.ConfiguracionPageGroup.Text = "Configuración";
            // 
            // ConfiguracionFIELButtonItem
            // 
            this.ConfiguracionFIELButtonItem.Caption = "Configuración de FIEL";
            this.ConfiguracionFIELButtonItem.Id = 51;
            this.ConfiguracionFIELButtonItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("ConfiguracionFIELButtonItem.ImageOptions.Image")));
            this.ConfiguracionFIELButtonItem.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("ConfiguracionFIELButtonItem.ImageOptions.LargeImage")));
            this.ConfiguracionFIELButtonItem.Name = "ConfiguracionFIELButtonItem";
            this.ConfiguracionFIELButtonItem.ItemClick += new ItemClickEventHandler(this.ConfiguracionFIELButtonItem_ItemClick);
            // 
            // configuracionGeneralBarButtonItem
            // 
            this.configuracionGeneralBarButtonItem.Caption = "Configuración General";
            this.configuracionGeneralBarButtonItem.Id = 58;
            this.configuracionGeneralBarButtonItem.ImageOptions.Image = global::BuzonTributario.Properties.Resources.properties_16x16;
            this.configuracionGeneralBarButtonItem.ImageOptions.LargeImage = global::BuzonTributario.Properties.Resources.properties_32x32;
            this.configuracionGeneralBarButtonItem.Name = "configuracionGeneralBarButtonItem";
            toolTipTitleItem1.Text = "Configuración General";
            toolTipItem1.Text = "Opción de configuración general del buzón tributario.";
            toolTipTitleItem2.Text = "Orbital Systems";
            superToolTip1.Items.Add(toolTipTitleItem1);
            superToolTip1.Items.Add(toolTipItem1);
            superToolTip1.Items.Add(toolTipSeparatorItem1);
            superToolTip1.Items.Add(toolTipTitleItem2);
            this.configuracionGeneralBarButtonItem.SuperTip = superToolTip1;
            this.configuracionGeneralBarButtonItem.ItemClick += new ItemClickEventHandler(this.ConfiguracionGeneralBarButtonItem_ItemClick);
            // 
            // OperacionPageGroup
            // 
            this.OperacionPageGroup.ItemLinks.Add(this.ContatosButtonItem);
            this.OperacionPageGroup.ItemLinks.Add(this.ComunicadosButtonItem);
            this.OperacionPageGroup.ItemLinks.Add(this.NotificacionesButtonItem);
            this.OperacionPageGroup.ItemLinks.Add(this.DeclaracionesbarButtonItem);
            this.OperacionPageGroup.ItemLinks.Add(this.TramitesbarButtonItem);
            this.OperacionPageGroup.ItemLinks.Add(this.InfoFiscalbarButtonItem);
            this.OperacionPageGroup.Name = "OperacionPageGroup";
            this.OperacionPageGroup.Text = "Operación";
            // 
            // ContatosButtonItem
            // 
            this.ContatosButtonItem.Caption = "Contactos";
            this.ContatosButtonItem.Id = 57;
            this.ContatosButtonItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("ContatosButtonItem.ImageOptions.Image")));
            this.ContatosButtonItem.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("ContatosButtonItem.ImageOptions.LargeImage")));
            this.ContatosButtonItem.Name = "ContatosButtonItem";
            this.ContatosButtonItem.ItemClick += new ItemClickEventHandler(this.ContatosButtonItem_ItemClick);
            // 
            // ComunicadosButtonItem
            // 
            this.ComunicadosButtonItem.Caption = "Comunicados";
            this.ComunicadosButtonItem.Id = 55;
            this.ComunicadosButtonItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("ComunicadosButtonItem.ImageOptions.Image")));
            this.ComunicadosButtonItem.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("ComunicadosButtonItem.ImageOptions.LargeImage")));
            this.ComunicadosButtonItem.Name = "ComunicadosButtonItem";
            this.ComunicadosButtonItem.ItemClick += new ItemClickEventHandler(this.ComunicadosButtonItem_ItemClick);
            // 
            // NotificacionesButtonItem
            // 
            this.NotificacionesButtonItem.Caption = "Notificaciones";
            this.NotificacionesButtonItem.Id = 56;
            this.NotificacionesButtonItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("NotificacionesButtonItem.ImageOptions.Image")));
            this.NotificacionesButtonItem.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("NotificacionesButtonItem.ImageOptions.LargeImage")));
            this.NotificacionesButtonItem.Name = "NotificacionesButtonItem";
            this.NotificacionesButtonItem.ItemClick += new ItemClickEventHandler(this.NotificacionesButtonItem_ItemClick);
            // 
            // DeclaracionesbarButtonItem
            // 
            this.DeclaracionesbarButtonItem.Caption = "Declaraciones";
            this.DeclaracionesbarButtonItem.Id = 59;
            this.DeclaracionesbarButtonItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("DeclaracionesbarButtonItem.ImageOptions.Image")));
            this.DeclaracionesbarButtonItem.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("DeclaracionesbarButtonItem.ImageOptions.LargeImage")));
            this.DeclaracionesbarButtonItem.Name = "DeclaracionesbarButtonItem";
            toolTipTitleItem3.Text = "Declaraciones";
            toolTipItem2.Text = "Permite visualizar el historial de declaraciones que se tienen en el sat.";
            toolTipTitleItem4.Text = "Orbital Systems";
            superToolTip2.Items.Add(toolTipTitleItem3);
            superToolTip2.Items.Add(toolTipItem2);
            superToolTip2.Items.Add(toolTipSeparatorItem2);
            superToolTip2.Items.Add(toolTipTitleItem4);
            this.DeclaracionesbarButtonItem.SuperTip = superToolTip2;
            this.DeclaracionesbarButtonItem.ItemClick += new ItemClickEventHandler(this.DeclaracionesbarButtonItem_ItemClick);
            // 
            // TramitesbarButtonItem
            // 
            this.TramitesbarButtonItem.Caption = "Tramites Devolución y C.";
            this.TramitesbarButtonItem.Id = 60;
            this.TramitesbarButtonItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("TramitesbarButtonItem.ImageOptions.Image")));
            this.TramitesbarButtonItem.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("TramitesbarButtonItem.ImageOptions.LargeImage")));
            this.TramitesbarButtonItem.Name = "TramitesbarButtonItem";
            toolTipTitleItem5.Text = "Tramites de Devolución y Compensación";
            toolTipItem3.Text = "Despliega los registros de los tramites de devolución y compensación, en base a lo obtenido del SAT.";
            toolTipTitleItem6.Text = "Orbital Systems";
            superToolTip3.Items.Add(toolTipTitleItem5);
            superToolTip3.Items.Add(toolTipItem3);
            superToolTip3.Items.Add(toolTipSeparatorItem3);
            superToolTip3.Items.Add(toolTipTitleItem6);
            this.TramitesbarButtonItem.SuperTip = superToolTip3;
            this.TramitesbarButtonItem.ItemClick += new ItemClickEventHandler(this.TramitesbarButtonItem_ItemClick);
            // 
            // InfoFiscalbarButtonItem
            // 
            this.InfoFiscalbarButtonItem.Caption = "Información Fiscal";
            this.InfoFiscalbarButtonItem.Id = 62;
            this.InfoFiscalbarButtonItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("InfoFiscalbarButtonItem.ImageOptions.Image")));
            this.InfoFiscalbarButtonItem.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("InfoFiscalbarButtonItem.ImageOptions.LargeImage")));
            this.InfoFiscalbarButtonItem.Name = "InfoFiscalbarButtonItem";
            this.InfoFiscalbarButtonItem.ItemClick += new ItemClickEventHandler(this.InfoFiscalbarButtonItem_ItemClick);
            // 
            // GeneralPageGroup
            // 
            this.GeneralPageGroup.ItemLinks.Add(this.CHKbarButtonItem);
            this.GeneralPageGroup.Name = "GeneralPageGroup";
            this.GeneralPageGroup.Text = "Procesos";
            // 
            // CHKbarButtonItem
            // 
            this.CHKbarButtonItem.Caption = "Verificación de Tablas";
            this.CHKbarButtonItem.Id = 49;
            this.CHKbarButtonItem.ImageOptions.Image = global::BuzonTributario.Properties.Resources.boproductgroup_16x16;
            this.CHKbarButtonItem.ImageOptions.LargeImage = global::BuzonTributario.Properties.Resources.boproductgroup_32x32;
            this.CHKbarButtonItem.Name = "CHKbarButtonItem";
            this.CHKbarButtonItem.ItemClick += new ItemClickEventHandler(this.CHKbarButtonItem_ItemClick);
            // 
            // SincronizarContactosButton
            // 
            this.SincronizarContactosButton.Caption = "Sincronizar contactos";
            this.SincronizarContactosButton.Id = 52;
            this.SincronizarContactosButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("SincronizarContactosButton.ImageOptions.Image")));
            this.SincronizarContactosButton.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("SincronizarContactosButton.ImageOptions.LargeImage")));
            this.SincronizarContactosButton.Name = "SincronizarContactosButton";
            this.SincronizarContactosButton.ItemClick += new ItemClickEventHandler(this.SincronizarContactosButton_ItemClick);
            // 
            // SincronizarComunicadosButtonItem
            // 
            this.SincronizarComunicadosButtonItem.Caption = "Sincronizar comunicados";
            this.SincronizarComunicadosButtonItem.Id = 53;
            this.SincronizarComunicadosButtonItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("SincronizarComunicadosButtonItem.ImageOptions.Image")));
            this.SincronizarComunicadosButtonItem.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("SincronizarComunicadosButtonItem.ImageOptions.LargeImage")));
            this.SincronizarComunicadosButtonItem.Name = "SincronizarComunicadosButtonItem";
            this.SincronizarComunicadosButtonItem.ItemClick += new ItemClickEventHandler(this.SincronizarComunicadosButtonItem_ItemClick);
            // 
            // SincronizarNotificacionesButtonItem
            // 
            this.SincronizarNotificacionesButtonItem.Caption = "Sincronizar notificaciones";
            this.SincronizarNotificacionesButtonItem.Id = 54;
            this.SincronizarNotificacionesButtonItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("SincronizarNotificacionesButtonItem.ImageOptions.Image")));
            this.SincronizarNotificacionesButtonItem.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("SincronizarNotificacionesButtonItem.ImageOptions.LargeImage")));
            this.SincronizarNotificacionesButtonItem.Name = "SincronizarNotificacionesButtonItem";
            this.SincronizarNotificacionesButtonItem.ItemClick += new ItemClickEventHandler(this.SincronizarNotificacionesButtonItem_ItemClick);
            // 
            // SincronizarTramitesButton
            // 
            this.SincronizarTramitesButton.Caption = "Sincronizar trámites de devolución y compensaciones";
            this.SincronizarTramitesButton.Id = 61;
            this.SincronizarTramitesButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("SincronizarTramitesButton.ImageOptions.Image")));
            this.SincronizarTramitesButton.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("SincronizarTramitesButton.ImageOptions.LargeImage")));
            this.SincronizarTramitesButton.Name = "SincronizarTramitesButton";
            this.SincronizarTramitesButton.ItemClick += new ItemClickEventHandler(this.SincronizarTramitesButton_ItemClick);
            // 
            // EmpresasButtonItem
            // 
            this.EmpresasButtonItem.Caption = "Empresas";
            this.EmpresasButtonItem.Id = 50;
            this.EmpresasButtonItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("EmpresasButtonItem.ImageOptions.Image")));
            this.EmpresasButtonItem.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("EmpresasButtonItem.ImageOptions.LargeImage")));
            this.EmpresasButtonItem.Name = "EmpresasButtonItem";
            toolTipTitleItem7.Text = "Empresas";
            toolTipItem4.Text = "Permite ver el listado de las empresas además de ofrecer funciones para su edición.";
            toolTipTitleItem8.Text = "Orbital Systems ";
            superToolTip4.Items.Add(toolTipTitleItem7);
            superToolTip4.Items.Add(toolTipItem4);
            superToolTip4.Items.Add(toolTipSeparatorItem4);
            superToolTip4.Items.Add(toolTipTitleItem8);
            this.EmpresasButtonItem.SuperTip = superToolTip4;
            // 
            // ribbonPage2
            // 
            this.ribbonPage2.Groups.AddRange(new RibbonPageGroup[] {
            this.ribbonPageGroup1});
            this.ribbonPage2.Name = "ribbonPage2";
            this.ribbonPage2.Text = "Sincronización";
            // 
            // ribbonPageGroup1
            // 
            this.ribbonPageGroup1.ItemLinks.Add(this.SyncCertificadobarButtonItem);
            this.ribbonPageGroup1.ItemLinks.Add(this.SyncInfoFiscalbarButtonItem);
            this.ribbonPageGroup1.Name = "ribbonPageGroup1";
            this.ribbonPageGroup1.Text = "Sincronización";
            // 
            // SyncCertificadobarButtonItem
            // 
            this.SyncCertificadobarButtonItem.Caption = "Certificados";
            this.SyncCertificadobarButtonItem.Id = 63;
            this.SyncCertificadobarButtonItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("SyncCertificadobarButtonItem.ImageOptions.Image")));
            this.SyncCertificadobarButtonItem.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("SyncCertificadobarButtonItem.ImageOptions.LargeImage")));
            this.SyncCertificadobarButtonItem.Name = "SyncCertificadobarButtonItem";
            toolTipTitleItem9.Text = "Certificados";
            toolTipItem5.Text = "Sincroniza la información de certificados desde el portal del sat al sistema local.";
            toolTipTitleItem10.Text = "Orbital Systems";
            superToolTip5.Items.Add(toolTipTitleItem9);
            superToolTip5.Items.Add(toolTipItem5);
            superToolTip5.Items.Add(toolTipSeparatorItem5);
            superToolTip5.Items.Add(toolTipTitleItem10);
            this.SyncCertificadobarButtonItem.SuperTip = superToolTip5;
            this.SyncCertificadobarButtonItem.ItemClick += new ItemClickEventHandler(this.SyncCertificadobarButtonItem_ItemClick);
            // 
            // SyncInfoFiscalbarButtonItem
            // 
            this.SyncInfoFiscalbarButtonItem.Caption = "Información Fiscal ";
            this.SyncInfoFiscalbarButtonItem.Id = 64;
            this.SyncInfoFiscalbarButtonItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("SyncInfoFiscalbarButtonItem.ImageOptions.Image")));
            this.SyncInfoFiscalbarButtonItem.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("SyncInfoFiscalbarButtonItem.ImageOptions.LargeImage")));
            this.SyncInfoFiscalbarButtonItem.Name = "SyncInfoFiscalbarButtonItem";
            toolTipTitleItem11.Text = "Información Fiscal";
            toolTipItem6.Text = "Sincroniza los datos de información fiscal de la empresa con el SAT, y los guarda en el sistema local.";
            toolTipTitleItem12.Text = "Orbital Systems";
            superToolTip6.Items.Add(toolTipTitleItem11);
            superToolTip6.Items.Add(toolTipItem6);
            superToolTip6.Items.Add(toolTipSeparatorItem6);
            superToolTip6.Items.Add(toolTipTitleItem12);
            this.SyncInfoFiscalbarButtonItem.SuperTip = superToolTip6;
            this.SyncInfoFiscalbarButtonItem.ItemClick += new ItemClickEventHandler(this.SyncInfoFiscalbarButtonItem_ItemClick);
            // 
            // DeclarationAnualbarButtonItem
            // 
            this.DeclarationAnualbarButtonItem.Caption = "Declaraciones anuales";
            this.DeclarationAnualbarButtonItem.Id = 65;
            this.DeclarationAnualbarButtonItem.Name = "DeclarationAnualbarButtonItem";
            this.DeclarationAnualbarButtonItem.ItemClick += new ItemClickEventHandler(this.DeclarationAnualbarButtonItem_ItemClick);
            // 
            // MainMenuForm
            // 
            this.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("xBTM100010.Appearance.Image")));
            this.Appearance.Options.UseImage = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Cursor = Cursors.Default;
            this.IconOptions.Icon = ((System.Drawing.Icon)(resources.GetObject("xBTM100010.IconOptions.Icon")));
            this.Location = new System.Drawing.Point(0, 0);
            this.Margin = new Padding(4, 4, 4, 4);
            this.Name = "MainMenuForm";
            this.Text = "Buzon Tributario";
            ((System.ComponentModel.ISupportInitialize)(this.RibbonControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.LargeImage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.SmallImageStatus)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.MainApplicationMenu)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
