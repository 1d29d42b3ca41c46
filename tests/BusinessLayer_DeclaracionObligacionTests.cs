/*
 * Checks that each declaration's tax totals are built from the obligation rows stored under its
 * operation number. Each concept's balance in favour and balance due go to the IVA, ISR or IEPS
 * pair that the concept text falls under. It also checks that an obligation found by operation
 * number and concept is updated in place when saved again.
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
    public class BusinessLayer_DeclaracionObligacionTests : IDisposable
    {
        private readonly TestDatabase db = new TestDatabase();

        public void Dispose() => db.Dispose();

        [Fact]
        public void CalculateTaxes_SumsTheStoredObligationsOfEachDeclarationByTax()
        {
            new BalBooks(new CLS_Declaracion_BAL().GetBookStructure("BuzonTributario"), new CLS_DeclaracionObligacion_BAL().GetBookStructure("BuzonTributario"),
                new CLS_TramiteDevolucionCompensacion_BAL().GetBookStructure("BuzonTributario"));
            var declaraciones = new CLS_Declaracion_BAL();
            declaraciones.Save(new CLS_Declaracion_Info { Ejercicio = 2024, Periodo = "Enero", NoOperacion = 9000000001L, FechaPresentacion = new DateTime(2024, 2, 17) });
            declaraciones.Save(new CLS_Declaracion_Info { Ejercicio = 2024, Periodo = "Febrero", NoOperacion = 9000000002L, FechaPresentacion = new DateTime(2024, 3, 17) });
            var obligaciones = new CLS_DeclaracionObligacion_BAL();
            (long, string, decimal, decimal)[] rows =
            {
                (9000000001L, "IVA ACTOS ACCIDENTALES", 0m, 150.50m),
                (9000000001L, "IMPUESTO AL VALOR AGREGADO. PERSONAS MORALES", 1200m, 0m),
                (9000000001L, "ISR PERSONAS MORALES", 0m, 300m),
                (9000000001L, "IMPUESTO ESPECIAL SOBRE PRODUCCIÓN Y SERVICIOS", 40m, 10m),
                (9000000002L, "ISR RETENCIONES POR SALARIOS", 0m, 75m)
            };
            // Each tuple is operation number, concept, balance in favour and balance due.
            foreach (var (noOperacion, concepto, favor, cargo) in rows)
                obligaciones.Save(new CLS_DeclaracionObligacion_Info { NoOperacion = noOperacion, Concepto = concepto, SaldoFavor = favor, SaldoCargo = cargo });

            // A concept found again by operation number and concept is updated in place, as the SAT jobs do.
            CLS_DeclaracionObligacion_Info isr = obligaciones.GetEntityObject(9000000001L, "ISR PERSONAS MORALES");
            isr.SaldoCargo = 320m;
            // Saving the found row returns its own id, so the first operation keeps a single ISR
            // row.
            Assert.Equal(isr.Id, obligaciones.Save(isr));
            // The lookup needs both keys: the same concept under the other operation number finds
            // nothing.
            Assert.Null(obligaciones.GetEntityObject(9000000002L, "ISR PERSONAS MORALES"));

            List<CLS_Declaracion_Info> result = declaraciones.CalculateTaxes(declaraciones.GetEntityObjectsByEjercicio(2024));

            CLS_Declaracion_Info enero = result.Single(d => d.Periodo == "Enero");
            // For the first operation, the two IVA concepts give 1200 in favour and 150.50 due.
            // ISR due is the updated 320, not the original 300, and IEPS keeps 40 and 10.
            Assert.Equal((1200m, 150.50m, 0m, 320m, 40m, 10m), (enero.IvaFavor, enero.IvaCargo, enero.ISRFavor, enero.ISRCargo, enero.IEPSFavor, enero.IEPSCargo));
            CLS_Declaracion_Info febrero = result.Single(d => d.Periodo == "Febrero");
            // The second operation has only a salary-withholding ISR concept, so it shows 75 due
            // and zero everywhere else.
            Assert.Equal((0m, 0m, 0m, 75m, 0m, 0m), (febrero.IvaFavor, febrero.IvaCargo, febrero.ISRFavor, febrero.ISRCargo, febrero.IEPSFavor, febrero.IEPSCargo));
        }
    }
}
