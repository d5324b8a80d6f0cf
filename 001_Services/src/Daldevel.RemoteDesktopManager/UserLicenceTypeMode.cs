namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// How licences are assigned to users.
	/// </summary>
	public enum UserLicenceTypeMode
	{
		/// <summary>Licences are given to registered users.</summary>
		Registered = 0
	}
}
