using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using RemoteDesktopManager.AddOn;

namespace App
{
	/// <summary>
	/// Base of the session handlers: one handler serves one entry type (and sub type). It reads and writes the
	/// entry's host, port and credentials, tells what the type supports, and opens the entry by starting the
	/// type's client program with a command line built from a template.
	/// </summary>
	/// <remarks>
	/// A template is the program followed by its arguments, separated by blanks. <c>{Host}</c>, <c>{Port}</c>,
	/// <c>{UserName}</c>, <c>{Domain}</c>, <c>{Url}</c> and <c>{Address}</c> are replaced by the entry's values;
	/// a part in square brackets is left out when a value inside it is empty. A template whose program is
	/// <c>url</c> opens its single argument with the desktop's default program.
	/// </remarks>
	public abstract class ConnectionHandler : ApplicationGroup
	{
		#region Constants

		/// <summary>The program name that opens a URL with the desktop's default program.</summary>
		protected const string UrlProgram = "url";

		private static readonly Regex Placeholder = new Regex(@"\{(\w+)\}", RegexOptions.Compiled);

		#endregion

		#region Fields

		private static readonly System.Collections.Concurrent.ConcurrentDictionary<Guid, DataPrivateKey> privateKeys = new System.Collections.Concurrent.ConcurrentDictionary<Guid, DataPrivateKey>();

		private readonly string commandTemplate;
		private readonly int defaultPort;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a handler for an entry type.
		/// </summary>
		/// <param name="connectionType">The entry type served.</param>
		/// <param name="displayName">The display name of the type.</param>
		/// <param name="defaultPort">The port used when the entry has none (0 when the type has no port).</param>
		/// <param name="commandTemplate">The command line that opens an entry (null when the type can't be opened).</param>
		protected ConnectionHandler(ConnectionType connectionType, string displayName, int defaultPort, string commandTemplate)
			: this(connectionType, null, displayName, defaultPort, commandTemplate)
		{
		}

		/// <summary>
		/// Initializes a handler for an entry type and sub type.
		/// </summary>
		protected ConnectionHandler(ConnectionType connectionType, string connectionSubType, string displayName, int defaultPort, string commandTemplate)
			: base(connectionType, connectionSubType, displayName)
		{
			ConnectionType = connectionType;
			this.defaultPort = defaultPort;
			this.commandTemplate = commandTemplate;
		}

		#endregion

		#region Properties

		/// <summary>Gets the entry type served.</summary>
		public ConnectionType ConnectionType { get; private set; }

		/// <summary>Gets the sub type served (empty for the plain type).</summary>
		public string ConnectionSubType
		{
			get { return SubTypeValue; }
		}

		/// <summary>Gets the category of the type.</summary>
		public virtual ConnectionCategory ConnectionCategory
		{
			get { return ConnectionCategory.None; }
		}

		/// <summary>Gets the display name of the type.</summary>
		public string TypeDisplayName
		{
			get { return Name; }
		}

		/// <summary>Gets the actions offered on the process of an opened session.</summary>
		public virtual IOpenedProcessAction[] OpenedProcessActions
		{
			get { return new IOpenedProcessAction[0]; }
		}

		/// <summary>Gets the actions offered on a session entry.</summary>
		public virtual ISessionAction[] SessionActions
		{
			get { return new ISessionAction[0]; }
		}

		/// <summary>Gets whether the after-disconnect event is supported.</summary>
		public virtual bool SupportAfterDisconnectEvent
		{
			get { return SupportOpen; }
		}

		/// <summary>Gets whether entries of the type can be edited together.</summary>
		public virtual bool SupportBatchEdit
		{
			get { return true; }
		}

		/// <summary>Gets whether entries of the type have overrides.</summary>
		public virtual bool SupportConnectionOverrides
		{
			get { return false; }
		}

		/// <summary>Gets whether entries of the type hold a connection string.</summary>
		public virtual bool SupportConnectionString
		{
			get { return false; }
		}

		/// <summary>Gets whether the type has a console (admin) mode.</summary>
		public virtual bool SupportConsole
		{
			get { return false; }
		}

		/// <summary>Gets whether the type can take its credentials from a credential entry.</summary>
		public virtual bool SupportCredentialRepository
		{
			get { return SupportCredentials; }
		}

		/// <summary>Gets whether the type uses credentials.</summary>
		public virtual bool SupportCredentials
		{
			get { return true; }
		}

		/// <summary>Gets whether the type spans two monitors.</summary>
		public virtual bool SupportDualMonitor
		{
			get { return false; }
		}

