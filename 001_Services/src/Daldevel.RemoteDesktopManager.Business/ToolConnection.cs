using System;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// Session tool settings of an entry.
	/// </summary>
	[Serializable]
	public class ToolConnection
	{
		/// <summary>
		/// Kind of application tool.
		/// </summary>
		public ApplicationToolConnectionType ApplicationToolConnectionType { get; set; }

		/// <summary>
		/// Kind of session tool.
		/// </summary>
		public SessionToolConnectionType ConnectionType { get; set; }

		/// <summary>
		/// Add-on id of the tool.
		/// </summary>
		public string ConnectionSubType { get; set; }

		/// <summary>
		/// Id of the credential entry of the tool.
		/// </summary>
		public string CredentialConnectionID { get; set; }

		/// <summary>
		/// User name of the tool.
		/// </summary>
		public string UserName { get; set; }

		/// <summary>
		/// Domain of the tool.
		/// </summary>
		public string Domain { get; set; }

		/// <summary>
		/// Password of the tool.
		/// </summary>
		public string Password { get; set; }

		/// <summary>
		/// Credential entry of the iLO.
		/// </summary>
		public ToolCredentials ILOCredentials { get; set; } = new ToolCredentials();

		/// <summary>
		/// Id of the credential entry of Intel AMT.
		/// </summary>
		public string IntelAMTCredentialConnectionID { get; set; }

		/// <summary>
		/// Id of the credential entry of the Intel AMT KVM.
		/// </summary>
		public string IntelAMTKVMCredentialConnectionID { get; set; }

		/// <summary>
		/// True when the host supports Intel AMT.
		/// </summary>
		public bool IntelAMTIsSupported { get; set; }

		/// <summary>
		/// Credential entry of Spiceworks.
		/// </summary>
		public ToolCredentials SpiceworksCredentials { get; set; } = new ToolCredentials();
	}
}
