/*
 * Checks reading the temporary FIEL record. The certificate's expiry is taken from the stored
 * attachment, and the expiry check over the configured projects writes that date back to the
 * record. The certificate is generated with openssl in the test folder, then stored through
 * Fiel.Store once BalBooks has created the book.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using BuzonTributarioCore.BusinessLayer;
using BuzonTributarioCore.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.CHK_NET.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using Xunit;

namespace BuzonTributario.Tests
{
    public class BusinessLayer_FielTemporalTests : IDisposable
    {
        /// <summary>
        /// The certificate's end date in UTC. The assertions convert the read values to universal
        /// or local time before comparing.
        /// </summary>
        private static readonly DateTime NotAfterUtc = new DateTime(2030, 12, 31, 23, 59, 59, DateTimeKind.Utc);
        private readonly TestDatabase db = new TestDatabase();

        public void Dispose() => db.Dispose();

        /// <summary>A self-signed certificate (DER, as the SAT's .cer) valid until the given date, made by openssl.</summary>
        private byte[] MakeCertificate()
        {
            // A minimal CA configuration, with its index and serial files, lets openssl ca
            // self-sign the request with its own key and set exact start and end dates.
            File.WriteAllText(Path.Combine(db.Folder, "ca.cnf"), "[ca]\ndefault_ca = d\n[d]\ndatabase = index.txt\nnew_certs_dir = .\nserial = serial\ndefault_md = sha256\npolicy = p\n[p]\ncommonName = supplied\n");
            File.WriteAllText(Path.Combine(db.Folder, "index.txt"), "");
            File.WriteAllText(Path.Combine(db.Folder, "serial"), "01\n");
            OpenSsl("req -new -newkey rsa:2048 -nodes -keyout fiel.pem -subj /CN=PRUEBA -out fiel.csr");
            OpenSsl($"ca -batch -config ca.cnf -selfsign -keyfile fiel.pem -in fiel.csr -startdate 20240101000000Z -enddate {NotAfterUtc:yyyyMMddHHmmss}Z -out fiel.crt");
            // The certificate is converted to DER form, which is what gets stored and read back.
            OpenSsl("x509 -in fiel.crt -outform DER -out fiel.cer");
            return File.ReadAllBytes(Path.Combine(db.Folder, "fiel.cer"));
        }

        private void OpenSsl(string arguments) => Fiel.OpenSsl(db.Folder, arguments);

        /// <summary>The FIEL record as the book's form captures it: the .cer as attachment of RutaCertificado.</summary>
        private int CaptureFiel(byte[] certificate)
        {
            new BalBooks(new CLS_FielTemporal_BAL().GetBookStructure("BuzonTributario"));
            return Fiel.Store(certificate);
        }

        [Fact]
        public void GetExpirationDate_IsTheNotAfterOfTheStoredCertificate()
        {
            int id = CaptureFiel(MakeCertificate());
            // Deleting the file leaves only the stored copy, so reading with the flag set to true
            // must use that copy.
            File.Delete(Path.Combine(db.Folder, "fiel.cer"));
            var bal = new CLS_FielTemporal_BAL();

            CLS_FielTemporalInfo fiel = bal.GetFielInfo();
            Assert.Equal((id, "AAA010101AAA", "secreta"), (fiel.Id, fiel.RFC, fiel.ClavePrivada));
            Assert.Equal(NotAfterUtc, bal.GetExpirationDate(fiel, true).ToUniversalTime());
            // With the flag set to false the call throws, and a null record throws as well.
            Assert.Throws<Exception>(() => bal.GetExpirationDate(fiel, false));            // "fiel.cer" is not a file here
            Assert.Throws<Exception>(() => bal.GetExpirationDate(null, true));
        }

        [Fact]
        public void VerifyExpirationDateFiels_StoresTheExpiryOfEachProjectsFiel()
        {
            CaptureFiel(MakeCertificate());
            var projects = new List<CLS_ProjectInfo>
            {
                new CLS_ProjectInfo { Id = 1, ConfigurationName = "Empresa", PasswordServer = "localhost", PasswordUser = "sa", PasswordPassword = "x", EbookDatabase = "BTSystem" },
                new CLS_ProjectInfo { Id = 2, ConfigurationName = "Sin Fiel", PasswordServer = "localhost", PasswordUser = "sa", PasswordPassword = "x", EbookDatabase = "OtraEmpresa" }
            };
            // VerifyExpirationDateFiels reads its projects from this project.sys in the test
            // folder. The second project names a different database, yet the run must not throw.
            using (var writer = new StreamWriter(Path.Combine(db.Folder, "project.sys")))
                new XmlSerializer(typeof(List<CLS_ProjectInfo>)).Serialize(writer, projects);

            new CLS_FielTemporal_BAL().VerifyExpirationDateFiels();

            // The stored expiry is in local time, so the UTC end date is converted before
            // comparing.
            Assert.Equal(NotAfterUtc.ToLocalTime(), new CLS_FielTemporal_BAL().GetFielInfo().FechaVencimiento);
        }
    }
}
