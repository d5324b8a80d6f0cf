namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Server authentication required by a connection.
	/// </summary>
	public enum AuthentificationLevel
	{
		/// <summary>No authentification.</summary>
		NoAuthentification = 0,

		/// <summary>Do not authentificate.</summary>
		DoNotAuthentificate = 1,

		/// <summary>Do not use unless authentication.</summary>
		DoNotUseUnlessAuthentication = 2,

		/// <summary>Authentificate unless trying to authenticate.</summary>
		AuthentificateUnlessTryingToAuthenticate = 3,

		/// <summary>Raw authentification.</summary>
		RawAuthentification = 4,

		/// <summary>Sslauthentification.</summary>
		SSLAuthentification = 5
	}
}
