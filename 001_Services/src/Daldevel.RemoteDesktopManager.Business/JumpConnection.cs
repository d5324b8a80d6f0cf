using System;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// Jump host settings of an entry.
	/// </summary>
	[Serializable]
	public class JumpConnection
	{
		/// <summary>
		/// How the entry is opened through the jump host.
		/// </summary>
		public JumpType JumpType { get; set; }

		/// <summary>
		/// Id of the jump host entry.
		/// </summary>
		public Guid ConnectionID { get; set; }
	}
}
