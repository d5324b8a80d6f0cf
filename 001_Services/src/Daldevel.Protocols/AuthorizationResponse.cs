using System;
using System.Security.Cryptography;
using System.Text;

namespace Daldevel.Protocols
{
    /// <summary>
    /// A secret (password, passphrase, fingerprint) kept encrypted in memory with a key that lives only in this
    /// process, and handed to the protocol clients.
    /// </summary>
    public sealed class AuthorizationResponse
    {
        private static readonly byte[] ProcessKey = CreateKey();
        private readonly byte[] protectedData;

        internal AuthorizationResponse(string text)
        {
            this.protectedData = Daldevel.Utils.EncryptionUtils.AesWithIVEncrypt(Encoding.UTF8.GetBytes(text ?? string.Empty), ProcessKey);
        }

        private static byte[] CreateKey()
        {
            byte[] key = new byte[32];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(key);
            }
            return key;
        }

        internal static AuthorizationResponse FromText(string text)
        {
            return new AuthorizationResponse(text);
        }

        internal string Reveal()
        {
            return Encoding.UTF8.GetString(Daldevel.Utils.EncryptionUtils.AesWithIVDecrypt(this.protectedData, ProcessKey));
        }

        internal static string Reveal(AuthorizationResponse value)
        {
            return value == null ? string.Empty : value.Reveal();
        }
    }
}
