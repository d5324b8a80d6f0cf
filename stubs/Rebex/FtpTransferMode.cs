// Stands in for Rebex.Net.FtpTransferMode of the Rebex FTP library (paid licence, not used), for the FTP session stand-in (Ftp.cs).
using System;

namespace Rebex.Net
{
    /// <summary>
    /// Transfer mode.
    /// </summary>
    public enum FtpTransferMode
    {
        /// <summary>Plain stream.</summary>
        Stream = 0,

        /// <summary>Compressed with zlib (MODE Z).</summary>
        Zlib = 1,
    }
}
