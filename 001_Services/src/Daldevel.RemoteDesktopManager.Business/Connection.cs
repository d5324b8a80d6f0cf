using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Xml.Serialization;
using App;
using Daldevel.Protocols;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// An entry of a data source: a session, a folder, a credential, an information entry, a document...
	/// Persisted to XML by the data sources, so every stored setting is a public read/write property.
	/// </summary>
	[Serializable]
	[XmlRoot("Connection")]
	public class Connection : BaseConnection, IDisposable, IConnectionEntry
	{
		#region Constants

		private const char GroupSeparator = ';';

		private const char GroupPathSeparator = '\\';

		/// <summary>
		/// Name of the property that holds the security settings of an entry.
		/// </summary>
		public const string CurrentSecurityPropertyName = "Security";

		/// <summary>
		/// True while a data source loads its entries.
		/// </summary>
		public static bool IsLoading { get; set; }

		/// <summary>
		/// How the application builds its entries, as set in its options.
		/// </summary>
		public static int ConnectionConstructorType { get; set; }

		#endregion

		#region Fields

		private string group = string.Empty;

		private Connection[] children = new Connection[0];

		private bool shortcutCopy;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates an empty entry with a new id and all its settings objects.
		/// </summary>
		public Connection()
		{
			this.ID = Guid.NewGuid();
			this.ConnectionType = ConnectionType.RDPConfigured;
			this.Name = string.Empty;
			this.Host = string.Empty;
			this.ConnectionSubType = string.Empty;
			this.CreationDateTime = DateTime.UtcNow;
			this.OpenEmbedded = true;
			this.UsesClipboard = true;
			this.DisplayConnectionBar = true;
			this.AllowPasswordVariable = true;
			this.ScreenColor = ScreenColor.RealColor;
			this.UserNameFormat = ConnectionUserNameFormat.Default;
			this.PrivateVaultGlobalAvailability = PrivateVaultGlobalAvailability.Default;

			this.RDP = new RDPConnection();
			this.VPN = new VPNConnection();
			this.Tools = new ToolConnection();
			this.Sync = new SyncConnection();
			this.Jump = new JumpConnection();
			this.ITerm = new ITermConnection();
			this.Terminal = new TerminalConnection();
			this.Ftp = new FtpConnection();
			this.Document = new DocumentConnection();
			this.Intel = new IntelConnection();
			this.DataEntry = new DataEntryConnection();
			this.Credentials = new CredentialsConnection();
			this.GroupDetails = new GroupConnection();
			this.Putty = new PuttyConnection();
			this.VNC = new VNCConnection();
			this.LogMeIn = new LogMeInConnection();
			this.Cmd = new CommandLineConnection();
			this.RemoteCommand = new RemoteCommandConnection();
			this.JumpCommand = new JumpCommandConnection();
			this.RunAsConnection = new RunAsConnection();
			this.Root = new RootConnection();
			this.Web = new WebConnection();
			this.AddOn = new ConnectionAddOn();
			this.Security = new ConnectionSecurity();
			this.MetaInformation = new ConnectionMetaInformation();
			this.Events = new ConnectionEvents();
		}

		/// <summary>
		/// Creates the root entry of a new repository (vault), holding its security and data version.
		/// </summary>
		public static Connection CreateDefault()
		{
			Connection root = new Connection();
			root.ConnectionType = ConnectionType.Root;
			root.Name = ConnectionType.Root.ToString();
			root.Group = string.Empty;
			root.Root.DataVersion = 0;
			return root;
		}

		/// <summary>
		/// Creates a new remote desktop entry with the default settings.
		/// </summary>
		public static Connection CreateDefaultConnection()
		{
			Connection connection = new Connection();
			connection.ConnectionType = ConnectionType.RDPConfigured;
			connection.CheckDefaultValuesMatchProtocol();
			return connection;
		}

		#endregion

		#region Identity

		/// <summary>
		/// Id of the entry.
		/// </summary>
		public Guid ID { get; set; }

		/// <summary>
		/// Id of the entry as text.
		/// </summary>
		[XmlIgnore]
		public string Id
		{
			get { return this.ID.ToString(); }
		}

		/// <summary>
		/// Name of the entry.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Kind of the entry.
		/// </summary>
		public ConnectionType ConnectionType { get; set; }

		/// <summary>
		/// Sub kind of the entry (add-on or descriptor id).
		/// </summary>
		public string ConnectionSubType { get; set; }

		/// <summary>
		/// Name of the kind of the entry, as stored in logs.
		/// </summary>
		[XmlIgnore]
		public string ConnectionTypeName
		{
			get
			{
				return string.IsNullOrEmpty(this.ConnectionSubType)
					? this.ConnectionType.ToString()
					: string.Concat(this.ConnectionType.ToString(), "|", this.ConnectionSubType);
			}
		}

		/// <summary>
		/// The sub kind that tells the entry apart: the kind of the settings object of the entry.
		/// </summary>
		[XmlIgnore]
		public string ConnectionMasterSubType
		{
			get
			{
				switch (this.ConnectionType)
				{
					case ConnectionType.DataEntry:
						DataEntryConnectionTypeInfo[] infos = this.DataEntry.ConnectionTypeInfos;
						return infos != null && infos.Length > 0 ? infos[0].DataEntryConnectionType.ToString() : this.ConnectionSubType;
					case ConnectionType.Document:
						return this.Document.DocumentType.ToString();
					case ConnectionType.Group:
						return this.GroupDetails.GroupType.ToString();
					case ConnectionType.Credential:
						return this.Credentials.CredentialType.ToString();
					case ConnectionType.VPN:
						return this.VPN.Application.ToString();
					default:
						return string.IsNullOrEmpty(this.ConnectionSubType) ? this.ConnectionType.ToString() : this.ConnectionSubType;
				}
			}
		}

		/// <summary>
		/// Id of the data source the entry comes from.
		/// </summary>
		public Guid DataSourceID { get; set; }

		/// <summary>
		/// Id of the repository (vault) of the entry.
		/// </summary>
		public string RepositoryID { get; set; }

		/// <summary>
		/// Name of the template the entry was made from.
		/// </summary>
		public string TemplateName { get; set; }

		/// <summary>
		/// Id of the template entry the entry was made from.
		/// </summary>
		public string TemplateSourceID { get; set; }

		/// <summary>
		/// Security group the template gives to entries made from it.
		/// </summary>
		public string TemplateSecurityGroup { get; set; }

		/// <summary>
		/// True when the entry is a template shared in the data source.
		/// </summary>
		public bool SharedTemplate { get; set; }

		/// <summary>
		/// True when the entry is a template kept locally.
		/// </summary>
		public bool LocalTemplate { get; set; }

		/// <summary>
		/// True when the entry is a template.
		/// </summary>
		[XmlIgnore]
		public bool IsTemplate
		{
			get { return this.SharedTemplate || this.LocalTemplate || this.ConnectionType == ConnectionType.Template; }
		}

		/// <summary>
		/// Name of the file the entry was imported from.
		/// </summary>
		public string ImportSource { get; set; }

		/// <summary>
		/// Where the entry was created (application or import).
		/// </summary>
		public string CreationSource { get; set; }

		/// <summary>
		/// User who created the entry.
		/// </summary>
		public string CreatedBy { get; set; }

		/// <summary>
		/// When the entry was created.
		/// </summary>
		public DateTime? CreationDateTime { get; set; }

		/// <summary>
		/// User who last changed the entry.
		/// </summary>
		public string UpdatedBy { get; set; }

		/// <summary>
		/// When the entry was last changed.
		/// </summary>
		public DateTime? UpdateDateTime { get; set; }

		/// <summary>
		/// Sort order among the entries of the same folder.
		/// </summary>
		public int SortPriority { get; set; }

		/// <summary>
		/// Status of the entry (built-in status name or id of a custom status).
		/// </summary>
		public string Status { get; set; }

		/// <summary>
		/// Message shown with the status.
		/// </summary>
		public string StatusMessage { get; set; }

		/// <summary>
		/// Id of the user who locked the entry.
		/// </summary>
		public string StatusLockedBy { get; set; }

		/// <summary>
		/// Cache action of the entry (intelligent cache).
		/// </summary>
		public IntelligentCacheAction IntelligentCacheAction { get; set; }

		/// <summary>
		/// Pending offline action of the entry.
		/// </summary>
		public OfflineAction OfflineAction { get; set; }

		/// <summary>
		/// How the entry is serialized.
		/// </summary>
		public SerializationMode SerializationMode { get; set; }

		/// <summary>
		/// True when the entry is private to its user.
		/// </summary>
		public bool IsPrivate { get; set; }

		/// <summary>
		/// True when the entry comes from an external repository.
		/// </summary>
		public bool IsExternalRepository { get; set; }

		/// <summary>
		/// True when the permissions of the entry changed since it was loaded.
		/// </summary>
		[XmlIgnore]
		public bool PermissionChanged { get; set; }

		/// <summary>
		/// True when the entry was made by quick connect.
		/// </summary>
		[XmlIgnore]
		public bool IsQuickConnect
		{
			get { return !string.IsNullOrEmpty(this.QuickConnectValue); }
		}

		/// <summary>
		/// Value typed in quick connect that made the entry.
		/// </summary>
		public string QuickConnectValue { get; set; }

		/// <summary>
		/// Title of the tab the session opens in.
		/// </summary>
		public string TabTitle { get; set; }

		/// <summary>
		/// Tab group the session opens in.
		/// </summary>
		public string GroupTab { get; set; }

		/// <summary>
		/// Whether the entry is offered in the private vault.
		/// </summary>
		public PrivateVaultGlobalAvailability PrivateVaultGlobalAvailability { get; set; }

		/// <summary>
		/// True when the entry can be used from the password vault.
		/// </summary>
		[XmlIgnore]
		public bool IsAvailableInPasswordVault
		{
			get
			{
				return this.ConnectionType == ConnectionType.Credential
					|| this.ConnectionType == ConnectionType.DataEntry
					|| this.PrivateVaultGlobalAvailability == PrivateVaultGlobalAvailability.AvailableInPrivateVault;
			}
		}

		/// <summary>
		/// True when the user specific settings are disabled for the entry.
		/// </summary>
		public bool DisableUserSpecificSettings { get; set; }

		/// <summary>
		/// True when the entry is not listed among the opened sessions.
		/// </summary>
		public bool ExludeFromOpenedSession { get; set; }

		/// <summary>
		/// True when the data source goes offline once the entry is opened.
		/// </summary>
		public bool GoOfflineOnConnect { get; set; }

		/// <summary>
		/// Whether the host is checked before the entry is opened.
		/// </summary>
		public PingConnectionMode PingConnectionMode { get; set; }

		/// <summary>
		/// Port the wake-on-LAN packet is sent to (0: the application option).
		/// </summary>
		public int WakeOnLANPort { get; set; }

		/// <summary>
		/// Broadcast address the wake-on-LAN packet is sent to (empty: the application option).
		/// </summary>
		public string WakeOnLANBroadcastIPAddress { get; set; }

		/// <summary>
		/// State of the session opened for the entry.
		/// </summary>
		[XmlIgnore]
		public System.Data.ConnectionState State { get; set; }

		#endregion

		#region Folders

		/// <summary>
		/// Folder of the entry; several folders are separated by ';', levels by '\'.
		/// </summary>
		public string Group
		{
			get { return this.group; }
			set { this.group = value ?? string.Empty; }
		}

		/// <summary>
		/// All the folders of the entry.
		/// </summary>
		[XmlIgnore]
		public string[] Groups
		{
			get
			{
				string[] groups = this.group.Split(new[] { GroupSeparator }, StringSplitOptions.RemoveEmptyEntries)
					.Select(g => g.Trim())
					.Where(g => g.Length > 0)
					.ToArray();
				return groups.Length == 0 ? new[] { string.Empty } : groups;
			}
		}

		/// <summary>
		/// First folder of the entry; setting it replaces the first folder only.
		/// </summary>
		[XmlIgnore]
		public string GroupMain
		{
			get { return this.Groups[0]; }
			set
			{
				string[] groups = this.Groups;
				groups[0] = value ?? string.Empty;
				this.Group = string.Join(GroupSeparator.ToString(), groups.Where(g => g.Length > 0));
			}
		}

		/// <summary>
		/// Last level of the first folder of the entry.
		/// </summary>
		[XmlIgnore]
		public string GroupName
		{
			get
			{
				string main = this.GroupMain;
				int index = main.LastIndexOf(GroupPathSeparator);
				return index < 0 ? main : main.Substring(index + 1);
			}
		}

		/// <summary>
		/// Full folder path of the entry; a folder entry adds its own name.
		/// </summary>
		[XmlIgnore]
		public string FullGroup
		{
			get
			{
				if (this.ConnectionType != ConnectionType.Group)
				{
					return this.GroupMain;
				}
				string main = this.GroupMain;
				if (main.Length == 0)
				{
					return this.Name ?? string.Empty;
				}
				if (main == this.Name || main.EndsWith(GroupPathSeparator + this.Name, StringComparison.Ordinal))
				{
					return main;
				}
				return string.Concat(main, GroupPathSeparator, this.Name);
			}
		}

		/// <summary>
		/// Security group of the entry.
		/// </summary>
		public Guid SecurityGroup { get; set; }

		/// <summary>
		/// True when the security group of the entry comes from its folder.
		/// </summary>
		[XmlIgnore]
		public bool SecurityGroupInherited
		{
			get { return this.SecurityGroup == Guid.Empty; }
		}

		/// <summary>
		/// True when the entry is a folder with its own security.
		/// </summary>
		[XmlIgnore]
		public bool IsSecureGroup
		{
			get { return this.ConnectionType == ConnectionType.Group && !this.SecurityGroupInherited; }
		}

		/// <summary>
		/// Entry that holds this one as a sub entry.
		/// </summary>
		[XmlIgnore]
		public Connection Parent { get; set; }

		/// <summary>
		/// True when the entry is a sub entry of another.
		/// </summary>
		[XmlIgnore]
		public bool IsChild
		{
			get { return this.Parent != null; }
		}

		/// <summary>
		/// Sub entries of the entry.
		/// </summary>
		public Connection[] Children
		{
			get { return this.children; }
			set
			{
				this.children = value ?? new Connection[0];
				foreach (Connection child in this.children)
				{
					if (child != null)
					{
						child.Parent = this;
					}
				}
			}
		}

		/// <summary>
		/// Removes a sub entry.
		/// </summary>
		public void RemoveChild(Connection child)
		{
			if (child == null)
			{
				return;
			}
			this.Children = this.children.Where(c => c != child && (c == null || c.ID != child.ID)).ToArray();
			if (child.Parent == this)
			{
				child.Parent = null;
			}
		}

		/// <summary>
		/// True when the entry shows in several folders: the entry itself, or one of its copies made for another folder.
		/// </summary>
		[XmlIgnore]
		public bool IsShortcut
		{
			get { return this.shortcutCopy || this.Groups.Length > 1; }
		}

		/// <summary>
		/// True when the entry shows in several folders and is the entry itself, not a copy made for one of its folders.
		/// </summary>
		[XmlIgnore]
		public bool IsShortcutRoot
		{
			get { return !this.shortcutCopy && this.Groups.Length > 1; }
		}

		#endregion

		#region Host and credentials

		/// <summary>
		/// Host of the entry.
		/// </summary>
		public string Host { get; set; }

		/// <summary>
		/// Port of the entry.
		/// </summary>
		public int Port { get; set; }

		/// <summary>
		/// Port of the host (the port of the entry).
		/// </summary>
		[XmlIgnore]
		public int HostPort
		{
			get { return this.Port; }
			set { this.Port = value; }
		}

		/// <summary>
		/// Host with its port ("host:port" when a port is set).
		/// </summary>
		[XmlIgnore]
		public string HostWithPort
		{
			get
			{
				if (this.Port <= 0 || string.IsNullOrEmpty(this.Host))
				{
					return this.Host;
				}
				return string.Concat(this.Host, ":", this.Port.ToString());
			}
			set { this.HostFull = value; }
		}

		/// <summary>
		/// Host as typed, with a port after ':' when one is given.
		/// </summary>
		[XmlIgnore]
		public string HostFull
		{
			get { return this.HostWithPort; }
			set
			{
				string host = value ?? string.Empty;
				int index = host.LastIndexOf(':');
				int port;
				if (index > 0 && host.IndexOf(':') == index && int.TryParse(host.Substring(index + 1), out port))
				{
					this.Host = host.Substring(0, index);
					this.HostPort = port;
				}
				else
				{
					this.Host = host;
				}
			}
		}

		/// <summary>
		/// Host with its variables resolved.
		/// </summary>
		[XmlIgnore]
		public string HostExpanded
		{
			get { return PathNormalizer.ResolveVariables(this.Host, false, this, 0); }
		}

		/// <summary>
		/// Name with its variables resolved.
		/// </summary>
		[XmlIgnore]
		public string NameExpanded
		{
			get { return PathNormalizer.ResolveVariables(this.Name, false, this, 0); }
		}

		/// <summary>
		/// Name shown in the tree.
		/// </summary>
		[XmlIgnore]
		public string NameFormatted
		{
			get { return string.IsNullOrEmpty(this.Name) ? this.Host : this.Name; }
		}

		/// <summary>
		/// Url of the entry.
		/// </summary>
		public string Url { get; set; }

		/// <summary>
		/// Url a web browser entry opens.
		/// </summary>
		[XmlIgnore]
		public string WebBrowserUrl
		{
			get { return string.IsNullOrEmpty(this.Url) ? this.Host : this.Url; }
		}

		/// <summary>
		/// Browser a web entry opens in.
		/// </summary>
		public WebBrowserApplication WebBrowserApplication { get; set; }

		/// <summary>
		/// User name the host is logged on with (the entry's own, or the one resolved when it is opened).
		/// </summary>
		public string HostUserName { get; set; }

		/// <summary>
		/// Domain the host is logged on with (the entry's own, or the one resolved when it is opened).
		/// </summary>
		public string HostDomain { get; set; }

		/// <summary>
		/// Password the host is logged on with (the entry's own, or the one resolved when it is opened).
		/// </summary>
		public string HostPassword { get; set; }

		/// <summary>
		/// User name of the entry (same as <see cref="HostUserName"/>).
		/// </summary>
		[XmlIgnore]
		public string UserName
		{
			get { return this.HostUserName; }
			set { this.HostUserName = value; }
		}

		/// <summary>
		/// Domain of the entry (same as <see cref="HostDomain"/>).
		/// </summary>
		[XmlIgnore]
		public string Domain
		{
			get { return this.HostDomain; }
			set { this.HostDomain = value; }
		}

		/// <summary>
		/// Password of the entry in clear text, filled for editing, import and export (not stored).
		/// </summary>
		[XmlIgnore]
		public string ClearTextPassword { get; set; }

		/// <summary>
		/// Password the entry had before its last change.
		/// </summary>
		[XmlIgnore]
		public string OldPassword { get; private set; }

		/// <summary>
		/// How the user name is formatted with the domain.
		/// </summary>
		public ConnectionUserNameFormat UserNameFormat { get; set; }

		/// <summary>
		/// True when the domain is given by the host.
		/// </summary>
		public bool DomainHostOverride { get; set; }

		/// <summary>
		/// Where the domain of the entry comes from.
		/// </summary>
		public DomainOverrideType DomainOverrideType { get; set; }

		/// <summary>
		/// True when $PASSWORD$ may be used in the entry.
		/// </summary>
		public bool AllowPasswordVariable { get; set; }

		/// <summary>
		/// Id of the credential entry the entry uses (or a predefined credential id).
		/// </summary>
		public string CredentialConnectionID { get; set; }

		/// <summary>
		/// Value given to a dynamic credential.
		/// </summary>
		public string CredentialDynamicValue { get; set; }

		/// <summary>
		/// Name searched in the private vault for the credentials.
		/// </summary>
		public string CredentialPrivateVaultSearchString { get; set; }

		/// <summary>
		/// Id of the personal credential entry found for the entry.
		/// </summary>
		public string PersonalConnectionID { get; set; }

		/// <summary>
		/// Id of the entry holding the private key.
		/// </summary>
		public string PrivateKeyConnectionID { get; set; }

		/// <summary>
		/// True when credentials are asked for on opening.
		/// </summary>
		public bool PromptCredentials { get; set; }

		/// <summary>
		/// Alternate hosts tried when the host doesn't answer.
		/// </summary>
		public string[] AlternateHostList { get; set; }

		/// <summary>
		/// How the alternate hosts are tried.
		/// </summary>
		public AlternateHostMode AlternateHostMode { get; set; }

		/// <summary>
		/// True when the alternate hosts are tried before the VPN is opened.
		/// </summary>
		public bool AlternalteHostVPNBefore { get; set; }

		/// <summary>
		/// Changes the password of the entry through the handler of its kind, keeping the previous one in
		/// <see cref="OldPassword"/>; false when the kind of the entry has no password.
		/// </summary>
		public bool SetPassword(string password)
		{
			string previous = ConnectionHandlerRegistry.GetPassword(this, false);
			if (!ConnectionHandlerRegistry.SetPassword(this, password))
			{
				return false;
			}
			this.OldPassword = previous;
			return true;
		}

		/// <summary>
		/// Removes the password history of the entry.
		/// </summary>
		public void ClearPasswordHistory()
		{
			this.OldPassword = null;
			this.MetaInformation.PasswordHistory = new ConnectionMetaInformation.PasswordHistoryItem[0];
		}

		/// <summary>
		/// True when the id is one of the predefined credential choices (inherited, personal, windows...).
		/// </summary>
		public static bool IsPredefinedCredentialId(string credentialId)
		{
			if (string.IsNullOrEmpty(credentialId))
			{
				return false;
			}
			foreach (int id in PredefinedCredentialIds)
			{
				if (string.Equals(credentialId, global::App.StringTable.DecodeString(id), StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}

		private static readonly int[] PredefinedCredentialIds = { 893894, 893967, 894040, 894113, 894186, 894259, 894332 };

		#endregion

		#region Description and image

		/// <summary>
		/// Description of the entry.
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// Description of the entry as rich text.
		/// </summary>
		public string DescriptionRtf { get; set; }

		/// <summary>
		/// Url of the description of the entry.
		/// </summary>
		public string DescriptionUrl { get; set; }

		/// <summary>
		/// Url of the description with its variables resolved.
		/// </summary>
		[XmlIgnore]
		public string DescriptionUrlFormatted
		{
			get { return PathNormalizer.ResolveVariables(this.DescriptionUrl, false, this, 0); }
		}

		/// <summary>
		/// Which description is shown.
		/// </summary>
		public DescriptionMode DescriptionMode { get; set; }

		/// <summary>
		/// Custom image of the entry.
		/// </summary>
		public byte[] Image
		{
			get { return this.image; }
			set
			{
				this.image = value;
				this.imageMD5 = null;
			}
		}

		private byte[] image;

		private string imageMD5;

		/// <summary>
		/// True when the entry has a custom image.
		/// </summary>
		[XmlIgnore]
		public bool HasImage
		{
			get { return this.image != null && this.image.Length > 0; }
		}

		/// <summary>
		/// MD5 of the custom image, used as its key in image lists.
		/// </summary>
		[XmlIgnore]
		public string ImageMD5
		{
			get
			{
				if (!this.HasImage)
				{
					return string.Empty;
				}
				if (this.imageMD5 == null)
				{
					using (MD5 md5 = MD5.Create())
					{
						this.imageMD5 = BitConverter.ToString(md5.ComputeHash(this.image)).Replace("-", string.Empty);
					}
				}
				return this.imageMD5;
			}
		}

		/// <summary>
		/// Name of the built-in image of the entry.
		/// </summary>
		public string ImageName { get; set; }

		/// <summary>
		/// Removes the custom image.
		/// </summary>
		public void clearImage()
		{
			this.Image = null;
		}

		#endregion

		#region Display

		/// <summary>
		/// Where the session is displayed.
		/// </summary>
		public ConnectionDisplayMode DisplayMode { get; set; }

		/// <summary>
		/// Monitor the session is displayed on.
		/// </summary>
		public int DisplayMonitor { get; set; }

		/// <summary>
		/// True when the session opens embedded.
		/// </summary>
		public bool OpenEmbedded { get; set; }

		/// <summary>
		/// True when the session opens undocked.
		/// </summary>
		public bool Undocked { get; set; }

		/// <summary>
		/// Opening mode of the entry.
		/// </summary>
		public int SubMode { get; set; }

		/// <summary>
		/// Ftp transfer mode of the entry.
		/// </summary>
		public FtpMode Mode { get; set; }

		/// <summary>
		/// True when the ftp session uses passive mode.
		/// </summary>
		public bool FTPPassiveMode { get; set; }

		/// <summary>
		/// Control port of the ftp session.
		/// </summary>
		public int FTPControlConnectionPort { get; set; }

		#endregion

		#region Remote desktop

		/// <summary>
		/// True when the session opens on the console.
		/// </summary>
		public bool Console { get; set; }

		/// <summary>
		/// Server authentication level.
		/// </summary>
		public AuthentificationLevel AuthentificationLevel { get; set; }

		/// <summary>
		/// True when the session reconnects by itself.
		/// </summary>
		public bool AutoReconnection { get; set; }

		/// <summary>
		/// Colour depth of the session.
		/// </summary>
		public ScreenColor ScreenColor { get; set; }

		/// <summary>
		/// Size of the session screen.
		/// </summary>
		public ScreenSize ScreenSize { get; set; }

		/// <summary>
		/// Width of the session screen.
		/// </summary>
		[XmlIgnore]
		public int RdpScreenWidth
		{
			get { return ScreenSizeDimension(0, this.RDP.CustomWidth); }
		}

		/// <summary>
		/// Height of the session screen.
		/// </summary>
		[XmlIgnore]
		public int RdpScreenHeight
		{
			get { return ScreenSizeDimension(1, this.RDP.CustomHeight); }
		}

		/// <summary>
		/// A dimension (0: width, 1: height) of the fixed screen size, or the custom one for the other sizes.
		/// </summary>
		private int ScreenSizeDimension(int index, int custom)
		{
			switch (this.ScreenSize)
			{
				case ScreenSize.Screen640: return index == 0 ? 640 : 480;
				case ScreenSize.Screen800: return index == 0 ? 800 : 600;
				case ScreenSize.Screen1024: return index == 0 ? 1024 : 768;
				case ScreenSize.Screen1152: return index == 0 ? 1152 : 864;
				case ScreenSize.Screen1280: return index == 0 ? 1280 : 1024;
				case ScreenSize.Screen1440: return index == 0 ? 1440 : 900;
				case ScreenSize.Screen1600: return index == 0 ? 1600 : 1200;
				case ScreenSize.Screen1680: return index == 0 ? 1680 : 1050;
				case ScreenSize.Screen1920: return index == 0 ? 1920 : 1200;
				default: return custom;
			}
		}

		/// <summary>
		/// True when the connection bar is shown.
		/// </summary>
		public bool DisplayConnectionBar { get; set; }

		/// <summary>
		/// Where windows key combinations go.
		/// </summary>
		public KeyboardHook KeyboardHook { get; set; }

		/// <summary>
		/// Where sound is played.
		/// </summary>
		public SoundHook SoundHook { get; set; }

		/// <summary>
		/// True when the desktop composition is allowed.
		/// </summary>
		public bool DesktopComposition { get; set; }

		/// <summary>
		/// True when font smoothing is allowed.
		/// </summary>
		public bool FontSmoothing { get; set; }

		/// <summary>
		/// True when bitmap caching is disabled.
		/// </summary>
		public bool DisableBitmapCache { get; set; }

		/// <summary>
		/// True when the cursor settings are disabled.
		/// </summary>
		public bool DisableCursorSetting { get; set; }

		/// <summary>
		/// True when the full window drag is disabled.
		/// </summary>
		public bool DisableFullWindowDrag { get; set; }

		/// <summary>
		/// True when menu animations are disabled.
		/// </summary>
		public bool DisableMenuAnims { get; set; }

		/// <summary>
		/// True when themes are disabled.
		/// </summary>
		public bool DisableThemes { get; set; }

		/// <summary>
		/// True when the wallpaper is disabled.
		/// </summary>
		public bool DisableWallpaper { get; set; }

		/// <summary>
		/// True when the clipboard is redirected.
		/// </summary>
		public bool UsesClipboard { get; set; }

		/// <summary>
		/// True when devices are redirected.
		/// </summary>
		public bool UsesDevices { get; set; }

		/// <summary>
		/// True when drives are redirected.
		/// </summary>
		public bool UsesHardDrives { get; set; }

		/// <summary>
		/// True when printers are redirected.
		/// </summary>
		public bool UsesPrinters { get; set; }

		/// <summary>
		/// True when serial ports are redirected.
		/// </summary>
		public bool UsesSerialPorts { get; set; }

		/// <summary>
		/// True when smart cards are redirected.
		/// </summary>
		public bool UsesSmartDevices { get; set; }

		/// <summary>
		/// Program started instead of the shell.
		/// </summary>
		public string AlternateShell { get; set; }

		/// <summary>
		/// Working directory of the shell.
		/// </summary>
		public string ShellWorkingDirectory { get; set; }

		/// <summary>
		/// Working directory of a command line entry.
		/// </summary>
		public string CommandLineWorkingDirectory { get; set; }

		/// <summary>
		/// Name of the remote application.
		/// </summary>
		[XmlIgnore]
		public string RemoteAppName
		{
			get { return this.RDP.RemoteApplicationProgram; }
		}

		/// <summary>
		/// True when the session of this entry serves the given remote application (any session when none is given).
		/// </summary>
		public bool HasCredentialEntry(string remoteAppName)
		{
			if (string.IsNullOrEmpty(remoteAppName))
			{
				return true;
			}
			return string.Equals(this.RemoteAppName, remoteAppName, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Rdp file the entry was made from.
		/// </summary>
		public string RDPFileName { get; set; }

		#endregion

		#region Settings objects

		/// <summary>
		/// Remote desktop settings.
		/// </summary>
		public RDPConnection RDP { get; set; }

		/// <summary>
		/// VPN settings.
		/// </summary>
		public VPNConnection VPN { get; set; }

		/// <summary>
		/// Session tool settings.
		/// </summary>
		public ToolConnection Tools { get; set; }

		/// <summary>
		/// Synchronizer settings.
		/// </summary>
		public SyncConnection Sync { get; set; }

		/// <summary>
		/// Jump host settings.
		/// </summary>
		public JumpConnection Jump { get; set; }

		/// <summary>
		/// True when the entry opens through a jump host.
		/// </summary>
		[XmlIgnore]
		public bool IsJump
		{
			get { return this.Jump != null && this.Jump.JumpType != JumpType.None; }
		}

		/// <summary>
		/// iTerm settings.
		/// </summary>
		public ITermConnection ITerm { get; set; }

		/// <summary>
		/// Built-in terminal settings (telnet, ssh).
		/// </summary>
		public TerminalConnection Terminal { get; set; }

		/// <summary>
		/// Ftp settings.
		/// </summary>
		public FtpConnection Ftp { get; set; }

		/// <summary>
		/// Document settings.
		/// </summary>
		public DocumentConnection Document { get; set; }

		/// <summary>
		/// Intel AMT settings.
		/// </summary>
		public IntelConnection Intel { get; set; }

		/// <summary>
		/// Information entry settings.
		/// </summary>
		public DataEntryConnection DataEntry { get; set; }

		/// <summary>
		/// Credential entry settings.
		/// </summary>
		public CredentialsConnection Credentials { get; set; }

		/// <summary>
		/// Folder settings.
		/// </summary>
		public GroupConnection GroupDetails { get; set; }

		/// <summary>
		/// PuTTY settings.
		/// </summary>
		public PuttyConnection Putty { get; set; }

		/// <summary>
		/// VNC settings.
		/// </summary>
		public VNCConnection VNC { get; set; }

		/// <summary>
		/// LogMeIn settings.
		/// </summary>
		public LogMeInConnection LogMeIn { get; set; }

		/// <summary>
		/// Command line settings.
		/// </summary>
		public CommandLineConnection Cmd { get; set; }

		/// <summary>
		/// Remote command settings.
		/// </summary>
		public RemoteCommandConnection RemoteCommand { get; set; }

		/// <summary>
		/// Settings of a macro run through a jump host.
		/// </summary>
		[XmlIgnore]
		public JumpCommandConnection JumpCommand { get; set; }

		/// <summary>
		/// Run as settings.
		/// </summary>
		public RunAsConnection RunAsConnection { get; set; }

		/// <summary>
		/// Settings of a root entry.
		/// </summary>
		public RootConnection Root { get; set; }

		/// <summary>
		/// Web settings.
		/// </summary>
		public WebConnection Web { get; set; }

		/// <summary>
		/// Security settings.
		/// </summary>
		public ConnectionSecurity Security { get; set; }

		/// <summary>
		/// Inventory and custom fields.
		/// </summary>
		public ConnectionMetaInformation MetaInformation { get; set; }

		/// <summary>
		/// Events run before and after the session.
		/// </summary>
		public ConnectionEvents Events { get; set; }

		/// <summary>
		/// File to attach to the entry when it is saved (kept as an attachment, not in the entry).
		/// </summary>
		[XmlIgnore]
		public EmbeddedDataInfo EmbeddedDataInfo { get; set; }

		/// <summary>
		/// Add-on settings of the entry.
		/// </summary>
		public ConnectionAddOn AddOn { get; set; }

		#endregion

		#region Kinds

		/// <summary>
		/// True when the entry is a folder (templates of folders only when asked).
		/// </summary>
		public bool IsGroup(bool includeTemplates)
		{
			return this.ConnectionType == ConnectionType.Group && (includeTemplates || !this.IsTemplate);
		}

		/// <summary>
		/// True when the entry is a session.
		/// </summary>
		public bool IsSession(bool includeTemplates)
		{
			if (!includeTemplates && this.IsTemplate)
			{
				return false;
			}
			switch (this.ConnectionType)
			{
				case ConnectionType.Group:
				case ConnectionType.Credential:
				case ConnectionType.Contact:
				case ConnectionType.DataEntry:
				case ConnectionType.Document:
				case ConnectionType.Macro:
				case ConnectionType.SessionTool:
				case ConnectionType.Root:
				case ConnectionType.Template:
					return false;
				default:
					return true;
			}
		}

		/// <summary>
		/// True when the entry is a contact.
		/// </summary>
		public bool IsContact(bool includeTemplates)
		{
			return this.ConnectionType == ConnectionType.Contact && (includeTemplates || !this.IsTemplate);
		}

		/// <summary>
		/// True when the entry is an information entry.
		/// </summary>
		public bool IsDataEntry(bool includeTemplates)
		{
			return this.ConnectionType == ConnectionType.DataEntry && (includeTemplates || !this.IsTemplate);
		}

		/// <summary>
		/// True when the entry is a document.
		/// </summary>
		public bool IsDocument(bool includeTemplates)
		{
			return this.ConnectionType == ConnectionType.Document && (includeTemplates || !this.IsTemplate);
		}

		/// <summary>
		/// True when the entry is a credential kept in the data source.
		/// </summary>
		public bool IsInternalCredential(bool includeTemplates)
		{
			return this.ConnectionType == ConnectionType.Credential && (includeTemplates || !this.IsTemplate);
		}

		/// <summary>
		/// True when the entry is a macro, a script or a session tool.
		/// </summary>
		public bool IsSessionScriptTool(bool includeTemplates)
		{
			return (this.ConnectionType == ConnectionType.Macro || this.ConnectionType == ConnectionType.SessionTool || this.ConnectionType == ConnectionType.Script)
				&& (includeTemplates || !this.IsTemplate);
		}

		/// <summary>
		/// True when both are the same entry of the same data source.
		/// </summary>
		public bool IsSameConnection(Connection other)
		{
			return other != null && other.ID == this.ID && (other.DataSourceID == this.DataSourceID || other.DataSourceID == Guid.Empty || this.DataSourceID == Guid.Empty);
		}

		/// <summary>
		/// Gives the settings their default values for the kind of the entry (port...).
		/// </summary>
		public void CheckDefaultValuesMatchProtocol()
		{
			if (this.Port > 0)
			{
				return;
			}
			switch (this.ConnectionType)
			{
				case ConnectionType.RDPConfigured:
					this.Port = 3389;
					break;
				case ConnectionType.SSHShell:
				case ConnectionType.SFTP:
				case ConnectionType.SftpSession:
				case ConnectionType.SshTunnelConnection:
					this.Port = 22;
					break;
				case ConnectionType.Telnet:
					this.Port = 23;
					break;
				case ConnectionType.FTP:
				case ConnectionType.FtpConnection:
					this.Port = 21;
					break;
				case ConnectionType.FTPS:
					this.Port = 990;
					break;
				case ConnectionType.VNC:
				case ConnectionType.Vnc:
				case ConnectionType.VncConnection:
					this.Port = 5900;
					break;
			}
			if (this.Putty != null && this.Putty.Port == 0 && this.Port > 0)
			{
				this.Putty.Port = this.Port;
			}
		}

		#endregion

		#region Copies

		/// <summary>
		/// Deep copy of the entry, with the same id (its sub entries are copied when asked, with new ids).
		/// </summary>
		public Connection Clone(bool includeChildren)
		{
			return this.Clone(includeChildren, false);
		}

		/// <summary>
		/// Deep copy of the entry, with the same id; with includeChildren the sub entries are copied too, keeping
		/// their ids when keepChildIds is set.
		/// </summary>
		public Connection Clone(bool includeChildren, bool keepChildIds)
		{
			Connection copy = (Connection)DeepCopy(this, includeChildren);
			if (!keepChildIds)
			{
				foreach (Connection child in copy.Children)
				{
					RegenerateIds(child);
				}
			}
			return copy;
		}

		/// <summary>
		/// Deep copy of the entry as told by the options (the same ids and all the sub entries when none is given).
		/// </summary>
		public Connection Clone(CloneOptions options)
		{
			if (options == null)
			{
				return this.Clone(true, true);
			}
			Connection copy = this.Clone(options.IncludeChildren, true);
			if (options.NewId)
			{
				RegenerateIds(copy);
			}
			return copy;
		}

		/// <summary>
		/// Copy of the entry to be saved as another entry; keepIds keeps the ids of the entry and its sub entries.
		/// </summary>
		public Connection CreateCopy(bool keepIds, bool includeSubConnections)
		{
			Connection copy = this.Clone(includeSubConnections, true);
			if (!keepIds)
			{
				RegenerateIds(copy);
			}
			copy.Parent = null;
			return copy;
		}

		/// <summary>
		/// Copy of the entry to be saved as another entry, as told by the options (new ids when none is given).
		/// </summary>
		public Connection CreateCopy(ConnectionMergeOptions options)
		{
			if (options == null)
			{
				options = new ConnectionMergeOptions { ChangeID = true, IncludeSubConnections = true, IncludePasswordHistory = true };
			}
			Connection copy = this.CreateCopy(!options.ChangeID, options.IncludeSubConnections);
			if (!options.IncludePasswordHistory)
			{
				copy.ClearPasswordHistory();
			}
			if (options.ResetGroupName)
			{
				copy.Group = string.Empty;
			}
			if (options.ResolveVariables)
			{
				copy.Name = this.NameExpanded;
				copy.Host = this.HostExpanded;
			}
			return copy;
		}

		/// <summary>
		/// Copy of the entry without its folders, to be shown in one of them (a shortcut copy when the entry has several).
		/// </summary>
		public Connection CloneWithoutGroups(ConnectionMergeOptions options)
		{
			Connection copy = this.CreateCopy(new ConnectionMergeOptions
			{
				ChangeID = options != null && options.ChangeID,
				IncludeSubConnections = options == null || options.IncludeSubConnections,
				IncludePasswordHistory = options == null || options.IncludePasswordHistory,
				ResolveVariables = options != null && options.ResolveVariables,
				ResetGroupName = true
			});
			copy.shortcutCopy = this.IsShortcut;
			return copy;
		}

		/// <summary>
		/// Copy of the entry whose sub entries keep their ids; with newId the entry itself gets a new id.
		/// </summary>
		public object CloneWithPersistingChildId(bool includeChildren, bool newId)
		{
			Connection copy = this.Clone(includeChildren, true);
			if (newId)
			{
				copy.ID = Guid.NewGuid();
			}
			return copy;
		}

		/// <summary>
		/// Copy of the entry with new ids (the entry's and its sub entries').
		/// </summary>
		public Connection GeneralCloneConnection(bool includeChildren)
		{
			return this.GeneralCloneConnection(includeChildren, false);
		}

		/// <summary>
		/// Copy of the entry; with keepIds the entry and its sub entries keep their ids, otherwise they get new ones.
		/// </summary>
		public Connection GeneralCloneConnection(bool includeChildren, bool keepIds)
		{
			Connection copy = this.Clone(includeChildren, true);
			if (!keepIds)
			{
				RegenerateIds(copy);
			}
			return copy;
		}

		/// <summary>
		/// Copy of the entry to be saved as another entry (new ids); deep copies the sub entries too.
		/// </summary>
		public Connection Duplicate(bool? deep)
		{
			Connection copy = this.Clone(deep ?? true, true);
			RegenerateIds(copy);
			copy.Parent = null;
			return copy;
		}

		/// <summary>
		/// Copy of the entry with its variables resolved; with includeChildren the sub entries are copied too.
		/// </summary>
		public Connection Resolve(bool resolveVariables, bool includeChildren)
		{
			Connection copy = this.Clone(includeChildren, true);
			if (resolveVariables)
			{
				copy.Name = PathNormalizer.ResolveVariables(this.Name, false, this, 0);
				copy.Host = PathNormalizer.ResolveVariables(this.Host, false, this, 0);
				copy.Url = PathNormalizer.ResolveVariables(this.Url, false, this, 0);
				copy.UserName = PathNormalizer.ResolveVariables(this.UserName, false, this, 0);
				copy.Domain = PathNormalizer.ResolveVariables(this.Domain, false, this, 0);
				copy.DescriptionUrl = PathNormalizer.ResolveVariables(this.DescriptionUrl, false, this, 0);
			}
			return copy;
		}

		/// <summary>
		/// Gives new ids to the entry and its sub entries.
		/// </summary>
		public static void RegenerateIds(Connection connection)
		{
			if (connection == null)
			{
				return;
			}
			connection.ID = Guid.NewGuid();
			foreach (Connection child in connection.Children)
			{
				RegenerateIds(child);
			}
		}

		/// <summary>
		/// The entry alone in an array.
		/// </summary>
		public Connection[] ToSingleArray()
		{
			return new[] { this };
		}

		private static object DeepCopy(object source, bool includeChildren)
		{
			return DeepCopy(source, includeChildren, new Dictionary<object, object>(ReferenceComparer.Instance));
		}

		private static readonly MethodInfo MemberwiseCloneMethod = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		private static object DeepCopy(object source, bool includeChildren, Dictionary<object, object> copies)
		{
			if (source == null)
			{
				return null;
			}
			Type type = source.GetType();
			if (type.IsPrimitive || type.IsEnum || source is string || source is decimal || source is DateTime || source is Guid || source is TimeSpan
				|| source is Delegate || source is Type || source is System.Security.SecureString)
			{
				return source;
			}
			object existing;
			if (copies.TryGetValue(source, out existing))
			{
				return existing;
			}
			if (!type.IsArray && !IsCopiedType(type))
			{
				// outside objects (images, streams, processes...) are shared by the copies
				return source;
			}
			Array array = source as Array;
			if (array != null)
			{
				Array arrayCopy = (Array)array.Clone();
				copies[source] = arrayCopy;
				if (!type.GetElementType().IsValueType || !type.GetElementType().IsPrimitive)
				{
					for (int i = 0; i < array.Length; i++)
					{
						arrayCopy.SetValue(DeepCopy(array.GetValue(i), includeChildren, copies), i);
					}
				}
				return arrayCopy;
			}
			object copy = MemberwiseCloneMethod.Invoke(source, null);
			copies[source] = copy;
			Connection connectionCopy = copy as Connection;
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (field.FieldType.IsPrimitive || field.FieldType.IsEnum || field.FieldType == typeof(string))
					{
						continue;
					}
					object value = field.GetValue(source);
					if (connectionCopy != null && field.Name == "<Parent>k__BackingField")
					{
						// the parent of a copy is the parent of its source, or the copy of the parent when it is copied too
						object parentCopy;
						field.SetValue(copy, value != null && copies.TryGetValue(value, out parentCopy) ? parentCopy : value);
						continue;
					}
					if (connectionCopy != null && field.Name == "children")
					{
						Connection[] sourceChildren = (Connection[])value ?? new Connection[0];
						field.SetValue(copy, includeChildren
							? sourceChildren.Select(c => (Connection)DeepCopy(c, true, copies)).ToArray()
							: new Connection[0]);
						continue;
					}
					if (value is Connection)
					{
						// an entry referred to by a settings object (jump host, credentials) is shared, not copied
						object referencedCopy;
						field.SetValue(copy, copies.TryGetValue(value, out referencedCopy) ? referencedCopy : value);
						continue;
					}
					field.SetValue(copy, DeepCopy(value, includeChildren, copies));
				}
			}
			if (connectionCopy != null)
			{
				foreach (Connection child in connectionCopy.children)
				{
					if (child != null)
					{
						child.Parent = connectionCopy;
					}
				}
			}
			return copy;
		}

		private static bool IsCopiedType(Type type)
		{
			if (type.Assembly == typeof(Connection).Assembly)
			{
				return true;
			}
			if (type.IsGenericType && type.Namespace == "System.Collections.Generic")
			{
				return true;
			}
			return type.IsValueType && type.Namespace == "System.Collections.Generic";
		}

		private sealed class ReferenceComparer : IEqualityComparer<object>
		{
			public static readonly ReferenceComparer Instance = new ReferenceComparer();

			public new bool Equals(object x, object y)
			{
				return ReferenceEquals(x, y);
			}

			public int GetHashCode(object obj)
			{
				return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
			}
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Applies an override (user or local settings) to the entry.
		/// </summary>
		public void ApplyOverride(BaseConnectionOverride connectionOverride, bool updateProperties)
		{
			if (connectionOverride == null || connectionOverride.IsEmpty)
			{
				return;
			}
			if (connectionOverride.OverrideCredential)
			{
				this.CredentialConnectionID = connectionOverride.CredentialConnectionID;
				if (!string.IsNullOrEmpty(connectionOverride.PersonalCredentialConnectionID))
				{
					this.PersonalConnectionID = connectionOverride.PersonalCredentialConnectionID;
				}
			}
			if (updateProperties)
			{
				this.UpdateDateTime = DateTime.UtcNow;
			}
		}

		#endregion

		#region Hosts

		/// <summary>
		/// Settings used to check that the host of the entry answers.
		/// </summary>
		public PingConnection ToPingConnection()
		{
			int port = this.Port > 0 ? this.Port : DefaultPort(this.ConnectionType);
			return new PingConnection(this.Host, port);
		}

		/// <summary>
		/// Settings used to check that the remote desktop gateway of the entry answers.
		/// </summary>
		public PingConnection GetGatewayPingInfo()
		{
			string gateway = this.RDP.GatewayHostname ?? string.Empty;
			int port = 443;
			int index = gateway.LastIndexOf(':');
			int parsed;
			if (index > 0 && int.TryParse(gateway.Substring(index + 1), out parsed))
			{
				port = parsed;
				gateway = gateway.Substring(0, index);
			}
			return new PingConnection(gateway, port);
		}

		/// <summary>
		/// Tries the host then the alternate hosts; the first one that answers becomes the host. False when none answers.
		/// </summary>
		public bool RetryAlternateHost(Action<string> progress, bool alternateOnly, OpenResult2 onlineState)
		{
			List<string> hosts = new List<string>();
			if (!alternateOnly && this.AlternateHostMode != AlternateHostMode.Alternate && !string.IsNullOrEmpty(this.Host))
			{
				hosts.Add(this.HostWithPort);
			}
			if (this.AlternateHostList != null)
			{
				hosts.AddRange(this.AlternateHostList.Where(h => !string.IsNullOrEmpty(h)));
			}
			foreach (string host in hosts)
			{
				if (progress != null)
				{
					progress(host);
				}
				Connection probe = new Connection { ConnectionType = this.ConnectionType, Port = this.Port };
				probe.HostFull = host;
				if (ConnectionChecker.PingByMethod(probe.ToPingConnection()))
				{
					this.HostFull = host;
					return true;
				}
			}
			return false;
		}

		private static int DefaultPort(ConnectionType connectionType)
		{
			Connection probe = new Connection { ConnectionType = connectionType };
			probe.CheckDefaultValuesMatchProtocol();
			return probe.Port;
		}

		#endregion

		#region Export

		/// <summary>
		/// Searchable summary of the entry, stored beside its data.
		/// </summary>
		public ConnectionMetaData GetMetaData()
		{
			return new ConnectionMetaData
			{
				Name = this.Name,
				Group = this.Group,
				ConnectionType = this.ConnectionType,
				ConnectionSubType = this.ConnectionSubType,
				Host = this.Host,
				Url = this.Url,
				Description = this.Description,
				Keywords = this.MetaInformation == null ? null : this.MetaInformation.Keywords,
				Status = this.Status
			};
		}

		/// <summary>
		/// Summary of the entry sent with its data to a server data source.
		/// </summary>
		public ConnectionMetaData GetExportString()
		{
			return this.GetMetaData();
		}

		/// <summary>
		/// Summary of the entry sent with its data to the online data source.
		/// </summary>
		public ConnectionMetaData GetRDMOnlineExportData()
		{
			return this.GetMetaData();
		}

		#endregion

		#region Lifetime

		/// <summary>
		/// Prepares a loaded entry: creates the settings objects that are missing and links the sub entries.
		/// </summary>
		public void Initialize()
		{
			if (this.RDP == null) this.RDP = new RDPConnection();
			if (this.VPN == null) this.VPN = new VPNConnection();
			if (this.Tools == null) this.Tools = new ToolConnection();
			if (this.Sync == null) this.Sync = new SyncConnection();
			if (this.Jump == null) this.Jump = new JumpConnection();
			if (this.ITerm == null) this.ITerm = new ITermConnection();
			if (this.Terminal == null) this.Terminal = new TerminalConnection();
			if (this.Ftp == null) this.Ftp = new FtpConnection();
			if (this.Document == null) this.Document = new DocumentConnection();
			if (this.Intel == null) this.Intel = new IntelConnection();
			if (this.DataEntry == null) this.DataEntry = new DataEntryConnection();
			if (this.Credentials == null) this.Credentials = new CredentialsConnection();
			if (this.GroupDetails == null) this.GroupDetails = new GroupConnection();
			if (this.Putty == null) this.Putty = new PuttyConnection();
			if (this.VNC == null) this.VNC = new VNCConnection();
			if (this.LogMeIn == null) this.LogMeIn = new LogMeInConnection();
			if (this.Cmd == null) this.Cmd = new CommandLineConnection();
			if (this.RemoteCommand == null) this.RemoteCommand = new RemoteCommandConnection();
			if (this.JumpCommand == null) this.JumpCommand = new JumpCommandConnection();
			if (this.RunAsConnection == null) this.RunAsConnection = new RunAsConnection();
			if (this.Root == null) this.Root = new RootConnection();
			if (this.Web == null) this.Web = new WebConnection();
			if (this.AddOn == null) this.AddOn = new ConnectionAddOn();
			if (this.Security == null) this.Security = new ConnectionSecurity();
			if (this.MetaInformation == null) this.MetaInformation = new ConnectionMetaInformation();
			if (this.Events == null) this.Events = new ConnectionEvents();
			foreach (Connection child in this.Children)
			{
				if (child != null)
				{
					child.Parent = this;
					child.Initialize();
				}
			}
		}

		/// <summary>
		/// Frees the data the entry holds only while it is used (clear text password, previous password, attachment).
		/// </summary>
		public void Release()
		{
			this.ClearTextPassword = null;
			this.OldPassword = null;
			this.EmbeddedDataInfo = null;
		}

		/// <summary>
		/// Frees the entry and its sub entries.
		/// </summary>
		public void Dispose()
		{
			this.Release();
			foreach (Connection child in this.Children)
			{
				if (child != null)
				{
					child.Dispose();
				}
			}
			this.image = null;
			this.imageMD5 = null;
		}

		#endregion
	}
}
