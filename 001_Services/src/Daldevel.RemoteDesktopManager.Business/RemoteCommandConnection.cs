using System;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// Remote command settings of an entry.
	/// </summary>
	[Serializable]
	public class RemoteCommandConnection
	{
		/// <summary>
		/// How the command is run.
		/// </summary>
		public RemoteCommandMode Mode { get; set; }

		/// <summary>
		/// Id of the entry the command goes through.
		/// </summary>
		public Guid ExistingProxyServerConnectionId { get; set; }
	}
}
