/*
 * Checks that the multi-company structure check creates its two books, the three dashboards named
 * below and the contacts report with an SQL statement. Running it a second time on the same
 * database must still return two.
 */
using System;
using BuzonTributarioCore.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;
using Xunit;

namespace BuzonTributario.Tests
{
    public class BusinessLayer_ChkMultiempresaTests : IDisposable
    {
        private readonly TestDatabase db = new TestDatabase();

        public void Dispose() => db.Dispose();

        [Fact]
        public void ChkMultiempresa_CreatesBothBooksThenTheirDashboardsAndCommits()
        {
            var chk = new ChkBuzonTributarioMultiempresa();

            Assert.Equal(2, chk.ExecuteAssemblyBookStructure());
            // A fresh instance on the database the first run already built gives the same count,
            // so a repeated check does not fail.
            Assert.Equal(2, new ChkBuzonTributarioMultiempresa().ExecuteAssemblyBookStructure());

            Assert.NotNull(new CLS_Book().GetBook(CLS_ContactoMultiempresa_BAL.BookName));
            Assert.NotNull(new CLS_Book().GetBook(CLS_CertificadoMultiempresa_BAL.BookName));
            var dashboards = new CLS_DashboardBAL();
            foreach (string name in new[] { "eDash_Contactos_Multiempresa", "eDash_SellosMultiEmpresa", "eDash_FielsMultiEmpresa" })
                Assert.True(dashboards.GetId(name) > 0, name);
            Assert.NotNull(new CLS_ReportBAL().GetReport("Report_Contactos_Multiempresa").SQLStatement);
        }
    }
}
