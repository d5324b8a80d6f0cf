namespace Daldevel.RemoteDesktopManager.Business
{
	using System;

	/// <summary>
	/// State of an entry shared with other users: who holds it and until when.
	/// </summary>
	[Serializable]
	public class ConnectionStateInformation
	{
		/// <summary>Gets or sets the entry.</summary>
		public Guid ConnectionID { get; set; }

		/// <summary>Gets or sets the user holding the state.</summary>
		public Guid UserID { get; set; }

		/// <summary>Gets or sets the state.</summary>
		public ConnectionStateType State { get; set; }

		/// <summary>Gets or sets when the state ends.</summary>
		public DateTime? ExpirationDate { get; set; }

		/// <summary>Gets or sets the machine of the user.</summary>
		public string MachineName { get; set; }
	}
}
