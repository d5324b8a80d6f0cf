namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Kind of second factor.
	/// </summary>
	public enum TwoFactorAuthenticationType
	{
		/// <summary>None.</summary>
		None = 0,

		/// <summary>Google.</summary>
		Google = 1,

		/// <summary>Yubi key.</summary>
		YubiKey = 2,

		/// <summary>Email.</summary>
		Email = 3,

		/// <summary>Twilio.</summary>
		Twilio = 4,

		/// <summary>Duo.</summary>
		Duo = 5,

		/// <summary>Auth anvil.</summary>
		AuthAnvil = 6,

		/// <summary>Safe net.</summary>
		SafeNet = 7,

		/// <summary>Radius.</summary>
		Radius = 8,

		/// <summary>Azure mfa.</summary>
		AzureMfa = 9,

		/// <summary>Ars.</summary>
		Ars = 10
	}
}
