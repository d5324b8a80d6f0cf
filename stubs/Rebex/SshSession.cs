// Stands in for Rebex.Net.SshSession of the Rebex SSH libraries (paid licence, not used): an SSH connection other sessions
// may tunnel through; SSH.NET does the work.
using System;
using Rebex.Security.Cryptography;

namespace Rebex.Net
{
    /// <summary>
    /// An SSH connection: connect, check the server's key, log in.
    /// </summary>
    public class SshSession : IDisposable, ISocketFactory
    {
        private readonly SshConnector connector = new SshConnector();
        private Renci.SshNet.SshClient client;

        /// <summary>Raised for the questions of a keyboard-interactive login.</summary>
        public event SshAuthenticationRequestEventHandler AuthenticationRequest;

        /// <summary>The server's host key, known once connected.</summary>
        public SshFingerprint Fingerprint
        {
            get { return this.connector.Fingerprint; }
        }

        /// <summary>This session.</summary>
        public SshSession Session
        {
            get { return this; }
        }

        /// <summary>Connects to a server and reads its host key; throws <see cref="SshException"/> when it can't be reached.</summary>
        public void Connect(string serverName, int serverPort)
        {
            this.connector.Connect(serverName, serverPort, null, 30000, (m, e) => new SshException(m, e));
        }

        /// <summary>Logs in with a password.</summary>
        public void Authenticate(string userName, string password)
        {
            this.Authenticate(userName, password, null);
        }

        /// <summary>Logs in with a private key.</summary>
        public void Authenticate(string userName, SshPrivateKey privateKey)
        {
            this.Authenticate(userName, null, privateKey);
        }

        /// <summary>Logs in with a password and a private key.</summary>
        public void Authenticate(string userName, string password, SshPrivateKey privateKey)
        {
            Renci.SshNet.SshClient ssh = new Renci.SshNet.SshClient(this.connector.Info(userName, null, 30000, this.connector.Methods(this, userName, password, privateKey, this.AuthenticationRequest)));
            this.connector.Login(ssh, (m, e) => new SshException(m, e));
            this.client = ssh;
        }

        /// <summary>What a session that should connect through this one is given.</summary>
        public ISocketFactory ToSocketFactory()
        {
            return this;
        }

        /// <summary>Closes the connection.</summary>
        public void Dispose()
        {
            if (this.client != null)
            {
                this.client.Dispose();
                this.client = null;
            }
        }
    }
}
