// Stand-in for the maker's child ribbon window (LORVAVEX.MINETRA.WinForms.eBookGeneralRibbonForm): ribbon on top, client panel, status bar with form name and program message.
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;

namespace LORVAVEX.MINETRA.WinForms
{
    public class eBookGeneralRibbonForm : RibbonForm
    {
        private readonly IContainer baseComponents = new Container();
        private readonly StatusStrip statusBar = new StatusStrip();
        private readonly ToolStripStatusLabel formNameLabel = new ToolStripStatusLabel();
        private readonly ToolStripStatusLabel messageLabel = new ToolStripStatusLabel { Spring = true, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };

        /// <summary>Re-entrancy guard of the event handlers: false while one runs.</summary>
        protected bool bEnableEvents = true;
        protected RibbonControl RibbonControl;
        protected PanelControl ClientPanel;
        protected ImageCollection GeneralSmallImageCollection;
        protected RepositoryItemProgressBar RepositoryItemProgressBar1;
        protected BarStaticItem FormNameBarStaticItem;

        public eBookGeneralRibbonForm()
        {
            RibbonControl = new RibbonControl { Dock = DockStyle.Top };
            ClientPanel = new PanelControl { Dock = DockStyle.Fill };
            GeneralSmallImageCollection = new ImageCollection(baseComponents);
            RepositoryItemProgressBar1 = new RepositoryItemProgressBar();
            FormNameBarStaticItem = new BarStaticItem { Name = "FormNameBarStaticItem" };
            FormNameBarStaticItem.Changed += (s, e) => formNameLabel.Text = FormNameBarStaticItem.Caption;
            statusBar.Items.AddRange(new ToolStripItem[] { formNameLabel, messageLabel });
            Controls.Add(ClientPanel);
            Controls.Add(statusBar);
            Controls.Add(RibbonControl);
        }

        public string ProgramadorAutor { get; set; } = "";
        public DateTime FechaCreacionFormulario { get; set; }

        /// <summary>Shows a message in the status bar at once, also while the UI thread stays busy.</summary>
        public void SetProgramMessage(string message)
        {
            messageLabel.Text = message ?? "";
            if (statusBar.IsHandleCreated) statusBar.Refresh();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) baseComponents.Dispose();
            base.Dispose(disposing);
        }
    }
}
