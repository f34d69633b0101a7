/*
 * Encrypts and decrypts strings with AES in CBC mode, using as key the SHA-256 hash of a
 * passphrase, so any passphrase length yields a 256-bit key. Encrypt puts a fresh random IV ahead
 * of the ciphertext and base64-encodes both. Decrypt splits the IV back off the front, so the two
 * methods must be paired and given the same passphrase. GetCryptoKey reads that passphrase from an
 * application setting, and Instance is a shared object.
 */
using System;
using System.Configuration;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace DataExchange.Types
{
    /// <summary>
    /// Encrypts serialized packages: base64 of a random IV followed by AES-CBC of the UTF-8 text,
    /// under the SHA-256 hash of the key.
    /// </summary>
    public class EncryptionHelper
    {
        private const string CryptoKeySetting = "DECustomDataSerializationEncryptionKey";
        private static readonly EncryptionHelper instance = new EncryptionHelper();

        public static EncryptionHelper Instance
        {
            get { return instance; }
        }

        public string GetCryptoKey()
        {
            string key = ConfigurationManager.AppSettings[CryptoKeySetting];
            // A missing setting throws ConfigurationErrorsException naming the setting.
            if (key == null)
                throw new ConfigurationErrorsException(string.Format("The application setting '{0}' is missing.", CryptoKeySetting));
            return key;
        }

        public string Encrypt(string text, string key)
        {
            using (Aes aes = CreateAes(key))
            using (MemoryStream output = new MemoryStream())
            {
                // The IV is written unencrypted before the CryptoStream starts, so it fills the
                // first 16 bytes of the result.
                output.Write(aes.IV, 0, aes.IV.Length);
                using (CryptoStream crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(text);
                    crypto.Write(bytes, 0, bytes.Length);
                }
                // ToArray runs after the CryptoStream has been disposed, because disposal writes
                // the final padded block.
                return Convert.ToBase64String(output.ToArray());
            }
        }

        public string Decrypt(string text, string key)
        {
            byte[] bytes = Convert.FromBase64String(text);
            using (Aes aes = CreateAes(key))
            {
                // BlockSize is in bits, 128 for AES, so the IV is 16 bytes; for example, 48
                // decoded bytes split into a 16-byte IV and 32 bytes of ciphertext.
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(bytes, iv, iv.Length);
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    // Decrypts the whole remainder in one call and removes the padding that
                    // Encrypt's CryptoStream added.
                    byte[] plain = decryptor.TransformFinalBlock(bytes, iv.Length, bytes.Length - iv.Length);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }

        private static Aes CreateAes(string key)
        {
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            using (SHA256 sha = SHA256.Create())
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
            return aes;
        }
    }
}
