namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// State of an entry shared with other users.
	/// </summary>
	public enum ConnectionStateType
	{
		/// <summary>None.</summary>
		None = 0,

		/// <summary>Connected.</summary>
		Connected = 1,

		/// <summary>Disconnected.</summary>
		Disconnected = 2,

		/// <summary>Opened by a user.</summary>
		On = 3,

		/// <summary>Checked out by a user.</summary>
		CheckOut = 4,

		/// <summary>Reserved for edition by a user.</summary>
		ReservedForEdit = 5
	}
}