		/// <summary>Gets whether the type opens in a tab.</summary>
		public virtual bool SupportEmbedded
		{
			get { return false; }
		}

		/// <summary>Gets whether the type opens in an external program.</summary>
		public virtual bool SupportExternal
		{
			get { return commandTemplate != null; }
		}

		/// <summary>Gets whether the type opens full screen.</summary>
		public virtual bool SupportFullscreen
		{
			get { return false; }
		}

		/// <summary>Gets how the close of an embedded session is logged.</summary>
		public virtual ConnectionLogCloseMode SupportLogCloseEmbedded
		{
			get { return ConnectionLogCloseMode.Enable; }
		}

		/// <summary>Gets how the close of an external session is logged.</summary>
		public virtual ConnectionLogCloseMode SupportLogCloseExternal
		{
			get { return ConnectionLogCloseMode.Enable; }
		}

		/// <summary>Gets whether the type can log off the remote session.</summary>
		public virtual bool SupportLogoff
		{
			get { return false; }
		}

		/// <summary>Gets whether the type can be opened without the console mode.</summary>
		public virtual bool SupportNoConsole
		{
			get { return false; }
		}

		/// <summary>Gets whether the type opens without credentials.</summary>
		public virtual bool SupportNoCredentialLogon
		{
			get { return true; }
		}

		/// <summary>Gets whether entries of the type can be opened.</summary>
		public virtual bool SupportOpen
		{
			get { return commandTemplate != null; }
		}

		/// <summary>Gets whether the host can be pinged.</summary>
		public virtual bool SupportPing
		{
			get { return defaultPort > 0; }
		}

		/// <summary>Gets whether the type runs the pre-connect checks.</summary>
		public virtual bool SupportPreConnect
		{
			get { return SupportOpen; }
		}

		/// <summary>Gets whether the type has a private key.</summary>
		public virtual bool SupportPrivateKey
		{
			get { return false; }
		}

		/// <summary>Gets whether an embedded session reconnects.</summary>
		public virtual bool SupportReconnectEmbedded
		{
			get { return false; }
		}

		/// <summary>Gets whether sessions of the type can be recorded.</summary>
		public virtual bool SupportSessionRecording
		{
			get { return false; }
		}

		/// <summary>Gets the port used when an entry has none.</summary>
		protected int DefaultPort
		{
			get { return defaultPort; }
		}

		#endregion

		#region Methods / Type

		/// <summary>Gets whether the handler serves a type and sub type.</summary>
		public virtual bool Matches(ConnectionType connectionType, string connectionSubType)
		{
			return Serves(connectionType, connectionSubType);
		}

		/// <summary>Gets whether the type opens a sub mode in a tab.</summary>
		public virtual bool SupportsEmbeddedSubMode(int subMode)
		{
			return SupportEmbedded;
		}

		/// <summary>Gets whether the type opens a sub mode in an external program.</summary>
		public virtual bool SupportsExternalSubMode(int subMode)
		{
			return SupportExternal;
		}

		/// <summary>Creates an empty override of the type's settings.</summary>
		public virtual BaseConnectionOverride CreateConnectionOverride()
		{
			return new BaseConnectionOverride();
		}

		/// <summary>
		/// Creates the opener of an entry, or null when the type can't be opened.
		/// </summary>
		public virtual ConnectionOpener CreateOpener(Connection connection, OpenConnectionMode mode)
		{
			if (connection == null || !SupportOpen)
			{
				return null;
			}
			return new ConnectionOpener(this);
		}

		/// <summary>
		/// Starts the client program of an entry (through the <see cref="ClientLauncher"/>); null when it
		/// could not be started. Handlers whose client is started otherwise (add-ons) override it.
		/// </summary>
		protected internal virtual Process StartClient(Connection connection, ConnectionOpenContext context)
		{
			ProcessStartInfo startInfo = CreateStartInfo(connection);
			if (startInfo == null)
			{
				Logger.Log(string.Format("No client program is set for entries of type {0}.", TypeDisplayName));
				return null;
			}
			if (context != null && !string.IsNullOrEmpty(context.WorkingDirectory))
			{
				startInfo.WorkingDirectory = context.WorkingDirectory;
			}
			return ClientLauncher.Launch(startInfo);
		}

