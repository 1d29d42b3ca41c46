using System.Collections.Generic;
using System.Diagnostics;
using BuzonTributarioCore.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using Xunit;

namespace BuzonTributario.Tests
{
    /// <summary>FIEL files made by openssl, and the FIEL record as its form stores it.</summary>
    internal static class Fiel
    {
        /// <summary>Runs openssl in the folder; the test fails with its error output when it fails.</summary>
        public static void OpenSsl(string folder, string arguments)
        {
            var info = new ProcessStartInfo("openssl", arguments) { WorkingDirectory = folder, UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
            using (Process process = Process.Start(info))
            {
                process.StandardOutput.ReadToEnd();
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, error);
            }
        }

        /// <summary>The FIEL record with the .cer (and the .key) as attachments of RutaCertificado (RutaKey); gives its id.</summary>
        public static int Store(byte[] certificate, byte[] key = null)
        {
            int id = Functions.InsertinBook(CLS_FielTemporal_BAL.BookName, new List<CLS_FieldValues>
            {
                new CLS_FieldValues("RutaCertificado", "fiel.cer"), new CLS_FieldValues("RutaKey", "fiel.key"),
                new CLS_FieldValues("RFC", "AAA010101AAA"), new CLS_FieldValues("ClavePrivada", "secreta")
            });
            CLS_BookInfo book = new CLS_Book().GetBook(CLS_FielTemporal_BAL.BookName);
            new CLS_FileFieldAttachmentBAL().Save(new CLS_FileFieldAttachInfo { BookId = book.Id, SectionType = "E", RowId = id, FieldName = "RutaCertificado", FileName = "fiel.cer", FileData = certificate });
            if (key != null)
                new CLS_FileFieldAttachmentBAL().Save(new CLS_FileFieldAttachInfo { BookId = book.Id, SectionType = "E", RowId = id, FieldName = "RutaKey", FileName = "fiel.key", FileData = key });
            return id;
        }
    }
}
