/*
 * Implements ICryptoService as a stateless adapter: each encryption, decryption, hashing, key
 * generation and configuration call goes to the static StringCipher with the same arguments, and
 * its result is returned as is. The string, byte array and stream overloads mirror one another, so
 * choosing an overload only chooses which StringCipher overload runs. DisplayName comes from the
 * string table.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Business.Entities;
namespace App
{
    public sealed class CryptoService : ICryptoService, IConnectionType
    {
        public string DisplayName
        {
            get
            {
                return StringTable.DecodeString(953977);
            }
        }

        /// <summary>
        /// Neither Encrypt overload takes a key, so any key used is chosen inside StringCipher,
        /// unlike the keyed methods below.
        /// </summary>
        public string Encrypt(byte[] data)
        {
            return StringCipher.Encrypt(data);
        }

        public string Encrypt(string value)
        {
            return StringCipher.Encrypt(value);
        }

        public string Hash(string value)
        {
            return StringCipher.Hash(value);
        }

        public byte[] Decrypt(byte[] data, string key)
        {
            return StringCipher.Decrypt(data, key);
        }

        /// <summary>
        /// Decrypt takes a key only, while EncryptWithKey and DecryptData also take a salt, so the
        /// salt used to encrypt must be supplied again to decrypt with those.
        /// </summary>
        public string Decrypt(string text, string key)
        {
            return StringCipher.Decrypt(text, key);
        }

        public string EncryptWithKey(string text, string key, string salt)
        {
            return StringCipher.EncryptWithKey(text, key, salt);
        }

        public byte[] EncryptWithKey(byte[] text, string key, string salt)
        {
            return StringCipher.EncryptWithKey(text, key, salt);
        }

        public string EncryptData(string input, string key)
        {
            return StringCipher.EncryptData(input, key);
        }

        public System.IO.Stream EncryptData(System.IO.Stream input, string key)
        {
            return StringCipher.EncryptData(input, key);
        }

        public string DecryptData(string input, string key, string salt)
        {
            return StringCipher.DecryptData(input, key, salt);
        }

        public byte[] DecryptData(byte[] input, string key, string salt)
        {
            return StringCipher.DecryptData(input, key, salt);
        }

        public byte[] GenerateKey()
        {
            return StringCipher.GenerateKey();
        }

        /// <summary>
        /// The key is optional and defaults to null. It is forwarded unchanged together with
        /// useEncryption.
        /// </summary>
        public T DeserializeConfig<T>(string name, bool useEncryption, string key = null)
        {
            return StringCipher.DeserializeConfig<T>(name, useEncryption, key);
        }

        /// <summary>
        /// The argument order differs from DeserializeConfig: here the key comes before
        /// useEncryption, and the value is passed as object.
        /// </summary>
        public void SetConfigValue(string name, object value, string key, bool useEncryption)
        {
            StringCipher.SetConfigValue(name, value, key, useEncryption);
        }

    }
}
