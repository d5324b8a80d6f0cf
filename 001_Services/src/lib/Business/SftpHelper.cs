/*
 * Builds, connects and signs in Rebex Sftp clients from an FtpConnection's settings, and moves
 * whole files between memory and a remote path. EnsureConnected reuses a live, authenticated
 * client or makes a new one. It then wires the optional event handlers and applies speed, buffer,
 * timeout and proxy settings. After that it calls ConnectClient, which connects and checks the
 * host fingerprint, and then Authenticate, which loads any key and retries passwords. Most
 * failures are logged and reported by a null or false return rather than thrown.
 */
using Daldevel.Utils;
using Rebex;
using Rebex.Legacy;
using Rebex.Net;
using System;
using System.IO;
using System.Net;
using System.Threading;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager;
using FtpProxyType = Daldevel.RemoteDesktopManager.FtpProxyType;
using FtpTransferType = Daldevel.RemoteDesktopManager.FtpTransferType;

namespace App
{
	/// <summary>
	/// Stateless static helpers; every method works only on the Sftp client and FtpConnection
	/// passed in.
	/// </summary>
	public sealed class SftpHelper
	{
		/// <summary>
		/// Reads the whole remote file into a byte array and wraps it in a new MemoryStream
		/// positioned at 0. Returns null for an empty path or after logging any failure.
		/// </summary>
		public static MemoryStream DownloadToMemory(string remotePath, Sftp sftp)
		{
			if (string.IsNullOrEmpty(remotePath))
			{
				return null;
			}
			try
			{
				Stream stream = sftp.GetDownloadStream(remotePath);
				byte[] buffer = StreamUtils.ReadFully(stream);
				stream.Close();
				return new MemoryStream(buffer);
			}
			catch (Exception e)
			{
				Diagnostics2.DebugLogger.LogError(e);
				return null;
			}
		}

		/// <summary>
		/// A null connection or any unmapped FtpProxyType value gives ProxyType.None.
		/// </summary>
		public static ProxyType ConvertProxyType(FtpConnection connection)
		{
			if (connection == null)
			{
				return ProxyType.None;
			}
			switch (connection.ProxyType)
			{
				case FtpProxyType.Socks4:
					return ProxyType.Socks4;
				case FtpProxyType.Socks4a:
					return ProxyType.Socks4a;
				case FtpProxyType.Socks5:
					return ProxyType.Socks5;
				case FtpProxyType.HttpConnect:
					return ProxyType.HttpConnect;
				default:
					return ProxyType.None;
			}
		}

		/// <summary>
		/// Same as the full overload, with no directory change and no event handlers.
		/// </summary>
		public static Sftp EnsureConnected(FtpConnection connection, Sftp sftp)
		{
			return EnsureConnected(connection, sftp, string.Empty, null, null, null, null);
		}

