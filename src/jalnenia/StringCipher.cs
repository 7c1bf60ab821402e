/*
 * Lays out the output as salt (16 bytes), IV (16), AES-CBC cipher text, then a 32-byte HMAC-SHA256
 * over all of that, in Base64. DeriveKeys stretches the passphrase into 64 bytes: the first 32 are
 * the AES key and the last 32 the HMAC key. Decrypt checks the length and the MAC before
 * decrypting anything.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace jalnenia
{
    /// <summary>
    /// AES with a key derived from the passphrase (PBKDF2, a fresh salt and IV each time) and an
    /// HMAC over the result, in Base64. Decrypt throws on anything that is not cipher text made
    /// with the same passphrase. An empty text stays empty both ways.
    /// </summary>
    public static class StringCipher
    {
        private const int SaltSize = 16;
        private const int IvSize = 16;
        private const int MacSize = 32;
        /// <summary>
        /// Encrypt and Decrypt must use the same count; any other count derives different keys, so
        /// existing texts fail the MAC.
        /// </summary>
        private const int Iterations = 10000;

        public static string Encrypt(string plainText, string passPhrase)
        {
            if (string.IsNullOrEmpty(plainText))
                return "";
            byte[] salt = RandomNumberGenerator.GetBytes(SaltSize);
            byte[] keys = DeriveKeys(passPhrase, salt);
            using (Aes aes = Aes.Create())
            {
                // A 32-byte key makes this AES-256.
                aes.Key = keys.Take(32).ToArray();
                aes.GenerateIV();
                // CBC with the default PKCS7 padding gives a cipher length that is a multiple of
                // 16, at least one block.
                byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), aes.IV);
                byte[] body = salt.Concat(aes.IV).Concat(cipher).ToArray();
                // The MAC covers the salt and IV as well, so changing any byte fails verification.
                return Convert.ToBase64String(body.Concat(HMACSHA256.HashData(keys.Skip(32).ToArray(), body)).ToArray());
            }
        }

        public static string Decrypt(string cipherText, string passPhrase)
        {
            if (string.IsNullOrEmpty(cipherText))
                return "";
            byte[] data = Convert.FromBase64String(cipherText);
            // The shortest valid input is 16 + 16 + 16 + 32 = 80 bytes, one padded block. Input
            // that is not valid Base64 throws from FromBase64String before this check.
            if (data.Length < SaltSize + IvSize + 16 + MacSize)
                throw new CryptographicException("Not a cipher text");
            byte[] body = data.Take(data.Length - MacSize).ToArray();
            byte[] keys = DeriveKeys(passPhrase, body.Take(SaltSize).ToArray());
            byte[] mac = HMACSHA256.HashData(keys.Skip(32).ToArray(), body);
            // FixedTimeEquals takes the same time wherever the two MACs differ.
            if (!CryptographicOperations.FixedTimeEquals(mac, data.Skip(body.Length).ToArray()))
                throw new CryptographicException("Not a cipher text of this passphrase");
            using (Aes aes = Aes.Create())
            {
                aes.Key = keys.Take(32).ToArray();
                byte[] iv = body.Skip(SaltSize).Take(IvSize).ToArray();
                return Encoding.UTF8.GetString(aes.DecryptCbc(body.Skip(SaltSize + IvSize).ToArray(), iv));
            }
        }

        private static byte[] DeriveKeys(string passPhrase, byte[] salt)
        {
            // A null passphrase derives the same keys as an empty one.
            return Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(passPhrase ?? ""), salt, Iterations, HashAlgorithmName.SHA256, 64);
        }
    }
}
