namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Menu group a batch action is listed under.
	/// </summary>
	public enum BatchActionCategory
	{
		/// <summary>General actions.</summary>
		General = 0,
		/// <summary>Actions that edit the entries.</summary>
		Edit,
		/// <summary>Actions that turn entries into another kind.</summary>
		Convert,
		/// <summary>Actions on the connection settings.</summary>
		Connection
	}
}
