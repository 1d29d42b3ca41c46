/*
 * Checks that the indicators book is refreshed from the communiqués, declarations,
 * refund-procedure and log books. Each KPI key gets one row, and later runs update that row in
 * place. It also checks that the indicators dashboard and its report are created once and read
 * that book. UpdateIndicators reports each section's caption through the given callback and
 * returns true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BuzonTributarioCore.BusinessLayer;
using BuzonTributarioCore.DataLayer;
using BuzonTributarioCore.EntityObjects;
using LORVAVEX.EVRERA.DataAccess;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using Xunit;

namespace BuzonTributario.Tests
{
    public class BusinessLayer_IndicadorTests : IDisposable
    {
        private readonly TestDatabase db = new TestDatabase();

        public void Dispose() => db.Dispose();

        [Fact]
        public void UpdateIndicators_StoresEveryKpiOnceByClaveWithItsState()
        {
            // Every book the KPIs read is created first, along with the indicators book.
            new BalBooks(new CLS_Comunicado_BAL().GetBookStructure("BuzonTributario"), new CLS_Declaracion_BAL().GetBookStructure("BuzonTributario"), new CLS_DeclaracionObligacion_BAL().GetBookStructure("BuzonTributario"),
                new CLS_TramiteDevolucionCompensacion_BAL().GetBookStructure("BuzonTributario"), new CLS_Bitacora_BAL().GetBookStructure("BuzonTributario"),
                new CLS_Indicador_BAL().GetBookStructure("BuzonTributario"));
            var comunicados = new CLS_Comunicado_BAL();
            foreach (string folio in new[] { "F-1", "F-2" })
                comunicados.Save(new CLS_Comunicado_Info { FechaRecuperacion = DateTime.Now, FolioSAT = folio, Prioridad = CLS_Comunicado_Info.Priority.Alta });
            new CLS_Declaracion_BAL().Save(new CLS_Declaracion_Info { Ejercicio = 2024, Periodo = "Enero", NoOperacion = 111, SaldoFavor = 500m, FechaPresentacion = DateTime.Now });
            // The procedure is inserted directly through the data layer with the status Requerida.
            new CLS_TramiteDevolucionCompensacion_DAL().Insert(new CLS_TramiteDevolucionCompensacion_Info { NumeroControl = "DC-1", Estatus = "Requerida", FechaPresentacion = DateTime.Now });
            new CLS_Bitacora_BAL().Save(new CLS_Bitacora_Info { InitialDate = DateTime.Now, EndDate = DateTime.Now, OkExecuted = true, SyncProcess = CLS_Bitacora_Info.SyncProcessType.Comunicados, Observation = "Sin errores" });
            var steps = new List<string>();
            var dal = new CLS_Indicador_DAL();

            Assert.True(new CLS_Indicador_BAL().UpdateIndicators((caption, description) => steps.Add(caption)));

            Assert.Equal(new[] { "Comunicados", "Declaraciones", "Devoluciones", "Indicadores" }, steps);
            CLS_Indicador_Info alta = dal.GetEntityObjectByClave("Communique_1");
            // Communique_1 counts unread high-priority communiqués: two are saved unread, so it is
            // not Ok and its text shows the count.
            Assert.Equal((false, "2 comunicados con prioridad alta sin leer", "Comunicados"), (alta.Ok, alta.Observacion, alta.Seccion));
            Assert.True(dal.GetEntityObjectByClave("Communique_0").Ok);
            Assert.False(dal.GetEntityObjectByClave("Declaration_0").Ok);
            // Declaration_0 fails with a request to synchronise. Declaration_4 counts the one
            // declaration with no linked procedure, and Devolution_1 counts the one procedure in
            // Requerida.
            Assert.Equal("Se requiere sincronizar la información", dal.GetEntityObjectByClave("Declaration_0").Observacion);
            Assert.Equal("Existen 1 declaraciones sin un tramite de devolución asociado.", dal.GetEntityObjectByClave("Declaration_4").Observacion);
            Assert.Equal("Existen 1 tramites que requieren mayor información o documentación.", dal.GetEntityObjectByClave("Devolution_1").Observacion);

            // A second run updates the same rows: the KPI that is now fine turns Ok, and no row is added.
            foreach (CLS_Comunicado_Info c in comunicados.GetEntityObjects()) { c.Leido = true; comunicados.Save(c); }
            // The first check time is kept, and the sleep of just over a second lets the second
            // run's time be strictly later.
            DateTime before = alta.UltimaVerificacion;
            System.Threading.Thread.Sleep(1100);
            Assert.True(new CLS_Indicador_BAL().UpdateIndicators((caption, description) => { }));

            CLS_Indicador_Info again = dal.GetEntityObjectByClave("Communique_1");
            // Same id, now Ok with an empty observation: the existing row was updated.
            Assert.Equal((alta.Id, true, ""), (again.Id, again.Ok, again.Observacion));
            Assert.True(again.UltimaVerificacion > before);
            // After two runs the report script still returns eleven rows.
            Assert.Equal(11, SqlHelper.ExecuteDatatable(dal.GetIndicadoresReportScript(), db.System).Rows.Count);
        }

        [Fact]
        public void DashboardIndicadores_ReadsTheIndicatorsBookThroughReportIndicadores()
        {
            new BalBooks(new CLS_Indicador_BAL().GetBookStructure("BuzonTributario"));
            new CLS_Indicador_DAL().Insert(new CLS_Indicador_Info { Clave = "K_0", Seccion = "S", Nombre = "N", Ok = true, UltimaVerificacion = DateTime.Now });

            // The first call creates the dashboard and returns its id, and the second call must
            // find it and return the same id.
            int id = new CLS_Indicador_BAL().GetOrCreateDashboardIndicadores();

            Assert.Equal(id, new CLS_Indicador_BAL().GetOrCreateDashboardIndicadores());
            Assert.Contains("Report_Indicadores", new CLS_DashboardBAL().GetEntityObject(id).XMLContent);
            CLS_ReportInfo report = new CLS_ReportBAL().GetReport("Report_Indicadores");
            // Run on the system database, the report's SQL returns the row inserted above in its
            // CLAVE column.
            Assert.Equal("K_0", SqlHelper.ExecuteDatatable(report.SQLStatement, db.System).Rows[0]["CLAVE"]);
        }
    }
}
