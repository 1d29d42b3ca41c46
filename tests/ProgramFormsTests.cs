/*
 * Opens the program's data forms and the fiscal information window on rows each test stores, and
 * checks what the grids show. Arrange builds the books a form needs and inserts its row (two for
 * declarations). It returns the form, the grid's name, whether the search button must be clicked,
 * and a field and value to look for. Forms are opened with Show, not as dialogs, so the test keeps
 * running. Since the rows reach the grid through the UI thread, Grid pumps messages until rows
 * appear or ten seconds pass, and each test fails if Dialogs recorded a message box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BuzonTributarioCore.BusinessLayer;
using BuzonTributarioCore.EntityObjects;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using LORVAVEX.EVRERA.Classes;
using LORVAVEX.EVRERA.DataAccess;
using Xunit;

namespace BuzonTributario.Tests
{
    /// <summary>The program's data forms on rows the test stores, shown without a modal loop.</summary>
    public class ProgramFormsTests : IDisposable
    {
        private readonly TestDatabase db = new TestDatabase();

        public void Dispose() => db.Dispose();

        /// <summary>
        /// Searches the whole control tree; Single fails the test if the name is missing or
        /// repeated.
        /// </summary>
        private static Control Find(Control form, string name) => form.Controls.Find(name, true).Single();

        /// <summary>Pumps the UI thread (the forms load on a worker thread and hand the rows back through it) until the grid has rows.</summary>
        private static GridView Grid(Form form, string name)
        {
            var view = (GridView)((GridControl)Find(form, name)).MainView;
            // Stops once the grid has a row or the deadline passes; a grid still empty at the
            // deadline is returned anyway, and the row-count assertion then fails.
            for (DateTime deadline = DateTime.Now.AddSeconds(10); view.DataRowCount == 0 && DateTime.Now < deadline; )
                Application.DoEvents();
            return view;
        }

        /// <summary>Stores one row for the form; gives the form, its grid, whether it needs a search, and a field and value of the row.</summary>
        private static (Form, string, bool, string, object) Arrange(string form)
        {
            // A name with no case falls through the switch to the ArgumentException.
            switch (form)
            {
                case "ContactsForm":
                    // CLS_USUARIO.Table creates the user table. The user inserted next shares the
                    // stored contact's address, and the grid's User column is expected to show
                    // that user's full name.
                    SqlHelper.ExecuteNonQuery(CLS_USUARIO.Table, LORVAVEX.EVRERA.GLOBAL.CONFIG.PassConnectionString);
                    SqlHelper.ExecuteNonQuery("INSERT INTO dbtabpass VALUES ('ana', 'x', 'Ana López', 'AL', 'ana@empresa.mx')", LORVAVEX.EVRERA.GLOBAL.CONFIG.PassConnectionString);
                    // The contacts form also needs the configuration book.
                    new BalBooks(new CLS_Contacto_BAL().GetBookStructure("BuzonTributario"), new CLS_Configuracion_BAL().GetBookStructure("BuzonTributario"));
                    new CLS_Contacto_BAL().InsertIfNotExists(new CLS_Contacto_Info { TypeContact = CLS_Contacto_Info.ContactMedium.Email, Contact = "ana@empresa.mx" });
                    return (new ContactsForm(), "ContactosGridControl", false, "User", "Ana López");
                case "ComunicadosForm":
                    new BalBooks(new CLS_Comunicado_BAL().GetBookStructure("BuzonTributario"));
                    new CLS_Comunicado_BAL().Save(new CLS_Comunicado_Info { FechaRecuperacion = DateTime.Today, FolioSAT = "C-1", Encabezado = "Aviso" });
                    return (new ComunicadosForm(), "ComunicadosGridControl", true, "FolioSAT", "C-1");
                case "xBTP110010":
                    new BalBooks(new CLS_Notificacion_BAL().GetBookStructure("BuzonTributario"));
                    new CLS_Notificacion_BAL().Save(new CLS_Notificacion_Info { FechaRecuperacion = DateTime.Today, FolioAdministrativo = "N-1", FechaNotificacion = DateTime.Today });
                    return (new xBTP110010(), "NotificacionesGridControl", true, "FolioAdministrativo", "N-1");
                case "DeclaracionesForm":
                    new BalBooks(new CLS_Declaracion_BAL().GetBookStructure("BuzonTributario"), new CLS_DeclaracionObligacion_BAL().GetBookStructure("BuzonTributario"), new CLS_TramiteDevolucionCompensacion_BAL().GetBookStructure("BuzonTributario"));
                    // The two declarations fall in different periods. The Load handler below
                    // selects 2024 and Febrero, so the search should return only the first one
                    // stored.
                    new CLS_Declaracion_BAL().Save(new CLS_Declaracion_Info { Ejercicio = 2024, Periodo = "Febrero", NoOperacion = 9000000002L, FechaPresentacion = new DateTime(2024, 3, 17) });
                    new CLS_Declaracion_BAL().Save(new CLS_Declaracion_Info { Ejercicio = 2024, Periodo = "Enero", NoOperacion = 9000000001L, FechaPresentacion = new DateTime(2024, 2, 17) });
                    var declaraciones = new DeclaracionesForm();
                    // WinForms raises Load on the first Show, before the search click, so the
                    // filters are already set when the search runs.
                    declaraciones.Load += (s, e) => { ((ComboBoxEdit)Find(declaraciones, "EjercicioComboBox")).Text = "2024"; ((ComboBoxEdit)Find(declaraciones, "PeriodoComboBox")).Text = "Febrero"; };
                    // The expected value is boxed as a long, so the cell must also hold a long for
                    // Assert.Equal to match.
                    return (declaraciones, "DeclaracionesGridControl", true, "NoOperacion", 9000000002L);
                case "xBTP130010":
                    new BalBooks(new CLS_TramiteDevolucionCompensacion_BAL().GetBookStructure("BuzonTributario"), new CLS_Declaracion_BAL().GetBookStructure("BuzonTributario"));
                    // Dated today in the current year. This form is not searched, so the row must
                    // appear while it loads.
                    new CLS_TramiteDevolucionCompensacion_BAL().Save(new CLS_TramiteDevolucionCompensacion_Info { NumeroControl = "DC-1", Ejercicio = DateTime.Now.Year, FechaPresentacion = DateTime.Today });
                    return (new xBTP130010(), "TramitesGridControl", false, "NumeroControl", "DC-1");
            }
            throw new ArgumentException(form);
        }

        [Theory]
        [InlineData("ContactsForm")]
        [InlineData("ComunicadosForm")]
        [InlineData("xBTP110010")]
        [InlineData("DeclaracionesForm")]
        [InlineData("xBTP130010")]
        public void DataForm_ShowsTheStoredRowAfterItsLoadOrSearch(string name)
        {
            (Form form, string grid, bool search, string field, object value) = Arrange(name);
            using (var dialogs = new Dialogs())
            using (form)
            {
                form.Show();
                // Only forms flagged by Arrange are searched; the others fill their grid while
                // loading.
                if (search) ((Button)Find(form, "BuscarButton")).PerformClick();
                GridView view = Grid(form, grid);
                // The recorded texts become the failure message, so any unexpected message box is
                // visible in the report.
                Assert.True(dialogs.Texts.Count == 0, string.Join("\n", dialogs.Texts));
                Assert.Equal(1, view.DataRowCount);
                // Compared as objects, so the cell's type must match the expected value's type as
                // well as its value.
                Assert.Equal(value, view.GetRowCellValue(0, field));
            }
        }

        [Fact]
        public void InformacionFiscalRibbonButton_OpensTheFiscalInformationInTheMainWindowWithTheStoredRows()
        {
            // Creates six books; the window is then expected to have six tabs.
            new BalBooks(new CLS_DatosIdentificacion_BAL().GetBookStructure("BuzonTributario"), new CLS_SucursalEstablecimiento_BAL().GetBookStructure("BuzonTributario"),
                new CLS_Regimen_BAL().GetBookStructure("BuzonTributario"), new CLS_ActividadEconomica_BAL().GetBookStructure("BuzonTributario"),
                new CLS_Obligacion_BAL().GetBookStructure("BuzonTributario"), new CLS_InformacionComplementaria_BAL().GetBookStructure("BuzonTributario"));
            // Only régimen and obligación get rows, so those tabs hold one row each while the
            // first tab stays empty.
            new CLS_Regimen_BAL().Save(new CLS_Regimen_Info { Regimen = "Régimen General de Ley Personas Morales", FechaAlta = new DateTime(2015, 1, 1) });
            new CLS_Obligacion_BAL().Save(new CLS_Obligacion_Info { Obligacion = "Declaración anual de ISR", FechaAlta = new DateTime(2015, 1, 1) });

            using (var dialogs = new Dialogs())
            using (var main = new MainMenuForm())
            {
                main.Show();
                ((Button)Find(main, "InfoFiscalbarButtonItem")).PerformClick();
                // The ribbon button opens its window as the main window's only MDI child.
                Form window = main.MdiChildren.Single();
                Assert.IsType<xBTR110010>(window);
                Assert.Empty(dialogs.Texts);
                var tabs = (TabControl)Find(window, "InformacionFiscalTabControl");
                // Each tab page's first control must be a grid, or the cast fails.
                GridView Tab(int i) => (GridView)((GridControl)tabs.TabPages[i].Controls[0]).MainView;
                Assert.Equal(6, tabs.TabPages.Count);
                // Counting from 0, tab 2 holds régimen and tab 4 obligación.
                Assert.Equal("Régimen General de Ley Personas Morales", Tab(2).GetRowCellValue(0, "Regimen"));
                Assert.Equal("Declaración anual de ISR", Tab(4).GetRowCellValue(0, "Obligacion"));
                Assert.Equal((0, 1, 1), (Tab(0).DataRowCount, Tab(2).DataRowCount, Tab(4).DataRowCount));
            }
        }

        [Fact]
        public void ObservacionesButton_SavesTheEditedNoteOfTheFocusedDeclaration()
        {
            (Form form, string grid, _, _, _) = Arrange("DeclaracionesForm");
            var shown = new List<string>();
            // Records the note the editor opened with, replaces it and saves. Dialogs calls this
            // once for the modal editor, then closes it.
            void Edit(Form editor)
            {
                shown.Add(Find(editor, "NotaTextBox").Text);
                Find(editor, "NotaTextBox").Text = "Pagada el 17/03";
                ((Button)Find(editor, "GuardarButton")).PerformClick();
            }

            using (var dialogs = new Dialogs(fill: Edit))
            using (form)
            {
                form.Show();
                ((Button)Find(form, "BuscarButton")).PerformClick();
                // Waits for the search result, so a declaration row has focus before the button is
                // clicked.
                Grid(form, grid);
                ((Button)Find(form, "ObservacionesBarButtonItem")).PerformClick();
                Assert.Empty(dialogs.Texts);
            }
            // The editor opened exactly once, with an empty note.
            Assert.Equal(new[] { "" }, shown);
            // Only the focused February declaration gets the note, and the other stays empty; null
            // counts as empty. The rows are sorted by operation number because the read order is
            // not part of the check.
            Assert.Equal(new[] { (9000000001L, ""), (9000000002L, "Pagada el 17/03") },
                new CLS_Declaracion_BAL().GetEntityObjects().Select(d => (d.NoOperacion, d.Observaciones ?? "")).OrderBy(d => d.Item1));
        }
    }
}
