// Stand-in for DevExpress.XtraGrid.GridControl: hosts its main view and, when the level tree has a detail template, that view under it.
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
    public class GridControl : UserControl, ISupportInitialize
    {
        public const int InvalidRowHandle = int.MinValue;
        private object dataSource;
        private BaseView mainView;
        private IBindingList watched;
        private bool refreshPending;
        private int initCount;
        private SplitContainer split;

        public GridControl()
        {
            LevelTree.Nodes.Changed = BuildLayout;
        }

        public object MenuManager { get; set; }
        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
        public ViewRepositoryCollection ViewCollection { get; } = new ViewRepositoryCollection();
        public GridLevelTree LevelTree { get; } = new GridLevelTree();

        public object DataSource
        {
            get => dataSource;
            set
            {
                if (watched != null) watched.ListChanged -= Source_ListChanged;
                dataSource = value;
                watched = ListHelper.GetList(value) as IBindingList;
                if (watched != null) watched.ListChanged += Source_ListChanged;
                (mainView as GridView)?.SetDataSource(value);
            }
        }

        public BaseView MainView
        {
            get => mainView;
            set
            {
                mainView = value;
                if (value != null) value.GridControl = this;
                BuildLayout();
                (value as GridView)?.SetDataSource(dataSource);
            }
        }

        public void RefreshDataSource() => (mainView as GridView)?.RefreshData();

        public void BeginInit() => initCount++;
        public void EndInit()
        {
            if (initCount > 0) initCount--;
            BuildLayout();
        }

        /// <summary>Changes in a bound DataTable/binding list show again once the current message is done.</summary>
        private void Source_ListChanged(object sender, ListChangedEventArgs e)
        {
            if (!IsHandleCreated) { RefreshDataSource(); return; }
            if (refreshPending) return;
            refreshPending = true;
            BeginInvoke((MethodInvoker)(() => { refreshPending = false; RefreshDataSource(); }));
        }

        private void BuildLayout()
        {
            if (initCount > 0 || !(mainView is GridView main)) return;
            GridView detail = LevelTree.Nodes.Select(n => n.LevelTemplate).OfType<GridView>().FirstOrDefault();
            SuspendLayout();
            Controls.Clear();
            split = null;
            if (detail == null)
            {
                main.Host.Dock = DockStyle.Fill;
                Controls.Add(main.Host);
            }
            else
            {
                // A detail view is shown in the lower pane of a split, under the whole main view.
                // DevExpress shows detail views nested inside expanded master rows.
                split = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
                main.Host.Dock = DockStyle.Fill;
                detail.Host.Dock = DockStyle.Fill;
                split.Panel1.Controls.Add(main.Host);
                split.Panel2.Controls.Add(detail.Host);
                Controls.Add(split);
                SetSplitter();
            }
            ResumeLayout();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            SetSplitter();
        }

        private void SetSplitter()
        {
            if (split != null && split.Height > 120) split.SplitterDistance = split.Height * 3 / 5;
        }
    }
}
