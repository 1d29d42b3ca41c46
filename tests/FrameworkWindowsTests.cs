using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BuzonTributarioCore.BusinessLayer;
using BuzonTributarioCore.DataLayer;
using BuzonTributarioCore.EntityObjects;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.WinForms.eBOOK;
using LORVAVEX.MINETRA.WinForms.eBook;
using Xunit;

namespace BuzonTributario.Tests
{
    /// <summary>The framework windows the menu opens (BTF, BTAF, BTY), shown without a modal loop: the main window is an open MDI container.</summary>
    public class FrameworkWindowsTests : IDisposable
    {
        private readonly TestDatabase db = new TestDatabase();

        public void Dispose() => db.Dispose();

        private static Control Find(Form form, string name) => form.Controls.Find(name, true).Single();

        private static GridView Grid(Form form) => (GridView)((GridControl)Find(form, "GridControl")).MainView;

        [Fact]
        public void FielEditor_StartsTheOnlyRecordThenShowsAndUpdatesIt()
        {
            new BalBooks(new CLS_FielTemporal_BAL().GetBookStructure("BuzonTributario"));
            CLS_BookInfo book = new CLS_Book().GetBook(CLS_FielTemporal_BAL.BookName);
            using (var form = new xEBC110014 { OnlyOneDocument = true, BookId = book.Id, DocumentNumber = book.ActualFolio - 1 })
            {
                form.Show();
                Find(form, "RFC").Text = "AAA010101AAA";
                Find(form, "ClavePrivada").Text = "secreta";
                ((Button)Find(form, "SaveButton")).PerformClick();
            }
            book = new CLS_Book().GetBook(CLS_FielTemporal_BAL.BookName);
            using (var form = new xEBC110014 { OnlyOneDocument = true, BookId = book.Id, DocumentNumber = book.ActualFolio - 1 })
            {
                form.Show();
                Assert.Equal(("AAA010101AAA", "secreta"), (Find(form, "RFC").Text, Find(form, "ClavePrivada").Text));
                Find(form, "ClavePrivada").Text = "nueva";
                ((DateTimePicker)Find(form, "FechaVencimiento")).Value = new DateTime(2030, 12, 31);
                ((DateTimePicker)Find(form, "FechaVencimiento")).Checked = true;
                ((Button)Find(form, "SaveButton")).PerformClick();
            }

            CLS_FielTemporalInfo fiel = new CLS_FielTemporal_BAL().GetFielInfo();
            Assert.Equal((1, "AAA010101AAA", "nueva", new DateTime(2030, 12, 31)), (fiel.Id, fiel.RFC, fiel.ClavePrivada, fiel.FechaVencimiento.Date));
            Assert.Equal(2, new CLS_Book().GetBook(CLS_FielTemporal_BAL.BookName).ActualFolio);
        }

        [Fact]
        public void Dashboard_ShowsTheRowsOfItsReportInTheMainWindow()
        {
            new BalBooks(new CLS_Indicador_BAL().GetBookStructure("BuzonTributario"));
            foreach (string clave in new[] { "K_1", "K_0" })
                new CLS_Indicador_DAL().Insert(new CLS_Indicador_Info { Clave = clave, Seccion = "S", Nombre = "Indicador " + clave, Ok = true, UltimaVerificacion = DateTime.Now });
            int id = new CLS_Indicador_BAL().GetOrCreateDashboardIndicadores();

            using (var main = new Form { IsMdiContainer = true })
            {
                main.Show();
                new CLS_DashboardReal().PerformDashboard(id, null);
                Form window = main.MdiChildren.Single();
                Assert.Equal("Reporte General", window.Text);
                Assert.Equal(2, Grid(window).DataRowCount);
                Assert.Equal(("K_0", "Indicador K_1"), (Grid(window).GetRowCellValue(0, "CLAVE"), Grid(window).GetRowCellValue(1, "INDICADOR")));
            }
            Assert.Throws<Exception>(() => new CLS_DashboardReal().PerformDashboard(id + 1, null));
        }

        [Fact]
        public void CertificatesSubset_ShowsTheBooksRowsAndNamesItsProcess()
        {
            new BalBooks(new CLS_Certificado_BAL().GetBookStructure("BuzonTributario"));
            new CLS_Certificado_BAL().SaveIfNotExist(new CLS_Certificado_Info { RFC = "AAA010101AAA", NumeroSerie = "00001000000500000001", Tipo = "FIEL", Estado = "Activo", FechaInicial = new DateTime(2022, 1, 1), FechaFinal = new DateTime(2026, 1, 1) });
            int id = new CLS_Certificado_BAL().GetOrCreateDefaultSubset().Id;

            using (var main = new Form { IsMdiContainer = true })
            {
                main.Show();
                new CLS_Subset().PerformSubSet(id, new System.Collections.Hashtable(), true);
                Form window = main.MdiChildren.Single();
                Assert.Equal("Certificados de la empresa", window.Text);
                Assert.Equal(1, Grid(window).DataRowCount);
                Assert.Equal("Procesos: BTR", Find(window, "NoteLabel").Text);
            }
        }
    }
}
