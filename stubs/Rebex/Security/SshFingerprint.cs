// Stands in for the SSH host key fingerprint of the Rebex SSH libraries (paid licence, not used), for the SFTP and SSH
// session stand-ins (Sftp.cs, SshSession.cs).
using System;
using System.Linq;

namespace Rebex.Security.Cryptography
{
    /// <summary>
    /// The fingerprint of a server's host key.
    /// </summary>
    public class SshFingerprint
    {
        private readonly byte[] md5;
        private readonly byte[] hostKey;

        internal SshFingerprint(byte[] md5, byte[] hostKey)
        {
            this.md5 = md5;
            this.hostKey = hostKey;
        }

        internal bool Matches(byte[] key)
        {
            return key != null && key.SequenceEqual(this.hostKey);
        }

        /// <summary>The MD5 fingerprint, as colon-separated hex pairs ("a1:b2:...").</summary>
        public override string ToString()
        {
            return string.Join(":", this.md5.Select(b => b.ToString("x2")));
        }
    }
}
