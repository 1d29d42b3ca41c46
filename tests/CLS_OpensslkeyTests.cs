/*
 * Checks that CLS_Opensslkey.SignString signs text with an RSA private key held in an encrypted
 * PKCS#8 DER file, and that it refuses a wrong password. The static constructor runs once for the
 * class. It makes a temporary folder and uses the openssl command line to create a 2048-bit key
 * and a self-signed DER certificate from that key. Each test re-encrypts the same key with other
 * PKCS#8 options, so the certificate's public key can check every signature.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using BuzonTributarioCore.Classes;
using Xunit;

namespace BuzonTributario.Tests
{
    public class CLS_OpensslkeyTests
    {
        private const string Password = "Clave12345ñ";
        /// <summary>
        /// A GUID-named folder under the temp path, so separate runs do not pick up each other's
        /// key files.
        /// </summary>
        private static readonly string Folder = Path.Combine(Path.GetTempPath(), "opensslkey-" + Guid.NewGuid().ToString("N"));

        static CLS_OpensslkeyTests()
        {
            Directory.CreateDirectory(Folder);
            OpenSsl("genpkey -algorithm RSA -pkeyopt rsa_keygen_bits:2048 -out plain.pem");
            // The certificate is built from the same plain.pem that MakeKey encrypts, which is why
            // its public key matches every encrypted key.
            OpenSsl("req -new -x509 -key plain.pem -subj /CN=PRUEBA -days 2 -outform DER -out fiel.cer");
        }

        /// <summary>
        /// Uses the shared folder as the working directory, so the bare file names in the arguments
        /// resolve inside it.
        /// </summary>
        private static void OpenSsl(string arguments) => Fiel.OpenSsl(Folder, arguments);

        private static string MakeKey(string name, string pkcs8Options)
        {
            // The output is written to the folder as name.key, so each test's distinct name keeps
            // its encrypted key apart from the others.
            OpenSsl($"pkcs8 -topk8 -in plain.pem {pkcs8Options} -outform DER -passout pass:{Password} -out {name}.key");
            return Path.Combine(Folder, name + ".key");
        }

        [Theory]
        [InlineData("des3", "-v2 des3")]
        [InlineData("aes", "-v2 aes-256-cbc -v2prf hmacWithSHA1")]
        public void SignString_SignsWithTheEncryptedKey(string name, string pkcs8Options)
        {
            string text = "f3c1a2b4-0000-4d4e-9f00-112233445566|AAA010101AAA|00001000000500000001";
            string signature = new CLS_Opensslkey().SignString(MakeKey(name, pkcs8Options), Password, text);

            X509Certificate2 certificate = new X509Certificate2(Path.Combine(Folder, "fiel.cer"));
            RSACryptoServiceProvider publicKey = (RSACryptoServiceProvider)certificate.PublicKey.Key;
            // The result must be Base64 text of an RSA SHA-1 signature over the UTF-8 bytes of the
            // same text, or the verification fails.
            Assert.True(publicKey.VerifyData(Encoding.UTF8.GetBytes(text), "SHA1", Convert.FromBase64String(signature)));
        }

        [Fact]
        public void SignString_WrongPassword_Throws()
        {
            string keyPath = MakeKey("wrong", "-v2 des3");
            // Only the exception type and a word in its message are checked.
            CryptographicException error = Assert.Throws<CryptographicException>(() => new CLS_Opensslkey().SignString(keyPath, "otra", "texto"));
            Assert.Contains("contraseña", error.Message);
        }
    }
}
