using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	/// <summary>
	/// A user's entry overrides as sent to the server.
	/// </summary>
	[Serializable]
	public class ConnectionOverrideInfoEntity
	{
		/// <summary>Gets or sets the identifier of the user.</summary>
		public Guid ID { get; set; }

		/// <summary>Gets or sets the serialized overrides.</summary>
		public string Data { get; set; }
	}
}
