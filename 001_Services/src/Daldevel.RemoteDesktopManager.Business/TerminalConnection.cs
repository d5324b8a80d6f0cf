using System;
using Daldevel.Protocols;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// Settings of the built-in terminal (telnet, ssh).
	/// </summary>
	[Serializable]
	public class TerminalConnection
	{
		/// <summary>
		/// Host.
		/// </summary>
		public string Host { get; set; }

		/// <summary>
		/// Port.
		/// </summary>
		public int HostPort { get; set; }

		/// <summary>
		/// Internet protocol version.
		/// </summary>
		public InternetProtocol InternetProtocol { get; set; }

		/// <summary>
		/// User name.
		/// </summary>
		public string Username { get; set; }

		/// <summary>
		/// Password.
		/// </summary>
		public string Password { get; set; }

		/// <summary>
		/// Password, encrypted.
		/// </summary>
		public string SafePassword { get; set; }

		/// <summary>
		/// True when the password is always asked for.
		/// </summary>
		public bool AlwaysAskForPassword { get; set; }

		/// <summary>
		/// Port forwards.
		/// </summary>
		public PortForward[] PortForwards { get; set; } = new PortForward[0];

		/// <summary>
		/// Private key file.
		/// </summary>
		public string PrivateKeyFileName { get; set; }

		/// <summary>
		/// Pass phrase of the private key.
		/// </summary>
		public string PrivateKeyPassPhrase { get; set; }

		/// <summary>
		/// Delay before the pass phrase is sent (ms).
		/// </summary>
		public int PrivateKeyPassPhraseDelay { get; set; }

		/// <summary>
		/// True when the pass phrase is asked for.
		/// </summary>
		public bool PrivateKeyPromptForPassPhrase { get; set; }

		/// <summary>
		/// Where the private key is read from.
		/// </summary>
		public PrivateKeyType PrivateKeyType { get; set; }

		/// <summary>
		/// Kind of proxy.
		/// </summary>
		public TelnetTerminalProxyType ProxyType { get; set; }

		/// <summary>
		/// Proxy host.
		/// </summary>
		public string ProxyHost { get; set; }

		/// <summary>
		/// Proxy port.
		/// </summary>
		public int ProxyHostPort { get; set; }

		/// <summary>
		/// Proxy user name.
		/// </summary>
		public string ProxyUsername { get; set; }

		/// <summary>
		/// Proxy password.
		/// </summary>
		public string ProxyPassword { get; set; }

		/// <summary>
		/// True when the connection is logged in detail.
		/// </summary>
		public bool Verbose { get; set; }

		/// <summary>
		/// True when the session is logged.
		/// </summary>
		public bool ShowLogs { get; set; }

		/// <summary>
		/// Folder of the session logs.
		/// </summary>
		public string LogPath { get; set; }

		/// <summary>
		/// True when the terminal closes on disconnect.
		/// </summary>
		public bool CloseOnDisconnect { get; set; }

		/// <summary>
		/// Font of the terminal.
		/// </summary>
		public string Font { get; set; }

		/// <summary>
		/// Font size of the terminal.
		/// </summary>
		public int FontSize { get; set; }

		/// <summary>
		/// How the font is chosen.
		/// </summary>
		public TerminalFontMode FontMode { get; set; }

		/// <summary>
		/// Commands typed after the connection.
		/// </summary>
		public string AfterConnectMacros { get; set; }

		/// <summary>
		/// Delay between the typed commands (ms).
		/// </summary>
		public int AfterConnectMacroDelay { get; set; }

		/// <summary>
		/// True when enter is typed after each command.
		/// </summary>
		public bool AfterConnectMacroEnterAfterCommand { get; set; }

		/// <summary>
		/// Terminal name sent to the host.
		/// </summary>
		public string OverrideTerminalName { get; set; }

		/// <summary>
		/// Character encoding.
		/// </summary>
		public TerminalEncoding Encoding { get; set; }

		/// <summary>
		/// Auto wrap.
		/// </summary>
		public TerminalAutoWrap AutoWrap { get; set; }

		/// <summary>
		/// Local echo.
		/// </summary>
		public TerminalLocalEcho LocalEcho { get; set; }

		/// <summary>
		/// True when backspace doesn't erase.
		/// </summary>
		public bool ForceNonDestructiveBackspace { get; set; }

		/// <summary>
		/// True when a line feed also returns the carriage.
		/// </summary>
		public bool ImplicitCRinLF { get; set; }

		/// <summary>
		/// Lines kept in the scrollback.
		/// </summary>
		public int MaxScrollbackLines { get; set; } = 2000;

		/// <summary>
		/// Cursor keys mode.
		/// </summary>
		public TerminalCursorKeyMode CursorKeyMode { get; set; }

		/// <summary>
		/// Sequence sent by backspace.
		/// </summary>
		public TerminalBackspaceKeyMode BackspaceKeyMode { get; set; }

		/// <summary>
		/// Sequences sent by home and end.
		/// </summary>
		public TerminalHomeEndKeyMode HomeEndKeyMode { get; set; }

		/// <summary>
		/// Sequences sent by the function keys.
		/// </summary>
		public TerminalFunctionKeysMode FunctionKeysMode { get; set; }

		/// <summary>
		/// Host key (or its fingerprint) accepted for the host.
		/// </summary>
		public string HostKey { get; set; }

		/// <summary>
		/// Host key accepted for the host, or its fingerprint.
		/// </summary>
		public string GetKeyOrFingerPrint()
		{
			return this.HostKey;
		}

		/// <summary>
		/// Accepts a host key (or its fingerprint) for the host.
		/// </summary>
		public void SetKeyAndKeyFingerPrintConform(string keyOrFingerPrint)
		{
			this.HostKey = keyOrFingerPrint;
		}
		/// <summary>
		/// Command run on a telnet proxy.
		/// </summary>
		public string ProxyTelnetCommand { get; set; }

		/// <summary>
		/// True when the session is written to the log folder.
		/// </summary>
		public bool EnableLogging { get; set; }

		/// <summary>
		/// True when X11 is forwarded.
		/// </summary>
		public bool UseX11Forwarding { get; set; }

		/// <summary>
		/// True when entries of <paramref name="connectionType"/> open in the built-in terminal.
		/// </summary>
		public static bool IsTerminalConnectionType(ConnectionType connectionType)
		{
			switch (connectionType)
			{
				case ConnectionType.Telnet:
				case ConnectionType.SSHShell:
				case ConnectionType.Terminal:
				case ConnectionType.Raw:
				case ConnectionType.XModem:
				case ConnectionType.ZModem:
					return true;
				default:
					return false;
			}
		}
	}
}
