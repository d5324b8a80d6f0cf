/*
 * Produces a connected, logged-in Rebex Ftp session from a stored FtpConnection, and moves whole
 * files to and from it as in-memory streams. EnsureConnected first reuses the given session if it
 * still answers and is authenticated; otherwise it builds a new one. It applies the connection's
 * settings, then routes through either a proxy or an SSH tunnel, then runs TryConnect, TryLogin,
 * an optional directory change and the clear-command-channel step, in that order. TLS parameters
 * and SSH sessions are cached on the FtpConnection itself, so later calls with the same connection
 * reuse them. Most helpers report failure as false or null and send non-FTP exceptions to
 * AppHost.ErrorLogger.
 */
using System;
using System.Security.Authentication;
using System.Text;
using Daldevel.RemoteDesktopManager.Business;
using Rebex.Net;
using Rebex.Security.Certificates;
using Rebex.Security.Cryptography;
using Daldevel.Utils;
using Rebex;
using Rebex.Legacy;
using System.IO;

namespace App
{
    public sealed partial class FtpConnector
    {
        /// <summary>
        /// Gets Ftp session (create, reconnect...)
        /// Return an authenticated stream
        /// </summary>
        public static Ftp EnsureConnected(FtpConnection connection, Ftp ftp)
        {
            // Uses the defaults of the full overload: no starting directory, messages not
            // suppressed, and no event handlers attached.
            return EnsureConnected(connection, ftp, string.Empty, false, null, null, null, null);
        }

