// Stands in for Rebex.Net.SshException of the Rebex SSH libraries (paid licence, not used), for the SSH session stand-in
// (SshSession.cs).
using System;

namespace Rebex.Net
{
    /// <summary>
    /// An SSH error: the server could not be reached or refused the login.
    /// </summary>
    [Serializable]
    public class SshException : Exception
    {
        /// <summary>Creates the exception with the error behind it.</summary>
        public SshException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
