/*
 * Encrypts and decrypts UTF-8 text with AES, using a 32-byte UTF-8 key and, as the IV, a Base64
 * salt that decodes to 16 bytes, and returns ciphertext as Base64. Both directions validate key
 * and salt first and throw a plain Exception otherwise, and GenerateIV produces a random salt
 * string in the form both expect.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Architecture
{
    public class Encryption
    {
        public static bool IsValidAESKey(string key)
        {
            // Counts UTF-8 bytes rather than characters: 32 ASCII characters pass, but 32
            // characters including one two-byte character give 33 bytes and fail.
            return IsKeyByteSizeOf(key, 32);
        }

        public static bool IsValidAESSalt(string salt)
        {
            try
            {
                // Invalid Base64 becomes false instead of an exception, and valid Base64 of any
                // other decoded length also fails.
                return Convert.FromBase64String(salt).Length == 16;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        public static bool IsKeyByteSizeOf(string key, int size)
        {
            var keyBytes = Encoding.UTF8.GetBytes(key);
            return keyBytes.Length == size;
        }

        public static string Encrypt(string plainText, string key, string salt)
        {
            if (!IsValidAESKey(key))
                throw new Exception("Error: Key must be 32 bytes long.");

            if (!IsValidAESSalt(salt))
                throw new Exception("Error: Salt must be 16 bytes long.");


            using (var aesAlg = Aes.Create())
            {
                // A 32-byte key selects AES-256.
                aesAlg.Key = Encoding.UTF8.GetBytes(key);
                aesAlg.IV = Convert.FromBase64String(salt);

                using (var msEncrypt = new MemoryStream())
                {
                    using (var csEncrypt = new CryptoStream(msEncrypt, aesAlg.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        var plainBytes = Encoding.UTF8.GetBytes(plainText);
                        csEncrypt.Write(plainBytes, 0, plainBytes.Length);
                        // Writes the padded last block, so the memory stream holds the complete
                        // ciphertext before ToArray reads it.
                        csEncrypt.FlushFinalBlock();
                        return Convert.ToBase64String(msEncrypt.ToArray());
                    }
                }
            }
        }

        public static string Decrypt(string encryptedText, string key, string salt)
        {
            if (!IsValidAESKey(key))
                throw new Exception("Error: Key must be 32 bytes long.");

            if (!IsValidAESSalt(salt))
                throw new Exception("Error: Salt must be 16 bytes long.");

            // Throws FormatException when the input is not Base64, before any AES object is
            // created.
            var cipherBytes = Convert.FromBase64String(encryptedText);

            using (var aesAlg = Aes.Create())
            {
                aesAlg.Key = Encoding.UTF8.GetBytes(key);
                aesAlg.IV = Convert.FromBase64String(salt);

                using (var msDecrypt = new MemoryStream(cipherBytes))
                {
                    using (var csDecrypt = new CryptoStream(msDecrypt, aesAlg.CreateDecryptor(), CryptoStreamMode.Read))
                    {
                        using (var srDecrypt = new StreamReader(csDecrypt))
                        {
                            // Reads the decrypted bytes as text, defaulting to UTF-8 to match
                            // Encrypt.
                            return srDecrypt.ReadToEnd();
                        }
                    }
                }
            }
        }

        public static string GenerateIV()
        {
            // Sixteen bytes matches the AES block size and the salt length IsValidAESSalt
            // requires.
            var iv = new byte[16];
            using (var rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(iv);
            }

            return Convert.ToBase64String(iv);
        }
    }
}
