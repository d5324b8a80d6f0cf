/*
 * Converts connection settings between the two terminal models in both directions, builds
 * per-connection registry key names, formats SSH error text, and replays pasted command lines to a
 * live terminal on a background thread. ToTerminalConnection and ToPuttyConnection are near mirror
 * images, and some mappings are chosen so a round trip keeps the value: a proxy port of 3128
 * becomes 0 on the way to TerminalConnection and 0 becomes 3128 on the way back. Enum values with
 * no direct counterpart are folded into the closest value. Every method is static, and none of
 * them reads or writes shared state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using Microsoft.Win32;
using Business = Daldevel.RemoteDesktopManager.Business;

namespace App
{
	public static class ConnectionConverters
	{
		public static string LastError;

		/// <summary>
        /// Sends the commands to the terminal of the connection in the background, waiting between each of them
        /// </summary>
        public static bool StartPaste(Business.Connection conn, string[] lines, int delayMilliseconds)
        {
            try
            {
                IDaldevelTerminal terminal = Diagnostics2.TerminalFactory.GetDevolutionTerminal(conn);

                if (terminal == null)
                {
	                return false;
                }

                List<string> commandList = new List<string>();
                // Regex.Split keeps captured groups in its result. Each line is broken after a
                // case-insensitive echo, wait, sleep or message keyword into the keyword, the rest
                // of the line and a trailing piece, so "echo hi" yields "echo", " hi" and "".
                lines.ForEach(command => Regex.Split(command, "(?<=echo|wait|sleep|message)([^\n]*)", RegexOptions.IgnoreCase).ForEach(commandList.Add));
                lines = commandList.ToArray();

                BackgroundWorker bw = new BackgroundWorker();
                // Runs on a thread-pool thread, so the caller is not blocked while the delays
                // between commands run.
                bw.DoWork += delegate
	                             {
									 foreach (string command in lines)
									 {
										 string sendCommand = PathNormalizer.RemoveLineBreaks(command);
										 // Strips a leading wait or sleep keyword, its spaces and
										 // an optional number; for example "sleep 200 ls" becomes
										 // " ls". A bare "wait" with no following space is not
										 // stripped.
										 sendCommand = Regex.Replace(sendCommand, "^(wait|sleep)[ ]{1,}(\\d{1,}){0,1}", "", RegexOptions.IgnoreCase);

										 // Empty pieces produced by the split, and pieces that
										 // became blank after stripping, are skipped.
										 if (!string.IsNullOrWhiteSpace(sendCommand))
										 {
											 try
											 {
												 terminal.Send(sendCommand);
											 }
											 catch (Exception ex)
											 {
												 // A failed send is logged and swallowed so the
												 // remaining commands are still sent.
												 Logger.IsRetryable(ex);
											 }
										 }
										 // The delay runs after every piece, including skipped
										 // ones, so one input line can produce several delays.
										 Diagnostics2.Dialogs.CallDelay(delayMilliseconds);
									 }
	                             };

                bw.RunWorkerAsync();

                return true;
            }
            catch (Exception ex)
            {
                Logger.IsRetryable(ex);
                return false;
            }
        }

        /// <summary>
        /// Direct fields win, and the session fields are used only when the direct host, password
        /// or login name is empty.
        /// </summary>
        public static TerminalConnection ToTerminalConnection(PuttyConnection conn)
        {
            TerminalConnection xtterm = new TerminalConnection();
            xtterm.Host = String.IsNullOrEmpty(conn.Host) ? conn.SessionHost : conn.Host;
            xtterm.HostPort = conn.Port;
            xtterm.InternetProtocol = conn.InternetProtocol;
            xtterm.Password = String.IsNullOrEmpty(conn.Password) ? conn.SessionPassword : conn.Password;
            xtterm.AlwaysAskForPassword = conn.AlwaysAskForPassword;
            // Each forwarding entry is colon-separated, and its meaning depends on the part count.
            // "db:5432" sets only the destination. "8080:db:5432" also sets source port 8080.
            // "lo:8080:db:5432" also sets source "lo". Entries with fewer than two parts are
            // dropped. Entries with more than four are added with no fields set. Non-numeric port
            // text makes Convert.ToInt32 throw, and this method catches nothing.
            if (ArrayUtils.IsNullOrEmpty(conn.PortFowardingArray) == false)
            {
                List<PortForward> portForwards = new List<PortForward>();
                foreach (string item in conn.PortFowardingArray)
                {
                    PortForward port = new PortForward();
                    string[] splitted = item.Split(':');
                    if (splitted.Count() >= 2)
                    {
                        if (splitted.Count() == 2)
                        {
                            port.Destination = splitted[0];
                            port.DestinationPort = Convert.ToInt32(splitted[1]);
                        }
                        if (splitted.Count() == 3)
                        {
                            port.SourcePort = Convert.ToInt32(splitted[0]);
                            port.Destination = splitted[1];
                            port.DestinationPort = Convert.ToInt32(splitted[2]);
                        }
                        if (splitted.Count() == 4)
                        {
                            port.Source = splitted[0];
                            port.SourcePort = Convert.ToInt32(splitted[1]);
                            port.Destination = splitted[2];
                            port.DestinationPort = Convert.ToInt32(splitted[3]);
                        }
						portForwards.Add(port);
                    }
                }
                xtterm.PortForwards = portForwards.ToArray();
            }
            xtterm.SetKeyAndKeyFingerPrintConform(conn.GetKeyOrFingerPrint());
            // The prompt is only kept when no passphrase is already stored.
            xtterm.PrivateKeyPromptForPassPhrase = conn.PrivateKeyPromptForPassPhrase && String.IsNullOrEmpty(conn.PrivateKeyPassPhrase);
            xtterm.ProxyHost = conn.ProxyUrl;
            // A stored port of 3128 is written as 0. ToPuttyConnection turns 0 back into 3128.
            xtterm.ProxyHostPort = conn.ProxyPort != 3128 ? conn.ProxyPort : 0;
            xtterm.ProxyPassword = conn.ProxyPassword;
            // When the proxy is disabled, ProxyType is not assigned and keeps the
            // TerminalConnection default.
            if (conn.UseProxy)
            {
                switch (conn.ProxyType)
                {
                    case TelnetProxyType.None:
                        xtterm.ProxyType = TelnetTerminalProxyType.None;
                        break;
                    case TelnetProxyType.Socks4:
                        xtterm.ProxyType = TelnetTerminalProxyType.Socks4;
                        break;
                    case TelnetProxyType.Socks5:
                        xtterm.ProxyType = TelnetTerminalProxyType.Socks5;
                        break;
                    case TelnetProxyType.Https:
                        xtterm.ProxyType = TelnetTerminalProxyType.HTTP;
                        break;
                }
            }
            xtterm.ProxyUsername = conn.ProxyUserName;
            xtterm.Username = String.IsNullOrEmpty(conn.LoginName) ? conn.SessionLoginName : conn.LoginName;
            xtterm.Verbose = conn.Verbose;
            xtterm.Font = conn.FontName;
            xtterm.FontSize = Convert.ToInt32(conn.FontSize);
            xtterm.AfterConnectMacros = conn.Scripting;
            xtterm.AfterConnectMacroDelay = conn.ScriptingDelay;
            xtterm.AfterConnectMacroEnterAfterCommand = conn.ScriptingEnterAfterCommand;
            xtterm.OverrideTerminalName = conn.TerminalName;
            // Only encodings whose name contains "utf-8" in any case are mapped. Any other
            // encoding leaves the default in place.
            if (conn.TelnetEncoding.ToLowerInvariant().Contains("utf-8"))
            {
                xtterm.Encoding = TerminalEncoding.UTF8;
            }
            xtterm.AutoWrap = conn.AutoWrap == TelnetAutoWrapMode.On ? TerminalAutoWrap.With : TerminalAutoWrap.Without;
            // A false LocalEcho maps to AutoDetect rather than to a forced off state.
            xtterm.LocalEcho = conn.LocalEcho ? TerminalLocalEcho.On : TerminalLocalEcho.AutoDetect;
            xtterm.ForceNonDestructiveBackspace = conn.ForceNonDestructiveBackspace;
            xtterm.ImplicitCRinLF = conn.ImplicitCarriageReturnInLineFeed;
            xtterm.MaxScrollbackLines = conn.HistoryMaxLength;
            xtterm.CursorKeyMode = conn.CursorKeyMode == TelnetCursorKeyMode.Application ? TerminalCursorKeyMode.Application : TerminalCursorKeyMode.Normal;
            // Any backspace sequence other than AsciiDel maps to Ctrlminush. Likewise, any
            // Home/End mode other than LinuxMode maps to Xterm.
            xtterm.BackspaceKeyMode = conn.BackspaceSequence == TelnetBackspaceSequence.AsciiDel ? TerminalBackspaceKeyMode.Ascii127 : TerminalBackspaceKeyMode.Ctrlminush;
            xtterm.HomeEndKeyMode = conn.HomeEndKeysMode == TelnetHomeEndKeysMode.LinuxMode ? TerminalHomeEndKeyMode.Linux : TerminalHomeEndKeyMode.Xterm;
            // A function-key mode outside these five cases leaves the target at its default.
            switch (conn.FunctionKeysMode)
            {
                case TelnetFunctionKeysMode.ESC_seq_linux:
                    xtterm.FunctionKeysMode = TerminalFunctionKeysMode.Linux;
                    break;
                case TelnetFunctionKeysMode.ESC_seq_xterm:
                    xtterm.FunctionKeysMode = TerminalFunctionKeysMode.Xterm;
                    break;
                case TelnetFunctionKeysMode.ESC_seq_vt400:
                    xtterm.FunctionKeysMode = TerminalFunctionKeysMode.Vt400;
                    break;
                case TelnetFunctionKeysMode.ESC_seq_vt100_plus:
                    xtterm.FunctionKeysMode = TerminalFunctionKeysMode.Vt100Plus;
                    break;
                case TelnetFunctionKeysMode.ESC_seq_sco:
                    xtterm.FunctionKeysMode = TerminalFunctionKeysMode.Sco;
                    break;
            }
            // Font mode becomes Forced only when the font name differs from the decoded table
            // entry. Font and size are set again here, but with the same values as above.
            if (conn.FontName != StringTable.DecodeString(949395))
            {
                xtterm.FontMode = TerminalFontMode.Forced;
                xtterm.Font = conn.FontName;
                xtterm.FontSize = Convert.ToInt32(conn.FontSize);
            }
            return xtterm;
        }

		/// <summary>
		/// Reads host and port from the connection itself and everything else from its ITerm
		/// settings. The passphrase delay is fixed at 1000.
		/// </summary>
		public static TerminalConnection ToTerminalConnectionFromITerm(Business.Connection conn)
		{
			TerminalConnection terminal = new TerminalConnection();
			terminal.SafePassword = conn.ITerm.SafePassword;
			terminal.Password = conn.ITerm.Password;
			terminal.Username = conn.ITerm.UserName;
			terminal.Host = conn.Host;
			terminal.HostPort = conn.HostPort;
			terminal.ShowLogs = conn.ITerm.LogSessions;
			terminal.CloseOnDisconnect = conn.ITerm.CloseWindowOnDisconnect;
			terminal.LogPath = conn.ITerm.LogDirectory;
			terminal.OverrideTerminalName = conn.ITerm.TerminalName;
			terminal.Font = conn.ITerm.FontName;
			terminal.FontSize = conn.ITerm.FontSize;
			terminal.PrivateKeyType = conn.ITerm.PrivateKeyType;
			terminal.PrivateKeyFileName = conn.ITerm.PrivateKeyFileName;
			terminal.PrivateKeyPassPhrase = conn.ITerm.PrivateKeyPassPhrase;
			terminal.PrivateKeyPassPhraseDelay = 1000;
			List<PortForward> portForwards = new List<PortForward>();
			InternetProtocol protocol = InternetProtocol.Auto;
			// Each entry has the form "<version><mode><source>[=<destination>]". For example,
			// "4L8080=db:5432" gives IPv4, Local mode, source "8080", source port 8080,
			// destination "db" and destination port 5432. "6D1080" with no '=' gives IPv6 and
			// Dynamic mode with source port 1080.
			foreach (string item in conn.ITerm.PortForwardings)
			{
				PortForward port = new PortForward();
				string[] parts = item.Split('=');
				// Only a leading '4' means IPv4, and any other character means IPv6. The protocol
				// assigned to the terminal is the one from the last entry, and it stays Auto when
				// the list is empty.
				protocol = parts[0][0] == '4' ? InternetProtocol.IPv4 : InternetProtocol.IPv6;
				// The same text is stored as Source and parsed as SourcePort, and SourcePort falls
				// back to 0 when that text is not a number.
				port.Source = parts[0].Substring(2);
				int sourcePort;
				port.SourcePort = int.TryParse(parts[0].Substring(2), out sourcePort) ? sourcePort : 0;
				if (parts.Length > 1)
				{
					// The mode letter is only read when a destination is present. 'L' and 'R' map
					// to Local and Remote, and any other letter maps to Dynamic.
					char mode = parts[0][1];
					if (mode == 'L')
					{
						port.Mode = PortForwardMode.Local;
					}
					else if (mode == 'R')
					{
						port.Mode = PortForwardMode.Remote;
					}
					else
					{
						port.Mode = PortForwardMode.Dynamic;
					}
					// Splitting at the last colon keeps any earlier colons in the destination
					// host. With no colon, the whole text is used as the host and is also tried as
					// the port, which falls back to 0.
					int separator = parts[1].LastIndexOf(':');
					port.Destination = separator >= 0 ? parts[1].Substring(0, separator) : parts[1];
					int destinationPort;
					port.DestinationPort = int.TryParse(separator >= 0 ? parts[1].Substring(separator + 1) : parts[1], out destinationPort) ? destinationPort : 0;
				}
				else
				{
					port.Mode = PortForwardMode.Dynamic;
				}
				portForwards.Add(port);
			}
			terminal.InternetProtocol = protocol;
			terminal.PortForwards = portForwards.ToArray();
			return terminal;
		}

		/// <summary>
		/// Converts a XtTerminal connection into a Telnet connection
		/// </summary>
		public static PuttyConnection ToPuttyConnection(TerminalConnection conn)
		{
			PuttyConnection telnet = new PuttyConnection();
			// Explicit host, port and credentials are copied below. In the reverse direction,
			// ToTerminalConnection falls back to session fields only when these are empty.
			telnet.UseSession = false;
			telnet.Host = conn.Host;
			telnet.Port = conn.HostPort;
			telnet.InternetProtocol = conn.InternetProtocol;
            telnet.Password = conn.Password;
			telnet.AlwaysAskForPassword = conn.AlwaysAskForPassword;
			if (ArrayUtils.IsNullOrEmpty(conn.PortForwards) == false)
			{
				List<string> ports = new List<string>();
				foreach (PortForward forward in conn.PortForwards)
				{
					// Each forward is stored in whatever text form PortForward.ToString produces.
					ports.Add(forward.ToString());
				}
				telnet.PortFowardingArray = ports.ToArray();
			}
			telnet.SetKeyAndKeyFingerPrintConform(conn.GetKeyOrFingerPrint());
			telnet.PrivateKeyPromptForPassPhrase = conn.PrivateKeyPromptForPassPhrase && String.IsNullOrEmpty(conn.PrivateKeyPassPhrase);
			telnet.ProxyUrl = conn.ProxyHost;
            // A port of 0 becomes 3128, which reverses the 3128 to 0 mapping in
            // ToTerminalConnection.
            telnet.ProxyPort = conn.ProxyHostPort == 0 ? 3128 : conn.ProxyHostPort;
            telnet.ProxyPassword = conn.ProxyPassword;
			switch (conn.ProxyType)
			{
				case TelnetTerminalProxyType.None:
					telnet.ProxyType = TelnetProxyType.None;
					break;
                case TelnetTerminalProxyType.Socks4:
					telnet.ProxyType = TelnetProxyType.Socks4;
                    break;
                case TelnetTerminalProxyType.Socks5:
                    telnet.ProxyType = TelnetProxyType.Socks5;
					break;
				case TelnetTerminalProxyType.HTTP:
					telnet.ProxyType = TelnetProxyType.Https;
                    break;
			}
			// With no proxy, the proxy is switched off, and ProxyType is overwritten with Socks4
			// instead of keeping the None set just above.
			if (conn.ProxyType == TelnetTerminalProxyType.None)
			{
				telnet.UseProxy = false;
				telnet.ProxyType = TelnetProxyType.Socks4;
			}
			else
			{
				telnet.UseProxy = true;
			}
			telnet.ProxyUserName = conn.ProxyUsername;
			telnet.LoginName = conn.Username;
			telnet.Verbose = conn.Verbose;
			telnet.FontName = conn.Font;
			telnet.FontSize = conn.FontSize;
			telnet.Scripting = conn.AfterConnectMacros;
			telnet.ScriptingDelay = conn.AfterConnectMacroDelay;
			telnet.ScriptingEnterAfterCommand = conn.AfterConnectMacroEnterAfterCommand;
			telnet.TerminalName = conn.OverrideTerminalName;
			// Only UTF-8 is written back. Otherwise TelnetEncoding keeps the PuttyConnection
			// default.
			if (conn.Encoding == TerminalEncoding.UTF8)
			{
				telnet.TelnetEncoding = "UTF-8";
			}
			// Several terminal values fold into each two-state option. For example, both With and
			// Of1500 become On, and both Default and On make LocalEcho true. AutoDetect gives
			// false, which ToTerminalConnection maps back to AutoDetect.
			telnet.AutoWrap = (conn.AutoWrap == TerminalAutoWrap.With || conn.AutoWrap == TerminalAutoWrap.Of1500) ? TelnetAutoWrapMode.On : TelnetAutoWrapMode.Off;
			telnet.LocalEcho = conn.LocalEcho == TerminalLocalEcho.Default || conn.LocalEcho == TerminalLocalEcho.On;
			telnet.ForceNonDestructiveBackspace = conn.ForceNonDestructiveBackspace;
			telnet.ImplicitCarriageReturnInLineFeed = conn.ImplicitCRinLF;
			telnet.HistoryMaxLength = conn.MaxScrollbackLines;
			telnet.CursorKeyMode = (conn.CursorKeyMode == TerminalCursorKeyMode.Reset || conn.CursorKeyMode == TerminalCursorKeyMode.Application) ? TelnetCursorKeyMode.Application : TelnetCursorKeyMode.Normal;
			telnet.BackspaceSequence = conn.BackspaceKeyMode == TerminalBackspaceKeyMode.Ascii127 || conn.BackspaceKeyMode == TerminalBackspaceKeyMode.IOS ? TelnetBackspaceSequence.AsciiDel : TelnetBackspaceSequence.Ctrlminush;
			// Linux and ATT give LinuxMode, and every other Home/End mode gives CasMode. In the
			// other direction, anything other than LinuxMode gives Xterm, so this mapping is not
			// symmetric.
			telnet.HomeEndKeysMode = conn.HomeEndKeyMode == TerminalHomeEndKeyMode.Linux || conn.HomeEndKeyMode == TerminalHomeEndKeyMode.ATT ? TelnetHomeEndKeysMode.LinuxMode : TelnetHomeEndKeysMode.CasMode;
			switch (conn.FunctionKeysMode)
			{
				case TerminalFunctionKeysMode.Linux:
					telnet.FunctionKeysMode = TelnetFunctionKeysMode.ESC_seq_linux;
					break;
				case TerminalFunctionKeysMode.Xterm:
					telnet.FunctionKeysMode = TelnetFunctionKeysMode.ESC_seq_xterm;
					break;
				case TerminalFunctionKeysMode.Vt400:
					telnet.FunctionKeysMode = TelnetFunctionKeysMode.ESC_seq_vt400;
					break;
				case TerminalFunctionKeysMode.Vt100Plus:
					telnet.FunctionKeysMode = TelnetFunctionKeysMode.ESC_seq_vt100_plus;
					break;
				case TerminalFunctionKeysMode.Sco:
					telnet.FunctionKeysMode = TelnetFunctionKeysMode.ESC_seq_sco;
					break;
			}
			// Font name and size are already copied above unconditionally, so a Forced font mode
			// rewrites them with the same values.
			if (conn.FontMode == TerminalFontMode.Forced)
			{
				telnet.FontName = conn.Font;
				telnet.FontSize = conn.FontSize;
			}
			return telnet;
		}

		/// <summary>
		/// Returns a registry folder of a certain configuration for PuTTY
		/// </summary>
		public static string BuildSessionKey(Guid connectioId)
		{
			// The decoded prefix is joined with the Guid in its default hyphenated 36-character
			// form.
			return StringTable.DecodeString(949418) + connectioId.ToString();
		}

		/// <summary>
		/// Parse the SSH errors and return a formatted message for the user
		/// </summary>
		public static string GetSshErrorMessage(SshTerminalConnectionEventCode errorCode, string extraData)
		{
			string text;
			switch (errorCode)
			{
				case SshTerminalConnectionEventCode.ConnectionFatalError:
					text = Messages.FatalErrorPleaseMakeSureYourConnectionSettingsAreValid;
					break;
				case SshTerminalConnectionEventCode.KeyError:
					text = Messages.ErrorKeyFileNotFoundOrDenied;
					break;
				case SshTerminalConnectionEventCode.TunnelEstablishmentFatalError:
					text = Messages.ErrorUnableToEstablishTheTunnelConnectionPleaseMakeSureYourConnectionSettingsAreValid;
					break;
				case SshTerminalConnectionEventCode.ConnectionEstablishmentFatalError:
					text = Messages.ErrorUnableToEstablishTheConnectionPleaseMakeSureYourConnectionSettingsAreValid;
					break;
				case SshTerminalConnectionEventCode.UserAuthenticationFailed:
					text = Messages.ErrorPasswordAuthenticationDenied;
					break;
				default:
					text = Messages.ErrorAnUnknownErrorHasOccuredWithTheDaldevelTerminal;
					break;
			}
			// The extra data always follows on a new line. A null extraData is concatenated as
			// empty, so the message ends with a bare line break.
			text = text + Environment.NewLine + extraData;
			return text;
		}

		public static bool IsTerminalCompatible(Business.Connection conn)
		{
			if (conn == null)
			{
				return false;
			}

			// Web connections count only when SubMode is 0. Every other connection type, and a
			// null connection, gives false.
			if (conn.ConnectionType == ConnectionType.Telnet ||
				conn.ConnectionType == ConnectionType.WebBrowser ||
				(conn.ConnectionType == ConnectionType.Web && conn.SubMode == 0))
			{
				return true;
			}
			return false;
		}

        /// <summary>
        /// Turns "#RRGGBB" into comma-separated decimal bytes; for example, "#FF8000" gives
        /// "255,128,0". Empty input, or input without a leading '#', gives "0,0,0".
        /// </summary>
        private static string ConvertColorToReg(string cColor)
        {
            if (String.IsNullOrEmpty(cColor) || cColor.StartsWith("#") == false)
            {
                return "0,0,0";
            }

            cColor = cColor.TrimStart('#');

            List<string> byteStr = new List<string>();
            int test = 0;
            string register = String.Empty;
            // The loop runs one index past the end so that the final two-character chunk is
            // flushed and added before the break.
            for (int i = 0; i <= cColor.Length; i++)
            {
				if (test >= 2)
                {
                    test = 0;
                    byteStr.Add(register);
                    register = String.Empty;
                    if (i >= cColor.Length)
                    {
                        break;
                    }
                }
                char c = cColor[i];
                register += c.ToString();
                test++;
            }
            
            string returned = String.Empty;
            foreach (string item in byteStr)
            {
                // Each chunk is parsed as hexadecimal, and the trailing comma is trimmed
                // afterwards.
                returned += int.Parse(item, NumberStyles.HexNumber) + ",";
            }
            return returned.TrimEnd(',');
        }
	    
        private static bool AddRegistryProfile(string folderName)
        {
            // Returns true only when the session subkey already exists under the current user
            // hive. It checks the key and does not create it.
            return (Registry.CurrentUser.OpenSubKey("Software\\SimonTatham\\PuTTY\\Sessions\\" + folderName) != null);
        }
	}
}
