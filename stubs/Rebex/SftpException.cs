// Stands in for Rebex.Net.SftpException of the Rebex SFTP library (paid licence, not used): the error an SFTP exchange ends
// with, for the SFTP session stand-in (Sftp.cs).
using System;

namespace Rebex.Net
{
    /// <summary>
    /// An SFTP error: the server could not be reached, refused the login or failed a command.
    /// </summary>
    [Serializable]
    public class SftpException : Exception
    {
        /// <summary>Creates the exception with the error behind it.</summary>
        public SftpException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
