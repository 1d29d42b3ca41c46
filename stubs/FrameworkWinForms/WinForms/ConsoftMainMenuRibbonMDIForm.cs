// Stand-in for the maker's main window (LORVAVEX.MINETRA.WinForms.ConsoftMainMenuRibbonMDIForm): MDI container with the ribbon, image lists, application menu and side tool bar.
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraBars.Ribbon;

namespace LORVAVEX.MINETRA.WinForms
{
    public class ConsoftMainMenuRibbonMDIForm : RibbonForm
    {
        private readonly IContainer baseComponents = new Container();

        /// <summary>Re-entrancy guard of the event handlers: false while one runs.</summary>
        protected bool bEnableEvents = true;
        protected RibbonControl RibbonControl;
        protected ImageCollection LargeImage;
        protected ImageCollection SmallImageStatus;
        protected ApplicationMenu MainApplicationMenu;
        protected DefaultLookAndFeel MainDefaultLookAndFeel;
        protected Panel XtraConsoftToolBar1;

        public ConsoftMainMenuRibbonMDIForm()
        {
            IsMdiContainer = true;
            RibbonControl = new RibbonControl { Dock = DockStyle.Top };
            LargeImage = new ImageCollection(baseComponents);
            SmallImageStatus = new ImageCollection(baseComponents);
            MainApplicationMenu = new ApplicationMenu(baseComponents);
            MainDefaultLookAndFeel = new DefaultLookAndFeel(baseComponents);
            XtraConsoftToolBar1 = new Panel { Dock = DockStyle.Right, Width = 105 };
            Controls.Add(XtraConsoftToolBar1);
            Controls.Add(RibbonControl);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) baseComponents.Dispose();
            base.Dispose(disposing);
        }
    }
}
