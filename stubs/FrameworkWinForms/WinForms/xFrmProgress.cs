// Stand-in for the maker's progress window (xFrmProgress): shows a progress table live while a structure check runs.
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace LORVAVEX.MINETRA.WinForms
{
    public class xFrmProgress : Form
    {
        private readonly DataTable progressTable;
        private readonly DataGridView grid = new DataGridView
        {
            Dock = DockStyle.Fill,
            ReadOnly = true,
            AllowUserToAddRows = false,
            AllowUserToDeleteRows = false,
            RowHeadersVisible = false,
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
            BackgroundColor = SystemColors.Window
        };

        public xFrmProgress(DataTable progressTable)
        {
            this.progressTable = progressTable;
            Text = "Progreso";
            Name = "xFrmProgress";
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(640, 400);
            Controls.Add(grid);
            grid.DataSource = progressTable;
            if (progressTable != null) progressTable.RowChanged += ProgressTable_RowChanged;
        }

        /// <summary>
        /// The check may run on the UI thread itself, so each change is shown at once: the window's
        /// pending messages are run here (under X11 a window is painted only from its message queue).
        /// </summary>
        private void ProgressTable_RowChanged(object sender, DataRowChangeEventArgs e)
        {
            if (IsDisposed || !IsHandleCreated) return;
            if (InvokeRequired) { BeginInvoke((MethodInvoker)(() => ProgressTable_RowChanged(sender, e))); return; }
            if (grid.Rows.Count > 0 && grid.DisplayedRowCount(false) > 0) grid.FirstDisplayedScrollingRowIndex = grid.Rows.Count - 1;
            Refresh();
            Application.DoEvents();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && progressTable != null) progressTable.RowChanged -= ProgressTable_RowChanged;
            base.Dispose(disposing);
        }
    }
}
