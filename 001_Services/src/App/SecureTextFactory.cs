using Daldevel.Protocols;

namespace App
{
    /// <summary>
    /// Wraps secrets into the encrypted containers the protocol clients take.
    /// </summary>
    public static class SecureTextFactory
    {
        /// <summary>
        /// A container holding <paramref name="text"/> encrypted in memory (empty for null).
        /// </summary>
        public static AuthorizationResponse EncryptToSecureContainer(string text)
        {
            return AuthorizationResponse.FromText(text ?? string.Empty);
        }
    }
}
