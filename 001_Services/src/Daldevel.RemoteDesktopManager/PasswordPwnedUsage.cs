namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// How passwords are checked against known breaches.
	/// </summary>
	public enum PasswordPwnedUsage
	{
		EnableAndUsePasswordAdvanced = 0
	}
}
