/*
 * Runs the setup routine ChkBuzonTributario.ExecuteAssemblyBookStructure on an empty test database
 * and checks what it builds. It should create one book per default book structure with one
 * progress row each, both named dashboards and the indicator dashboard. It should also add a menu
 * option, a task-list entry that runs BuzonTributario.exe with BTAE, and an unbounded Contenido
 * column. The test then snapshots every table of the system, password and Estuder databases,
 * reruns the routine, and requires an identical snapshot.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BuzonTributarioCore.BusinessLayer;
using LORVAVEX.EVRERA;
using LORVAVEX.EVRERA.DataAccess;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.Estuder.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.Estuder.EntityObjects;
using Xunit;

namespace BuzonTributario.Tests
{
    public class ChkBuzonTributarioTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own TestDatabase,
        /// released in Dispose.
        /// </summary>
        private readonly TestDatabase db = new TestDatabase();

        public void Dispose() => db.Dispose();

        /// <summary>Every table of the three databases with its definition and row count.</summary>
        private static List<string> Snapshot()
            => new[] { GLOBAL.CONFIG.SystemConnectionString, GLOBAL.CONFIG.PassConnectionString, GLOBAL.CONFIG.EstuderConnectionString }
                .SelectMany(cs => SqlHelper.ExecuteDatatable("SELECT name, sql FROM sqlite_master WHERE type = 'table' ORDER BY name", cs).Rows.Cast<DataRow>()
                    .Select(r => $"{r["sql"]} = {SqlHelper.ExecuteScalar($"SELECT COUNT(*) FROM [{r["name"]}]", cs)}"))
                .ToList();

        [Fact]
        public void Chk_CreatesEveryBookDashboardMenuAndTaskList_AndASecondRunChangesNothing()
        {
            var chk = new ChkBuzonTributario();
            chk.ExecuteAssemblyBookStructure();

            foreach (var structure in chk.GetDefaultBookStruct())
                Assert.True(new CLS_Book().ChkifBookExists(structure.Book.Name), structure.Book.Name);
            // ProgressTable must hold exactly one row per default structure, so a skipped
            // structure or one handled twice changes the count.
            Assert.Equal(chk.GetDefaultBookStruct().Count, chk.ProgressTable.Rows.Count);
            var dashboards = new CLS_DashboardBAL();
            foreach (string name in new[] { CLS_Declaracion_BAL.DeclaracionesDashboardName, "eDash_EstadisticasTramitesDevolucion" })
                Assert.True(dashboards.GetId(name) > 0, name);
            Assert.True(new CLS_Indicador_BAL().GetOrCreateDashboardIndicadores() > 0);
            Assert.Contains(new CLS_MENU().FindBy(new CLS_MenuInfo { ProgramCode = "BuzonTributario" }), m => m.OptionName == "Verificación de tablas");
            // The InitialProcesses task list must exist exactly once, or Single throws.
            var tasks = new CLS_TaskList(new CLS_TaskList().FindBy(new CLS_TaskListInfo { Code = "InitialProcesses" }).Single().Id);
            Assert.Contains(tasks.ListDetail, t => t.ItemParam == "&USR &PASS BTAE 1" && t.ItemDescription == "BuzonTributario.exe");
            // INFORMATION_SCHEMA gives -1 as the maximum length of a MAX-sized text column, so
            // this requires Contenido in the BTComunicados header table to be unbounded.
            Assert.Equal(-1, Convert.ToInt32(SqlHelper.ExecuteScalar(
                $"SELECT CHARACTER_MAXIMUM_LENGTH FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = '{new LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA().GetHeaderTableName("BTComunicados")}' AND COLUMN_NAME = 'Contenido'", db.System)));

            // Each snapshot line pairs a table's CREATE statement with its row count, so the
            // second run must not add or drop tables, alter their definitions or change how many
            // rows they hold.
            List<string> before = Snapshot();
            new ChkBuzonTributario().ExecuteAssemblyBookStructure();
            Assert.Equal(before, Snapshot());
        }
    }
}
