/*
 * Runs menu options by code through CLS_MenuOptions, as the program does, and checks the message
 * texts they show and the data they leave. Most tests start with CHK, which asks for confirmation
 * and then builds the books; Run answers Yes to every question so that path completes. Other tests
 * cover BTAE indicator updates, a stored declaration PDF written to the Temp folder, and error
 * texts for unknown options and missing parameters. The last two start the built program under
 * Mono with a user and password, and pass a [ProjectId=2] parameter that switches the global
 * connection strings to another project's databases.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using BuzonTributario.Classes;
using BuzonTributarioCore.BusinessLayer;
using BuzonTributarioCore.DataLayer;
using BuzonTributarioCore.EntityObjects;
using LORVAVEX.EVRERA.DataAccess;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;
using LORVAVEX.EVRERA;
using LORVAVEX.EVRERA.Classes;
using LORVAVEX.MINETRA.CoreFoundation.CHK_NET.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.Chk_Net.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using Xunit;

namespace BuzonTributario.Tests
{
    /// <summary>The menu options as the program runs them (CLS_MenuOptions), on a database the setup option CHK creates.</summary>
    public class MenuOptionsTests : IDisposable
    {
        private readonly TestDatabase db = new TestDatabase();

        public void Dispose() => db.Dispose();

        /// <summary>Runs one option with its parameters, answering Yes to any question, and gives the texts shown.</summary>
        private static List<string> Run(string option, params string[] parameters)
        {
            // Yes lets CHK's confirmation go ahead; Texts keeps each box text in the order the
            // boxes appeared.
            using (var dialogs = new Dialogs(text => DialogResult.Yes))
            {
                new CLS_MenuOptions(option) { ParameterList = parameters.ToList() }.PerformOption();
                return dialogs.Texts;
            }
        }

        [Fact]
        public void Chk_AfterConfirmationCreatesTheDatabase_ThenBtaeUpdatesTheIndicatorsSilently()
        {
            // Exactly two texts: the confirmation question, then the completion message.
            Assert.Equal(new[] { "¿Confirma que desea ejecutar el proceso de Verificación de tablas?", "Proceso terminado correctamente." }, Run("CHK"));
            Assert.NotNull(new CLS_Book().GetBook(CLS_FielTemporal_BAL.BookName));
            Assert.Equal(new[] { "Proceso finalizado correctamente.", "Proceso finalizado correctamente." }, Run("FIX_DECLARATIONS").Concat(Run("FIX_ACUSES")));   // nothing stored yet

            new CLS_Declaracion_BAL().Save(new CLS_Declaracion_Info { Ejercicio = 2024, Periodo = "Enero", NoOperacion = 111, SaldoFavor = 500m, FechaPresentacion = DateTime.Now });
            // With parameter 0 BTAE shows nothing, yet it still writes indicator Declaration_4 for
            // the single declaration with no tramite.
            Assert.Empty(Run("BTAE", "0"));
            Assert.Equal("Existen 1 declaraciones sin un tramite de devolución asociado.", new CLS_Indicador_DAL().GetEntityObjectByClave("Declaration_4").Observacion);

            // Without its parameter BTAE shows one error text, prefixed with the names of the
            // methods it passed through.
            Assert.Equal(new[] { "PerformOption: PerformGeneralReportProcess: No se recuperaron todos los parámetros necesarios." }, Run("BTAE"));
        }

        [Fact]
        public void VerDeclaracion_WritesTheStoredPdfToTemp_OrReportsWhatIsMissing()
        {
            Run("CHK");
            var declaraciones = new CLS_Declaracion_BAL();
            int id = declaraciones.Save(new CLS_Declaracion_Info { Ejercicio = 2024, Periodo = "Enero", NoOperacion = 222, FechaPresentacion = DateTime.Now });
            byte[] pdf = BalBooks.Pdf("Declaracion 222");
            declaraciones.SaveFileDeclaration(id, "declaracion_222.pdf", pdf, "Declaracion");

            Run("VER_DECLARACION", id.ToString());   // the shell may have no PDF viewer to open it with
            // The option writes the file into the test folder's Temp subfolder under its stored
            // name, and the bytes must match those saved.
            Assert.Equal(pdf, File.ReadAllBytes(Path.Combine(db.Folder, "Temp", "declaracion_222.pdf")));

            // No declaration has the id one past the stored one, so the option reports that id.
            Assert.Equal(new[] { $"PerformDeclarationPDF: No existe la declaración con Id {id + 1}." }, Run("VER_DECLARACION", (id + 1).ToString()));
            // Without parameters VER_OPINION stops at its parameter check.
            Assert.Equal(new[] { "PerformOpinionPDF: No se recuperaron los parámetros necesarios." }, Run("VER_OPINION"));
        }

        [Fact]
        public void UnknownOptionAndMissingParameters_TakeTheCodesOwnPaths()
        {
            // The unknown option's code is echoed inside angle brackets.
            Assert.Equal(new[] { "No existe la opción <NADA>." }, Run("NADA"));
            // Each TEST call shows a single text beginning with PerformOption.
            Assert.StartsWith("PerformOption: ", Run("TEST", "Declaraciones").Single());
            Assert.StartsWith("PerformOption: ", Run("TEST", "Inexistente", "2024").Single());
        }

        [Fact]
        public void CommandLine_LogsTheUserInAndRunsTheOptionWithoutTheMainWindow()
        {
            Run("CHK");
            // The password table is created here so the separate process can log admin in from the
            // command line.
            SqlHelper.ExecuteNonQuery("CREATE TABLE dbtabpass (LoginPW NVARCHAR(50), PasswordPW NVARCHAR(100), NombrePW NVARCHAR(200), Iniciales NVARCHAR(10), Email NVARCHAR(200)); INSERT INTO dbtabpass VALUES ('admin', 'secreto', 'Administrador', 'ADM', 'admin@example.com')", LORVAVEX.EVRERA.GLOBAL.CONFIG.PassConnectionString);
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BuzonTributario.exe");

            // The arguments give the data folder, user, password, option and its parameter. The
            // process must finish within 120000 ms, two minutes, and exit with 0.
            using (Process program = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" path={db.Folder} admin secreto BTAE 0") { UseShellExecute = false }))
            {
                Assert.True(program.WaitForExit(120000));
                Assert.Equal(0, program.ExitCode);
            }
            // The indicator the separate process wrote is read back from the same database files.
            Assert.NotNull(new CLS_Indicador_DAL().GetEntityObjectByClave("Declaration_4"));
        }

        [Fact]
        public void ProjectIdParameter_RunsTheOptionOnThatProjectsDatabases_FromTheMenuAndFromTheHost()
        {
            // Project 2 points to other databases. It is serialized into the project file in the
            // test folder, where CLS_Project reads its list.
            var project = new CLS_ProjectInfo { Id = 2, PasswordServer = "localhost", PasswordUser = "sa", PasswordPassword = "x", EbookDatabase = "Empresa2", PasswordDatabase = "BTPass", EstuderDatabase = "Empresa2Estuder" };
            using (var writer = new StreamWriter(Path.Combine(db.Folder, CLS_Project.FileName)))
                new XmlSerializer(typeof(List<CLS_ProjectInfo>)).Serialize(writer, new List<CLS_ProjectInfo> { project });
            // empresa2 is the system connection string CLS_Project derives for project 2; own is
            // the test's own.
            string empresa2 = new CLS_Project().GetConnectionStringsObject(project).SystemConnectionString, own = db.System;
            // Counts the rows in the log book's header table on the given connection.
            int LogRows(string connection) => Convert.ToInt32(SqlHelper.ExecuteScalar("SELECT COUNT(*) FROM " + new CLS_MAESTRA { ConnectionString = connection }.GetHeaderTableName(CLS_Bitacora_BAL.BookName), connection));

            Run("CHK", "[ProjectId=2]");
            Assert.Equal(empresa2, GLOBAL.CONFIG.SystemConnectionString);
            // An empty header table name means CHK built the log book only in project 2's
            // database, not in the test's own.
            Assert.Equal("", new CLS_MAESTRA { ConnectionString = own }.GetHeaderTableName(CLS_Bitacora_BAL.BookName));

            // The user table goes into project 2's password database, the one GLOBAL.CONFIG now
            // points to.
            SqlHelper.ExecuteNonQuery(CLS_USUARIO.Table + "; INSERT INTO dbtabpass VALUES ('admin', 'secreto', 'Administrador', 'ADM', 'admin@example.com')", GLOBAL.CONFIG.PassConnectionString);
            // With GLOBAL.CONFIG cleared, ExecuteOption starts without a loaded configuration, as
            // a separate host would.
            GLOBAL.CONFIG = null;
            var exec = new CLS_Execute();
            exec.ExecuteOption("BTC", "admin secreto BTC 1 [ProjectId=2]", db.Folder);
            // BTC stops because no FIEL is stored, and the error text is read from ErrorMessage.
            Assert.Equal("SyncComunicados: No se tiene configurado la fiel", exec.ErrorMessage);
            // One log row in project 2's database shows the failed run was logged there.
            Assert.Equal(1, LogRows(empresa2));
        }
    }
}
