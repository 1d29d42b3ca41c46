/*
 * Runs the SAT sync jobs of CLS_Execute with no portal or browser, and runs the declaration, acuse
 * and tramite parsers over generated PDFs, checking error messages, Temp copies of the FIEL, log
 * rows and parsed amounts. Each test builds its books with BalBooks before using any BAL, because
 * those tables are not there otherwise. The FIEL tests first make a certificate and an encrypted
 * key with OpenSSL and store them through Fiel.Store. Log rows are read straight from the header
 * table of the log book.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using BuzonTributarioCore.BusinessLayer;
using BuzonTributarioCore.DataLayer;
using BuzonTributarioCore.EntityObjects;
using LORVAVEX.EVRERA.DataAccess;
using LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using Newtonsoft.Json.Linq;
using Xunit;

namespace BuzonTributario.Tests
{
    /// <summary>The SAT sync jobs as the menu options start them (no portal, no engine), and the parsing that follows a read page.</summary>
    public class SatJobsTests : IDisposable
    {
        /// <summary>
        /// xUnit builds one instance of this class per test, so each test gets a fresh folder,
        /// config and logged-in user.
        /// </summary>
        private readonly TestDatabase db = new TestDatabase();

        /// <summary>
        /// Restores the previous working directory and deletes the folder after each test.
        /// </summary>
        public void Dispose() => db.Dispose();

        /// <summary>
        /// OpenSSL runs inside db.Folder, so relative names such as plain.pem and in.cer are
        /// written there.
        /// </summary>
        private void OpenSsl(string arguments) => Fiel.OpenSsl(db.Folder, arguments);

        /// <summary>The FIEL as its form stores it: record plus .cer and encrypted .key attachments; gives the stored files' bytes.</summary>
        private (byte[] cer, byte[] key) StoreFiel()
        {
            // Self-signed certificate valid for 30 days, written in DER as in.cer; the unencrypted
            // private key goes to plain.pem for the next step.
            OpenSsl("req -new -x509 -newkey rsa:2048 -nodes -keyout plain.pem -subj /CN=PRUEBA -days 30 -outform DER -out in.cer");
            // Converts the key to passphrase-encrypted PKCS#8 in DER, the format of a FIEL .key
            // file.
            OpenSsl("pkcs8 -topk8 -in plain.pem -v2 des3 -outform DER -passout pass:secreta -out in.key");
            // The original bytes are kept so the tests can compare the copies the jobs write to
            // Temp byte for byte.
            var files = (cer: File.ReadAllBytes(Path.Combine(db.Folder, "in.cer")), key: File.ReadAllBytes(Path.Combine(db.Folder, "in.key")));
            Fiel.Store(files.cer, files.key);
            return files;
        }

        /// <summary>
        /// Maps every header row through the DAL's entity mapper. The query has no ORDER BY, so
        /// callers that use Last() rely on the database's read order.
        /// </summary>
        private List<CLS_Bitacora_Info> LogRows()
            => SqlHelper.ExecuteDatatable("SELECT * FROM " + new CLS_MAESTRA().GetHeaderTableName(CLS_Bitacora_BAL.BookName), db.System)
                .Rows.Cast<DataRow>().Select(new CLS_Bitacora_DAL(db.System).GetEntityObject).ToList();

        /// <summary>
        /// Constructed only for its side effect of creating the tables of both book structures.
        /// </summary>
        private void SyncBooks() => new BalBooks(new CLS_FielTemporal_BAL().GetBookStructure("BuzonTributario"), new CLS_Bitacora_BAL().GetBookStructure("BuzonTributario"));

        [Fact]
        public void SyncContacts_WritesTheFielToTempNavigatesAndEndsAtItsTimeOutWithTheLogRowFailed()
        {
            SyncBooks();
            var stored = StoreFiel();
            var exec = new CLS_Execute();

            exec.SyncContacts(new List<string> { "1" });    // TimeOut is whole minutes: 1 is the shortest bounded run

            // The message is prefixed with the job name, and the log row keeps the same text
            // without the prefix.
            Assert.Equal("SyncContacts: Tiempo de espera finalizado.", exec.ErrorMessage);
            // The job writes the stored .cer and .key into Temp under the working folder before it
            // navigates.
            Assert.Equal(stored.cer, File.ReadAllBytes(Path.Combine(db.Folder, "Temp", "fiel.cer")));
            Assert.Equal(stored.key, File.ReadAllBytes(Path.Combine(db.Folder, "Temp", "fiel.key")));
            // Single() also checks that the job wrote exactly one log row.
            CLS_Bitacora_Info row = LogRows().Single();
            Assert.Equal((CLS_Bitacora_Info.SyncProcessType.Contactos, false, "Tiempo de espera finalizado."), (row.SyncProcess, row.OkExecuted, row.Observation));
            // A TimeOut of 1 minute gives a run of about 60 s, and the 59–90 s range leaves room
            // for start-up delay.
            Assert.InRange((row.EndDate.Value - row.InitialDate).TotalSeconds, 59, 90);
        }

        [Fact]
        public void SyncJobs_WithoutFielFailAtTheCheck_AndTheFielCheckClosesItsLogRowFailedAtTheBrowser()
        {
            SyncBooks();
            var exec = new CLS_Execute();
            // No FIEL is stored yet, so the job stops at its configuration check.
            exec.SyncComunicados(new List<string> { "1" });
            Assert.Equal("SyncComunicados: No se tiene configurado la fiel", exec.ErrorMessage);
            Assert.Null(LogRows().Single().EndDate);      // the row is written before the check and left open

            StoreFiel();
            exec = new CLS_Execute();
            // With a FIEL stored, the check passes and the job fails at the login step, because no
            // page was ever loaded.
            exec.SyncFielSat(new List<string> { "1" });

            // Each layer adds its own name in front of the message, so the text follows the call
            // chain down to the login.
            Assert.StartsWith("SyncFielSat: CheckForFiels: PerformLoginByFiel: Login_eFirmaSAT: No hay página cargada", exec.ErrorMessage);
            // Last() picks the row written by this second job, after the open row left by
            // SyncComunicados.
            CLS_Bitacora_Info row = LogRows().Last();
            Assert.Equal((CLS_Bitacora_Info.SyncProcessType.Certificados, false), (row.SyncProcess, row.OkExecuted));
            Assert.NotNull(row.EndDate);
            Assert.StartsWith("CheckForFiels: PerformLoginByFiel: Login_eFirmaSAT: No hay página cargada", row.Observation);
        }

        [Fact]
        public void FixDeclarationsAndFixAcuses_ParseTheStoredPdfsIntoJsonAndObligations()
        {
            // The tramite book is built as well, alongside the declaration and obligation books.
            new BalBooks(new CLS_Declaracion_BAL().GetBookStructure("BuzonTributario"), new CLS_DeclaracionObligacion_BAL().GetBookStructure("BuzonTributario"),
                new CLS_TramiteDevolucionCompensacion_BAL().GetBookStructure("BuzonTributario"));
            var bal = new CLS_Declaracion_BAL();
            int id = bal.Save(new CLS_Declaracion_Info { Ejercicio = 2024, Periodo = "Marzo", NoOperacion = 31234567L, Declaracion = "declaracion.pdf", Acuse = "acuse.pdf" });
            // A section heading followed by "KEY value" lines, which the parser groups under that
            // heading in DeclaracionJSON.
            bal.SaveFileDeclaration(id, "declaracion.pdf", BalBooks.Pdf("DATOS GENERALES", "RFC AAA010101AAA", "TIPO DE COMPLEMENTARIA Dejar sin efecto", "EJERCICIO 2024",
                "Declaraciones::Pagina 1 de 1"), "Declaracion");
            // Two payment concepts: ISR with 1,250 to pay, and IVA with 300 in favour and 40 to
            // pay.
            bal.SaveFileDeclaration(id, "acuse.pdf", BalBooks.Pdf("Concepto de pago 1: ISR PERSONAS MORALES", "Cantidad a pagar: 1,250",
                "Concepto de pago 2: IVA RETENCIONES", "Impuesto a favor: 300", "Cantidad a pagar: 40"), "Acuse");

            // Both call forms are exercised: null here, and a list holding the id as a string
            // below.
            bal.FixDeclarations(null);
            bal.FixAcuses(new List<string> { id.ToString() });

            CLS_Declaracion_Info read = bal.GetEntityObject(id);
            JObject general = (JObject)JObject.Parse(read.DeclaracionJSON)["DATOS GENERALES"];
            Assert.Equal(("AAA010101AAA", "Dejar sin efecto", "2024"), ((string)general["RFC"], (string)general["TIPO DE COMPLEMENTARIA"], (string)general["EJERCICIO"]));
            // The totals add the concepts: favour 0+300 = 300, charge 1250+40 = 1290.
            Assert.Equal((300m, 1290m), (read.SaldoFavor, read.SaldoCargo));
            var obligaciones = new CLS_DeclaracionObligacion_BAL();
            // Obligations are looked up by operation number together with concept name.
            CLS_DeclaracionObligacion_Info isr = obligaciones.GetEntityObject(31234567L, "ISR PERSONAS MORALES");
            Assert.Equal((0m, 1250m), (isr.SaldoFavor, isr.SaldoCargo));
            Assert.Equal((300m, 40m), (obligaciones.GetEntityObject(31234567L, "IVA RETENCIONES").SaldoFavor, obligaciones.GetEntityObject(31234567L, "IVA RETENCIONES").SaldoCargo));

            bal.FixAcuses(null);                              // a second pass updates the same concepts
            // The same Id shows that the second pass updated the existing concept and did not
            // insert a new one.
            Assert.Equal(isr.Id, obligaciones.GetEntityObject(31234567L, "ISR PERSONAS MORALES").Id);
        }

        [Fact]
        public void FixTramites_AttachesTheAuthorisingResolutionToItsTramite_AndTheAcuseReciboGivesItsOperationNumber()
        {
            new BalBooks(new CLS_Notificacion_BAL().GetBookStructure("BuzonTributario"), new CLS_TramiteDevolucionCompensacion_BAL().GetBookStructure("BuzonTributario"));
            var tramites = new CLS_TramiteDevolucionCompensacion_BAL();
            // Assert.Throws matches the exact Exception type, not a subclass.
            Assert.Throws<Exception>(() => tramites.FixTramites(null));   // no notifications yet
            int tramiteId = tramites.Save(new CLS_TramiteDevolucionCompensacion_Info { NumeroControl = "DC2024000123" });
            int otherId = tramites.Save(new CLS_TramiteDevolucionCompensacion_Info { NumeroControl = "DC2024000999" });
            var notificaciones = new CLS_Notificacion_BAL();
            byte[] resolution = BalBooks.Pdf("RESOLUCION", "Numero de control: DC2024000123", "Importe autorizado: 5,000");
            // One authorising resolution for the first tramite, and a requirement that only names
            // the second tramite.
            foreach (var (acto, pdf) in new[] { ("DEVOLUCION AUTORIZADA TOTAL", resolution), ("REQUERIMIENTO", BalBooks.Pdf("Numero de control: DC2024000999")) })
            {
                int id = notificaciones.Save(new CLS_Notificacion_Info { FechaRecuperacion = DateTime.Today, FolioAdministrativo = acto, ActoAdministrativo = acto });
                notificaciones.SaveFile(id, acto + ".pdf", CLS_Notificacion_Info.FieldNames.ActoAdministrativoFile, pdf);
            }

            tramites.FixTramites(null);

            // The resolution is attached under a name built from its control number. The tramite
            // named only in the REQUERIMIENTO gets no acuse.
            Assert.Equal("ResolucionTramite_DC2024000123.pdf", tramites.GetEntityObject(tramiteId).Acuse);
            Assert.Equal(resolution, File.ReadAllBytes(tramites.DownloadFile(tramiteId, "Acuse")));
            Assert.True(string.IsNullOrEmpty(tramites.GetEntityObject(otherId).Acuse));

            // The relative path lands in db.Folder, because TestDatabase made it the current
            // directory.
            File.WriteAllBytes("acuse.pdf", BalBooks.Pdf("ACUSE DE RECIBO", "Numero de operacion", "4567890", "Fecha 01/02/2024"));
            // The operation number is taken from the line that follows "Numero de operacion".
            Assert.Equal("4567890", tramites.GetNoOperacionFromAcuseReciboFile(Path.Combine(db.Folder, "acuse.pdf")));
        }
    }
}
