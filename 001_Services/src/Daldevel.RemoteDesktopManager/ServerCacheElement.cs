namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Element of the server's data cached by the client.
	/// </summary>
	public enum ServerCacheElement
	{
		/// <summary>Users.</summary>
		Users = 0,

		/// <summary>Groups.</summary>
		Groups = 1,

		/// <summary>Roles.</summary>
		Roles = 2,

		/// <summary>Repositories.</summary>
		Repositories = 3,

		/// <summary>Settings.</summary>
		Settings = 4
	}
}
