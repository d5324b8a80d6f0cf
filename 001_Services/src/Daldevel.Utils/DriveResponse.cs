using System;
using System.Net;

namespace Daldevel.Utils
{
    /// <summary>
    /// The answer to a download of an online drive file: HTTP status, last change and content.
    /// </summary>
    public class DriveResponse
    {
        /// <summary>HTTP status of the answer.</summary>
        public HttpStatusCode StatusCode { get; set; }

        /// <summary>Last change of the file on the server.</summary>
        public DateTime LastModified { get; set; }

        /// <summary>Content of the file (empty when unchanged or missing).</summary>
        public byte[] ByteArray { get; set; }

        /// <summary>Content as UTF-8 text.</summary>
        public string Text
        {
            get { return StringUtils.FromBytes(this.ByteArray); }
        }
    }
}
