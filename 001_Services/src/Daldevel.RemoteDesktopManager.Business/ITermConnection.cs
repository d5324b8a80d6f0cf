using System;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// iTerm settings of an entry.
	/// </summary>
	[Serializable]
	public class ITermConnection
	{
		/// <summary>
		/// True when the window closes on disconnect.
		/// </summary>
		public bool CloseWindowOnDisconnect { get; set; }

		/// <summary>
		/// Font of the terminal.
		/// </summary>
		public string FontName { get; set; }

		/// <summary>
		/// Font size of the terminal.
		/// </summary>
		public int FontSize { get; set; }

		/// <summary>
		/// Folder of the session logs.
		/// </summary>
		public string LogDirectory { get; set; }

		/// <summary>
		/// True when the sessions are logged.
		/// </summary>
		public bool LogSessions { get; set; }

		/// <summary>
		/// User name of the session.
		/// </summary>
		public string UserName { get; set; }

		/// <summary>
		/// Password of the session.
		/// </summary>
		public string Password { get; set; }

		/// <summary>
		/// Password of the session, encrypted.
		/// </summary>
		public string SafePassword { get; set; }

		/// <summary>
		/// Port forwards ("L|R|D source destination:port").
		/// </summary>
		public string[] PortForwardings { get; set; }

		/// <summary>
		/// Private key file.
		/// </summary>
		public string PrivateKeyFileName { get; set; }

		/// <summary>
		/// Pass phrase of the private key.
		/// </summary>
		public string PrivateKeyPassPhrase { get; set; }

		/// <summary>
		/// Where the private key is read from.
		/// </summary>
		public PrivateKeyType PrivateKeyType { get; set; }

		/// <summary>
		/// Terminal name sent to the host.
		/// </summary>
		public string TerminalName { get; set; }

		/// <summary>
		/// Command run instead of the connection.
		/// </summary>
		public string CustomCommand { get; set; }

		/// <summary>
		/// True when the font is smoothed.
		/// </summary>
		public bool FontAntiAliased { get; set; }

		/// <summary>
		/// Font of the non-ASCII characters.
		/// </summary>
		public string NonAsciiFontName { get; set; }

		/// <summary>
		/// Font size of the non-ASCII characters.
		/// </summary>
		public int NonAsciiFontSize { get; set; }

		/// <summary>
		/// What the left option key sends.
		/// </summary>
		public ITermOptionKeyType OptionLeft { get; set; }

		/// <summary>
		/// What the right option key sends.
		/// </summary>
		public ITermOptionKeyType OptionRight { get; set; }

		/// <summary>
		/// Port of the host, as text.
		/// </summary>
		public string PortName { get; set; }

		/// <summary>
		/// True when X11 is forwarded.
		/// </summary>
		public bool SshX11Forwarding { get; set; }

		/// <summary>
		/// True when the scrollback has no limit.
		/// </summary>
		public bool UnlimitedScrollback { get; set; }

		/// <summary>
		/// Protocol the entry opens.
		/// </summary>
		public ITermProtocolType ProtocolType { get; set; }
	}
}
