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
