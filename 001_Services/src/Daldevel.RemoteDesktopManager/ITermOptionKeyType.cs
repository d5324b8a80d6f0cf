namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// What an option key of iTerm sends.
	/// </summary>
	public enum ITermOptionKeyType
	{
		/// <summary>The key acts normally.</summary>
		Normal = 0,
		/// <summary>The key acts as Meta.</summary>
		Meta,
		/// <summary>The key sends Escape then the key.</summary>
		Esc
	}
}
