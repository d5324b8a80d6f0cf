using System;
using Daldevel.Protocols;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// PuTTY (telnet, ssh, rlogin, raw) settings of an entry.
	/// </summary>
	[Serializable]
	public class PuttyConnection
	{
		/// <summary>
		/// True when a saved PuTTY session is used.
		/// </summary>
		public bool UseSession { get; set; }

		/// <summary>
		/// Host of the saved session.
		/// </summary>
		public string SessionHost { get; set; }

		/// <summary>
		/// Login name of the saved session.
		/// </summary>
		public string SessionLoginName { get; set; }

		/// <summary>
		/// Password of the saved session.
		/// </summary>
		public string SessionPassword { get; set; }

		/// <summary>
		/// Host.
		/// </summary>
		public string Host { get; set; }

		/// <summary>
		/// Port.
		/// </summary>
		public int Port { get; set; }

		/// <summary>
		/// Internet protocol version.
		/// </summary>
		public InternetProtocol InternetProtocol { get; set; }

		/// <summary>
		/// Login name.
		/// </summary>
		public string LoginName { get; set; }

		/// <summary>
		/// Password.
		/// </summary>
		public string Password { get; set; }

		/// <summary>
		/// True when the password is always asked for.
		/// </summary>
		public bool AlwaysAskForPassword { get; set; }

		/// <summary>
		/// Port forwards, as written on an ssh command line.
		/// </summary>
		public string[] PortFowardingArray { get; set; }

		/// <summary>
		/// Pass phrase of the private key.
		/// </summary>
		public string PrivateKeyPassPhrase { get; set; }

		/// <summary>
		/// True when the pass phrase is asked for.
		/// </summary>
		public bool PrivateKeyPromptForPassPhrase { get; set; }

		/// <summary>
		/// Id of the credential entry of the proxy.
		/// </summary>
		public string ProxyCredentialConnectionID { get; set; }

		/// <summary>
		/// True when a proxy is used.
		/// </summary>
		public bool UseProxy { get; set; }

		/// <summary>
		/// Kind of proxy.
		/// </summary>
		public TelnetProxyType ProxyType { get; set; }

		/// <summary>
		/// Proxy host.
		/// </summary>
		public string ProxyUrl { get; set; }

		/// <summary>
		/// Proxy port.
		/// </summary>
		public int ProxyPort { get; set; } = 3128;

		/// <summary>
		/// Proxy user name.
		/// </summary>
		public string ProxyUserName { get; set; }

		/// <summary>
		/// Proxy password.
		/// </summary>
		public string ProxyPassword { get; set; }

		/// <summary>
		/// True when the connection is logged in detail.
		/// </summary>
		public bool Verbose { get; set; }

		/// <summary>
		/// Font of the terminal.
		/// </summary>
		public string FontName { get; set; }

		/// <summary>
		/// Font size of the terminal.
		/// </summary>
		public int FontSize { get; set; }

		/// <summary>
		/// Commands typed after the connection.
		/// </summary>
		public string Scripting { get; set; }

		/// <summary>
		/// Delay between the typed commands (ms).
		/// </summary>
		public int ScriptingDelay { get; set; }

		/// <summary>
		/// True when enter is typed after each command.
		/// </summary>
		public bool ScriptingEnterAfterCommand { get; set; }

		/// <summary>
		/// Terminal name sent to the host.
		/// </summary>
		public string TerminalName { get; set; }

		/// <summary>
		/// Character encoding.
		/// </summary>
		public string TelnetEncoding { get; set; } = "UTF-8";

		/// <summary>
		/// Auto wrap.
		/// </summary>
		public TelnetAutoWrapMode AutoWrap { get; set; }

		/// <summary>
		/// True when typed characters are echoed locally.
		/// </summary>
		public bool LocalEcho { get; set; }

		/// <summary>
		/// True when backspace doesn't erase.
		/// </summary>
		public bool ForceNonDestructiveBackspace { get; set; }

		/// <summary>
		/// True when a line feed also returns the carriage.
		/// </summary>
		public bool ImplicitCarriageReturnInLineFeed { get; set; }

		/// <summary>
		/// Lines kept in the scrollback.
		/// </summary>
		public int HistoryMaxLength { get; set; } = 2000;

		/// <summary>
		/// Cursor keys mode.
		/// </summary>
		public TelnetCursorKeyMode CursorKeyMode { get; set; }

		/// <summary>
		/// Sequence sent by backspace.
		/// </summary>
		public TelnetBackspaceSequence BackspaceSequence { get; set; }

		/// <summary>
		/// Sequences sent by home and end.
		/// </summary>
		public TelnetHomeEndKeysMode HomeEndKeysMode { get; set; }

		/// <summary>
		/// Sequences sent by the function keys.
		/// </summary>
		public TelnetFunctionKeysMode FunctionKeysMode { get; set; }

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
	}
}
