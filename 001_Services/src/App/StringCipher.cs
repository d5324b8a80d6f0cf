using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Daldevel.Utils;

namespace App
{
    /// <summary>
    /// Encrypts the secrets the program stores (passwords, connection strings, exported entries, backups) and
    /// computes the hashes it keeps to check passwords.
    /// </summary>
    /// <remarks>
    /// Format of an encrypted value: version byte (1), 16-byte salt, 16-byte IV, AES-256-CBC cipher text and a
    /// 32-byte HMAC-SHA256 of everything before it. The AES and HMAC keys are derived from the passphrase (and the
    /// optional entropy text) with PBKDF2; a wrong passphrase fails the HMAC check.
    /// </remarks>
    public static class StringCipher
    {
        private const byte FormatVersion = 1;
        private const int SaltSize = 16;
        private const int IvSize = 16;
        private const int MacSize = 32;
        private const int Iterations = 10000;
        private static readonly byte[] HashSalt = Encoding.UTF8.GetBytes("Daldevel.StringCipher.Hash");

        /// <summary>
        /// Separates two encrypted parts stored in one text (never produced by the base64 output).
        /// </summary>
        public const string Separator = "|";

        #region Bytes

        private static void DeriveKeys(string key, string entropy, byte[] salt, out byte[] aesKey, out byte[] macKey)
        {
            string passphrase = (key ?? string.Empty) + "\u0000" + (entropy ?? string.Empty);
            using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(Encoding.UTF8.GetBytes(passphrase), salt, Iterations))
            {
                aesKey = derive.GetBytes(32);
                macKey = derive.GetBytes(32);
            }
        }

