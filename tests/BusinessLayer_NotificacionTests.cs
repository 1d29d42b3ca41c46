/*
 * Checks that a notification's validation status survives saving and reloading. It also checks
 * that validation data is read from the acknowledgement PDF stored with the notification. NewBal
 * creates the notifications book before returning the business object that each test uses.
 */
using System;
using BuzonTributarioCore.BusinessLayer;
using BuzonTributarioCore.EntityObjects;
using Xunit;

namespace BuzonTributario.Tests
{
    public class BusinessLayer_NotificacionTests : IDisposable
    {
        private readonly TestDatabase db = new TestDatabase();

        public void Dispose() => db.Dispose();

        private static CLS_Notificacion_BAL NewBal()
        {
            new BalBooks(new CLS_Notificacion_BAL().GetBookStructure("BuzonTributario"));
            return new CLS_Notificacion_BAL();
        }

        [Fact]
        public void Save_KeepsTheValidationResult()
        {
            CLS_Notificacion_BAL bal = NewBal();
            int id = bal.Save(new CLS_Notificacion_Info { FechaRecuperacion = DateTime.Today, FolioAdministrativo = "N-1", FechaNotificacion = DateTime.Today });
            CLS_Notificacion_Info read = bal.GetEntityObject(id);
            // A notification saved without a status reads back as NoValidado.
            Assert.Equal(CLS_Notificacion_Info.ValidStatus.NoValidado, read.Valido);

            read.Valido = CLS_Notificacion_Info.ValidStatus.Valido;
            // Saving a loaded notification returns its own id, updating that same row.
            Assert.Equal(id, bal.Save(read));
            read = bal.GetEntityObject(id);
            Assert.Equal(CLS_Notificacion_Info.ValidStatus.Valido, read.Valido);

            read.Valido = CLS_Notificacion_Info.ValidStatus.NoValido;
            bal.Save(read);
            // The lookup from today to tomorrow returns the row with its latest status.
            Assert.Equal(CLS_Notificacion_Info.ValidStatus.NoValido, bal.GetEntityObjectsByDateRange(DateTime.Today, DateTime.Today.AddDays(1))[0].Valido);
        }

        [Fact]
        public void ExtractValidationData_ReadsTheAcuseStoredWithTheNotification()
        {
            CLS_Notificacion_BAL bal = NewBal();
            int id = bal.Save(new CLS_Notificacion_Info { FechaRecuperacion = DateTime.Today, FolioAdministrativo = "N-2" });
            // The PDF is attached under the file name and field shown, and the electronic
            // signature is split across two lines.
            bal.SaveFile(id, "AcuseNotificacion_N-2", "AcuseNotificacionFile", BalBooks.Pdf(
                "ACUSE DE NOTIFICACION",
                "Numero de referencia: 2024-NOT-00123",
                "Firma electronica: QWxhZGRpbjpvcGVuIHNlc2FtZQ0KQWxhZGRpbjpvcGVu",
                "IHNlc2FtZQ1234AbCd==",
                "Sello digital: c2VsbG8gZGlnaXRhbCBkZWwgU0FU9876ZyXw",
                "Fecha de notificacion: 05/03/2024"));

            CLS_Notificacion_BAL.ValidationData data = bal.ExtractValidationData(new CLS_Notificacion_Info { Id = id, FolioAdministrativo = "N-2" });

            Assert.Equal("2024-NOT-00123", data.NoReferencia);
            // The two signature lines are joined with nothing between them, while the seal is read
            // from its single line.
            Assert.Equal("QWxhZGRpbjpvcGVuIHNlc2FtZQ0KQWxhZGRpbjpvcGVuIHNlc2FtZQ1234AbCd==", data.EFirma);
            Assert.Equal("c2VsbG8gZGlnaXRhbCBkZWwgU0FU9876ZyXw", data.SelloDigital);
            // An id with no stored acknowledgement makes the extraction throw.
            Assert.Throws<Exception>(() => bal.ExtractValidationData(new CLS_Notificacion_Info { Id = id + 1 }));
        }
    }
}