		/// <summary>
		/// Builds the command line of the client program for an entry.
		/// </summary>
		protected internal virtual ProcessStartInfo CreateStartInfo(Connection connection)
		{
			if (commandTemplate == null)
			{
				return null;
			}
			List<string> parts = ExpandTemplate(commandTemplate, connection);
			if (parts.Count == 0)
			{
				return null;
			}
			if (parts[0] == UrlProgram)
			{
				if (parts.Count < 2)
				{
					return null;
				}
				string opener = ClientLauncher.DesktopOpener;
				return new ProcessStartInfo(opener, ClientLauncher.QuoteArgument(parts[1])) { UseShellExecute = false };
			}
			StringBuilder arguments = new StringBuilder();
			for (int i = 1; i < parts.Count; i++)
			{
				if (arguments.Length > 0)
				{
					arguments.Append(' ');
				}
				arguments.Append(ClientLauncher.QuoteArgument(parts[i]));
			}
			return new ProcessStartInfo(parts[0], arguments.ToString()) { UseShellExecute = false };
		}

		/// <summary>
		/// Replaces the placeholders of a template with an entry's values; returns the program and its arguments.
		/// A value stays one argument even when it holds blanks.
		/// </summary>
		protected List<string> ExpandTemplate(string template, Connection connection)
		{
			List<string> parts = new List<string>();
			StringBuilder current = new StringBuilder();
			bool hasCurrent = false;
			int i = 0;
			while (i < template.Length)
			{
				char c = template[i];
				if (c == '[')
				{
					int close = template.IndexOf(']', i + 1);
					if (close < 0)
					{
						close = template.Length;
					}
					string group = template.Substring(i + 1, close - i - 1);
					bool empty = false;
					foreach (Match m in Placeholder.Matches(group))
					{
						if (string.IsNullOrEmpty(GetTemplateValue(m.Groups[1].Value, connection)))
						{
							empty = true;
						}
					}
					if (!empty)
					{
						AppendText(group, connection, parts, current, ref hasCurrent);
					}
					i = close + 1;
					continue;
				}
				int next = template.IndexOf('[', i);
				string text = next < 0 ? template.Substring(i) : template.Substring(i, next - i);
				AppendText(text, connection, parts, current, ref hasCurrent);
				i += text.Length;
			}
			if (hasCurrent && current.Length > 0)
			{
				parts.Add(current.ToString());
			}
			return parts;
		}

		private void AppendText(string text, Connection connection, List<string> parts, StringBuilder current, ref bool hasCurrent)
		{
			int i = 0;
			while (i < text.Length)
			{
				char c = text[i];
				if (c == ' ')
				{
					if (hasCurrent && current.Length > 0)
					{
						parts.Add(current.ToString());
					}
					current.Clear();
					hasCurrent = false;
					i++;
					continue;
				}
				Match m = Placeholder.Match(text, i);
				if (m.Success && m.Index == i)
				{
					current.Append(GetTemplateValue(m.Groups[1].Value, connection));
					hasCurrent = true;
					i += m.Length;
					continue;
				}
				current.Append(c);
				hasCurrent = true;
				i++;
			}
		}

		/// <summary>Gets the value of one template placeholder.</summary>
		protected virtual string GetTemplateValue(string name, Connection connection)
		{
			switch (name)
			{
				case "Host":
					return GetHostName(connection);
				case "Port":
					int port = GetPort(connection);
					return port > 0 ? port.ToString() : string.Empty;
				case "UserName":
					return GetUserName(connection);
				case "Domain":
					return GetDomain(connection);
				case "Url":
					return GetUrl(connection);
				case "Address":
					return GetAddress(connection);
				case "KeyFile":
					return GetPrivateKeyFile(connection);
				default:
					return string.Empty;
			}
		}

		/// <summary>Fills a new entry of the type with the type's defaults.</summary>
		public virtual void InitializeConnection(Connection connection, string templateSuffix)
		{
			if (connection == null)
			{
				return;
			}
			connection.ConnectionType = ConnectionType;
			connection.ConnectionSubType = ConnectionSubType;
			if (defaultPort > 0 && connection.HostPort <= 0)
			{
				connection.HostPort = defaultPort;
			}
		}

		/// <summary>Gets whether an entry holds what it needs to be opened.</summary>
		public virtual bool IsConfigured(Connection connection)
		{
			if (connection == null)
			{
				return false;
			}
			return !string.IsNullOrEmpty(GetHostName(connection)) || !string.IsNullOrEmpty(GetUrl(connection));
		}

		/// <summary>Gets whether an entry can be edited.</summary>
		public virtual bool CanEdit(Connection connection)
		{
			return connection != null;
		}

