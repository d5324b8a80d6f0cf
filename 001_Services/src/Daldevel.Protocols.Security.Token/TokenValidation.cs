using System;

namespace Daldevel.Protocols.Security.Token
{
    /// <summary>
    /// Checks on security tokens (expiry of a token issued at a time for a lifetime).
    /// </summary>
    internal static class TokenValidation
    {
        /// <summary>True when a token issued at <paramref name="issuedUtc"/> for <paramref name="lifetime"/> has expired.</summary>
        internal static bool IsExpired(DateTime issuedUtc, TimeSpan lifetime)
        {
            return DateTime.UtcNow > issuedUtc.Add(lifetime);
        }
    }
}
