/*
 * Checks that saving certificates by serial number adds one row per serial. A serial that is
 * already stored instead overwrites that row's fields and returns its id. The header table name
 * comes from CLS_MAESTRA, so the count and state can be read with plain SQL.
 */
using System;
using BuzonTributarioCore.BusinessLayer;
using BuzonTributarioCore.EntityObjects;
using LORVAVEX.EVRERA.DataAccess;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using Xunit;

namespace BuzonTributario.Tests
{
    public class BusinessLayer_CertificadoTests : IDisposable
    {
        private readonly TestDatabase db = new TestDatabase();

        public void Dispose() => db.Dispose();

        [Fact]
        public void SaveIfNotExist_UpdatesTheCertificateWithTheSameSerialInsteadOfDuplicatingIt()
        {
            new BalBooks(new CLS_Certificado_BAL().GetBookStructure("BuzonTributario"));
            var bal = new CLS_Certificado_BAL();
            CLS_Certificado_Info Certificate(string serial, string estado) => new CLS_Certificado_Info
            {
                RFC = "AAA010101AAA", NumeroSerie = serial, Tipo = "FIEL", Estado = estado, FechaInicial = new DateTime(2022, 1, 1), FechaFinal = new DateTime(2026, 1, 1)
            };

            int first = bal.SaveIfNotExist(Certificate("00001000000500000001", "Activo"));
            // Same serial with a new state: the returned id must be the first one.
            Assert.Equal(first, bal.SaveIfNotExist(Certificate("00001000000500000001", "Revocado")));
            int second = bal.SaveIfNotExist(Certificate("00001000000500000002", "Activo"));

            string table = new CLS_MAESTRA().GetHeaderTableName(CLS_Certificado_BAL.BookName);
            Assert.NotEqual(first, second);
            // Only rows with NUM_DOC above zero are counted. Two serials give two rows, and the
            // Revocado state shows that the repeated save changed the stored row.
            Assert.Equal(2L, SqlHelper.ExecuteScalar($"SELECT COUNT(*) FROM {table} WHERE NUM_DOC > 0", db.System));
            Assert.Equal("Revocado", SqlHelper.ExecuteScalar($"SELECT Estado FROM {table} WHERE NUM_DOC = {first}", db.System));
        }
    }
}