		/// <summary>Gets whether an opened entry can be reconnected.</summary>
		public virtual bool CanReconnect(Connection connection)
		{
			return connection != null && SupportOpen;
		}

		/// <summary>Prepares an entry before it is used (nothing to do for most types).</summary>
		public virtual void PrepareConnection(Connection connection)
		{
		}

		/// <summary>Releases what <see cref="PrepareConnection"/> took.</summary>
		public virtual void ReleaseConnection(Connection connection)
		{
		}

		/// <summary>Resolves the variables of an entry before it is opened.</summary>
		public virtual Connection Resolve(Connection connection)
		{
			return connection;
		}

		/// <summary>Gets the identifiers of the add-ons an entry needs.</summary>
		public virtual string[] GetAddOnIds(Connection connection)
		{
			return GetConnectionAddOnIds(connection);
		}

		/// <summary>Gets the identifiers of the add-ons an entry needs (none for built-in types).</summary>
		public virtual string[] GetConnectionAddOnIds(Connection connection)
		{
			return new string[0];
		}

		/// <summary>Gets the order of the type in lists.</summary>
		public virtual int GetDefaultOrder(Connection connection)
		{
			return 0;
		}

		/// <summary>Gets the CSV columns of the type's entries.</summary>
		public virtual string[] GetCsvColumns(Connection connection)
		{
			return new[] { "Name", "Type", "Host", "Port", "UserName", "Domain", "Password", "Url" };
		}

		/// <summary>
		/// Gets the CSV values of an entry, in column order; the password is left out when clear text
		/// passwords are not allowed.
		/// </summary>
		public virtual string[] GetCsvValues(Connection connection, bool allowProtectedPassword)
		{
			if (connection == null)
			{
				return null;
			}
			int port = GetPort(connection);
			return new[]
			{
				connection.Name ?? string.Empty,
				TypeDisplayName,
				GetHostName(connection),
				port > 0 ? port.ToString() : string.Empty,
				GetUserName(connection),
				GetDomain(connection),
				allowProtectedPassword ? string.Empty : GetPassword(connection),
				GetUrl(connection)
			};
		}

		/// <summary>Exports the values of an entry as an XML element.</summary>
		public virtual string ExportToXml(Connection connection)
		{
			if (connection == null)
			{
				return string.Empty;
			}
			StringBuilder builder = new StringBuilder();
			System.Xml.XmlWriterSettings settings = new System.Xml.XmlWriterSettings { OmitXmlDeclaration = true, ConformanceLevel = System.Xml.ConformanceLevel.Fragment };
			using (System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(builder, settings))
			{
				writer.WriteStartElement("Session");
				writer.WriteAttributeString("Type", ConnectionType.ToString());
				writer.WriteElementString("Name", connection.Name ?? string.Empty);
				writer.WriteElementString("Host", GetHostName(connection));
				writer.WriteElementString("Port", GetPort(connection).ToString());
				writer.WriteElementString("UserName", GetUserName(connection));
				writer.WriteElementString("Domain", GetDomain(connection));
				writer.WriteElementString("Url", GetUrl(connection));
				writer.WriteEndElement();
			}
			return builder.ToString();
		}

		/// <summary>Exports the values of an entry as an HTML table (the password only when the options allow it), encrypted when the options hold a password.</summary>
		public virtual string ExportToHtml(Connection connection, HtmlExportOptions options)
		{
			if (connection == null)
			{
				return string.Empty;
			}
			string cssClass = "type-" + Regex.Replace(TypeID, @"[^A-Za-z0-9_-]", string.Empty);
			StringBuilder builder = new StringBuilder();
			builder.Append("<table class=\"").Append(cssClass).Append("\">");
			AppendHtmlRow(builder, "Type", TypeDisplayName);
			AppendHtmlRow(builder, "Host", GetAddress(connection));
			AppendHtmlRow(builder, "User name", GetUserName(connection));
			AppendHtmlRow(builder, "Domain", GetDomain(connection));
			AppendHtmlRow(builder, "Url", GetUrl(connection));
			if (options != null && options.IncludeConnectionPassword)
			{
				AppendHtmlRow(builder, "Password", GetPassword(connection));
			}
			builder.Append("</table>");
			return HtmlExporter.EncryptHtml(builder.ToString(), options);
		}

		private static void AppendHtmlRow(StringBuilder builder, string label, string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return;
			}
			builder.Append("<tr><th>").Append(System.Net.WebUtility.HtmlEncode(label)).Append("</th><td>");
			builder.Append(System.Net.WebUtility.HtmlEncode(value)).Append("</td></tr>");
		}

