namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Category an add-on session type belongs to.
	/// </summary>
	public enum ConnectionCategory
	{
		None = 0
	}
}
