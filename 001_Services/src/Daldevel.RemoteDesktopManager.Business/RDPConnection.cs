using System;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// Remote desktop settings of an entry.
	/// </summary>
	[Serializable]
	public class RDPConnection
	{
		/// <summary>
		/// Address used instead of the host.
		/// </summary>
		public string AlternateFullAddress { get; set; }

		/// <summary>
		/// True when the microphone is redirected.
		/// </summary>
		public bool AudioCaptureRedirectionMode { get; set; }

		/// <summary>
		/// Azure instance of the host.
		/// </summary>
		public int AzureInstanceID { get; set; }

		/// <summary>
		/// Azure role of the host.
		/// </summary>
		public string AzureRoleName { get; set; }

		/// <summary>
		/// True when the bandwidth is detected.
		/// </summary>
		public bool BandWidthAutoDetect { get; set; }

		/// <summary>
		/// True when the connection bar is pinned.
		/// </summary>
		public bool BarPinned { get; set; }

		/// <summary>
		/// True when the data is compressed.
		/// </summary>
		public bool Compression { get; set; }

		/// <summary>
		/// Network speed the session is tuned for.
		/// </summary>
		public RDPNetworkConnectionType ConnectionType { get; set; }

		/// <summary>
		/// Width of a custom screen size.
		/// </summary>
		public int CustomWidth { get; set; }

		/// <summary>
		/// Height of a custom screen size.
		/// </summary>
		public int CustomHeight { get; set; }

		/// <summary>
		/// User name of the session.
		/// </summary>
		public string UserName { get; set; }

		/// <summary>
		/// Domain of the session.
		/// </summary>
		public string Domain { get; set; }

		/// <summary>
		/// Whether CredSSP is used.
		/// </summary>
		public DefaultBoolean EnableCredSSPSupport { get; set; }

		/// <summary>
		/// Access token of the gateway.
		/// </summary>
		public string GatewayAccessToken { get; set; }

		/// <summary>
		/// Id of the credential entry of the gateway.
		/// </summary>
		public string GatewayCredentialConnectionID { get; set; }

		/// <summary>
		/// How the gateway is logged on to.
		/// </summary>
		public RDPGatewayCredentialsSource GatewayCredentialsSource { get; set; }

		/// <summary>
		/// Domain of the gateway.
		/// </summary>
		public string GatewayDomain { get; set; }

		/// <summary>
		/// Host of the gateway.
		/// </summary>
		public string GatewayHostname { get; set; }

		/// <summary>
		/// Password of the gateway.
		/// </summary>
		public string GatewayPassword { get; set; }

		/// <summary>
		/// Id of the personal credential entry of the gateway.
		/// </summary>
		public string GatewayPersonalConnectionID { get; set; }

		/// <summary>
		/// Name searched in the private vault for the gateway credentials.
		/// </summary>
		public string GatewayPrivateVaultSearchString { get; set; }

		/// <summary>
		/// Whether the gateway settings come from the profile.
		/// </summary>
		public RDPGatewayProfileUsageMethod GatewayProfileUsageMethod { get; set; }

		/// <summary>
		/// When the gateway is used.
		/// </summary>
		public RDPGatewayUsageMethod GatewayUsageMethod { get; set; }

		/// <summary>
		/// User name of the gateway.
		/// </summary>
		public string GatewayUserName { get; set; }

		/// <summary>
		/// Hyper-V instance of the host.
		/// </summary>
		public string HyperVInstanceID { get; set; }

		/// <summary>
		/// Load balancing information.
		/// </summary>
		public string LoadBalanceInfo { get; set; }

		/// <summary>
		/// True when all monitors are used.
		/// </summary>
		public bool MultiMonitors { get; set; }

		/// <summary>
		/// True when the network is detected.
		/// </summary>
		public bool NetworkAutoDetect { get; set; }

		/// <summary>
		/// True when network level authentication is used.
		/// </summary>
		public bool NetworkLevelAuthentication { get; set; }

		/// <summary>
		/// True when the gateway is used only when the host doesn't answer.
		/// </summary>
		public bool PingForGateway { get; set; }

		/// <summary>
		/// True when the credentials are asked for once.
		/// </summary>
		public bool PromptCredentialOnce { get; set; }

		/// <summary>
		/// Kind of remote desktop host.
		/// </summary>
		public RDPType RDPType { get; set; }

		/// <summary>
		/// True when DirectX is redirected.
		/// </summary>
		public bool RedirectDirectX { get; set; }

		/// <summary>
		/// Drives redirected to the session.
		/// </summary>
		public string[] RedirectedDrives { get; set; }

		/// <summary>
		/// True when a remote application is opened.
		/// </summary>
		public bool RemoteApp { get; set; }

		/// <summary>
		/// Command line of the remote application.
		/// </summary>
		public string RemoteApplicationCmdLine { get; set; }

		/// <summary>
		/// Program of the remote application.
		/// </summary>
		public string RemoteApplicationProgram { get; set; }

		/// <summary>
		/// How the screen is sized.
		/// </summary>
		public RDPScreenSizingMode ScreenSizingMode { get; set; }

		/// <summary>
		/// True when the redirection server name is used.
		/// </summary>
		public bool UseRedirectionServerName { get; set; }

		/// <summary>
		/// How video is played back.
		/// </summary>
		public RDPVideoPlaybackMode VideoPlaybackMode { get; set; }

		/// <summary>
		/// Window position of the session.
		/// </summary>
		public string Winposstr { get; set; }

		/// <summary>
		/// Workspace id of the session.
		/// </summary>
		public string WorkspaceId { get; set; }

		/// <summary>
		/// User name with its domain ("domain\\user").
		/// </summary>
		public string UserNameFull
		{
			get { return string.IsNullOrEmpty(this.Domain) ? this.UserName : string.Concat(this.Domain, "\\", this.UserName); }
		}
	}
}
