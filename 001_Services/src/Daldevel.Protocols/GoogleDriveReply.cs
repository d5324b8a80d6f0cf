using System;

namespace Daldevel.Protocols
{
    /// <summary>
    /// A <see cref="CommandReply"/> of <see cref="GoogleDriveClient"/>, tied to the call that asked for it.
    /// </summary>
    [Serializable]
    public class GoogleDriveReply : CommandReply
    {
        /// <summary>Identifier the call returned.</summary>
        public IntPtr ActionId { get; set; }

        /// <summary>Why the call failed, when it did.</summary>
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// Asks the user for a fingerprint (the answer comes as an encrypted text).
    /// </summary>
    public delegate AuthorizationResponse FingerprintRequestEventHandler(object sender);
}
