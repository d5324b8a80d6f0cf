using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	/// <summary>
	/// The entries changed since a version of the cloud service's cache, and the new version.
	/// </summary>
	[Serializable]
	public class ConnectionInfosEntity
	{
		/// <summary>Gets or sets the entries.</summary>
		public ConnectionInfoEntity[] Connections { get; set; }

		/// <summary>Gets or sets the version of the cache after these entries.</summary>
		public byte[] Version { get; set; }
	}
}
