/*
 * Builds and holds the stored form of a shared-password master key. The constructor draws a random
 * 32-byte master key and two 32-byte salts. It encrypts the master key with a key derived from the
 * stretched passphrase and keeps a salted checksum of it. VerifyMasterkey in the provider repeats
 * these steps to unlock the key.
 */
using System;
using App;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class SharedPasswordSecurityProviderConfiguration
    {
        public SharedPasswordSecurityProviderConfiguration()
        {
        }

        public SharedPasswordSecurityProviderConfiguration(string passphrase, bool isRegistry = false)
        {
            this.IsRegistry = isRegistry;

            var masterKey = CryptoHelper.GenerateRandomBytes(32);
            var masterKeySalt = CryptoHelper.GenerateRandomBytes(32);
            var checksumSalt = CryptoHelper.GenerateRandomBytes(32);

            // VerifyMasterkey repeats this derivation, with MasterkeySalt and 132, to unlock the
            // key.
            byte[] derivedKey = CryptoHelper.DeriveKey(CryptoHelper.StretchPassword(passphrase), masterKeySalt, 132);

            this.EncryptedMasterkey = Convert.ToBase64String(CryptoHelper.EncryptRijndael(masterKey, derivedKey));
            this.MasterkeyChecksum = Convert.ToBase64String(CryptoHelper.DeriveKey(masterKey, checksumSalt, 132));
            this.MasterkeySalt = Convert.ToBase64String(masterKeySalt);
            this.ChecksumSalt = Convert.ToBase64String(checksumSalt);
        }

        public string EncryptedMasterkey { get; set; }

        public string MasterkeySalt { get; set; }

        public string MasterkeyChecksum { get; set; }

        public string ChecksumSalt { get; set; }

        public bool IsRegistry { get; set; }
    }
}
