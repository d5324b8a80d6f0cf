using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Daldevel.Utils
{
    /// <summary>
    /// AES encryption and hashing primitives.
    /// </summary>
    public static class EncryptionUtils
    {
        private const int Pbkdf2Iterations = 10000;

        #region AES with IV

        /// <summary>
        /// AES-CBC (PKCS7) encryption with a random IV written before the cipher text.
        /// </summary>
        /// <param name="data">Plain bytes.</param>
        /// <param name="key">A 16, 24 or 32 byte key.</param>
        public static byte[] AesWithIVEncrypt(byte[] data, byte[] key)
        {
            if (data == null)
            {
                return null;
            }
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.GenerateIV();
                using (MemoryStream output = new MemoryStream())
                {
                    output.Write(aes.IV, 0, aes.IV.Length);
                    using (ICryptoTransform encryptor = aes.CreateEncryptor())
                    using (CryptoStream crypto = new CryptoStream(output, encryptor, CryptoStreamMode.Write))
                    {
                        crypto.Write(data, 0, data.Length);
                        crypto.FlushFinalBlock();
                        return output.ToArray();
                    }
                }
            }
        }

        /// <summary>
        /// Reverses <see cref="AesWithIVEncrypt"/>; throws <see cref="CryptographicException"/> when the key is wrong.
        /// </summary>
        public static byte[] AesWithIVDecrypt(byte[] data, byte[] key)
        {
            if (data == null)
            {
                return null;
            }
            if (data.Length < 32 || data.Length % 16 != 0)
            {
                throw new CryptographicException("The encrypted data is not valid.");
            }
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                byte[] iv = new byte[16];
                Buffer.BlockCopy(data, 0, iv, 0, iv.Length);
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    return decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                }
            }
        }

        #endregion

        #region Password based

        /// <summary>
        /// Encrypts a text with a password: AES-256-CBC with a key derived by PBKDF2 (random salt); returns
        /// base64 of salt + IV + cipher text.
        /// </summary>
        public static string Encrypt(string text, string password)
        {
            if (text == null)
            {
                return null;
            }
            byte[] salt = new byte[16];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(salt);
            }
            byte[] key;
            using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(password ?? string.Empty, salt, Pbkdf2Iterations))
            {
                key = derive.GetBytes(32);
            }
            byte[] encrypted = AesWithIVEncrypt(Encoding.UTF8.GetBytes(text), key);
            byte[] result = new byte[salt.Length + encrypted.Length];
            Buffer.BlockCopy(salt, 0, result, 0, salt.Length);
            Buffer.BlockCopy(encrypted, 0, result, salt.Length, encrypted.Length);
            return Convert.ToBase64String(result);
        }

        /// <summary>
        /// Same as <see cref="Encrypt"/>: AES-256 with a key derived from <paramref name="password"/>, in base64.
        /// </summary>
        public static string AESEncrypt(this string text, string password)
        {
            return Encrypt(text, password);
        }

        /// <summary>
        /// Reverses <see cref="AESEncrypt"/>; throws <see cref="CryptographicException"/> when the password is wrong.
        /// </summary>
        public static string AESDecrypt(this string encrypted, string password)
        {
            if (encrypted == null)
            {
                return null;
            }
            byte[] data = Convert.FromBase64String(encrypted);
            if (data.Length < 16 + 32)
            {
                throw new CryptographicException("The encrypted text is not valid.");
            }
            byte[] salt = new byte[16];
            Buffer.BlockCopy(data, 0, salt, 0, salt.Length);
            byte[] cipher = new byte[data.Length - salt.Length];
            Buffer.BlockCopy(data, salt.Length, cipher, 0, cipher.Length);
            byte[] key;
            using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(password ?? string.Empty, salt, Pbkdf2Iterations))
            {
                key = derive.GetBytes(32);
            }
            return Encoding.UTF8.GetString(AesWithIVDecrypt(cipher, key));
        }

        /// <summary>
        /// Encrypts a text the way the GibberishAES JavaScript library (and "openssl enc -aes-256-cbc -a") decrypts it:
        /// "Salted__" + 8-byte salt + AES-256-CBC cipher text, key and IV from MD5-based EVP_BytesToKey, in base64.
        /// </summary>
        public static string GibberishAesEncrypt(string text, string password)
        {
            byte[] salt = new byte[8];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(salt);
            }
            byte[] passwordBytes = Encoding.UTF8.GetBytes(password ?? string.Empty);
            byte[] keyAndIv = new byte[48];
            byte[] previous = new byte[0];
            using (MD5 md5 = MD5.Create())
            {
                for (int filled = 0; filled < keyAndIv.Length;)
                {
                    byte[] input = new byte[previous.Length + passwordBytes.Length + salt.Length];
                    Buffer.BlockCopy(previous, 0, input, 0, previous.Length);
                    Buffer.BlockCopy(passwordBytes, 0, input, previous.Length, passwordBytes.Length);
                    Buffer.BlockCopy(salt, 0, input, previous.Length + passwordBytes.Length, salt.Length);
                    previous = md5.ComputeHash(input);
                    int count = Math.Min(previous.Length, keyAndIv.Length - filled);
                    Buffer.BlockCopy(previous, 0, keyAndIv, filled, count);
                    filled += count;
                }
            }
            byte[] key = new byte[32];
            byte[] iv = new byte[16];
            Buffer.BlockCopy(keyAndIv, 0, key, 0, 32);
            Buffer.BlockCopy(keyAndIv, 32, iv, 0, 16);
            byte[] plain = Encoding.UTF8.GetBytes(text ?? string.Empty);
            byte[] cipher;
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                aes.IV = iv;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                }
            }
            byte[] result = new byte[16 + cipher.Length];
            Buffer.BlockCopy(Encoding.ASCII.GetBytes("Salted__"), 0, result, 0, 8);
            Buffer.BlockCopy(salt, 0, result, 8, 8);
            Buffer.BlockCopy(cipher, 0, result, 16, cipher.Length);
            return Convert.ToBase64String(result);
        }

        #endregion

        #region Hashes

        private static HashAlgorithm CreateHashAlgorithm(string name)
        {
            switch ((name ?? string.Empty).Replace("-", string.Empty).ToUpperInvariant())
            {
                case "MD5": return MD5.Create();
                case "SHA256": return SHA256.Create();
                case "SHA384": return SHA384.Create();
                case "SHA512": return SHA512.Create();
                default: return SHA1.Create();
            }
        }

        /// <summary>
        /// Lower-case hexadecimal SHA-1 of the UTF-8 text.
        /// </summary>
        public static string CreateSHAHash(string text)
        {
            using (SHA1 sha = SHA1.Create())
            {
                return StringUtils.ByteArrayToHexString(sha.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty))).ToLowerInvariant();
            }
        }

        /// <summary>
        /// Lower-case hexadecimal MD5 of the UTF-8 text.
        /// </summary>
        public static string CreateMD5Hash(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                return StringUtils.ByteArrayToHexString(md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty))).ToLowerInvariant();
            }
        }

        /// <summary>
        /// A random 16-byte salt in base64.
        /// </summary>
        public static string GenerateSalt()
        {
            byte[] salt = new byte[16];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(salt);
            }
            return Convert.ToBase64String(salt);
        }

        /// <summary>
        /// Salted password hash in the ASP.NET membership format: base64 of HASH(salt bytes + UTF-16 password).
        /// </summary>
        /// <param name="password">The password.</param>
        /// <param name="salt">Salt from <see cref="GenerateSalt"/> (base64).</param>
        /// <param name="algorithm">"SHA1" (default), "SHA256", "SHA512" or "MD5".</param>
        public static string HashPassword(string password, string salt, string algorithm)
        {
            byte[] passwordBytes = Encoding.Unicode.GetBytes(password ?? string.Empty);
            byte[] saltBytes;
            try
            {
                saltBytes = Convert.FromBase64String(salt ?? string.Empty);
            }
            catch (FormatException)
            {
                saltBytes = Encoding.UTF8.GetBytes(salt);
            }
            byte[] input = new byte[saltBytes.Length + passwordBytes.Length];
            Buffer.BlockCopy(saltBytes, 0, input, 0, saltBytes.Length);
            Buffer.BlockCopy(passwordBytes, 0, input, saltBytes.Length, passwordBytes.Length);
            using (HashAlgorithm hash = CreateHashAlgorithm(algorithm))
            {
                return Convert.ToBase64String(hash.ComputeHash(input));
            }
        }

        #endregion
    }
}
