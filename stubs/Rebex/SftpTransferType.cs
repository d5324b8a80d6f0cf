// Stands in for Rebex.Net.SftpTransferType of the Rebex SFTP library (paid licence, not used), for the SFTP session stand-in (Sftp.cs).
using System;

namespace Rebex.Net
{
    /// <summary>
    /// How files are transferred.
    /// </summary>
    public enum SftpTransferType
    {
        /// <summary>As they are.</summary>
        Binary = 0,

        /// <summary>As text.</summary>
        Ascii = 1,
    }
}