        /// <summary>
        /// Gets Ftp session (create, reconnect...)
        /// Return an authenticated stream
        /// </summary>
        public static Ftp EnsureConnected(FtpConnection connection, Ftp ftp, string remoteDirectory, bool suppressMessages, FtpTransferProgressEventHandler transferProgressEventHandler, FtpStateChangedEventHandler stateChangedEventHandler, FtpBatchTransferProgressEventHandler batchTransferProgressEventHandler, FtpBatchTransferProblemDetectedEventHandler batchTransferProblemDetectedEventHandler)
        {

            // Probes the existing session; any exception here just means it is unusable, and
            // control falls through to building a fresh session.
            try
            {
                if (ftp != null)
                {
                    // Exercises the connection, so a dead link throws into the catch below instead
                    // of passing the state checks.
                    ftp.KeepAlive();
                    if (ftp.State != FtpState.Disconnected)
                    {
                        if (ftp.GetConnectionState().Connected)
                        {
                            if (ftp.IsAuthenticated)
                            {
                                // Only a session that is not Disconnected, whose socket reports
                                // connected, and that is already authenticated is returned as is;
                                // any other case gets a new session.
                                return ftp;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                if (suppressMessages)
                {
                    AppHost.ErrorLogger.HandleException(Messages.ConnectionLostAttemptingReestablishConnection);
                }
            }

            // The old session object is dropped, not disposed, and the parameter is reused for the
            // replacement.
            ftp = new Ftp();

            // Handlers are attached before Connect so that state changes and progress during
            // connecting and login also reach the caller.
            if (transferProgressEventHandler != null)
            {
                ftp.TransferProgress += transferProgressEventHandler;
            }

            if (stateChangedEventHandler != null)
            {
                ftp.StateChanged += stateChangedEventHandler;
            }

            if (batchTransferProgressEventHandler != null)
            {
                ftp.BatchTransferProgress += batchTransferProgressEventHandler;
            }

            if (batchTransferProblemDetectedEventHandler != null)
            {
                ftp.BatchTransferProblemDetected += batchTransferProblemDetectedEventHandler;
            }

            ftp.TransferType = ToRebexTransferType(connection);

            try
            {
                ftp.Passive = connection.PassiveMode;
                ftp.MaxDownloadSpeed = connection.MaxDownloadSpeed;
                ftp.MaxUploadSpeed = connection.MaxUploadSpeed;

                if (connection.UseLargeBuffers)
                {
                    ftp.Options |= FtpOptions.UseLargeBuffers;
                }
                // 30 * 1000 gives 30000, which Rebex reads as milliseconds, so each blocking
                // operation waits up to 30 seconds.
                ftp.Timeout = 30 * 1000;

                // A proxy and an SSH tunnel are mutually exclusive here: the proxy settings are
                // applied only when FTP over SSH is off.
                if (!connection.UseFtpOverSsh)
                {
                    ConfigureProxy(connection, ftp);
                }
                else
                {
                    // The SSH session may come from the cache on the connection; a null result
                    // means fingerprint rejection, missing credentials or a failure already shown
                    // to the user.
                    SshSession sshSession = CreateSshSession(connection, ftp, new SshAuthenticationRequestEventHandler(OnSshAuthenticationRequest));
                    if (sshSession == null)
                    {
                        return null;
                    }
                    // The socket factory must be set before TryConnect so that the FTP connection
                    // is opened through the SSH tunnel.
                    ftp.SetSocketFactory(sshSession.ToSocketFactory());
                }

                // TryConnect and TryLogin swallow their own errors and return false, so a null
                // result from here means connect or login failed.
                if (TryConnect(connection, ftp) == false)
                {
                    return null;
                }

                bool result = TryLogin(connection, ftp);

                if (result == false)
                {
                    return null;
                }


                // The directory change runs only after login, because the server rejects commands
                // before authentication; a failure here lands in the catch below.
                if (!string.IsNullOrEmpty(remoteDirectory))
                {
                    ftp.ChangeDirectory(remoteDirectory);
                }

                // Clearing the command channel switches data transfers to secure first, so
                // SecureTransfers is set here only for secured connections where that step did not
                // run or did not succeed.
                bool isSecureTransferSupported = ToRebexSecurity(connection) != FtpSecurity.Unsecure;
                bool isCommandChannelCleared = TryClearCommandChannel(connection, ftp);

                if (isSecureTransferSupported && !isCommandChannelCleared)
                {
                    ftp.SecureTransfers = true;
                }

                return ftp;
            }
            catch (Exception ex)
            {
                // The exception is logged, and the partly configured session is still returned
                // instead of null.
                AppHost.ErrorLogger.HandleException(ex);
                return ftp;
            }
        }

        /// <summary>
        /// Does nothing when UseProxy is off, leaving the session's default direct connection.
        /// </summary>
        public static void ConfigureProxy(FtpConnection connection, Ftp ftp)
        {
            if (connection.UseProxy)
            {
                // A non-empty proxy user name selects the authenticated FtpProxy constructor;
                // otherwise the proxy is used without credentials.
                if (connection.ProxyUserName.Length > 0)
                {
                    if (connection.ProxyPassword.Length == 0)
                    {
                        // Writes back to the connection: an empty proxy password is stored as null
                        // before the credential is built.
                        connection.ProxyPassword = null;
                    }

                    // The domain form of NetworkCredential is used only when a proxy domain is
                    // set.
                    System.Net.NetworkCredential credAdministrator;
                    if (string.IsNullOrEmpty(connection.ProxyDomain))
                    {
                        credAdministrator = new System.Net.NetworkCredential(connection.ProxyUserName, connection.ProxyPassword);
                    }
                    else
                    {
                        credAdministrator = new System.Net.NetworkCredential(connection.ProxyUserName, connection.ProxyPassword, connection.ProxyDomain);
                    }

                    // Basic is the fallback for every proxy authentication type except Ntlm.
                    FtpProxyAuthentication proxyAuthentication = FtpProxyAuthentication.Basic;
                    if (connection.ProxyAuthentication == Daldevel.RemoteDesktopManager.ProxyAuthenticationType.Ntlm)
                    {
                        proxyAuthentication = FtpProxyAuthentication.Ntlm;
                    }

                    ftp.Proxy = new FtpProxy(ToRebexProxyType(connection), proxyAuthentication, connection.ProxyUrl, connection.ProxyPort, connection.ProxyBypassOnLocal, credAdministrator);
                }
                else
                {
                    ftp.Proxy = new FtpProxy(ToRebexProxyType(connection), connection.ProxyUrl, connection.ProxyPort);
                }
            }
        }

        /// <summary>
        /// Returns true only when Connect completes; FtpException failures return false without
        /// logging, and any other exception is logged first.
        /// </summary>
        public static bool TryConnect(FtpConnection connection, Ftp ftp)
        {
            try
            {
                // Computed before SecureTransfers is set; for an unsecured connection this is
                // null.
                Rebex.Net.TlsParameters tlsParameters = GetTlsParameters(connection);
                ftp.SecureTransfers = connection.SecureTransfers;
                string fingerPrint = ftp.Connect(connection.Host, connection.Port, tlsParameters, ToRebexSecurity(connection));
                return true;
            }
            catch (Exception ex)
            {
                if (ex is Rebex.Net.FtpException)
                {
                    return false;
                }
                AppHost.ErrorLogger.HandleException(ex);
                return false;
            }
        }

        /// <summary>
        /// Returns true only when ClearCommandChannel is requested, the connection uses implicit or
        /// explicit security, and the CCC command succeeds. Errors are handled as in TryConnect.
        /// </summary>
        public static bool TryClearCommandChannel(FtpConnection connection, Ftp ftp)
        {
            if (connection.ClearCommandChannel)
            {
                if (ToRebexSecurity(connection) != FtpSecurity.Unsecure)
                {
                    try
                    {
                        // Data transfers are switched to secure before the command channel goes
                        // back to plain text, so file data stays encrypted after CCC.
                        ftp.SecureTransfers = true;
                        ftp.ClearCommandChannel();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        if (ex is Rebex.Net.FtpException)
                        {
                            return false;
                        }
                        AppHost.ErrorLogger.HandleException(ex);
                        return false;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Tries credentials in a fixed order: an existing login, anonymous, the stored password,
        /// the session password, then the GetPassword loop. The first success wins.
        /// </summary>
        public static bool TryLogin(FtpConnection connection, Ftp ftp)
        {
            try
            {

                // Makes the method safe to call on a session that is already logged in.
                if (ftp.IsAuthenticated)
                {
                    return true;
                }

                // The anonymous path never touches the stored or session passwords; it logs in
                // with an empty password and returns.
                if (connection.Anonymous)
                {
                    if (Login(StringTable.DecodeString(30519), string.Empty, ftp) == false)
                    {
                        return false;
                    }

                    // Zlib transfer mode is applied only after a successful login, on both the
                    // anonymous and the named paths.
                    if (connection.ModeZ)
                    {
                        ftp.TransferMode = Rebex.Net.FtpTransferMode.Zlib;
                    }
                    return true;
                }

                // A stored password that is rejected ends the attempt at once with false, before
                // the session password or the loop are tried.
                if (!connection.AlwaysAskForPassword)
                {
                    if (!string.IsNullOrEmpty(connection.Password))
                    {
                        if (Login(connection.UserName, connection.Password, ftp) == false)
                        {
                            return false;
                        }
                    }
                }

                // The result is ignored on purpose here; the loop below checks IsAuthenticated to
                // see whether this attempt worked.
                if (!string.IsNullOrEmpty(connection.SessionPassword))
                {
                    Login(connection.UserName, connection.SessionPassword, ftp);
                }                 

                // Lets an empty password be tried exactly once. Example: AlwaysAskForPassword is
                // set and no session password exists, so the first pass gets an empty string from
                // GetPassword and tries it; if that fails, the second pass gets an empty string
                // again with firstLogin false and returns false.
                bool firstLogin = true;

                while (!ftp.IsAuthenticated)
                {
                    // The value is stored as SessionPassword, so a later reconnect with the same
                    // connection tries it at the session-password step.
                    connection.SessionPassword = GetPassword(connection);
                    if (connection.SessionPassword == null)
                    {
                        // A null stored password, possible when AlwaysAskForPassword is off, ends
                        // the loop with false.
                        return false;
                    }

                    if (connection.SessionPassword == string.Empty && (!firstLogin))
                    {
                        return false;
                    }

                    bool result = Login(connection.UserName, connection.SessionPassword, ftp);
                    firstLogin = false;
                }

                if (connection.ModeZ)
                {
                    ftp.TransferMode = Rebex.Net.FtpTransferMode.Zlib;
                }

                return true;
            }
            catch (Exception ex)
            {
                if (ex is Rebex.Net.FtpException)
                {
                    return false;
                }
                AppHost.ErrorLogger.HandleException(ex);
                return false;
            }
        }

        /// <summary>
        /// Wraps ftp.Login as a boolean: a rejected login (FtpException) gives false quietly; other
        /// exceptions are logged and also give false.
        /// </summary>
        private static bool Login(string login, string password, Ftp ftp)
        {
            try
            {
                string output = ftp.Login(login, password);
                return true;
            }
            catch (Exception ex)
            {
                if (ex is Rebex.Net.FtpException)
                {
                    return false;
                }
                AppHost.ErrorLogger.HandleException(ex);
                return false;
            }
        }

        /// <summary>
        /// Never prompts: it returns the stored password unless AlwaysAskForPassword is set, and an
        /// empty string for that case or a null connection. TryLogin's loop relies on that empty
        /// string to stop.
        /// </summary>
        private static string GetPassword(FtpConnection connection)
        {
            if (connection == null)
            {
                return string.Empty;
            }
            if (!connection.AlwaysAskForPassword)
            {
                return connection.Password;
            }
            return string.Empty;
        }


        /// <summary>
        /// Gets SshSession (create, reconnect...)
        /// Return an authenticated stream
        /// </summary>
        public static SshSession CreateSshSession(FtpConnection connection, Ftp ftp, SshAuthenticationRequestEventHandler authenticationRequestEventHandler)
        {
            try
            {
                // A cached session is returned without checking that it is still connected or
                // authenticated.
                if (connection.SshSession != null)
                {
                    return connection.SshSession as SshSession;
                }

                SshSession sshSession = new SshSession();

                // The handler is attached before Connect so that any authentication prompt raised
                // by the server reaches it.
                sshSession.AuthenticationRequest += authenticationRequestEventHandler;
                sshSession.Connect(connection.FtpSshHost, connection.FtpSshPort);
                // The host key fingerprint is checked right after Connect and before any
                // credentials are sent; rejection returns null and leaves nothing cached.
                if (!SshHelper.VerifySshRemoteHostFingerprint(connection.FtpSshHost, sshSession.Fingerprint.ToString()))
                {
                    return null;
                }

                SshPrivateKey privateKey = null;

                // A key is loaded if either a key file name or key data is present; if loading
                // fails, null is returned before any login attempt.
                if (!string.IsNullOrEmpty(connection.PrivateKeyFileName) ||
                    !string.IsNullOrEmpty(connection.SafePrivateKeyData))
                {
                    privateKey = SshHelper.GetSshPrivateKey(connection.PrivateKeyFileName, connection.PrivateKeyData, connection.PrivateKeyPassPhrase);
                    if (privateKey == null)
                    {
                        return null;
                    }
                }

                var cred = SshHelper.GetLoginCredentials(connection.FtpSshUserName, connection.FtpSshPassword, connection.FtpSshAlwaysAskForPassword);
                if (cred == null)
                {
                    return null;
                }

                if (privateKey != null)
                {
                    // With a key, an empty password means key-only authentication; a non-empty one
                    // sends both password and key.
                    if (string.IsNullOrEmpty(cred.Password))
                    {
                        sshSession.Authenticate(cred.LoginName, privateKey);
                    }
                    else
                    {
                        sshSession.Authenticate(cred.LoginName, cred.Password, privateKey);
                    }
                }
                else
                {
                    sshSession.Authenticate(cred.LoginName, cred.Password);
                }

                // Cached only after authentication succeeds, so failed attempts do not leave a
                // half-open session on the connection.
                connection.SshSession = sshSession;
                return sshSession;
            }
            catch (Exception ex)
            {
                AppHost.ErrorLogger.HandleException(ex);
                // Unlike the other helpers, this one also shows a warning dialog with the
                // exception text, so the caller only needs to check for null.
                AppHost.Dialogs.ShowWarning(Messages.UnableToConnectVerifyYourSettings + Environment.NewLine + Environment.NewLine + ex.Message, false);
                return null;
            }
        }
  

        /// <summary>
        /// Maps the application's proxy enum one-to-one onto Rebex's; Http becomes HttpConnect, and
        /// a null connection or any unlisted value gives None.
        /// </summary>
        public static Rebex.Net.FtpProxyType ToRebexProxyType(FtpConnection connection)
        {
            if (connection == null)
            {
                return Rebex.Net.FtpProxyType.None;
            }

            switch (connection.ProxyType)
            {
                case (Daldevel.RemoteDesktopManager.FtpProxyType.Socks4):
                    return Rebex.Net.FtpProxyType.Socks4;
                case (Daldevel.RemoteDesktopManager.FtpProxyType.Socks4A):
                    return Rebex.Net.FtpProxyType.Socks4a;
                case (Daldevel.RemoteDesktopManager.FtpProxyType.Socks5):
                    return Rebex.Net.FtpProxyType.Socks5;
                case (Daldevel.RemoteDesktopManager.FtpProxyType.Http):
                    return Rebex.Net.FtpProxyType.HttpConnect;
                case (Daldevel.RemoteDesktopManager.FtpProxyType.FtpSite):
                    return Rebex.Net.FtpProxyType.FtpSite;
                case (Daldevel.RemoteDesktopManager.FtpProxyType.FtpUser):
                    return Rebex.Net.FtpProxyType.FtpUser;
                case (Daldevel.RemoteDesktopManager.FtpProxyType.FtpOpen):
                    return Rebex.Net.FtpProxyType.FtpOpen;
                default:
                    return Rebex.Net.FtpProxyType.None;
            }
        }

        /// <summary>
        /// Parameters are built once per connection and cached on it, so later edits to the TLS
        /// settings of the same connection object are not seen.
        /// </summary>
        public static Rebex.Net.TlsParameters GetTlsParameters(FtpConnection connection)
        {
            if (connection.TlsParameters != null)
            {
                return connection.TlsParameters as Rebex.Net.TlsParameters;
            }
            else
            {
                // For an unsecured connection nothing is created, and the final return yields the
                // cached value, which is null.
                if (ToRebexSecurity(connection) != FtpSecurity.Unsecure)
                {
                    Rebex.Net.TlsParameters tlsParameters = new Rebex.Net.TlsParameters();
                    connection.TlsParameters = tlsParameters;

                    tlsParameters.CertificateVerifier = new TlsCertificateVerifier(); 
                    // Only All and Strong128 are mapped; any other value leaves Rebex's default
                    // cipher suites.
                    switch (connection.AllowedSuite)
                    {
                        case Daldevel.RemoteDesktopManager.FtpAllowedSuite.All:
                            {
                                tlsParameters.AllowedSuites = TlsCipherSuite.All;
                                break;
                            }
                        case Daldevel.RemoteDesktopManager.FtpAllowedSuite.Strong128:
                            {
                                tlsParameters.AllowedSuites = TlsCipherSuite.Strong128;
                                break;
                            }
                    }
                                        
                    tlsParameters.CommonName = connection.Host; //Fix client authentication for FTPS

                    // Versions are OR-ed as flags. Example: TLS set and SSL unset gives TLS10 |
                    // TLS11 | TLS12; with neither set, the version stays None.
                    TlsVersion version = TlsVersion.None; //Default set to no SSL and no TLS
                    if (connection.TLS)
                    {
                        version |= TlsVersion.TLS10 | TlsVersion.TLS11 | TlsVersion.TLS12;
                    }
                    if (connection.SSL)
                    {
                        version |= TlsVersion.SSL30;
                    }

                    tlsParameters.Version = version;

                    // A path made only of spaces counts as empty after Trim, so it falls back to
                    // the generic client certificate handler.
                    if (!string.IsNullOrEmpty(StringUtils.NullToEmpty(connection.CertificatePath).Trim()))
                    {
                        // The PFX file is read on the first call for this connection; a missing or
                        // unreadable file throws out of this method.
                        CertificateChain cert = CertificateChain.LoadPfx(connection.CertificatePath, StringTable.DecodeString(30538));
                        tlsParameters.CertificateRequestHandler = CertificateRequestHandler.CreateRequestHandler(cert);
                    }
                    else
                    {
                        tlsParameters.CertificateRequestHandler = new ClientCertificateRequestHandler();
                    }
                }

                return connection.TlsParameters as Rebex.Net.TlsParameters;
            }
        }

        /// <summary>
        /// A null connection and any unlisted security type both map to Unsecure, which turns off
        /// TLS parameters and the clear-command-channel step elsewhere.
        /// </summary>
        public static Rebex.Net.FtpSecurity ToRebexSecurity(FtpConnection connection)
        {
            if (connection == null)
            {
                return FtpSecurity.Unsecure;
            }
                            
            switch (connection.SecurityType)
            {
                case (Daldevel.RemoteDesktopManager.FtpSecurityType.None):
                    return FtpSecurity.Unsecure;
                case (Daldevel.RemoteDesktopManager.FtpSecurityType.Implicit):
                    return FtpSecurity.Implicit;
                case (Daldevel.RemoteDesktopManager.FtpSecurityType.Explicit):
                    return FtpSecurity.Explicit;
                default:
                    return FtpSecurity.Unsecure;
            }
        }

        /// <summary>
        /// Binary is the fallback for a null connection or any type other than Ascii.
        /// </summary>
        public static Rebex.Net.FtpTransferType ToRebexTransferType(FtpConnection connection)
        {
            if (connection == null)
            {
                return Rebex.Net.FtpTransferType.Binary;
            }

            switch (connection.TransferType)
            {
                case (Daldevel.RemoteDesktopManager.FtpTransferType.Ascii):
                    return Rebex.Net.FtpTransferType.Ascii;
                case (Daldevel.RemoteDesktopManager.FtpTransferType.Binary):
                    return Rebex.Net.FtpTransferType.Binary;
                default:
                    return Rebex.Net.FtpTransferType.Binary;
            }
        }
        
        /// <summary>
        /// Downloads a ftp file
        /// </summary>
        /// <param name="remotePath">The path to the file to download</param>
        /// <param name="ftp">The ftp configuration</param>
        /// <returns>Returns a MemoryStream containning the content of the file</returns>
        public static MemoryStream DownloadFile(string remotePath, Ftp ftp)
        {
            // Supplies OnDownloadCompleted as the callback, which only logs an exception if one is
            // raised there.
            return DownloadFile(remotePath, ftp, new AsyncCallback(OnDownloadCompleted));
        }

        /// <summary>
        /// Downloads a ftp file with a callback method
        /// </summary>
        /// <param name="remotePath">The path to the file to download</param>
        /// <param name="ftp">The ftp configuration</param>
        /// <param name="callbackMethod">The callback method called when the download finishes.</param>
        /// <returns>Returns a MemoryStream containning the content of the file, or null on failure.</returns>
        public static MemoryStream DownloadFile(string remotePath, Ftp ftp, AsyncCallback callbackMethod)
        {
            // A null or empty path returns null without touching the session.
            if (String.IsNullOrEmpty(remotePath))
            {
                return null;
            }

            try
            {
                // Starts the download at offset 0 from the beginning of the file; the wait loop
                // below turns the async call into a blocking one.
                System.IAsyncResult ar = ftp.BeginGetDownloadStream(remotePath, SeekOrigin.Begin, 0, callbackMethod, null);

                // Polls every millisecond instead of waiting on the wait handle; the calling
                // thread is blocked until the stream is ready.
                while (!ar.IsCompleted)
                {
                    System.Threading.Thread.Sleep(1);
                }

                System.IO.Stream stream = ftp.EndGetDownloadStream(ar);
                // The whole remote file is copied into memory before the network stream is closed,
                // so the returned MemoryStream stays usable after the transfer ends.
                byte[] barr = Daldevel.Utils.StreamUtils.ReadFully(stream);
                stream.Close();
                return new MemoryStream(barr);
            }
            catch (Exception ex)
            {
                AppHost.ErrorLogger.HandleException(ex);
                return null;
            }
        }

        public static void OnDownloadCompleted(IAsyncResult ar)
        {            
            try
            {
                // ShrinkFileFinished logs only a non-null exception, so this call has an effect
                // only if it throws.
                ShrinkFileFinished(null);
            }
            catch (Exception ex)
            {
                ShrinkFileFinished(ex);
            }
        }

        private static void ShrinkFileFinished(Exception ex)
        {
            if(ex != null)
                AppHost.ErrorLogger.HandleException(ex);
        }

        /// <summary>
        /// Uploads the content of a MemoryStream to a ftp file
        /// </summary>
        /// <param name="shrinkedFile">The MemoryStream to push to the ftp file</param>
        /// <param name="remotePath">The path to the remote file where to push the content</param>
        /// <param name="ftp">The ftp configuration</param>
        /// <returns>Returns true if upload was successfull. False otherwise.</returns>
        public static bool UploadFile(MemoryStream shrinkedFile, string remotePath, Ftp ftp)
        {
            if (shrinkedFile == null || String.IsNullOrEmpty(remotePath))
            {
                return false;
            }

            try
            {
                // Success means the byte count PutFile reports equals the stream's total Length; a
                // shorter count gives false without an exception.
                return ftp.PutFile(shrinkedFile, remotePath) == shrinkedFile.Length;
            }
            catch (Exception ex)
            {
                AppHost.ErrorLogger.HandleException(ex);
                return false;
            }
        }
       
    }

}