		public static Sftp EnsureConnected(FtpConnection connection, Sftp sftp, string directory, SftpTransferProgressEventHandler transferProgress, SftpStateChangedEventHandler stateChanged, SftpBatchTransferProgressEventHandler batchTransferProgress, SftpBatchTransferProblemDetectedEventHandler batchTransferProblemDetected)
		{
			if (sftp != null)
			{
				try
				{
					// These checks can throw on a dropped connection. The exception is logged and
					// the method falls through to build a fresh client.
					if (sftp.State != SftpState.Disconnected && sftp.GetConnectionState().Connected && sftp.IsAuthenticated)
					{
						return sftp;
					}
				}
				catch (Exception)
				{
					Diagnostics2.DebugLogger.LogError(Messages.ConnectionLostAttemptingReestablishConnection);
				}
			}
			// Handlers are attached before connecting so that state changes and transfers on the
			// new client are reported from the start.
			sftp = new Sftp();
			if (transferProgress != null)
			{
				sftp.TransferProgress += transferProgress;
			}
			if (stateChanged != null)
			{
				sftp.StateChanged += stateChanged;
			}
			if (batchTransferProgress != null)
			{
				sftp.BatchTransferProgress += batchTransferProgress;
			}
			if (batchTransferProblemDetected != null)
			{
				sftp.BatchTransferProblemDetected += batchTransferProblemDetected;
			}
			sftp.AuthenticationRequest += FtpConnector.OnSshAuthenticationRequest;
			sftp.TransferType = ConvertTransferType(connection);
			try
			{
				sftp.MaxDownloadSpeed = connection.MaxDownloadSpeed;
				sftp.MaxUploadSpeed = connection.MaxUploadSpeed;
				if (connection.UseLargeBuffers)
				{
					sftp.Options |= SftpOptions.UseLargeBuffers;
				}
				// Rebex takes the timeout in milliseconds, so this is 30 seconds.
				sftp.Timeout = 30000;
				// The proxy must be set before ConnectClient, because the connection is opened
				// through it.
				ConfigureProxy(connection, sftp);
				if (!ConnectClient(connection, sftp))
				{
					return null;
				}
				if (!Authenticate(connection, sftp))
				{
					return null;
				}
				if (!string.IsNullOrEmpty(directory))
				{
					sftp.ChangeDirectory(directory);
				}
				return sftp;
			}
			catch (Exception e)
			{
				// Exceptions from settings, proxy setup or ChangeDirectory are logged, and the
				// client is returned as is rather than null.
				Diagnostics2.DebugLogger.LogError(e);
				return sftp;
			}
		}

		/// <summary>
		/// A null connection or any unmapped value falls back to Binary.
		/// </summary>
		public static SftpTransferType ConvertTransferType(FtpConnection connection)
		{
			if (connection == null)
			{
				return SftpTransferType.Binary;
			}
			switch (connection.TransferType)
			{
				case FtpTransferType.Ascii:
					return SftpTransferType.Ascii;
				case FtpTransferType.Binary:
					return SftpTransferType.Binary;
				default:
					return SftpTransferType.Binary;
			}
		}

		public static bool UploadFromMemory(MemoryStream stream, string remotePath, Sftp sftp)
		{
			if (stream == null || string.IsNullOrEmpty(remotePath))
			{
				return false;
			}
			try
			{
				// Success means PutFile reported exactly stream.Length bytes; for a 100-byte
				// stream, only a count of 100 returns true.
				return sftp.PutFile(stream, remotePath) == stream.Length;
			}
			catch (Exception e)
			{
				Diagnostics2.DebugLogger.LogError(e);
				return false;
			}
		}

		public static bool ConnectClient(FtpConnection connection, Sftp sftp)
		{
			try
			{
				// Starts an asynchronous connect and polls every millisecond while pumping UI
				// events, so the calling thread keeps processing events until the connect
				// finishes.
				IAsyncResult asyncResult = SftpExtensions.BeginConnect(sftp, connection.Host, connection.Port, null, null, null);
				while (!asyncResult.IsCompleted)
				{
					ProductInfo.DoEvents();
					Thread.Sleep(1);
				}
				// EndConnect rethrows any connection error, which the catch turns into false.
				SftpExtensions.EndConnect(sftp, asyncResult);
				// Returns true only if the client is still connected and the server fingerprint is
				// accepted for this host.
				return sftp.State != SftpState.Disconnected && SshHelper.VerifySshRemoteHostFingerprint(connection.Host, sftp.Fingerprint.ToString());
			}
			catch (Exception ex)
			{
				if (!(ex is SftpException))
				{
					Diagnostics2.DebugLogger.LogError(ex);
				}
				return false;
			}
		}

