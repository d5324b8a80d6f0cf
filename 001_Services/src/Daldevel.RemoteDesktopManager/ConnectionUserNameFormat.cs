namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// How the user name of an entry is formatted with its domain.
	/// </summary>
	public enum ConnectionUserNameFormat
	{
		Default = 0
	}
}