		/// <summary>
		/// Builds the CSS of the HTML export of the type's entries.
		/// </summary>
		public virtual string BuildHtmlExportStyle(object mode, object appearance)
		{
			string cssClass = "type-" + Regex.Replace(TypeID, @"[^A-Za-z0-9_-]", string.Empty);
			return "." + cssClass + " { border-left: 4px solid #2a6ebb; padding-left: 6px; }";
		}

		#endregion

		#region Methods / Values

		/// <summary>
		/// Gets whether an entry without a host keeps its address ("host:port") in its URL, as .rdp files give it.
		/// </summary>
		protected virtual bool AddressInUrl
		{
			get { return false; }
		}

		/// <summary>Gets the host of an entry.</summary>
		public virtual string GetHostName(Connection connection)
		{
			int port;
			if (connection == null)
			{
				return string.Empty;
			}
			return string.IsNullOrEmpty(connection.Host) ? GetUrlAddress(connection, out port) : connection.Host;
		}

		/// <summary>Gets the host and port of the address an entry keeps in its URL (empty when it keeps none).</summary>
		private string GetUrlAddress(Connection connection, out int port)
		{
			port = 0;
			string address = AddressInUrl && string.IsNullOrEmpty(connection.Host) ? PathJoiner.ToFullAddress(connection.Url) : string.Empty;
			int index = address.LastIndexOf(':');
			if (index > 0 && address.IndexOf(':') == index && int.TryParse(address.Substring(index + 1), out port))
			{
				return address.Substring(0, index);
			}
			return address;
		}

		/// <summary>Sets the host of an entry.</summary>
		public virtual void SetHostName(Connection connection, string value)
		{
			connection.Host = value;
		}

		/// <summary>Gets the port of an entry (the type's default when it has none).</summary>
		public virtual int GetPort(Connection connection)
		{
			if (connection == null)
			{
				return 0;
			}
			int port;
			GetUrlAddress(connection, out port);
			return port > 0 ? port : connection.HostPort > 0 ? connection.HostPort : defaultPort;
		}

		/// <summary>Sets the port of an entry.</summary>
		public virtual void SetPort(Connection connection, int port)
		{
			connection.HostPort = port;
		}

		/// <summary>Sets the port a VPN forwarded for an entry.</summary>
		public virtual void SetDynamicPort(Connection connection, int port)
		{
			SetPort(connection, port);
		}

		/// <summary>Gets the host and port of an entry.</summary>
		public virtual string GetAddress(Connection connection)
		{
			string host = GetHostName(connection);
			if (string.IsNullOrEmpty(host))
			{
				return string.Empty;
			}
			int port = GetPort(connection);
			return port > 0 && port != defaultPort ? host + ":" + port : host;
		}

		/// <summary>Gets the host as shown in lists.</summary>
		public virtual string GetHostDisplay(Connection connection)
		{
			return GetAddress(connection);
		}

		/// <summary>Gets the display name of an entry.</summary>
		public virtual string GetDisplayName(Connection connection)
		{
			return connection == null ? string.Empty : connection.Name ?? string.Empty;
		}

		/// <summary>Gets the one-line summary of an entry.</summary>
		public virtual string GetSummary(Connection connection)
		{
			string address = GetAddress(connection);
			return string.IsNullOrEmpty(address) ? TypeDisplayName : TypeDisplayName + " - " + address;
		}

		/// <summary>Gets the tool tip of an entry.</summary>
		public virtual string GetToolTipText(Connection connection)
		{
			string user = GetUserName(connection);
			string summary = GetSummary(connection);
			return string.IsNullOrEmpty(user) ? summary : summary + Environment.NewLine + user;
		}

		/// <summary>Gets the status text of an entry.</summary>
		public virtual string GetStatusText(Connection connection)
		{
			return GetHostDisplay(connection);
		}

		/// <summary>Gets the URL of an entry.</summary>
		public virtual string GetUrl(Connection connection)
		{
			return connection == null ? string.Empty : connection.Url ?? string.Empty;
		}

		/// <summary>Sets the URL of an entry.</summary>
		public virtual void SetUrl(Connection connection, string url)
		{
			connection.Url = url;
		}

		/// <summary>Gets the user name of an entry.</summary>
		public virtual string GetUserName(Connection connection)
		{
			return connection == null ? string.Empty : connection.HostUserName ?? string.Empty;
		}

