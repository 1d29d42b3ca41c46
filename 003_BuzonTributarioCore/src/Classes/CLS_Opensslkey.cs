/*
 * Turns a password-protected PKCS#8 .key file into an RSA signature in three stages:
 * DecryptPrivateKeyInfo walks the outer DER with DerReader, derives the key with PBKDF2 and
 * decrypts the inner PrivateKeyInfo; ReadRsaPrivateKey walks that plaintext and resizes its
 * integers with TrimZeros and Fit; SignString imports the result and signs. DerReader is the only
 * parser: each Read returns a child reader bounded to one element's content while the parent moves
 * past it, so nested SEQUENCEs are walked in the order the ASN.1 declares them. Format, algorithm
 * and password failures raised along this path come out as a CryptographicException with a Spanish
 * message.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace BuzonTributarioCore.Classes
{
    /// <summary>
    /// Signs text with the SAT private key (.key: a PKCS#8 EncryptedPrivateKeyInfo in DER, PBES2 with
    /// PBKDF2 and DES-EDE3-CBC or AES-CBC) for the e.firma login token: RSA PKCS#1 v1.5 over SHA-1, in Base64.
    /// </summary>
    public class CLS_Opensslkey
    {
        /// <summary>
        /// These OIDs are compared as dotted text against ReadOid's output, so the scheme and the
        /// key derivation are checked before any bytes are decrypted.
        /// </summary>
        private const string OidPbes2 = "1.2.840.113549.1.5.13";
        private const string OidPbkdf2 = "1.2.840.113549.1.5.12";

        public CLS_Opensslkey()
        {
        }

        public string SignString(string keyPath, string password, string text)
        {
            byte[] privateKeyInfo = DecryptPrivateKeyInfo(File.ReadAllBytes(keyPath), password);
            RSAParameters parameters;
            // A wrong password usually fails in the padding check of the decryption, but the
            // padding can pass by chance on garbage, so a failure to parse the plaintext is also
            // reported as a wrong password.
            try
            {
                parameters = ReadRsaPrivateKey(privateKeyInfo);
            }
            catch (Exception)
            {
                throw new CryptographicException("La contraseña de la clave privada no es correcta.");
            }

            // RSACryptoServiceProvider needs D as long as the modulus and P, Q, DP, DQ and
            // InverseQ half as long, which is why ReadRsaPrivateKey runs every integer through
            // Fit.
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.ImportParameters(parameters);
                return Convert.ToBase64String(rsa.SignData(Encoding.UTF8.GetBytes(text), "SHA1"));
            }
        }

        /// <summary>
        /// EncryptedPrivateKeyInfo ::= SEQUENCE { AlgorithmIdentifier (PBES2), OCTET STRING encryptedData }.
        /// </summary>
        private static byte[] DecryptPrivateKeyInfo(byte[] der, string password)
        {
            // Tags are DER universal tags: 0x30 SEQUENCE, 0x04 OCTET STRING, 0x02 INTEGER, 0x06
            // OBJECT IDENTIFIER; a mismatch at any step throws the format error from ReadHeader.
            DerReader keyInfo = new DerReader(der).Read(0x30);
            DerReader algorithm = keyInfo.Read(0x30);
            string scheme = algorithm.ReadOid();
            if (scheme != OidPbes2)
                throw new CryptographicException($"El archivo .key usa un cifrado no soportado ({scheme}).");

            // PBES2-params is SEQUENCE { keyDerivationFunc, encryptionScheme }, read in that
            // order.
            DerReader pbes2 = algorithm.Read(0x30);
            DerReader kdf = pbes2.Read(0x30);
            if (kdf.ReadOid() != OidPbkdf2)
                throw new CryptographicException("El archivo .key usa una derivación de clave no soportada.");

            DerReader kdfParams = kdf.Read(0x30);
            byte[] salt = kdfParams.ReadBytes(0x04);
            // The iteration count is a big-endian INTEGER; ToLong folds its bytes, so 08 00 gives
            // 2048.
            int iterations = (int)ToLong(kdfParams.ReadBytes(0x02));
            // PBKDF2-params may hold an optional keyLength INTEGER after the count; it is skipped
            // because the key size comes from the cipher chosen by its OID.
            if (kdfParams.HasMore && kdfParams.PeekTag() == 0x02)
                kdfParams.ReadBytes(0x02);
            // When no prf AlgorithmIdentifier follows, PBKDF2 uses HMAC-SHA1.
            HashAlgorithmName prf = HashAlgorithmName.SHA1;
            if (kdfParams.HasMore)
                prf = PrfName(kdfParams.Read(0x30).ReadOid());

            DerReader cipherInfo = pbes2.Read(0x30);
            string cipherOid = cipherInfo.ReadOid();
            // The cipher's parameter is its IV as an OCTET STRING; the encrypted key is the second
            // member of the outer sequence, so it is read only after the whole algorithm
            // identifier.
            byte[] iv = cipherInfo.ReadBytes(0x04);
            byte[] encrypted = keyInfo.ReadBytes(0x04);

            // A null password derives the key from zero bytes, the same as an empty one.
            using (SymmetricAlgorithm cipher = CreateCipher(cipherOid))
            using (Rfc2898DeriveBytes pbkdf2 = new Rfc2898DeriveBytes(Encoding.UTF8.GetBytes(password ?? string.Empty), salt, iterations, prf))
            {
                // The derived key length follows the cipher: TripleDES.Create reports 192 bits and
                // takes 24 bytes, AES-256 takes 32.
                cipher.Key = pbkdf2.GetBytes(cipher.KeySize / 8);
                cipher.IV = iv;
                cipher.Mode = CipherMode.CBC;
                // With PKCS7 padding a wrong key usually leaves invalid padding, so
                // TransformFinalBlock throws and the catch turns it into the wrong-password
                // message.
                cipher.Padding = PaddingMode.PKCS7;
                try
                {
                    using (ICryptoTransform decryptor = cipher.CreateDecryptor())
                    {
                        return decryptor.TransformFinalBlock(encrypted, 0, encrypted.Length);
                    }
                }
                catch (CryptographicException)
                {
                    throw new CryptographicException("La contraseña de la clave privada no es correcta.");
                }
            }
        }

        /// <summary>
        /// Maps the HMAC OIDs of the PKCS#5 PRFs to the hash that Rfc2898DeriveBytes takes; any
        /// other OID throws.
        /// </summary>
        private static HashAlgorithmName PrfName(string oid)
        {
            switch (oid)
            {
                case "1.2.840.113549.2.7": return HashAlgorithmName.SHA1;
                case "1.2.840.113549.2.9": return HashAlgorithmName.SHA256;
                case "1.2.840.113549.2.10": return HashAlgorithmName.SHA384;
                case "1.2.840.113549.2.11": return HashAlgorithmName.SHA512;
                default: throw new CryptographicException($"El archivo .key usa una función PRF no soportada ({oid}).");
            }
        }

        /// <summary>
        /// The AES OIDs fix the key size, set here so the PBKDF2 step derives exactly 16, 24 or 32
        /// bytes; TripleDES keeps its default size.
        /// </summary>
        private static SymmetricAlgorithm CreateCipher(string oid)
        {
            SymmetricAlgorithm cipher;
            switch (oid)
            {
                case "1.2.840.113549.3.7": return TripleDES.Create();
                case "2.16.840.1.101.3.4.1.2": cipher = Aes.Create(); cipher.KeySize = 128; return cipher;
                case "2.16.840.1.101.3.4.1.22": cipher = Aes.Create(); cipher.KeySize = 192; return cipher;
                case "2.16.840.1.101.3.4.1.42": cipher = Aes.Create(); cipher.KeySize = 256; return cipher;
                default: throw new CryptographicException($"El archivo .key usa un cifrado no soportado ({oid}).");
            }
        }

        /// <summary>
        /// PrivateKeyInfo ::= SEQUENCE { version, AlgorithmIdentifier (rsaEncryption), OCTET STRING RSAPrivateKey };
        /// RSAPrivateKey ::= SEQUENCE { version, n, e, d, p, q, dp, dq, qinv }.
        /// </summary>
        private static RSAParameters ReadRsaPrivateKey(byte[] der)
        {
            DerReader keyInfo = new DerReader(der).Read(0x30);
            // The version INTEGER and the rsaEncryption AlgorithmIdentifier are read only to move
            // past them.
            keyInfo.ReadBytes(0x02);
            keyInfo.Read(0x30);

            // The OCTET STRING holds a second DER structure, so a new DerReader starts on its
            // bytes.
            DerReader rsaKey = new DerReader(keyInfo.ReadBytes(0x04)).Read(0x30);
            rsaKey.ReadBytes(0x02);
            // DER INTEGERs are signed, so a 2048-bit modulus is stored as 257 bytes with a leading
            // 0x00; TrimZeros drops it to 256 and half becomes (256 + 1) / 2 = 128.
            byte[] modulus = TrimZeros(rsaKey.ReadBytes(0x02));
            // Rounding up keeps half large enough when the modulus byte length is odd.
            int half = (modulus.Length + 1) / 2;
            return new RSAParameters
            {
                Modulus = modulus,
                Exponent = TrimZeros(rsaKey.ReadBytes(0x02)),
                D = Fit(rsaKey.ReadBytes(0x02), modulus.Length),
                P = Fit(rsaKey.ReadBytes(0x02), half),
                Q = Fit(rsaKey.ReadBytes(0x02), half),
                DP = Fit(rsaKey.ReadBytes(0x02), half),
                DQ = Fit(rsaKey.ReadBytes(0x02), half),
                InverseQ = Fit(rsaKey.ReadBytes(0x02), half)
            };
        }

        private static byte[] TrimZeros(byte[] value)
        {
            int start = 0;
            // Stops one byte short of the end, so an all-zero value keeps a single 0x00; an empty
            // array stays empty.
            while (start < value.Length - 1 && value[start] == 0)
                start++;
            byte[] result = new byte[value.Length - start];
            Array.Copy(value, start, result, 0, result.Length);
            return result;
        }

        /// <summary>
        /// Left-pads (or trims leading zeros of) a big-endian integer to the size RSACryptoServiceProvider expects.
        /// </summary>
        private static byte[] Fit(byte[] value, int length)
        {
            byte[] trimmed = TrimZeros(value);
            // A value still longer than its slot after trimming cannot belong to a key of this
            // modulus size.
            if (trimmed.Length > length)
                throw new CryptographicException("La clave privada no es válida.");
            byte[] result = new byte[length];
            // Right-aligns the bytes: a 127-byte P placed in a 128-byte slot gets one leading
            // zero.
            Array.Copy(trimmed, 0, result, length - trimmed.Length, trimmed.Length);
            return result;
        }

        private static long ToLong(byte[] value)
        {
            long result = 0;
            // Each byte shifts the total left by 8 bits, most significant byte first.
            foreach (byte b in value)
                result = (result << 8) | b;
            return result;
        }

        /// <summary>
        /// Reads DER elements (tag, length, content) one after another within a range of bytes.
        /// </summary>
        private class DerReader
        {
            private readonly byte[] _data;
            private int _position;
            private readonly int _end;

            public DerReader(byte[] data) : this(data, 0, data.Length)
            {
            }

            private DerReader(byte[] data, int start, int end)
            {
                _data = data;
                _position = start;
                _end = end;
            }

            public bool HasMore => _position < _end;

            /// <summary>
            /// Has no range check of its own; it is only called after HasMore.
            /// </summary>
            public byte PeekTag() => _data[_position];

            /// <summary>
            /// The child reader shares the byte array but covers only this element's content, while
            /// this reader moves past it, so siblings can still be read after the child.
            /// </summary>
            public DerReader Read(byte tag)
            {
                int length = ReadHeader(tag);
                DerReader content = new DerReader(_data, _position, _position + length);
                _position += length;
                return content;
            }

            public byte[] ReadBytes(byte tag)
            {
                int length = ReadHeader(tag);
                byte[] content = new byte[length];
                Array.Copy(_data, _position, content, 0, length);
                _position += length;
                return content;
            }

            public string ReadOid()
            {
                byte[] bytes = ReadBytes(0x06);
                StringBuilder oid = new StringBuilder();
                long value = 0;
                for (int i = 0; i < bytes.Length; i++)
                {
                    // Each OID subidentifier is base-128, big-endian, with the high bit set on
                    // every byte but its last; 0x86 0x48 gives (6 << 7) | 0x48 = 840.
                    value = (value << 7) | (uint)(bytes[i] & 0x7F);
                    if ((bytes[i] & 0x80) != 0)
                        continue;
                    // The first subidentifier packs two arcs as 40 * first + second with first
                    // capped at 2: 0x2A = 42 gives "1.2" and 0x60 = 96 gives "2.16".
                    if (oid.Length == 0)
                        oid.Append(Math.Min(value / 40, 2)).Append('.').Append(value - Math.Min(value / 40, 2) * 40);
                    else
                        oid.Append('.').Append(value);
                    value = 0;
                }
                return oid.ToString();
            }

            private int ReadHeader(byte tag)
            {
                // Needs at least a tag byte and a length byte within this reader's range.
                if (_position + 2 > _end || _data[_position] != tag)
                    throw new CryptographicException("El archivo .key no tiene el formato esperado (DER PKCS#8).");
                _position++;
                int length = _data[_position++];
                // Long form: the low 7 bits count the length bytes that follow, so 0x82 0x04 0xA8
                // means 2 bytes and a length of 1192; more than three length bytes are refused.
                if (length > 0x7F)
                {
                    int count = length & 0x7F;
                    if (count > 3 || _position + count > _end)
                        throw new CryptographicException("El archivo .key no tiene el formato esperado (DER PKCS#8).");
                    length = 0;
                    for (int i = 0; i < count; i++)
                        length = (length << 8) | _data[_position++];
                }
                // The content must end inside this reader's range, so a nested element cannot read
                // past its container.
                if (_position + length > _end)
                    throw new CryptographicException("El archivo .key no tiene el formato esperado (DER PKCS#8).");
                return length;
            }
        }
    }
}
