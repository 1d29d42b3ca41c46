/*
 * Checks that the log's business layer returns the latest run of one sync process that finished
 * successfully, and null for a process with no runs. Each run is saved twice through the same Save
 * call. The first Save stores the open row. The second adds the end date and result to the object
 * that carries the first Save's id.
 */
using System;
using BuzonTributarioCore.BusinessLayer;
using BuzonTributarioCore.EntityObjects;
using Xunit;

namespace BuzonTributario.Tests
{
    public class BusinessLayer_BitacoraTests : IDisposable
    {
        private readonly TestDatabase db = new TestDatabase();

        public void Dispose() => db.Dispose();

        [Fact]
        public void LastSuccess_IsTheLatestFinishedOkRunOfThatProcess()
        {
            // The log book's tables must exist before any CLS_Bitacora_BAL call touches the
            // database, and BalBooks creates them in its constructor.
            new BalBooks(new CLS_Bitacora_BAL().GetBookStructure("BuzonTributario"));
            var bal = new CLS_Bitacora_BAL(db.System);
            int Run(CLS_Bitacora_Info.SyncProcessType process, DateTime start, bool ok)
            {
                // As a SAT job logs itself: a row when it starts, completed when it ends.
                var run = new CLS_Bitacora_Info { InitialDate = start, SyncProcess = process, Observation = "" };
                // The id from the first Save is set on the object before the second Save, whose
                // return value the lookup below is expected to give back.
                run.Id = bal.Save(run);
                run.EndDate = start.AddMinutes(5);
                run.OkExecuted = ok;
                run.Observation = ok ? "" : "Tiempo de espera finalizado.";
                return bal.Save(run);
            }

            Run(CLS_Bitacora_Info.SyncProcessType.Comunicados, new DateTime(2024, 3, 1, 9, 0, 0), true);
            int last = Run(CLS_Bitacora_Info.SyncProcessType.Comunicados, new DateTime(2024, 3, 2, 9, 0, 0), true);
            // A later failed run and a run of another process must both be passed over. The
            // expected answer is the second run, which ends five minutes after its 9:00 start, at
            // 9:05.
            Run(CLS_Bitacora_Info.SyncProcessType.Comunicados, new DateTime(2024, 3, 3, 9, 0, 0), false);
            Run(CLS_Bitacora_Info.SyncProcessType.Notificaciones, new DateTime(2024, 3, 4, 9, 0, 0), true);

            CLS_Bitacora_Info found = bal.GetLastSucessOrDefaultRecordByProcessType(CLS_Bitacora_Info.SyncProcessType.Comunicados);
            Assert.Equal((last, new DateTime(2024, 3, 2, 9, 5, 0)), (found.Id, found.EndDate.Value));
            Assert.Null(bal.GetLastSucessOrDefaultRecordByProcessType(CLS_Bitacora_Info.SyncProcessType.Contactos));
        }
    }
}