		public static bool Authenticate(FtpConnection connection, Sftp sftp)
		{
			try
			{
				if (sftp.IsAuthenticated)
				{
					return true;
				}
				if (connection.Anonymous)
				{
					return false;
				}
				SshPrivateKey sshPrivateKey = null;
				// A key is loaded when a key file name or stored key data exists; if loading
				// fails, authentication stops.
				if (!string.IsNullOrEmpty(connection.PrivateKeyFileName) || !string.IsNullOrEmpty(connection.SafePrivateKeyData))
				{
					sshPrivateKey = RemoteSessions.LoadPrivateKey(connection.PrivateKeyFileName, connection.PrivateKeyData, connection.PrivateKeyPassPhrase);
					if (sshPrivateKey == null)
					{
						return false;
					}
				}
				// Unless the password is always prompted, a stored password is tried first, and a
				// failed attempt with it ends authentication.
				if (!connection.AlwaysAskForPassword && !string.IsNullOrEmpty(connection.Password) && !TryLogin(connection.UserName, connection.Password, sshPrivateKey, sftp))
				{
					return false;
				}
				if (!string.IsNullOrEmpty(connection.SessionPassword))
				{
					// The result is ignored here; the loop below checks IsAuthenticated instead.
					TryLogin(connection.UserName, connection.SessionPassword, sshPrivateKey, sftp);
				}
				// The flag lets the first pass try an empty password, for example key-only login.
				// With AlwaysAskForPassword set, the first pass tries "" and the second gets ""
				// again and returns false.
				bool flag = true;
				while (!sftp.IsAuthenticated)
				{
					connection.SessionPassword = GetSessionPassword(connection);
					// GetSessionPassword returns connection.Password, which can be null; null ends
					// authentication.
					if (connection.SessionPassword == null)
					{
						return false;
					}
					if (connection.SessionPassword == string.Empty && !flag)
					{
						return false;
					}
					TryLogin(connection.UserName, connection.SessionPassword, sshPrivateKey, sftp);
					flag = false;
				}
				return true;
			}
			catch (Exception ex)
			{
				if (!(ex is SftpException))
				{
					Diagnostics2.DebugLogger.LogError(ex);
				}
				return false;
			}
		}

		/// <summary>
		/// Does nothing when UseProxy is off. With a proxy user name, an empty password is stored
		/// back on the connection as null. The domain is included only when given, and Basic
		/// authentication is used only for ProxyAuthenticationType.Provided.
		/// </summary>
		public static void ConfigureProxy(FtpConnection connection, Sftp sftp)
		{
			if (connection.UseProxy)
			{
				if (connection.ProxyUserName.Length > 0)
				{
					if (connection.ProxyPassword.Length == 0)
					{
						connection.ProxyPassword = null;
					}
					NetworkCredential networkCredential = (!string.IsNullOrEmpty(connection.ProxyDomain)) ? new NetworkCredential(connection.ProxyUserName, connection.ProxyPassword, connection.ProxyDomain) : new NetworkCredential(connection.ProxyUserName, connection.ProxyPassword);
					ProxyAuthentication proxyAuthentication = ProxyAuthentication.None;
					if (connection.ProxyAuthentication == ProxyAuthenticationType.Provided)
					{
						proxyAuthentication = ProxyAuthentication.Basic;
					}
					sftp.Proxy = new Proxy(ConvertProxyType(connection), proxyAuthentication, connection.ProxyUrl, connection.ProxyPort, connection.ProxyBypassOnLocal, networkCredential);
				}
				else
				{
					sftp.Proxy = new Proxy(ConvertProxyType(connection), connection.ProxyUrl, connection.ProxyPort);
				}
			}
		}

		/// <summary>
		/// Without a key, logs in by password. With a key, an empty password is passed as null so
		/// that only the key is used. Any exception gives false, and only exceptions that are not
		/// SftpException are logged.
		/// </summary>
		private static bool TryLogin(string userName, string password, SshPrivateKey privateKey, Sftp sftp)
		{
			try
			{
				if (privateKey == null)
				{
					sftp.Login(userName, password);
					return true;
				}
				if (string.IsNullOrEmpty(password))
				{
					sftp.Login(userName, null, privateKey);
				}
				else
				{
					sftp.Login(userName, password, privateKey);
				}
				return true;
			}
			catch (Exception ex)
			{
				if (!(ex is SftpException))
				{
					Diagnostics2.DebugLogger.LogError(ex);
				}
				return false;
			}
		}

		/// <summary>
		/// Returns the stored password unless the user must always be asked; in that case, or for a
		/// null connection, it returns an empty string.
		/// </summary>
		private static string GetSessionPassword(FtpConnection connection)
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
	}
}
