namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// How credentials are resolved when an entry is prepared.
	/// </summary>
	public enum CredentialResolveMode
	{
		Default = 0,
		All = 1,
		Resolve = 2,
		First = 3,
		GetCurrentCredential = 4,
		None = 5,
		Normal = 6,
		UsePreviousCanCreate = 7,
		Always = 8,
		Dynamic = 9,
		NORMAL = Normal
	}
}
