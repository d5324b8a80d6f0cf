using System;

namespace Daldevel.Protocols
{
    /// <summary>
    /// A file or folder on a remote server.
    /// </summary>
    public class RemoteFileInfo
    {
        /// <summary>Name (without the folder).</summary>
        public string Name { get; set; }

        /// <summary>Full remote path.</summary>
        public string FullName { get; set; }

        /// <summary>Size in bytes.</summary>
        public long Size { get; set; }

        /// <summary>True for a folder.</summary>
        public bool IsDirectory { get; set; }

        /// <summary>Last change time.</summary>
        public DateTime Modified { get; set; }
    }
}
