// Stand-in for the maker's grid window of dashboards and subsets: rows of a DataTable in a GridControl, columns from the table.
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;

namespace LORVAVEX.MINETRA.WinForms.eBOOK
{
    /// <summary>The window CLS_DashboardReal and CLS_Subset show: a read-only grid of the rows, an optional note under it.</summary>
    internal class BookGridForm : Form
    {
        public BookGridForm(string title, DataTable rows, string note = null)
        {
            Name = "BookGridForm";
            Text = title;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(800, 500);
            var view = new GridView { Name = "GridView" };
            view.OptionsBehavior.Editable = false;
            Controls.Add(new GridControl { Name = "GridControl", Dock = DockStyle.Fill, MainView = view, DataSource = rows });
            if (!string.IsNullOrEmpty(note))
                Controls.Add(new Label { Name = "NoteLabel", Text = note, Dock = DockStyle.Bottom, Height = 24, TextAlign = ContentAlignment.MiddleLeft, Padding = new Padding(6, 0, 6, 0) });
        }

        /// <summary>As a child of the open main (MDI) window when there is one, else modally.</summary>
        public void ShowWindow()
        {
            Form main = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.IsMdiContainer && !f.IsDisposed);
            if (main != null)
            {
                MdiParent = main;
                Show();
            }
            else
                using (this) ShowDialog();
        }
    }
}
