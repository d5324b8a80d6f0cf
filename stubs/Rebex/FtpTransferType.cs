// Stands in for Rebex.Net.FtpTransferType of the Rebex FTP library (paid licence, not used), for the FTP session stand-in (Ftp.cs).
using System;

namespace Rebex.Net
{
    /// <summary>
    /// How files are transferred.
    /// </summary>
    public enum FtpTransferType
    {
        /// <summary>As they are.</summary>
        Binary = 0,

        /// <summary>As text, with the line ends of the receiving side.</summary>
        Ascii = 1,
    }
}
