/*
 * Checks the procedure-status catalogue: seeding can be repeated, and lookups and inserts by name
 * find existing statuses regardless of letter case. A blank name gets 0. It also checks that
 * saving a procedure again under its control number with a new status records the earlier status's
 * catalogue id in the detail table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BuzonTributarioCore.BusinessLayer;
using BuzonTributarioCore.DataLayer;
using BuzonTributarioCore.EntityObjects;
using LORVAVEX.EVRERA.DataAccess;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using Xunit;

namespace BuzonTributario.Tests
{
    public class BusinessLayer_EstatusTramitesTests : IDisposable
    {
        private readonly TestDatabase db = new TestDatabase();

        public void Dispose() => db.Dispose();

        /// <summary>
        /// Reads the catalogue straight from its header table, taking rows with NUM_DOC above zero
        /// in NUM_DOC order, so the counts bypass the business layer.
        /// </summary>
        private DataTable Catalog() => SqlHelper.ExecuteDatatable(
            $"SELECT Clave, Nombre FROM {new CLS_MAESTRA { ConnectionString = db.System }.GetHeaderTableName(CLS_EstatusTramites_BAL.BookName)} WHERE NUM_DOC > 0 ORDER BY NUM_DOC", db.System);

        [Fact]
        public void FillDefaultDatabaseAndInsertIfNotExists_NeverDuplicateAStatus()
        {
            new BalBooks(new CLS_EstatusTramites_BAL().GetBookStructure("BuzonTributario"));
            var estatus = new CLS_EstatusTramites_BAL();

            estatus.FillDefaultDatabase();
            int seeded = Catalog().Rows.Count;
            // A second seeding must add nothing, as the unchanged count below shows.
            estatus.FillDefaultDatabase();
            int pagada = estatus.GetEntityObjectByName("Pagada").Id;

            Assert.Equal(seeded, Catalog().Rows.Count);
            // Upper-case PAGADA finds the seeded Pagada row, and a single space returns 0 without
            // inserting anything.
            Assert.Equal(pagada, estatus.InsertIfNotExists("PAGADA"));
            Assert.Equal(0, estatus.InsertIfNotExists(" "));
            Assert.Null(estatus.GetEntityObjectByName("En espera"));
            int nuevo = estatus.InsertIfNotExists("En espera");
            Assert.Equal(nuevo, estatus.InsertIfNotExists("En espera"));
            Assert.Equal(seeded + 1, Catalog().Rows.Count);
            // The distinct Clave values equal the row count, so every status has its own key.
            Assert.Equal(seeded + 1, Catalog().Rows.Cast<DataRow>().Select(r => r["Clave"]).Distinct().Count());
        }

        [Fact]
        public void TramiteStatusChange_RecordsThePreviousStatusFromTheCatalog()
        {
            new BalBooks(new CLS_EstatusTramites_BAL().GetBookStructure("BuzonTributario"), new CLS_TramiteDevolucionCompensacion_BAL().GetBookStructure("BuzonTributario"));
            new CLS_EstatusTramites_BAL().FillDefaultDatabase();
            var tramites = new CLS_TramiteDevolucionCompensacion_BAL();
            var tramite = new CLS_TramiteDevolucionCompensacion_Info { NumeroControl = "DC2024-1", Estatus = "En Revisión", FechaPresentacion = new DateTime(2024, 5, 2) };
            int id = tramites.InsertIfNotExists(tramite);

            // Same control number with a different status: the procedure saved above is expected
            // to take the new status.
            tramites.InsertIfNotExists(new CLS_TramiteDevolucionCompensacion_Info { NumeroControl = "DC2024-1", Estatus = "Requerida", FechaPresentacion = new DateTime(2024, 5, 2) });

            string detail = new CLS_MAESTRA { ConnectionString = db.System }.GetDetailTableName(CLS_TramiteDevolucionCompensacion_BAL.BookName);
            object anterior = SqlHelper.ExecuteScalar($"SELECT EstatusAnterior FROM {detail} WHERE CVE_ENC = {id}", db.System);
            // The detail row under the procedure's id holds the catalogue id of the previous
            // status, not its name.
            Assert.Equal(new CLS_EstatusTramites_BAL().GetEntityObjectByName("En Revisión").Id, Convert.ToInt32(anterior));
        }
    }
}
