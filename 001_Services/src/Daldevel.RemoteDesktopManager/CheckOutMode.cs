namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// How an entry is checked out.
	/// </summary>
	public enum CheckOutMode
	{
		/// <summary>The entry is not checked out.</summary>
		Default = 0,

		/// <summary>The entry is checked out automatically when it is opened.</summary>
		AUTO = 1
	}
}
