namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Where the online login dialog is opened from.
	/// </summary>
	public enum RDMOLoginDialogSource
	{
		/// <summary>None.</summary>
		None = 0,

		/// <summary>General.</summary>
		General = 1,

		/// <summary>The online account itself.</summary>
		DaldevelOnline = 2,

		/// <summary>The online backup.</summary>
		BackupContainer = 3,

		/// <summary>The custom installer service.</summary>
		CustomInstaller = 4,

		/// <summary>The login of an online data source.</summary>
		Login = 5
	}
}
