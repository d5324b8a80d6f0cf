// Stands in for Rebex.Net.FtpException of the Rebex FTP library (paid licence, not used): the error an FTP
// exchange ends with, carrying the server's reply. The program's FTP work is done by FluentFTP.
using System;
using System.Globalization;

namespace Rebex.Net
{
    /// <summary>
    /// An FTP error; <see cref="Exception.Message"/> holds the server reply ("430 Authentication required. ").
    /// </summary>
    [Serializable]
    public class FtpException : Exception
    {
        /// <summary>Creates the exception from a server reply.</summary>
        public FtpException(string message)
            : base(message)
        {
            this.ReplyCode = ParseCode(message);
        }

        /// <summary>Creates the exception from a server reply and the error behind it.</summary>
        public FtpException(string message, Exception innerException)
            : base(message, innerException)
        {
            this.ReplyCode = ParseCode(message);
        }

        /// <summary>The three-digit FTP reply code, 0 when the message has none.</summary>
        public int ReplyCode { get; private set; }

        private static int ParseCode(string message)
        {
            int code;
            if (!string.IsNullOrEmpty(message) && message.Length >= 3 && int.TryParse(message.Substring(0, 3), NumberStyles.None, CultureInfo.InvariantCulture, out code))
            {
                return code;
            }
            return 0;
        }
    }
}
