/*
 * Checks finding a tax regime by its name and entry date, which returns null until that exact pair
 * is stored. Saving the found row again keeps its id. GetEntityObjects gives null on an empty book
 * and otherwise returns the rows oldest entry date first, whatever order they were saved in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BuzonTributarioCore.BusinessLayer;
using BuzonTributarioCore.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using Xunit;

namespace BuzonTributario.Tests
{
    public class BusinessLayer_InformacionFiscalTests : IDisposable
    {
        private readonly TestDatabase db = new TestDatabase();

        public void Dispose() => db.Dispose();

        /// <summary>The pattern the four tax-profile books share (regime shown): find by name and entry date, or null.</summary>
        [Fact]
        public void RegimenFinder_ReturnsNullUntilTheRegimeOfThatEntryDateIsStored()
        {
            new BalBooks(new CLS_Regimen_BAL().GetBookStructure("BuzonTributario"));
            var regimenes = new CLS_Regimen_BAL();
            const string general = "Régimen General de Ley Personas Morales";

            Assert.Null(regimenes.GetEntityObjectByRegimenAndEntryDate(general, new DateTime(2015, 1, 1)));
            // An empty book gives null, not an empty list.
            Assert.Null(regimenes.GetEntityObjects());
            int id = regimenes.Save(new CLS_Regimen_Info { Regimen = general, FechaAlta = new DateTime(2015, 1, 1) });
            regimenes.Save(new CLS_Regimen_Info { Regimen = general, FechaAlta = new DateTime(2010, 6, 1), FechaBaja = new DateTime(2014, 12, 31) });

            CLS_Regimen_Info found = regimenes.GetEntityObjectByRegimenAndEntryDate(general, new DateTime(2015, 1, 1));
            // A regime saved without an end date reads back with DateTime.MinValue as FechaBaja.
            Assert.Equal((id, DateTime.MinValue), (found.Id, found.FechaBaja));
            // The entry date must match exactly: one day later finds nothing, and so does another
            // regime on the same date.
            Assert.Null(regimenes.GetEntityObjectByRegimenAndEntryDate(general, new DateTime(2015, 1, 2)));
            Assert.Null(regimenes.GetEntityObjectByRegimenAndEntryDate("Régimen Simplificado de Confianza", new DateTime(2015, 1, 1)));

            // The historic view later closes the open regime: the same row gets its end date.
            found.FechaBaja = new DateTime(2023, 12, 31);
            // Saving the found row returns its own id, so the closing date goes onto the existing
            // regime.
            Assert.Equal(id, regimenes.Save(found));
            Assert.Equal(new DateTime(2023, 12, 31), regimenes.GetEntityObjectByRegimenAndEntryDate(general, new DateTime(2015, 1, 1)).FechaBaja);
            // The rows were saved newest first but are read back oldest first.
            Assert.Equal(new[] { new DateTime(2010, 6, 1), new DateTime(2015, 1, 1) }, regimenes.GetEntityObjects().Select(r => r.FechaAlta));
        }
    }
}
