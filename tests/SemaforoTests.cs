/*
 * Tests that load and synchronize the semáforo refund data. The constructor writes two projects to
 * the project file in the test database folder, then saves a semáforo configuration that maps them
 * to companies EMP1 and EMP2. Each test fills the books through Company, calls LoadData, and for
 * sync also calls SyncDeclarations or SyncDeclarationsByMonth. It then checks the returned DataSet
 * rows, the callback events gathered in events, and the rows written to the semáforo database.
 * LoadData must run first, because the sync methods take the DataSet it fills.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using BuzonTributarioCore.BusinessLayer;
using BuzonTributarioCore.BusinessLayer.Funciones;
using BuzonTributarioCore.DataLayer;
using BuzonTributarioCore.EntityObjects;
using LORVAVEX.EVRERA.BackgroundTask;
using LORVAVEX.EVRERA.DataAccess;
using LORVAVEX.MINETRA.CoreFoundation.CHK_NET.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.Chk_Net.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks;
using Xunit;

namespace BuzonTributario.Tests
{
    /// <summary>Option BTAM: the refund declarations and requests of the configured companies go into the semáforo database.</summary>
    public class SemaforoTests : IDisposable
    {
        /// <summary>
        /// A period's index plus one gives its month, so "Marzo" at index 2 becomes month 3; only
        /// these seven names give a valid month.
        /// </summary>
        private static readonly string[] Months = { "Enero", "Febrero", "Marzo", "Abril", "Mayo", "Junio", "Julio" };
        /// <summary>
        /// Holds the folder for the project file and is released in Dispose.
        /// </summary>
        private readonly TestDatabase db = new TestDatabase();
        private readonly CLS_BackgroundCallBack callback = new CLS_BackgroundCallBack();
        /// <summary>
        /// Gets every response sent through callback; the assertions read the distinct steps or the
        /// last item.
        /// </summary>
        private readonly List<CLS_BackgroundResponseInfo> events = new List<CLS_BackgroundResponseInfo>();

        /// <summary>Projects 1 and 2 of project.sys, configured in the semáforo settings as companies EMP1 and EMP2.</summary>
        public SemaforoTests()
        {
            // The handler is attached before any test calls LoadData, so no event is lost.
            callback.GralCallBack += (s, e) => events.Add(e.Response);
            var projects = new[] { 1, 2 }.Select(id => new CLS_ProjectInfo { Id = id, ConfigurationName = "P" + id, PasswordServer = "localhost", PasswordUser = "sa", EbookDatabase = "Books" + id }).ToList();
            using (var writer = new StreamWriter(Path.Combine(db.Folder, CLS_Project.FileName)))
                new XmlSerializer(typeof(List<CLS_ProjectInfo>)).Serialize(writer, projects);
            var config = new CLS_ConfigurationIVA_Info { Connection = { Server = "localhost", User = "sa", Password = "x", DataBase = "Semaforo", DataBaseBPM = "SemaforoBPM" } };
            // Clave is the company key that the assertions expect in IdEmpresa and in the CompId
            // SQL filter.
            config.Proyectos.AddRange(projects.Select(p => new CLS_ConfigurationIVA_Info.CLS_Proyectos_Info { IdEmpresa = p.Id, Clave = "EMP" + p.Id }));
            CLS_ConfigurationIVA_Info.SaveConfig(config);
        }

        public void Dispose() => db.Dispose();

        /// <summary>The project's books with its company name and, per month, a 2024 declaration filed at 15:30 and (given a status) its refund request, paid 40 days later.</summary>
        private static void Company(int project, params (string Periodo, string Tipo, string Estatus)[] declarations)
        {
            // Points the connection at this project's books before they are created and filled, so
            // each project gets its own data.
            new CLS_Function().NewConnectionString(project);
            new BalBooks(new CLS_CompaniaBAL().GetCompanyInfoBookStructure("BuzonTributario"), new CLS_Declaracion_BAL().GetBookStructure("BuzonTributario"),
                         new CLS_TramiteDevolucionCompensacion_BAL().GetBookStructure("BuzonTributario"));
            Functions.InsertinBook(CLS_CompaniaBAL.BookName, new List<CLS_FieldValues> { new CLS_FieldValues("RazonSocial", "Empresa " + project) });
            // Incremented before each save, so project 1's first declaration gets 1001 and its
            // request gets DC1001.
            long operacion = 1000 * project;
            foreach (var (periodo, tipo, estatus) in declarations)
            {
                // Normal declarations are filed on the 17th and complementary ones on the 20th;
                // ("Mayo", "Normal") gives 17/05/2024 15:30.
                var presentada = new DateTime(2024, Array.IndexOf(Months, periodo) + 1, tipo == "Normal" ? 17 : 20, 15, 30, 0);
                new CLS_Declaracion_BAL().Save(new CLS_Declaracion_Info { TipoDeclaracion = tipo, Ejercicio = 2024, Periodo = periodo, FechaPresentacion = presentada, NoOperacion = ++operacion, SaldoFavor = 1000 });
                // A null status gives a declaration with no refund request.
                if (estatus == null) continue;
                var tramite = new CLS_TramiteDevolucionCompensacion_Info { NumeroControl = "DC" + operacion, Estatus = estatus, Ejercicio = 2024, Periodo = periodo, FechaPresentacion = presentada,
                                                                            MontoDevolver = 1000, MontoPagado = 900, FechaPago = presentada.AddDays(40), NoDeclaracion = operacion.ToString() };
                // The id returned by Save is set on the same object that the update call then
                // receives.
                tramite.Id = new CLS_TramiteDevolucionCompensacion_BAL().Save(tramite);
                new CLS_TramiteDevolucionCompensacion_DAL().UpdateFechaPagoAndMontoPagado(tramite);
            }
        }

        [Fact]
        public void LoadData_ReturnsTheCompaniesDeclarationsWithTheirRequests()
        {
            Company(1, ("Enero", "Normal", "En Revisión"), ("Febrero", "Normal", null), ("Febrero", "Complementaria", "Requerida"));
            Company(2, ("Enero", "Normal", "Pagada"));
            DataSet all = null, enero2 = null;

            // Per the assertions, the empty month with 0 returns every company's months, while
            // "Enero" with 2 returns only EMP2's January row.
            new CLS_SemaforoDevolucionIVA_BAL().LoadData(callback, 2024, "", 0, false, false, ref all);
            new CLS_SemaforoDevolucionIVA_BAL().LoadData(callback, 2024, "Enero", 2, false, false, ref enero2);

            // Flattens each parent row and its child requests, linked through the "Tramites"
            // relation, into one string.
            string Rows(DataSet data) => string.Join(" | ", data.Tables[0].Rows.Cast<DataRow>().Select(d => $"{d["IdEmpresa"]} {d["NombreEmpresa"]} {d["Periodo"]} {d["SaldoFavor"]} {d["Estatus"]}: "
                + string.Join(",", d.GetChildRows("Tramites").Select(t => $"{t["NumeroControl"]} {t["Estatus"]}"))));
            // Asserting on the first error message makes a failure show that message.
            Assert.Null(events.FirstOrDefault(e => e.MssgError != null)?.MssgError);
            string none = "No existe una declaración en el semáforo para este mes";
            // EMP1's two February declarations appear as a single row, so EMP1 yields two rows.
            Assert.Equal($"EMP1 Empresa 1 Enero 1000 {none}: DC1001 En Revisión | EMP1 Empresa 1 Febrero 0 {none}:  | EMP2 Empresa 2 Enero 1000 {none}: DC2001 Pagada", Rows(all));
            Assert.Equal($"EMP2 Empresa 2 Enero 1000 {none}: DC2001 Pagada", Rows(enero2));
            // Distinct keeps the first-seen order, so this checks the order of the event kinds.
            Assert.Equal(new[] { "STARTED", "SHOWSPLASH", "SETDATASOURCE", "FINISHED" }, events.Select(e => e.StepCustom).Distinct());
        }

        [Theory, InlineData(false), InlineData(true)]
        public void SyncDeclarations_WritesTheSemaforoStatusOfEachRequestState(bool byMonth)
        {
            Company(1, ("Enero", "Normal", null), ("Febrero", "Normal", "En Revisión"), ("Marzo", "Normal", "Requerida"), ("Abril", "Normal", "Autorizada"),
                       ("Mayo", "Normal", "Pagada"), ("Junio", "Normal", "Negada"), ("Julio", "Normal", null), ("Julio", "Complementaria", "Autorizada"));
            var bal = new CLS_SemaforoDevolucionIVA_BAL();
            DataSet data = null;
            bal.LoadData(callback, 2024, "", 1, true, false, ref data);

            if (byMonth)
                bal.SyncDeclarationsByMonth(callback, data);
            else
                bal.SyncDeclarations(callback, data);

            // The error is joined to the step, so a match also proves the last event had no error.
            Assert.Equal(byMonth ? "REFRESHROW" : "CLOSEFORM", events.Last().StepCustom + events.Last().MssgError);
            DataTable semaforo = SqlHelper.ExecuteDatatable("SELECT MONTH(d.Fecha_Declaracion) AS Mes, s.NombreCorto, d.Excluir_Semaforo, d.Importe_Autorizado, " +
                "(SELECT COUNT(*) FROM Requerimiento r WHERE r.IdDeclaracion = d.IdDeclaracion) AS Requerimientos FROM Declaracion d " +
                "LEFT JOIN DeclaracionEstatus s ON s.IdDeclaracionEstatus = d.IdDeclaracionEstatus WHERE d.CompId = 'EMP1' ORDER BY d.IdDeclaracion", bal.ConnectionStringDalnolio);
            // Each string holds month, status short name, exclusion flag, authorized amount and
            // requirement count. For example, March's "Requerida" request gives status 02 with one
            // requirement. July gives two rows: the request-less Normal one excluded, and the
            // complementary one.
            Assert.Equal(new[] { "1 12 0  0", "2 03 0 1000 1", "3 02 0 1000 1", "4 01 0 1000 0", "5 06 0 1000 0", "6 07 0 1000 0", "7 12 1  0", "7 01 0 1000 0" },
                semaforo.Rows.Cast<DataRow>().Select(r => $"{r[0]} {r[1]} {Convert.ToInt32(r[2])} {r[3]} {r[4]}"));
            DataRow mayo = SqlHelper.ExecuteDatatable("SELECT Fecha_Presentacion, Importe_Recibido, Fecha_Recibido FROM Declaracion WHERE CompId = 'EMP1' AND MONTH(Fecha_Declaracion) = 5", bal.ConnectionStringDalnolio).Rows[0];
            // 17/05 is the Normal filing day, 900 is MontoPagado, and 26/06 is 17/05 plus 40 days.
            Assert.Equal("17/05/2024 15:30 900 26/06/2024", $"{Convert.ToDateTime(mayo[0]):dd/MM/yyyy HH:mm} {Convert.ToInt32(mayo[1])} {Convert.ToDateTime(mayo[2]):dd/MM/yyyy}");
            // Reset before each reload because LoadData receives the DataSet by ref.
            data = null;
            bal.LoadData(callback, 2024, "Mayo", 1, false, false, ref data);
            Assert.Equal("Información sincronizada", data.Tables[0].Rows[0]["Estatus"]);

            // A complementary declaration whose amount is still empty is updated on the next pass.
            SqlHelper.ExecuteNonQuery("UPDATE Declaracion SET Importe_Presentacion = NULL WHERE CompId = 'EMP1' AND Excluir_Semaforo = 0 AND MONTH(Fecha_Declaracion) = 7", bal.ConnectionStringDalnolio);
            data = null;
            bal.LoadData(callback, 2024, "Julio", 1, true, false, ref data);
            bal.SyncDeclarations(callback, data);
            // Summed over both July rows, the amount is back at 1000 after the second sync, with
            // CLOSEFORM as the last step and no error.
            Assert.Equal("CLOSEFORM1000", events.Last().StepCustom + events.Last().MssgError + SqlHelper.ExecuteScalar("SELECT SUM(Importe_Presentacion) FROM Declaracion WHERE CompId = 'EMP1' AND MONTH(Fecha_Declaracion) = 7", bal.ConnectionStringDalnolio));
        }
    }
}
