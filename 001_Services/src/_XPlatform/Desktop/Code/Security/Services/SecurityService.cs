/*
 * Wraps the platform keychain: certificate lookups with an in-memory cache, and generic password
 * items keyed by service and account. Raw bytes are stored as given. SaveSerialized stores an
 * XML-serialized object as a key encrypted for the current machine name, a separator, and the
 * payload encrypted with that key, and ReadPasswordAs reverses that layout. Every save first tries
 * to add the item and falls back to updating an existing one.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Daldevel.NativeHelper;
using Daldevel.Utils;
using Foundation;
using Security;

namespace App
{
    public static class KeychainAccess
    {
        private static readonly Hashtable _certificateStore
            = new Hashtable();

        public static KeychainCertificate GetCertificate(string name)
        {
            lock (_certificateStore)
            {
                if (_certificateStore.ContainsKey(name))
                {
                    return _certificateStore[name] as KeychainCertificate;
                }

                // Only non-null results are cached, so a name that was not found is looked up in
                // the keychain again on every call.
                KeychainCertificate certificate = KeychainHelper.GetCertificatePrivateKeyPair(name);
                if (certificate != null)
                {
                    _certificateStore[name] = certificate;
                }

                return certificate;
            }
        }

        public static bool HasPrivateKey(string name)
        {
            // Null or empty names return false without touching the cache or the keychain.
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(name))
            {
                return false;
            }

            var certificate = GetCertificate(name);

            return certificate != null && certificate.PrivateKey != null;
        }

        public static bool HasCertificate(string name)
        {
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(name))
            {
                return false;
            }

            return GetCertificate(name) != null;
        }

        public static byte[] GetPassword(string service, string account)
        {
            if (!FindGenericPassword(service, account, out byte[] data))
            {
                return null;
            }

            return data;
        }

        /// <summary>
        /// Returns the default of the requested type when no item exists; the type parameter is the
        /// type the stored XML is deserialized into.
        /// </summary>
        public static ConfigValue ReadPasswordAs<ConfigValue>(string service, string account, string machineName = null)
        {
            XmlSerializer serializer = ObjectSerializer.GetSerializer(typeof(ConfigValue), null);
            if (!FindGenericPassword(service, account, out string stored))
            {
                return default(ConfigValue);
            }

            // For a value saved by SaveSerialized, the part before the separator is the encrypted
            // key; without a separator, index stays -1 and the key stays empty.
            int index = stored.IndexOf(StringCipher.Separator, StringComparison.Ordinal);
            string key = String.Empty;
            if (index > -1)
            {
                // The key part was encrypted with the saving machine's name, so reading an item
                // saved on another machine needs that name passed in.
                if (string.IsNullOrEmpty(machineName))
                {
                    machineName = Environment.MachineName;
                }

                key = StringCipher.Decrypt(stored.Substring(0, index), StringCipher.GetDefaultKey(), machineName);
            }

            // The payload starts one character after the separator; when index is -1 this is
            // Substring(0), the whole stored string.
            stored = stored.Substring(index + 1);
            stored = StringCipher.Decrypt(stored, StringCipher.GetDefaultKey(), key);
            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(stored)))
            {
                ConfigValue result = (ConfigValue)serializer.Deserialize(stream);
                // Objects that implement IPostDeserialize get a follow-up pass; for other types
                // the cast yields null.
                StringCipher.PostDeserialize(result as IPostDeserialize);
                return result;
            }
        }

        public static bool SavePassword(string service, string account, byte[] password)
        {
            if (password == null)
            {
                throw new ArgumentNullException(StringTable.DecodeString(944972));
            }

            if (string.IsNullOrEmpty(service))
            {
                throw new ArgumentNullException(StringTable.DecodeString(944983));
            }

            if (string.IsNullOrEmpty(account))
            {
                throw new ArgumentNullException(StringTable.DecodeString(945006));
            }

            // Add fails when the service and account already have an item, and also for an empty
            // array; either way update is tried, and false means both failed.
            if (!AddGenericPassword(service, account, password))
            {
                if (!UpdateGenericPassword(service, account, password))
                {
                    return false;
                }
            }

            return true;
        }

        public static bool SaveSerialized(string service, string account, object value, string key)
        {
            // The key is ensured before the argument checks; the same key then encrypts the
            // payload and is itself stored encrypted.
            key = StringCipher.EnsureKey(key);
            if (value == null)
            {
                throw new ArgumentNullException(StringTable.DecodeString(1574));
            }

            if (string.IsNullOrEmpty(service))
            {
                throw new ArgumentNullException(StringTable.DecodeString(944983));
            }

            if (string.IsNullOrEmpty(account))
            {
                throw new ArgumentNullException(StringTable.DecodeString(945006));
            }

            string serialized = ObjectSerializer.Serialize(value);
            // An object that serializes to nothing is not stored, and the method returns false
            // rather than throwing.
            if (String.IsNullOrEmpty(serialized))
            {
                return false;
            }

            serialized = StringCipher.Encrypt(serialized, StringCipher.GetDefaultKey(), key);
            // Builds the encrypted key, the separator and the encrypted payload; the key half is
            // bound to Environment.MachineName, which matches the default that ReadPasswordAs
            // uses.
            string stored = StringCipher.Encrypt(key, StringCipher.GetDefaultKey(), Environment.MachineName) + StringCipher.Separator + serialized;

            if (!AddGenericPassword(service, account, stored))
            {
                if (!UpdateGenericPassword(service, account, stored))
                {
                    return false;
                }
            }

            return true;
        }

        #region Generic Passwords

        private static bool AddGenericPassword(string service, string account, string password)

        {
            if (string.IsNullOrEmpty(password))
            {
                return false;
            }

            return AddGenericPassword(service, account, Encoding.UTF8.GetBytes(password));
        }

        private static bool AddGenericPassword(string service, string account, byte[] password)
        {
            // Missing service, account or data returns false without calling the keychain, which
            // sends SavePassword on to its update path.
            if (string.IsNullOrEmpty(service) || string.IsNullOrEmpty(account) || ArrayUtils.IsNullOrEmpty(password))
            {
                return false;
            }

            return SecKeyChain.AddGenericPassword(service, account, password) == SecStatusCode.Success;
        }

        private static bool FindGenericPassword(string service, string account, out string password)
        {
            if (FindGenericPassword(service, account, out byte[] data))
            {
                password = Encoding.UTF8.GetString(data);
                return true;
            }

            password = null;
            return false;
        }

        private static bool FindGenericPassword(string service, string account, out byte[] password)
        {
            // Any status other than Success, including a missing item, is reported as not found
            // with a null output.
            if (SecKeyChain.FindGenericPassword(service, account, out byte[] data) == SecStatusCode.Success)
            {
                password = data;
                return true;
            }

            password = null;
            return false;
        }

        private static bool UpdateGenericPassword(string service, string account, byte[] password)
        {
            return UpdateGenericPassword(service, account, NSData.FromArray(password));
        }

        private static bool UpdateGenericPassword(string service, string account, string password)
        {
            return UpdateGenericPassword(service, account, NSData.FromString(password));
        }

        private static bool UpdateGenericPassword(string service, string account, NSData password)
        {
            // The query record selects the existing item by service and account; the update record
            // carries the same identity plus the new data.
            SecRecord query = new SecRecord(SecKind.GenericPassword)
            {
                Service = service,
                Account = account,
            };

            SecRecord update = new SecRecord(SecKind.GenericPassword)
            {
                Service = service,
                Account = account,
                ValueData = password
            };

            return SecKeyChain.Update(query, update) == SecStatusCode.Success;
        }

        #endregion
    }
}