		/// <summary>Sets the user name of an entry.</summary>
		public virtual void SetUserName(Connection connection, string value)
		{
			connection.HostUserName = value;
		}

		/// <summary>Sets the login (user name, with a domain when written domain\user).</summary>
		public virtual void SetLogin(Connection connection, string value)
		{
			string login = value ?? string.Empty;
			int slash = login.IndexOf('\\');
			if (slash > 0)
			{
				SetDomain(connection, login.Substring(0, slash));
				login = login.Substring(slash + 1);
			}
			SetUserName(connection, login);
		}

		/// <summary>Gets the domain of an entry.</summary>
		public virtual string GetDomain(Connection connection)
		{
			return connection == null ? string.Empty : connection.HostDomain ?? string.Empty;
		}

		/// <summary>Sets the domain of an entry.</summary>
		public virtual void SetDomain(Connection connection, string value)
		{
			connection.HostDomain = value;
		}

		/// <summary>Gets the password of an entry.</summary>
		public virtual string GetPassword(Connection connection)
		{
			return connection == null ? string.Empty : connection.HostPassword ?? string.Empty;
		}

		/// <summary>Sets the password of an entry; false when the type has none.</summary>
		public virtual bool SetPassword(Connection connection, string password)
		{
			if (!SupportCredentials)
			{
				return false;
			}
			connection.HostPassword = password;
			return true;
		}

		/// <summary>Sets the description of an entry.</summary>
		public virtual void SetDescription(Connection connection, string description)
		{
			connection.Description = description;
		}

		/// <summary>Gets the connection string of an entry (none for most types).</summary>
		public virtual DataConnectionString GetConnectionString(Connection connection)
		{
			return null;
		}

		/// <summary>Sets the connection string of an entry (ignored by types without one).</summary>
		public virtual void SetConnectionString(Connection connection, DataConnectionString connectionString)
		{
		}

		/// <summary>Gets the private key given to an entry (null when it has none).</summary>
		public virtual DataPrivateKey GetPrivateKey(Connection connection)
		{
			DataPrivateKey key;
			return connection != null && privateKeys.TryGetValue(connection.ID, out key) ? key : null;
		}

		/// <summary>Gives an entry the private key its session authenticates with (ignored by types without one).</summary>
		public virtual void SetPrivateKey(Connection connection, DataPrivateKey privateKey)
		{
			if (connection == null || !SupportPrivateKey)
			{
				return;
			}
			privateKeys.TryRemove(connection.ID, out _);
			if (privateKey != null)
			{
				privateKeys.TryAdd(connection.ID, privateKey);
			}
		}

		/// <summary>
		/// Gives an entry the private key of the private key entry it links to.
		/// </summary>
		public virtual void ApplyPrivateKey(Connection connection)
		{
			if (connection == null || !SupportPrivateKey || string.IsNullOrEmpty(connection.PrivateKeyConnectionID))
			{
				return;
			}
			Connection keyEntry = ConnectionService2.FindConnection(connection.PrivateKeyConnectionID);
			if (keyEntry == null)
			{
				return;
			}
			DataPrivateKey key = CredentialHelper.GetPrivateKey(keyEntry);
			if (key != null)
			{
				SetPrivateKey(connection, key);
			}
		}

		/// <summary>
		/// Gets the file of an entry's private key: its own file, or its key written to a file only the user
		/// can read.
		/// </summary>
		protected string GetPrivateKeyFile(Connection connection)
		{
			DataPrivateKey key = GetPrivateKey(connection);
			if (key == null)
			{
				return string.Empty;
			}
			if (!string.IsNullOrEmpty(key.PrivateKeyFileName) && System.IO.File.Exists(key.PrivateKeyFileName))
			{
				return key.PrivateKeyFileName;
			}
			if (string.IsNullOrEmpty(key.PrivateKeyData))
			{
				return string.Empty;
			}
			string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "key-" + connection.ID.ToString("N"));
			System.IO.File.WriteAllText(path, string.Empty);
			if (Environment.OSVersion.Platform == PlatformID.Unix || Environment.OSVersion.Platform == PlatformID.MacOSX)
			{
				ClientLauncher.Launch(new ProcessStartInfo("chmod", "600 " + ClientLauncher.QuoteArgument(path)) { UseShellExecute = false })?.WaitForExit();
			}
			System.IO.File.WriteAllText(path, key.PrivateKeyData.Replace("\r\n", "\n"));
			return path;
		}

		#endregion
	}
}
