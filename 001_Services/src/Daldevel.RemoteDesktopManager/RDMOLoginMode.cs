namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// What the online login dialog asks.
	/// </summary>
	public enum RDMOLoginMode
	{
		/// <summary>User name and password.</summary>
		Normal = 0,

		/// <summary>User name only.</summary>
		Username = 1,

		/// <summary>Password only.</summary>
		PasswordOnly = 2,

		/// <summary>Password set-up.</summary>
		SetupOnly = 3,

		/// <summary>The one-time code only.</summary>
		TotpChallengeOnly = 4,

		/// <summary>The credentials of the data source's owner only.</summary>
		OwnerOnly = 5
	}
}
