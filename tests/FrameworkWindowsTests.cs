/*
 * Drives the program's main window and the framework windows its menu opens, with each test on its
 * own test database. A test creates the books it needs and stores rows through the business or
 * data classes. It then shows MainMenuForm and either clicks a ribbon button or runs a menu option
 * through CLS_MenuOptions with the main window as parent. Finally it inspects the MDI child or
 * modal editor that appears. A Dialogs timer answers message boxes and fills modal editors while
 * the click runs, and Run fails if any message box text was shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BuzonTributario.Classes;
using BuzonTributarioCore.BusinessLayer;
using BuzonTributarioCore.DataLayer;
using BuzonTributarioCore.EntityObjects;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;
using Xunit;

namespace BuzonTributario.Tests
{
    /// <summary>The framework windows the menu opens (BTF, BTAF, BTAB, BTY) from the program's main window.</summary>
    public class FrameworkWindowsTests : IDisposable
    {
        private readonly TestDatabase db = new TestDatabase();

        public void Dispose() => db.Dispose();

        /// <summary>
        /// Searches the whole control tree; Single fails the test if the name is missing or appears
        /// more than once.
        /// </summary>
        private static Control Find(Form form, string name) => form.Controls.Find(name, true).Single();

        /// <summary>
        /// Each window checked here names its grid GridControl; the cast fails if its main view is
        /// not a GridView.
        /// </summary>
        private static GridView Grid(Form form) => (GridView)((GridControl)Find(form, "GridControl")).MainView;

        /// <summary>Runs a menu option the ribbon has no button for, with the main window as its parent, as the menu does.</summary>
        private static void Run(MainMenuForm main, string option)
        {
            // The Dialogs timer must be running before the option starts, so any message box it
            // shows is recorded and closed instead of blocking.
            using (var dialogs = new Dialogs())
            {
                new CLS_MenuOptions(option) { ParentForm = main }.PerformOption();
                Assert.Empty(dialogs.Texts);
            }
        }

        [Fact]
        public void FielButton_StartsTheOnlyRecordThenShowsAndUpdatesIt()
        {
            new BalBooks(new CLS_FielTemporal_BAL().GetBookStructure("BuzonTributario"));
            var shown = new List<(string, string)>();
            // Records what the editor showed before any change, then sets the RFC and password and
            // saves. A null date leaves FechaVencimiento unchecked.
            void Edit(Form editor, string clave, DateTime? vencimiento)
            {
                shown.Add((Find(editor, "RFC").Text, Find(editor, "ClavePrivada").Text));
                Find(editor, "RFC").Text = "AAA010101AAA";
                Find(editor, "ClavePrivada").Text = clave;
                if (vencimiento.HasValue)
                    ((DateTimePicker)Find(editor, "FechaVencimiento")).Value = vencimiento.Value;
                ((DateTimePicker)Find(editor, "FechaVencimiento")).Checked = vencimiento.HasValue;
                ((Button)Find(editor, "SaveButton")).PerformClick();
            }

            using (var main = new MainMenuForm())
            {
                main.Show();
                // Dialogs calls fill once for the modal editor the click opens and closes it
                // afterwards.
                using (new Dialogs(fill: editor => Edit(editor, "secreta", null)))
                    ((Button)Find(main, "ConfiguracionFIELButtonItem")).PerformClick();
                using (new Dialogs(fill: editor => Edit(editor, "nueva", new DateTime(2030, 12, 31))))
                    ((Button)Find(main, "ConfiguracionFIELButtonItem")).PerformClick();
            }

            // The first editor opened empty; the second showed the values saved by the first
            // click, so both clicks edited the same record.
            Assert.Equal(new[] { ("", ""), ("AAA010101AAA", "secreta") }, shown);
            CLS_FielTemporalInfo fiel = new CLS_FielTemporal_BAL().GetFielInfo();
            // Id 1 with the new password and date shows the second save updated the first record
            // instead of adding another.
            Assert.Equal((1, "AAA010101AAA", "nueva", new DateTime(2030, 12, 31)), (fiel.Id, fiel.RFC, fiel.ClavePrivada, fiel.FechaVencimiento.Date));
            Assert.Equal(2, new CLS_Book().GetBook(CLS_FielTemporal_BAL.BookName).ActualFolio);
        }

        [Fact]
        public void GeneralDashboard_ShowsTheIndicatorsInTheMainWindow()
        {
            new BalBooks(new CLS_Indicador_BAL().GetBookStructure("BuzonTributario"));
            // K_1 is stored before K_0, so the grid order checked below can differ from the
            // insertion order.
            foreach (string clave in new[] { "K_1", "K_0" })
                new CLS_Indicador_DAL().Insert(new CLS_Indicador_Info { Clave = clave, Seccion = "S", Nombre = "Indicador " + clave, Ok = true, UltimaVerificacion = DateTime.Now });

            using (var main = new MainMenuForm())
            {
                main.Show();
                Run(main, "BTAF");
                // The option opens its window as the main window's only MDI child, or Single
                // throws.
                Form window = main.MdiChildren.Single();
                Assert.Equal("Reporte General", window.Text);
                Assert.Equal(2, Grid(window).DataRowCount);
                // Row 0 is K_0 although it was stored second, so the grid does not follow
                // insertion order; row 1 belongs to K_1.
                Assert.Equal(("K_0", "Indicador K_1"), (Grid(window).GetRowCellValue(0, "CLAVE"), Grid(window).GetRowCellValue(1, "INDICADOR")));
            }
        }

        [Fact]
        public void TramitesDashboard_CountsTheDaysFromTheDeclarationToTheRequestAndToItsPayment()
        {
            new BalBooks(new CLS_Declaracion_BAL().GetBookStructure("BuzonTributario"), new CLS_TramiteDevolucionCompensacion_BAL().GetBookStructure("BuzonTributario"));
            // Creates the tramites dashboard that the BTAB option shows.
            new CLS_TramiteDevolucionCompensacion_BAL().GetOrCreateDashboardTramites();
            new CLS_Declaracion_BAL().Save(new CLS_Declaracion_Info { TipoDeclaracion = "Normal", Ejercicio = 2024, Periodo = "Enero", FechaPresentacion = new DateTime(2024, 2, 17), NoOperacion = 1, SaldoFavor = 1000 });
            var tramite = new CLS_TramiteDevolucionCompensacion_Info { NumeroControl = "DC1", Estatus = "Pagada", Ejercicio = 2024, Periodo = "Enero", FechaPresentacion = new DateTime(2024, 3, 28), MontoDevolver = 1000, FechaPago = new DateTime(2024, 5, 7) };
            tramite.Id = new CLS_TramiteDevolucionCompensacion_BAL().Save(tramite);
            // The payment date and amount are written by this separate call after the save.
            new CLS_TramiteDevolucionCompensacion_DAL().UpdateFechaPagoAndMontoPagado(tramite);

            using (var main = new MainMenuForm())
            {
                main.Show();
                Run(main, "BTAB");
                GridView grid = Grid(main.MdiChildren.Single());
                // The declaration is presented 40 days before the request (counting February's 29
                // days), and the request 40 days before its payment, so both cycle columns read
                // 40.
                Assert.Equal((40, 40), (Convert.ToInt32(grid.GetRowCellValue(0, "CICLOPRESENTACION")), Convert.ToInt32(grid.GetRowCellValue(0, "CICLORECUPERACION"))));
            }
        }

        [Fact]
        public void CertificatesSubset_ShowsTheBooksRowsAndNamesItsProcess()
        {
            new BalBooks(new CLS_Certificado_BAL().GetBookStructure("BuzonTributario"));
            // Stores the single certificate row that the subset window must list.
            new CLS_Certificado_BAL().SaveIfNotExist(new CLS_Certificado_Info { RFC = "AAA010101AAA", NumeroSerie = "00001000000500000001", Tipo = "FIEL", Estado = "Activo", FechaInicial = new DateTime(2022, 1, 1), FechaFinal = new DateTime(2026, 1, 1) });

            using (var main = new MainMenuForm())
            {
                main.Show();
                Run(main, "BTY");
                Form window = main.MdiChildren.Single();
                Assert.Equal("Certificados de la empresa", window.Text);
                Assert.Equal(1, Grid(window).DataRowCount);
                // The note label must read exactly Procesos: BTR.
                Assert.Equal("Procesos: BTR", Find(window, "NoteLabel").Text);
            }
        }
    }
}
