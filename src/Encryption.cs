/*
 * Encrypts strings into Base64 text and back. The text's UTF-16 bytes are run through AES with a
 * key and IV derived by Rfc2898DeriveBytes from a fixed password and salt. Both methods derive
 * them the same way, so output only decrypts with the same constants. Because the IV is derived
 * rather than random, the same text always produces the same ciphertext.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace AlriNo
{
    public static class Encryption
    {
        /// <summary>
        /// The password for key derivation in both methods; changing it makes earlier ciphertexts
        /// undecryptable.
        /// </summary>
        private static string m_EncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";

        public static string Encrypt(string clearText)
        {
            string cipherText = "";
            // Null or empty input returns an empty string without touching AES.
            if (!string.IsNullOrEmpty(clearText))
            {
                byte[] clearBytes = Encoding.Unicode.GetBytes(clearText);
                using (Aes txEncAes = Aes.Create())
                {
                    Rfc2898DeriveBytes txEncPdb = new Rfc2898DeriveBytes(m_EncryptionKey, Encoding.ASCII.GetBytes("SALT_PLACEHOLDER"));
                    // Successive GetBytes calls continue one derived stream, so the 16 IV bytes
                    // follow the 32 key bytes. Decrypt must draw them in the same order, and the
                    // 32-byte key selects AES-256.
                    txEncAes.Key = txEncPdb.GetBytes(32);
                    txEncAes.IV = txEncPdb.GetBytes(16);
                    using (MemoryStream txEncMs = new MemoryStream())
                    {
                        using (CryptoStream txEncCs = new CryptoStream(txEncMs, txEncAes.CreateEncryptor(), CryptoStreamMode.Write))
                        {
                            txEncCs.Write(clearBytes, 0, clearBytes.Length);
                            // Close writes the final padded block before the stream is read. For
                            // example, 5 characters give 10 UTF-16 bytes, padded to 16, which
                            // Base64 turns into 24 characters.
                            txEncCs.Close();
                        }
                        cipherText = Convert.ToBase64String(txEncMs.ToArray());
                    }
                }
            }
            return cipherText;
        }

        public static string Decrypt(string cipherText)
        {
            string clearText = "";

            if (!string.IsNullOrEmpty(cipherText))
            {
                // Spaces are turned back into '+', the Base64 character that URL and form decoding
                // turns into a space.
                cipherText = cipherText.Replace(" ", "+");
                // Text that is not valid Base64 throws here. A wrong key or damaged data usually
                // throws on Close, when the padding is checked.
                byte[] cipherBytes = Convert.FromBase64String(cipherText);
                using (Aes txDecAes = Aes.Create())
                {
                    Rfc2898DeriveBytes txDecPdb = new Rfc2898DeriveBytes(m_EncryptionKey, Encoding.ASCII.GetBytes("SALT_PLACEHOLDER"));
                    txDecAes.Key = txDecPdb.GetBytes(32);
                    txDecAes.IV = txDecPdb.GetBytes(16);
                    using (MemoryStream txDecMs = new MemoryStream())
                    {
                        using (CryptoStream txDecCs = new CryptoStream(txDecMs, txDecAes.CreateDecryptor(), CryptoStreamMode.Write))
                        {
                            txDecCs.Write(cipherBytes, 0, cipherBytes.Length);
                            txDecCs.Close();
                        }
                        // Decodes as UTF-16 to match the Encoding.Unicode used in Encrypt.
                        clearText = Encoding.Unicode.GetString(txDecMs.ToArray());
                    }
                }
            }
            return clearText;
        }
    }
}
