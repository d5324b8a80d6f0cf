using System;
using App;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// VPN settings of an entry.
	/// </summary>
	[Serializable]
	public class VPNConnection
	{
		/// <summary>
		/// Application that opens the VPN.
		/// </summary>
		public VPNApplication Application { get; set; }

		/// <summary>
		/// Add-on id of the application.
		/// </summary>
		public string ApplicationSubType { get; set; }

		/// <summary>
		/// True when the VPN is closed after a while.
		/// </summary>
		public bool AutoClose { get; set; }

		/// <summary>
		/// Minutes after which the VPN is closed.
		/// </summary>
		public int CloseConnectionAfterTime { get; set; }

		/// <summary>
		/// When the VPN is closed.
		/// </summary>
		public VPNCloseMode CloseMode { get; set; }

		/// <summary>
		/// Network adapter whose presence means the VPN is up.
		/// </summary>
		public string DetectNetworkAdapterName { get; set; }

		/// <summary>
		/// True when the VPN is used.
		/// </summary>
		public bool Enabled { get; set; }

		/// <summary>
		/// Id of the entry used as gateway.
		/// </summary>
		public string ExistingGatewayID { get; set; }

		/// <summary>
		/// Id of the entry opened as VPN.
		/// </summary>
		public string ExistingSessionID { get; set; }

		/// <summary>
		/// Whether the session goes through localhost on a dynamic port.
		/// </summary>
		public DefaultBoolean ForceLocalhostWithDynamicPort { get; set; }

		/// <summary>
		/// True when the data source goes online when the VPN closes.
		/// </summary>
		public bool GoOnlineOnDisconnect { get; set; }

		/// <summary>
		/// When the VPN is opened.
		/// </summary>
		public VPNMode Mode { get; set; }

		/// <summary>
		/// Which phone book is used.
		/// </summary>
		public PhonebookTypeList PhoneBookType { get; set; }

		/// <summary>
		/// Phone book file.
		/// </summary>
		public string Phonebook { get; set; }

		/// <summary>
		/// Host checked before opening the VPN.
		/// </summary>
		public string PingCustomHost { get; set; }

		/// <summary>
		/// Port checked before opening the VPN.
		/// </summary>
		public int PingCustomPort { get; set; }

		/// <summary>
		/// Name searched in the private vault for the VPN credentials.
		/// </summary>
		public string PrivateVaultSearchString { get; set; }

		/// <summary>
		/// True when a dynamic port is used.
		/// </summary>
		public bool UseDynamicPort { get; set; }

		/// <summary>
		/// Id of the credential entry of the VPN.
		/// </summary>
		public string VPNCredentialConnectionID { get; set; }

		/// <summary>
		/// Name of the VPN group shared by entries.
		/// </summary>
		public string VPNGroupName { get; set; }

		/// <summary>
		/// Seconds to wait for the VPN entry to open (-1: the application option).
		/// </summary>
		public int ExistingSessionWaitTime { get; set; } = -1;

		/// <summary>
		/// How to wait for the VPN to come up.
		/// </summary>
		public VPNConnectionWaitType VPNConnectionWaitType { get; set; }

		/// <summary>
		/// Name of the VPN (phone book entry or profile).
		/// </summary>
		public string VPNName { get; set; }

		/// <summary>
		/// True when the data source goes offline once the VPN is open.
		/// </summary>
		public bool GoOfflineOnConnect { get; set; }

		/// <summary>
		/// Copy of the settings.
		/// </summary>
		public VPNConnection Clone()
		{
			VPNConnection copy = (VPNConnection)this.MemberwiseClone();
			return copy;
		}
	}
}
