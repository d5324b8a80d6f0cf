using System;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// Ftp (or sftp) server settings: of an ftp entry, or of a data source stored on an ftp server.
	/// </summary>
	[Serializable]
	public class FtpConnection
	{
		/// <summary>
		/// Application an ftp entry opens with.
		/// </summary>
		public FtpApplication Application { get; set; }

		/// <summary>
		/// Server host.
		/// </summary>
		public string Host { get; set; }

		/// <summary>
		/// Server port.
		/// </summary>
		public int Port { get; set; }

		/// <summary>
		/// User name.
		/// </summary>
		public string UserName { get; set; }

		/// <summary>
		/// Password.
		/// </summary>
		public string Password { get; set; }

		/// <summary>
		/// True when the commands and replies are logged.
		/// </summary>
		public bool CommandReplyLogEnabled { get; set; }

		/// <summary>
		/// File the commands and replies are logged to.
		/// </summary>
		public string LogPath { get; set; }

		/// <summary>
		/// Detail of the log.
		/// </summary>
		public int VerboseLevel { get; set; }

		/// <summary>
		/// True when a proxy is used.
		/// </summary>
		public bool UseProxy { get; set; }

		/// <summary>
		/// Kind of proxy.
		/// </summary>
		public FtpProxyType ProxyType { get; set; }

		/// <summary>
		/// Proxy host.
		/// </summary>
		public string ProxyUrl { get; set; }

		/// <summary>
		/// Proxy port.
		/// </summary>
		public int ProxyPort { get; set; }

		/// <summary>
		/// Proxy user name.
		/// </summary>
		public string ProxyUserName { get; set; }

		/// <summary>
		/// Proxy password.
		/// </summary>
		public string ProxyPassword { get; set; }

		/// <summary>
		/// True when the server is reached through an SSH tunnel.
		/// </summary>
		public bool UseFtpOverSsh { get; set; }

		/// <summary>
		/// SSH tunnel host.
		/// </summary>
		public string FtpSshHost { get; set; }

		/// <summary>
		/// SSH tunnel port.
		/// </summary>
		public int FtpSshPort { get; set; } = 22;

		/// <summary>
		/// SSH tunnel user name.
		/// </summary>
		public string FtpSshUserName { get; set; }

		/// <summary>
		/// SSH tunnel password.
		/// </summary>
		public string FtpSshPassword { get; set; }

		/// <summary>
		/// Where the private key of the tunnel is read from.
		/// </summary>
		public PrivateKeyType PrivateKeyType { get; set; }

		/// <summary>
		/// Private key content of the tunnel.
		/// </summary>
		public string PrivateKeyData { get; set; }

		/// <summary>
		/// Private key file of the tunnel.
		/// </summary>
		public string PrivateKeyFileName { get; set; }

		/// <summary>
		/// Pass phrase of the private key of the tunnel.
		/// </summary>
		public string PrivateKeyPassPhrase { get; set; }

		/// <summary>
		/// True when the pass phrase is asked for.
		/// </summary>
		public bool PrivateKeyPromptForPassPhrase { get; set; }

		/// <summary>
		/// True for passive data connections.
		/// </summary>
		public bool PassiveMode { get; set; } = true;

		/// <summary>
		/// Download speed limit in KB/s (0: none).
		/// </summary>
		public int MaxDownloadSpeed { get; set; }

		/// <summary>
		/// Upload speed limit in KB/s (0: none).
		/// </summary>
		public int MaxUploadSpeed { get; set; }

		/// <summary>
		/// True for larger transfer buffers.
		/// </summary>
		public bool UseLargeBuffers { get; set; }

		/// <summary>
		/// ASCII or binary transfers.
		/// </summary>
		public FtpTransferType TransferType { get; set; }

		/// <summary>
		/// True for zlib-compressed transfers (MODE Z).
		/// </summary>
		public bool ModeZ { get; set; }

		/// <summary>
		/// TLS of the server: none, implicit or explicit.
		/// </summary>
		public FtpSecurityType SecurityType { get; set; }

		/// <summary>
		/// True to allow TLS.
		/// </summary>
		public bool TLS { get; set; } = true;

		/// <summary>
		/// True to allow SSL 3.0.
		/// </summary>
		public bool SSL { get; set; }

		/// <summary>
		/// Cipher suites allowed.
		/// </summary>
		public FtpAllowedSuite AllowedSuite { get; set; }

		/// <summary>
		/// Client certificate file (.pfx) sent when the server asks for one.
		/// </summary>
		public string CertificatePath { get; set; }

		/// <summary>
		/// True to protect the data connections with TLS too.
		/// </summary>
		public bool SecureTransfers { get; set; }

		/// <summary>
		/// True to turn TLS off on the command channel after the login (CCC).
		/// </summary>
		public bool ClearCommandChannel { get; set; }

		/// <summary>
		/// True for an anonymous login.
		/// </summary>
		public bool Anonymous { get; set; }

		/// <summary>
		/// True when the password is asked for at each connection.
		/// </summary>
		public bool AlwaysAskForPassword { get; set; }

		/// <summary>
		/// True when the SSH tunnel password is asked for at each connection.
		/// </summary>
		public bool FtpSshAlwaysAskForPassword { get; set; }

		/// <summary>
		/// Domain of the proxy user.
		/// </summary>
		public string ProxyDomain { get; set; }

		/// <summary>
		/// How the proxy login is made.
		/// </summary>
		public ProxyAuthenticationType ProxyAuthentication { get; set; }

		/// <summary>
		/// True to reach local servers without the proxy.
		/// </summary>
		public bool ProxyBypassOnLocal { get; set; }

		/// <summary>
		/// Password typed for the current session (not saved).
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public string SessionPassword { get; set; }

		/// <summary>
		/// TLS parameters of the current session (not saved).
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public object TlsParameters { get; set; }

		/// <summary>
		/// SSH tunnel of the current session (not saved).
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public object SshSession { get; set; }

		/// <summary>
		/// Private key content of the tunnel, as saved (<see cref="PrivateKeyData"/>).
		/// </summary>
		public string SafePrivateKeyData => this.PrivateKeyData;

		/// <summary>
		/// Copy of the settings.
		/// </summary>
		public FtpConnection Clone()
		{
			FtpConnection copy = (FtpConnection)this.MemberwiseClone();
			return copy;
		}

		/// <summary>
		/// Private key used for the SSH tunnel.
		/// </summary>
		public DataPrivateKey PrivateKey()
		{
			return new DataPrivateKey
			{
				PrivateKeyType = this.PrivateKeyType,
				PrivateKeyData = this.PrivateKeyData,
				PrivateKeyFileName = this.PrivateKeyFileName,
				PrivateKeyPassPhrase = this.PrivateKeyPassPhrase
			};
		}

		/// <summary>
		/// Private key used for the SSH tunnel.
		/// </summary>
		public DataPrivateKey GetPrivateKey()
		{
			return this.PrivateKey();
		}
	}
}
