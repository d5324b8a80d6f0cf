// Stands in for Rebex.Net.SshPrivateKey of the Rebex SSH libraries (paid licence, not used), for the SFTP and SSH session
// stand-ins (Sftp.cs, SshSession.cs); SSH.NET reads the key.
using System;
using System.IO;

namespace Rebex.Net
{
    /// <summary>
    /// A private key to log in to an SSH server with.
    /// </summary>
    public class SshPrivateKey
    {
        /// <summary>Reads a key (OpenSSH or PEM text), opened with <paramref name="password"/> when it is encrypted.</summary>
        public SshPrivateKey(byte[] data, string password)
        {
            using (MemoryStream stream = new MemoryStream(data))
            {
                this.Key = string.IsNullOrEmpty(password) ? new Renci.SshNet.PrivateKeyFile(stream) : new Renci.SshNet.PrivateKeyFile(stream, password);
            }
        }

        /// <summary>Reads a key file, opened with <paramref name="password"/> when it is encrypted.</summary>
        public SshPrivateKey(string path, string password)
            : this(File.ReadAllBytes(path), password)
        {
        }

        internal Renci.SshNet.PrivateKeyFile Key { get; private set; }
    }
}
