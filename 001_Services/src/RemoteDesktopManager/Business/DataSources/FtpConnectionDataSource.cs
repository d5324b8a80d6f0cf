/*
 * Keeps the settings of an FTP data source and reads and writes the saved connection list as one
 * remote file through an FtpClient. Connect builds a fresh client in InitializeClient and blocks
 * until the connection-completed callback signals it. GetConnections starts a download of Filename
 * and waits for a signal. SaveConnections and RemoveConnectionAndSave reload that list, change it,
 * serialize it to UTF-8 and upload it, then wait for the upload signal. The blocking methods and
 * the client callbacks share the private fields and wait handles, so Connect must run first.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using App;
using Daldevel.Protocols;
using JetBrains.Annotations;
using System.Collections.Generic;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{

	[Serializable]
	[XmlSerializerAssembly("Services.XmlSerializers")]
	public class FtpConnectionDataSource : DataSourceBase3
	{
		/// <summary>
		/// Each auto-reset event links one blocking method to a client callback: a Set releases
		/// exactly one WaitOne and then clears itself.
		/// </summary>
		readonly AutoResetEvent connectionWaitHandle = new AutoResetEvent(false);
		readonly AutoResetEvent createDirectoriesWaitHandle = new AutoResetEvent(false);
		readonly AutoResetEvent getConnectionsWaitHandle = new AutoResetEvent(false);
		readonly AutoResetEvent saveConnectionsWaitHandle = new AutoResetEvent(false);
		/// <summary>
		/// Set to true by the login callback; the save methods clear it before uploading and return
		/// it together with the wait result.
		/// </summary>
		bool _canSaveConnection;
		FtpClient _client;
		Connection[] _connections;
		/// <summary>
		/// Filled by the download callback and decoded by GetConnections; InitializeClient resets
		/// it to an empty array for each new client.
		/// </summary>
		byte[] _downloadedItem;
		/// <summary>
		/// Marks that the branch creating the missing file has already run once; when that branch
		/// runs again it sets _prompt, which makes WaitForServerReady fail.
		/// </summary>
		bool _exists;
		bool _isConnected;
		bool _prompt;

		public FtpConnectionDataSource()
		{
			this.FtpConnection = new FtpConnection();
		}

		[NotNull]
		public override ImageResource DashboardImageLarge => ImageLoader.LoadImage(ImageKey.DashboardFtpLarge);

		public override DataSourceCategory DataSourceCategory => DataSourceCategory.File;

		public override DataSourceType DataSourceType => DataSourceType.Ftp;

		public override DataSourceUsage DataSourceUsage => DataSourceUsage.File;

		[CanBeNull]
		public string Filename { get; set; }

		public FtpConnection FtpConnection { get; set; }

		[NotNull]
		public override ImageResource ImageLarge => ImageLoader.LoadImage(ImageKey.DataSourceFtpLarge);

		[NotNull]
		public override ImageResource ImageSmall => ImageLoader.LoadImage(ImageKey.DataSourceFtpSmall);

		public override bool IsUpgradeRequired => false;

		/// <summary>
		/// Only SafePassword is serialized, so the plain value never reaches XML. Null or empty
		/// values map to an empty string without calling the cipher.
		/// </summary>
		[XmlIgnore]
		public string Password
		{
			get
			{
				return string.IsNullOrEmpty(SafePassword) ? string.Empty : StringCipher.RDMDecrypt(SafePassword, CryptKey());
			}
			set
			{
				SafePassword = string.IsNullOrEmpty(value) ? string.Empty : StringCipher.RDMEncrypt(value, CryptKey());
			}
		}

		[CanBeNull]
		public string Path { get; set; }

		/// <summary>
		/// Reads and writes FtpConnection directly, so the port is held in one place and is copied
		/// whenever FtpConnection is cloned.
		/// </summary>
		public int Port
		{
			get { return this.FtpConnection.Port; }
			set { this.FtpConnection.Port = value; }
		}

		public string SafePassword { get; set; }

		public override bool SupportMasterKey => true;

		public override string TypeName => "DaldevelFtp";

		[CanBeNull]
		public string UserName { get; set; }

		/// <summary>
		/// Takes FtpConnection as a clone, so the target's later edits don't change this source's
		/// connection settings.
		/// </summary>
		public override void CopySettingsTo(DataSourceBase dataSource)
		{
			base.CopySettingsTo(dataSource);

			var ftp = dataSource as FtpConnectionDataSource;
			if (ftp == null) return;

			ftp.Filename = Filename;
			ftp.Path = Path;
			ftp.FtpConnection = this.FtpConnection.Clone();
		}

		/// <summary>
		/// Reloads the server copy first, so the removal is applied to the current remote content.
		/// It then uploads the remaining list and waits up to five seconds for the upload callback.
		/// </summary>
		public override bool RemoveConnectionAndSave([CanBeNull]Connection connection)
		{
			_canSaveConnection = false;
			_connections = GetConnections();
			var indeces = new List<int>();
			var list = _connections == null ? new List<Connection>() : _connections.ToList();

			// removes all connections with the same ID as connection to create
			foreach (var connectionInList in list)
			{
				var index = -1;
				if (connection.ID == connectionInList.ID)
				{
					index = list.IndexOf(connectionInList);
				}
				if (index != -1)
				{
					indeces.Add(index);
				}
			}
			for (var i = 0; i < indeces.Count; i++)
			{
				list.RemoveAt(indeces[i]);
			}

			var connections = SerializeCallback(list.ToArray());
			var data = Encoding.UTF8.GetBytes(connections);
			_canSaveConnection = false;
			// Clears any leftover signal from an earlier upload, so the wait below reacts only to
			// this upload.
			saveConnectionsWaitHandle.Reset();
			var ret = _client.UploadData(data, Filename);
			var waitResponse = saveConnectionsWaitHandle.WaitOne(5000);
			return waitResponse && _canSaveConnection;
		}

		/// <summary>
		/// Returns false when starting the download throws, when no signal arrives within five
		/// seconds, or when the callback has set _prompt. The wait still runs when the client is
		/// not connected.
		/// </summary>
		public bool WaitForServerReady()
		{
			try
			{
				if (_client.ConnectionState == ConnectionState.Connected)
				{
					var dir = _client.Download(this.Filename);
				}
			}
			catch (Exception e)
			{
				Diagnostics2.DebugLogger.Trace("DataSource Error: " + e, DebugLevel.Error);
				return false;
			}
			var waitResponse = getConnectionsWaitHandle.WaitOne(5000);
			if (_prompt || !waitResponse)
			{
				return false;
			}
			return true;
		}

		[CanBeNull]
		public override Connection[] GetConnections()
		{
			// On failure the previous _connections is kept, so the first failed call returns null.
			// It also marks ConnectionService2 as not ready.
			if (WaitForServerReady())
			{
				var con = Encoding.UTF8.GetString(_downloadedItem);
				_connections = DeSerializeCallback(con);
			}
			else
			{
				Diagnostics2.Dialogs.LogError("DataSource.GetConnections()", false);
				ConnectionService2.IsReady = false;
			}

			return _connections;
		}

		/// <summary>
		/// Success is judged by _isConnected rather than by the wait result. A client that hasn't
		/// connected within sixty seconds is disposed.
		/// </summary>
		public override bool Connect()
		{
			_isConnected = false;
			InitializeClient(this.FtpConnection);
			var completionCode = _client.ConnectAsync();
			var waitConnection = connectionWaitHandle.WaitOne(60000);
			if (_isConnected)
			{
				return true;
			}

			_client.Dispose();
			return false;
		}

		[CanBeNull]
		public override bool? SaveConnections(Connection connection)
		{
			_canSaveConnection = false;
			_connections = GetConnections();
			var list = _connections == null ? new List<Connection>() : _connections.ToList();

			if (connection != null)
				SaveMergeConnection(list, connection);

			var connections = SerializeCallback(list.ToArray());
			var data = Encoding.UTF8.GetBytes(connections);
			_canSaveConnection = false;
			saveConnectionsWaitHandle.Reset();
			var ret = _client.UploadData(data, Filename);
			var waitResponse = saveConnectionsWaitHandle.WaitOne(5000);
			return waitResponse && _canSaveConnection;
		}

		/// <summary>
		/// The same key is used to encrypt and decrypt Password, so changing it leaves stored
		/// SafePassword values unreadable.
		/// </summary>
		private static string CryptKey()
		{
			return "XFtqajzAR@C7W#zT";
		}

		/// <summary>
		/// Creates a new client on each call and attaches the login, connection and host-key
		/// handlers. The log handler is attached only when command logging is on.
		/// </summary>
		private void InitializeClient([CanBeNull]FtpConnection connection)
		{
			if (connection == null)
			{
				return;
			}

			_client = new FtpClient();
			_downloadedItem = new byte[0];
			_client.OnLoginSucessful += _client_OnLoginSucessful;
			_client.OnConnectionCompleted += _client_OnConnectionCompleted;
			_client.OnAuthenticateServerCallback += _client_onAuthenticateServerCallback;

			_client.Host = connection.Host;
			_client.Port = connection.Port;
			_client.User = connection.UserName;
			_client.Password = FrameworkExtensions.ToSecureText(connection.Password);

			if (connection.CommandReplyLogEnabled)
			{
				_client.IsCommandReplyLogEnabled = connection.CommandReplyLogEnabled;
				_client.VerboseLevel = (short)connection.VerboseLevel;
				_client.OnLog += _client_OnLog;
			}

			// Routes the connection through an SSH tunnel by using the client's proxy settings
			// with ProxyType.Ssh.
			if (connection.UseFtpOverSsh)
			{
				_client.ProxyHost = connection.FtpSshHost;
				_client.ProxyUser = connection.FtpSshUserName;
				var password = FrameworkExtensions.ToSecureText(connection.FtpSshPassword);
				_client.ProxyPassword = password;
				_client.ProxyPort = connection.FtpSshPort;
				_client.ProxyType = ProxyType.Ssh;

				var key = connection.PrivateKey();
				// A key given as content or as a file path is passed on; any other key type sets
				// neither.
				if (key.PrivateKeyType == PrivateKeyType.Content)
				{
					_client.SshKeyData = key.PrivateKeyData;
				}
				else if (key.PrivateKeyType == PrivateKeyType.File)
				{
					_client.SshKeyPath = key.PrivateKeyFileName;
				}

				var pass = key.PrivateKeyPassPhrase;
				_client.SshKeyPassword = FrameworkExtensions.ToSecureText(pass);
				// Asks for the passphrase through SafeInvoke, and the answer replaces the stored
				// passphrase.
				if (connection.PrivateKeyPromptForPassPhrase == true)
				{
					var pp = string.Empty;
					Diagnostics2.Dialogs.SafeInvoke(() =>
					{
						pp = Diagnostics2.Dialogs.UserPrompt(LabelSource.FrmLoginPrivateKeyPassword_WizardTitle, null);
					});
					_client.SshKeyPassword = FrameworkExtensions.ToSecureText(pp);
				}
			}

			// This block runs after the SSH block, so when both are on it overwrites the proxy
			// host, port, user and type. The SSH password stays if the proxy password is blank.
			if (connection.UseProxy)
			{
				_client.ProxyHost = connection.ProxyUrl;
				_client.ProxyPort = connection.ProxyPort;
				_client.ProxyUser = connection.ProxyUserName;
				if (!string.IsNullOrWhiteSpace(connection.ProxyPassword))
				{
					_client.ProxyPassword = FrameworkExtensions.ToSecureText(connection.ProxyPassword);
				}
				switch (connection.ProxyType)
				{
					case FtpProxyType.Http:
						_client.ProxyType = ProxyType.Http;
						// A port of 0 falls back to 80 for every proxy type here; for example,
						// Socks5 with port 0 connects on 80, while 1080 is kept.
						_client.ProxyPort = connection.ProxyPort == 0 ? 80 : connection.ProxyPort;
						break;
					case FtpProxyType.Socks4:
						_client.ProxyType = ProxyType.Socks4;
						_client.ProxyPort = connection.ProxyPort == 0 ? 80 : connection.ProxyPort;
						break;
					case FtpProxyType.Socks4A:
						_client.ProxyType = ProxyType.Socks4A;
						_client.ProxyPort = connection.ProxyPort == 0 ? 80 : connection.ProxyPort;
						break;
					case FtpProxyType.Socks5:
						_client.ProxyType = ProxyType.Socks5;
						_client.ProxyPort = connection.ProxyPort == 0 ? 80 : connection.ProxyPort;
						break;
				}
			}
		}

		/// <summary>
		/// Removes the given instance, drops the last listed session folder when a session folder
		/// is being saved, removes the last entry with the same ID, and then appends the
		/// connection. The saved item therefore always ends up last.
		/// </summary>
		private void SaveMergeConnection(List<Connection> list, Connection connection)
		{
			var index = -1;
			var index1 = -1;
			var result = list.Remove(connection);

			// removes connection to create/save from the original list while we save it
			if (connection.ConnectionType == ConnectionType.SessionFolder)
			{
				foreach (var connectionInList in list)
				{
					if (connectionInList.ConnectionType == ConnectionType.SessionFolder)
					{
						index = list.IndexOf(connectionInList);
					}
				}
			}
			if (index != -1)
			{
				list.RemoveAt(index);
			}

			foreach (var connectionInList in list)
			{
				if (connectionInList.ID == connection.ID)
				{
					index1 = list.IndexOf(connectionInList);
				}
			}
			if (index1 != -1)
			{
				list.RemoveAt(index1);
			}

			list.Add(connection);
		}

		#region Callback S

		/// <summary>
		/// Reads the first result, and only one that carries arguments is handled. The result type
		/// then picks the wait handle to set.
		/// </summary>
		private void _client_OnLoginSucessful(object sender, EventArgs e)
		{
			_canSaveConnection = true;
			var result = _client.ReadResult()[0];
			if (result.ArgumentsPtr != IntPtr.Zero)
			{
				if (result.ResultType == ResultType.Download)
				{
					var fileinfo = result.DownloadedElements();
					// A non-empty listing means the file exists, so a buffer of the reported size
					// is allocated and filled by DownloadData.
					if (fileinfo.Any())
					{
						var size = (long)fileinfo[0].Size;
						_downloadedItem = new byte[size];
						var ret = _client.DownloadData(this.Filename, _downloadedItem);
					}
					else
					{
						// creates the file if it does not exist
						_downloadedItem = new byte[0];
						// No listed file: a placeholder list is uploaded and the reader is
						// released with an empty buffer.
						var data = StringUtils.ToBytes(Daldevel.RemoteDesktopManager.Data.CommonStrings.NoConnection);
						var ret = _client.UploadData(data, Filename);
						var waitResponse = getConnectionsWaitHandle.Set();
						if (_exists)
						{
							_prompt = true;
							var promptresponse = getConnectionsWaitHandle.Set();
						}
						_exists = true;
					}
				}
				else if (result.ResultType == ResultType.CreateDirectory)
				{
					var waitResponse = createDirectoriesWaitHandle.Set();
				}
				else if (result.ResultType == ResultType.Upload)
				{
					var waitResponse = saveConnectionsWaitHandle.Set();
				}
				else if (result.ResultType == ResultType.List)
				{
					var waitResponse = getConnectionsWaitHandle.Set();
				}
			}
		}

		private void _client_OnConnectionCompleted(object sender, EventArgs e)
		{
			// The flag is set before the signal, so Connect sees true as soon as it wakes.
			_isConnected = true;
			var waitResponse = connectionWaitHandle.Set();
		}

		private void _client_OnLog(object sender, LogType type, string message)
		{
			if (!this.FtpConnection.CommandReplyLogEnabled || string.IsNullOrEmpty(this.FtpConnection.LogPath))
			{
				return;
			}

			// Each entry begins with a banner giving the local date and time, followed by the
			// client message.
			var log = "***************" + DateTime.Now.ToShortDateString() + " - " + DateTime.Now.ToLongTimeString() + "***************" + Environment.NewLine + message;
			Logger.LogSomething(this.FtpConnection.LogPath, log);
		}

		private SshServerAuthenticationResponse _client_onAuthenticateServerCallback(object sender, SshServerAuthenticationCode code, string serverFingerprint)
		{
			// The host key is accepted for this session only when SshHelper verifies the
			// fingerprint for Host. Otherwise it is rejected and the SSH connection fails.
			return SshHelper.VerifySshRemoteHostFingerprint(this.FtpConnection.Host, serverFingerprint) ? SshServerAuthenticationResponse.KeyAcceptedOnce : SshServerAuthenticationResponse.Reject;
		}

		#endregion
	}
}
