// Stands in for the SSH transport of the Rebex SSH libraries (paid licence, not used), shared by the SFTP session and SSH
// session stand-ins (Sftp.cs, SshSession.cs): the server's key is read first, then the login is made; SSH.NET does the work.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using Rebex.Security.Cryptography;
using Renci.SshNet;
using Renci.SshNet.Common;

namespace Rebex.Net
{
    /// <summary>
    /// Key exchange and login of an SSH connection.
    /// </summary>
    internal sealed class SshConnector
    {
        private string host;
        private int port;

        /// <summary>The server's host key, known once connected.</summary>
        public SshFingerprint Fingerprint { get; private set; }

        /// <summary>
        /// Connects, reads the server's host key and closes (the login opens the session); throws
        /// <paramref name="error"/>'s exception when the server can't be reached.
        /// </summary>
        public void Connect(string serverName, int serverPort, Proxy proxy, int timeout, Func<string, Exception, Exception> error)
        {
            this.host = serverName;
            this.port = serverPort;
            this.Fingerprint = null;
            using (SshClient probe = new SshClient(this.Info("-", proxy, timeout, new NoneAuthenticationMethod("-"))))
            {
                probe.HostKeyReceived += (sender, e) => this.Fingerprint = new SshFingerprint(e.FingerPrint, e.HostKey);
                try
                {
                    probe.Connect();
                }
                catch (SshAuthenticationException)
                {
                }
                catch (Exception ex) when (ex is SocketException || ex is SshException || ex is ProxyException)
                {
                    throw error(ex.Message, ex);
                }
            }
            if (this.Fingerprint == null)
            {
                throw error("No host key was received from " + serverName + ".", null);
            }
        }

        /// <summary>
        /// The login methods for a password and/or a private key; keyboard-interactive prompts are answered with the
        /// password, then handed to <paramref name="request"/>.
        /// </summary>
        public AuthenticationMethod[] Methods(object sender, string userName, string password, SshPrivateKey privateKey, SshAuthenticationRequestEventHandler request)
        {
            List<AuthenticationMethod> methods = new List<AuthenticationMethod>();
            if (privateKey != null)
            {
                methods.Add(new PrivateKeyAuthenticationMethod(userName, privateKey.Key));
            }
            if (password != null)
            {
                methods.Add(new PasswordAuthenticationMethod(userName, password));
                KeyboardInteractiveAuthenticationMethod interactive = new KeyboardInteractiveAuthenticationMethod(userName);
                interactive.AuthenticationPrompt += (s, e) =>
                {
                    SshAuthenticationRequestEventArgs args = new SshAuthenticationRequestEventArgs(e.Instruction, e.Prompts, password);
                    request?.Invoke(sender, args);
                };
                methods.Add(interactive);
            }
            return methods.ToArray();
        }

        /// <summary>The settings of a connection to the server given to <see cref="Connect"/>.</summary>
        public ConnectionInfo Info(string userName, Proxy proxy, int timeout, params AuthenticationMethod[] methods)
        {
            ConnectionInfo info = proxy == null || proxy.ProxyType == ProxyType.None
                ? new ConnectionInfo(this.host, this.port, userName, methods)
                : new ConnectionInfo(this.host, this.port, userName, proxy.ToProxyTypes(), proxy.Host, proxy.Port, proxy.Credentials?.UserName ?? string.Empty, proxy.Credentials?.Password ?? string.Empty, methods);
            info.Timeout = TimeSpan.FromMilliseconds(timeout);
            return info;
        }

        /// <summary>Opens <paramref name="client"/>, trusting only the host key read by <see cref="Connect"/>.</summary>
        public void Login(BaseClient client, Func<string, Exception, Exception> error)
        {
            client.HostKeyReceived += (sender, e) => e.CanTrust = this.Fingerprint != null && this.Fingerprint.Matches(e.HostKey);
            try
            {
                client.Connect();
            }
            catch (SshAuthenticationException ex)
            {
                throw error("Authentication failed: " + ex.Message, ex);
            }
            catch (Exception ex) when (ex is SocketException || ex is SshException || ex is ProxyException)
            {
                throw error(ex.Message, ex);
            }
        }
    }
}