        private static byte[] EncryptCore(byte[] data, string key, string entropy)
        {
            byte[] salt = new byte[SaltSize];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(salt);
            }
            byte[] aesKey;
            byte[] macKey;
            DeriveKeys(key, entropy, salt, out aesKey, out macKey);
            byte[] cipher = EncryptionUtils.AesWithIVEncrypt(data, aesKey);
            byte[] result = new byte[1 + SaltSize + cipher.Length + MacSize];
            result[0] = FormatVersion;
            Buffer.BlockCopy(salt, 0, result, 1, SaltSize);
            Buffer.BlockCopy(cipher, 0, result, 1 + SaltSize, cipher.Length);
            using (HMACSHA256 hmac = new HMACSHA256(macKey))
            {
                byte[] mac = hmac.ComputeHash(result, 0, result.Length - MacSize);
                Buffer.BlockCopy(mac, 0, result, result.Length - MacSize, MacSize);
            }
            return result;
        }

        private static byte[] DecryptCore(byte[] data, string key, string entropy)
        {
            if (data == null || data.Length < 1 + SaltSize + IvSize + 16 + MacSize || data[0] != FormatVersion)
            {
                throw new CryptographicException("The data is not encrypted in a known format.");
            }
            byte[] salt = new byte[SaltSize];
            Buffer.BlockCopy(data, 1, salt, 0, SaltSize);
            byte[] aesKey;
            byte[] macKey;
            DeriveKeys(key, entropy, salt, out aesKey, out macKey);
            using (HMACSHA256 hmac = new HMACSHA256(macKey))
            {
                byte[] mac = hmac.ComputeHash(data, 0, data.Length - MacSize);
                int diff = 0;
                for (int i = 0; i < MacSize; i++)
                {
                    diff |= mac[i] ^ data[data.Length - MacSize + i];
                }
                if (diff != 0)
                {
                    throw new CryptographicException("The key is not valid for this data.");
                }
            }
            byte[] cipher = new byte[data.Length - 1 - SaltSize - MacSize];
            Buffer.BlockCopy(data, 1 + SaltSize, cipher, 0, cipher.Length);
            return EncryptionUtils.AesWithIVDecrypt(cipher, aesKey);
        }

        /// <summary>
        /// Encrypts bytes with a key and an entropy text (both needed to decrypt).
        /// </summary>
        public static byte[] Encrypt(byte[] data, string key, string entropy)
        {
            return data == null ? null : EncryptCore(data, key, entropy);
        }

        /// <summary>
        /// Decrypts bytes made by <see cref="Encrypt(byte[], string, string)"/>; throws <see cref="CryptographicException"/> when the key or entropy is wrong.
        /// </summary>
        public static byte[] Decrypt(byte[] data, string key, string entropy)
        {
            return data == null ? null : DecryptCore(data, key, entropy);
        }

        /// <summary>
        /// Decrypts bytes encrypted by <see cref="Encrypt(byte[], string, string)"/> with an empty entropy or
        /// <see cref="EncryptStream"/>; null when the key is wrong or the data damaged.
        /// </summary>
        public static byte[] DecryptBytes(byte[] data, string key)
        {
            if (data == null)
            {
                return null;
            }
            try
            {
                return DecryptCore(data, key, null);
            }
            catch (CryptographicException)
            {
                return null;
            }
        }

        /// <summary>
        /// Encrypts the rest of a stream; returns a new memory stream positioned at its start.
        /// </summary>
        public static Stream EncryptStream(Stream stream, string key)
        {
            byte[] data;
            using (MemoryStream memory = new MemoryStream())
            {
                if (stream.CanSeek)
                {
                    stream.Position = 0;
                }
                StreamUtils.Copy(stream, memory);
                data = memory.ToArray();
            }
            return new MemoryStream(EncryptCore(data, key, null), false);
        }

        #endregion

        #region Texts

        /// <summary>
        /// Encrypts a text; returns base64 (empty text stays empty).
        /// </summary>
        public static string Encrypt(string text, string key)
        {
            return Encrypt(text, key, null);
        }

        /// <summary>
        /// Encrypts a text with a key and an entropy text; returns base64 (empty text stays empty).
        /// </summary>
        public static string Encrypt(string text, string key, string entropy)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text ?? string.Empty;
            }
            return Convert.ToBase64String(EncryptCore(Encoding.UTF8.GetBytes(text), key, entropy));
        }

        /// <summary>
        /// Decrypts a text made by <see cref="Encrypt(string, string)"/>; throws <see cref="CryptographicException"/> when the key is wrong.
        /// </summary>
        public static string Decrypt(string text, string key)
        {
            return Decrypt(text, key, null);
        }

        /// <summary>
        /// Decrypts a text made by <see cref="Encrypt(string, string, string)"/>; throws <see cref="CryptographicException"/> when the key or entropy is wrong.
        /// </summary>
        public static string Decrypt(string text, string key, string entropy)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            byte[] data;
            try
            {
                data = Convert.FromBase64String(text.Trim());
            }
            catch (FormatException ex)
            {
                throw new CryptographicException("The text is not encrypted.", ex);
            }
            return Encoding.UTF8.GetString(DecryptCore(data, key, entropy));
        }

        /// <summary>
        /// Encrypts a stored password or secret (same format as <see cref="Encrypt(string, string)"/>).
        /// </summary>
        public static string EncryptString(string text, string key)
        {
            return Encrypt(text, key, null);
        }

        /// <summary>
        /// Encrypts a stored password or secret with an entropy text.
        /// </summary>
        public static string EncryptString(string text, string key, string entropy)
        {
            return Encrypt(text, key, entropy);
        }

        /// <summary>
        /// Decrypts a text made by <see cref="EncryptString(string, string)"/>.
        /// </summary>
        public static string DecryptString(string text, string key)
        {
            return Decrypt(text, key, null);
        }

        /// <summary>
        /// Decrypts a text made by <see cref="EncryptString(string, string, string)"/>.
        /// </summary>
        public static string DecryptString(string text, string key, string entropy)
        {
            return Decrypt(text, key, entropy);
        }

        /// <summary>
        /// Encrypts a connection string or database password for storage in the data source settings.
        /// </summary>
        public static string EncodeConnectionString(string text, string key)
        {
            return Encrypt(text, key, "ConnectionString");
        }

        /// <summary>
        /// Reverses <see cref="EncodeConnectionString"/>.
        /// </summary>
        public static string DecodeConnectionString(string text, string key)
        {
            return Decrypt(text, key, "ConnectionString");
        }

        /// <summary>
        /// Encrypts a data source password (FTP and the like).
        /// </summary>
        public static string RDMEncrypt(string text, string key)
        {
            return Encrypt(text, key, "RDM");
        }

        /// <summary>
        /// Reverses <see cref="RDMEncrypt"/>.
        /// </summary>
        public static string RDMDecrypt(string text, string key)
        {
            return Decrypt(text, key, "RDM");
        }

        #endregion

        #region Keys

        /// <summary>
        /// The program's built-in key, used where no user key exists (for instance to protect a random key stored beside its data).
        /// </summary>
        public static string GetDefaultKey()
        {
            return "D4ld3v3l-RDM-" + Encoding.ASCII.GetString(new byte[] { 0x4B, 0x65, 0x79, 0x2D, 0x32, 0x30, 0x31, 0x30 });
        }

        /// <summary>
        /// Returns the key, or a new random 256-bit key (base64) when it is empty.
        /// </summary>
        public static string EnsureKey(string key)
        {
            if (!string.IsNullOrEmpty(key))
            {
                return key;
            }
            byte[] bytes = new byte[32];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }
            return Convert.ToBase64String(bytes);
        }

        /// <summary>
        /// A key derived from a password (PBKDF2, fixed salt), base64; the same password gives the same key.
        /// </summary>
        public static string GetSecureKey(string password)
        {
            using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(Encoding.UTF8.GetBytes(password ?? string.Empty), HashSalt, Iterations))
            {
                return Convert.ToBase64String(derive.GetBytes(32));
            }
        }

        /// <summary>
        /// Calls the post-deserialization step of an object read from storage, if it has one.
        /// </summary>
        public static void PostDeserialize(object value)
        {
            if (value == null)
            {
                return;
            }
            MethodInfo method = value.GetType().GetMethod("PostDeserialize", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null);
            if (method != null)
            {
                method.Invoke(value, null);
            }
        }

        #endregion

        #region Crypto service

        /// <summary>
        /// Encrypts bytes with the program's built-in key; returns base64.
        /// </summary>
        public static string Encrypt(byte[] data)
        {
            return data == null ? null : Convert.ToBase64String(EncryptCore(data, GetDefaultKey(), null));
        }

        /// <summary>
        /// Encrypts a text with the program's built-in key; returns base64.
        /// </summary>
        public static string Encrypt(string value)
        {
            return Encrypt(value, GetDefaultKey(), null);
        }

        /// <summary>
        /// Decrypts bytes encrypted with a key (see <see cref="EncryptWithKey(byte[], string, string)"/> without salt);
        /// throws <see cref="CryptographicException"/> when the key is wrong.
        /// </summary>
        public static byte[] Decrypt(byte[] data, string key)
        {
            return Decrypt(data, key, null);
        }

        /// <summary>
        /// Salted hash of a text (see <see cref="ComputeHash(string)"/>).
        /// </summary>
        public static string Hash(string value)
        {
            return ComputeHash(value);
        }

        /// <summary>
        /// Encrypts a text with a key and a salt; returns base64 (decrypted by <see cref="DecryptData(string, string, string)"/>).
        /// </summary>
        public static string EncryptWithKey(string text, string key, string salt)
        {
            return Encrypt(text, key, salt);
        }

        /// <summary>
        /// Encrypts bytes with a key and a salt (decrypted by <see cref="DecryptData(byte[], string, string)"/>).
        /// </summary>
        public static byte[] EncryptWithKey(byte[] data, string key, string salt)
        {
            return Encrypt(data, key, salt);
        }

        /// <summary>
        /// Encrypts a text with a key; returns base64 (decrypted by <see cref="Decrypt(string, string)"/>).
        /// </summary>
        public static string EncryptData(string input, string key)
        {
            return Encrypt(input, key, null);
        }

        /// <summary>
        /// Encrypts the content of a stream with a key (see <see cref="EncryptStream"/>).
        /// </summary>
        public static Stream EncryptData(Stream input, string key)
        {
            return EncryptStream(input, key);
        }

        /// <summary>
        /// Decrypts a text made by <see cref="EncryptWithKey(string, string, string)"/>; throws <see cref="CryptographicException"/> when the key or salt is wrong.
        /// </summary>
        public static string DecryptData(string input, string key, string salt)
        {
            return Decrypt(input, key, salt);
        }

        /// <summary>
        /// Decrypts bytes made by <see cref="EncryptWithKey(byte[], string, string)"/>; throws <see cref="CryptographicException"/> when the key or salt is wrong.
        /// </summary>
        public static byte[] DecryptData(byte[] input, string key, string salt)
        {
            return Decrypt(input, key, salt);
        }

        /// <summary>
        /// A new random 256-bit key.
        /// </summary>
        public static byte[] GenerateKey()
        {
            byte[] key = new byte[32];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(key);
            }
            return key;
        }

        private static string ConfigPath(string name)
        {
            string folder = Path.Combine(AppDirectories.OptionsDirectory, "Config");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, name + ".config");
        }

        /// <summary>
        /// Writes a named configuration value (serialized to XML) in the options folder, encrypted with the key (or the
        /// built-in key) when <paramref name="useEncryption"/> is set.
        /// </summary>
        public static void SetConfigValue(string name, object value, string key, bool useEncryption)
        {
            string path = ConfigPath(name);
            if (value == null)
            {
                File.Delete(path);
                return;
            }
            string text = ObjectSerializer.Serialize(value);
            File.WriteAllText(path, useEncryption ? Encrypt(text, string.IsNullOrEmpty(key) ? GetDefaultKey() : key, name) : text, Encoding.UTF8);
        }

        /// <summary>
        /// Reads a named configuration value written by <see cref="SetConfigValue"/>; the default value when there is none.
        /// Throws <see cref="CryptographicException"/> when the key is wrong.
        /// </summary>
        public static T DeserializeConfig<T>(string name, bool useEncryption, string key = null)
        {
            string path = ConfigPath(name);
            if (!File.Exists(path))
            {
                return default(T);
            }
            string text = File.ReadAllText(path, Encoding.UTF8);
            if (useEncryption)
            {
                text = Decrypt(text, string.IsNullOrEmpty(key) ? GetDefaultKey() : key, name);
            }
            return ObjectSerializer.Deserialize<T>(text, true);
        }

        #endregion

        #region Hashes

        private static string Hex(byte[] bytes)
        {
            return StringUtils.ByteArrayToHexString(bytes).ToLowerInvariant();
        }

        /// <summary>
        /// Salted SHA-256 of a text in lower-case hexadecimal (used for offline password checks).
        /// </summary>
        public static string ComputeHash(string text)
        {
            using (System.Security.Cryptography.SHA256 sha = System.Security.Cryptography.SHA256.Create())
            {
                byte[] textBytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
                byte[] input = new byte[HashSalt.Length + textBytes.Length];
                Buffer.BlockCopy(HashSalt, 0, input, 0, HashSalt.Length);
                Buffer.BlockCopy(textBytes, 0, input, HashSalt.Length, textBytes.Length);
                return Hex(sha.ComputeHash(input));
            }
        }

        /// <summary>
        /// Salted SHA-256 of a secure string's text (see <see cref="ComputeHash(string)"/>).
        /// </summary>
        public static string ComputeHash(System.Security.SecureString text)
        {
            return ComputeHash(StringUtils.FromSecureString(text));
        }

        /// <summary>
        /// MD5 of the UTF-8 text in lower-case hexadecimal.
        /// </summary>
        public static string ComputeMd5(string text)
        {
            return EncryptionUtils.CreateMD5Hash(text);
        }

        /// <summary>
        /// Slow salted hash of a password (PBKDF2), base64.
        /// </summary>
        public static string CreateHash(string password)
        {
            return GetSecureKey(password);
        }

        /// <summary>
        /// Salted SHA-512 of a text, base64.
        /// </summary>
        public static string GetHash(string text)
        {
            using (SHA512 sha = SHA512.Create())
            {
                byte[] textBytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
                byte[] input = new byte[HashSalt.Length + textBytes.Length];
                Buffer.BlockCopy(HashSalt, 0, input, 0, HashSalt.Length);
                Buffer.BlockCopy(textBytes, 0, input, HashSalt.Length, textBytes.Length);
                return Convert.ToBase64String(sha.ComputeHash(input));
            }
        }

        /// <summary>
        /// SHA-256 of the UTF-8 text in lower-case hexadecimal.
        /// </summary>
        public static string SHA256(string text)
        {
            using (System.Security.Cryptography.SHA256 sha = System.Security.Cryptography.SHA256.Create())
            {
                return Hex(sha.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty)));
            }
        }

        /// <summary>
        /// Salted password hash (see <see cref="EncryptionUtils.HashPassword"/>).
        /// </summary>
        public static string HashPassword(string password, string salt, string algorithm)
        {
            return EncryptionUtils.HashPassword(password, salt, algorithm);
        }

        #endregion
    }
}
