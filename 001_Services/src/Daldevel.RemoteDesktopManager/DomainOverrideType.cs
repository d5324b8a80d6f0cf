namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Where the domain of an entry comes from.
	/// </summary>
	public enum DomainOverrideType
	{
		Host = 0,
		Metadata = 1,
		Mixed = 2,
		UserName = 3
	}
}
