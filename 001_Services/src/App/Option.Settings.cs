using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The settings of the options read through <see cref="OptionsFacade"/>.
	/// </summary>
	public partial class Option
	{
		/// <summary>
		/// Whether tabs can be moved.
		/// </summary>
		public bool AllowTabArrangement { get; set; } = true;

		/// <summary>
		/// Whether tabs can be undocked.
		/// </summary>
		public bool AllowTabUndocking { get; set; } = true;

		/// <summary>
		/// Whether the update check offers beta versions.
		/// </summary>
		public bool CheckForUpdateIncludeBeta { get; set; }

		/// <summary>
		/// Which versions the update check offers.
		/// </summary>
		public AutoUpdateType CheckForUpdateType { get; set; } = AutoUpdateType.Release;

		/// <summary>
		/// The code page of command-line tools (0 for the system's).
		/// </summary>
		public int CommandLineCodePage { get; set; }

		/// <summary>
		/// The statuses the status report lists.
		/// </summary>
		public string[] ConnectionStatusReportSelectedStatusIDs { get; set; } = new string[0];

		/// <summary>
		/// How copied entries are merged.
		/// </summary>
		public ConnectionMergeOptions CopyOptionParameters { get; set; }

		/// <summary>
		/// Whether copied entries have their variables resolved.
		/// </summary>
		public bool CopyOptionResolveVariables { get; set; }

		/// <summary>
		/// How the VNC viewer picks the remote display.
		/// </summary>
		public VNCSelectDisplayMode DefaultVNCSelectDisplayMode { get; set; } = VNCSelectDisplayMode.Default;

		/// <summary>
		/// Whether AppleScript entries are refused.
		/// </summary>
		public bool DisableAppleScript { get; set; }

		/// <summary>
		/// Whether the footer is hidden.
		/// </summary>
		public bool DisableFooterMac { get; set; }

		/// <summary>
		/// Whether the ribbon is hidden.
		/// </summary>
		public bool DisableRibbonMac { get; set; }

		/// <summary>
		/// The engine that opens RDP sessions.
		/// </summary>
		public RDPEngineMac EngineMac { get; set; } = RDPEngineMac.Default;

		/// <summary>
		/// Whether a password vault manager must be present.
		/// </summary>
		public bool EnsurePasswordVaultManagerPresent { get; set; }

		/// <summary>
		/// The graphics codec FreeRDP negotiates.
		/// </summary>
		public FreeRDPCodecLevel FreeRDPCodecLevel { get; set; } = FreeRDPCodecLevel.Default;

		/// <summary>
		/// The transport FreeRDP uses to reach an RD gateway.
		/// </summary>
		public FreeRDPGatewayTransport FreeRDPGatewayTransport { get; set; } = FreeRDPGatewayTransport.Auto;

		/// <summary>
		/// The account name shown in authenticator applications.
		/// </summary>
		public string GoogleAuthenticatorAccountNameOverride { get; set; }

		/// <summary>
		/// The delay, in milliseconds, before KeePass auto-type.
		/// </summary>
		public int KeePassDelay { get; set; } = 500;

		/// <summary>
		/// The time, in milliseconds, LogMeIn takes to start.
		/// </summary>
		public int LogMeInProcessTime { get; set; } = 5000;

		/// <summary>
		/// How many recent password patterns are kept.
		/// </summary>
		public int MRUPasswordPatternMaxItem { get; set; } = 10;

		/// <summary>
		/// Days before an entry's expiration that it is notified.
		/// </summary>
		public int NotificationExpiringDays { get; set; } = 30;

		/// <summary>
		/// Days before a passport's expiration that it is notified.
		/// </summary>
		public int NotificationExpiringPassportDays { get; set; } = 90;

		/// <summary>
		/// Days before a software renewal that it is notified.
		/// </summary>
		public int NotificationExpiringSoftwareRenewalDays { get; set; } = 30;

		/// <summary>
		/// Days before a warranty's end that it is notified.
		/// </summary>
		public int NotificationExpiringWarrantyDays { get; set; } = 30;

		/// <summary>
		/// What the offline cache may hold.
		/// </summary>
		public OfflineSecurity OfflineSecurity { get; set; } = OfflineSecurity.ReadOnly;

		/// <summary>
		/// How hosts are pinged.
		/// </summary>
		public PingConnectionMethod PingConnectionMethod { get; set; } = default(PingConnectionMethod);

		/// <summary>
		/// The ping timeout, in milliseconds.
		/// </summary>
		public int PingTimeout { get; set; } = 1000;

		/// <summary>
		/// The RDP application used instead of the default one.
		/// </summary>
		public string RDPApplicationPathOverride { get; set; }

		/// <summary>
		/// The host of the remote tools' proxy server.
		/// </summary>
		public string RemoteToolsCustomProxyServerHost { get; set; }

		/// <summary>
		/// The port of the remote tools' proxy server.
		/// </summary>
		public int RemoteToolsCustomProxyServerPort { get; set; }

		/// <summary>
		/// How remote tools run their commands.
		/// </summary>
		public RemoteCommandMode RemoteToolsMode { get; set; } = default(RemoteCommandMode);

		/// <summary>
		/// The ScreenConnect client version entries open with.
		/// </summary>
		public ScreenConnectVersion ScreenConnectVersion { get; set; } = ScreenConnectVersion.Default;

		/// <summary>
		/// The timeout, in milliseconds, of a search for services.
		/// </summary>
		public int ServicesSearchTimeout { get; set; } = 10000;

		/// <summary>
		/// Whether undocked windows show tabs.
		/// </summary>
		public bool ShowTabsOnUndockedWindows { get; set; }

		/// <summary>
		/// Whether Secret Server is reached through its legacy interface.
		/// </summary>
		public bool UseSecretServerLegacyInterface { get; set; }
	}
}
