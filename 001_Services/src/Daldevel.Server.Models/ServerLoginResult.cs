namespace Daldevel.Server.Models
{
	/// <summary>
	/// Answer of the server to a login.
	/// </summary>
	public enum ServerLoginResult
	{
		/// <summary>Failure.</summary>
		Failure = 0,

		/// <summary>Success.</summary>
		Success = 1,

		/// <summary>Granted.</summary>
		Granted = 2,

		/// <summary>Failed.</summary>
		Failed = 3,

		/// <summary>Refused.</summary>
		Refused = 4,

		/// <summary>Unauthorized.</summary>
		Unauthorized = 5,

		/// <summary>Error occurred.</summary>
		ErrorOccurred = 6,

		/// <summary>Bad gateway.</summary>
		BadGateway = 7,

		/// <summary>Account expired.</summary>
		AccountExpired = 8,

		/// <summary>Account locked.</summary>
		AccountLocked = 9,

		/// <summary>User disabled.</summary>
		UserDisabled = 10,

		/// <summary>Warning disabled.</summary>
		WarningDisabled = 11,

		/// <summary>The user may not use the desktop application.</summary>
		NotApprovedRDM = 12,

		/// <summary>Password change required.</summary>
		PasswordChangeRequired = 13,

		/// <summary>The client is newer than the server.</summary>
		Downgrade = 14,

		/// <summary>Data source subscription invalid.</summary>
		DataSourceSubscriptionInvalid = 15,

		/// <summary>A two-factor code is required.</summary>
		TwoFactorCode = 16,

		/// <summary>Two factor should configure.</summary>
		TwoFactorShouldConfigure = 17,

		/// <summary>Two factor already configured.</summary>
		TwoFactorAlreadyConfigured = 18,

		/// <summary>Two factor preconfigured.</summary>
		TwoFactorPreconfigured = 19,

		/// <summary>Two factor preconfigured activated not allowed.</summary>
		TwoFactorPreconfiguredActivatedNotAllowed = 20,

		/// <summary>Two factor user setting config email.</summary>
		TwoFactorUserSettingConfigEmail = 21,

		/// <summary>Two factor user setting config sms.</summary>
		TwoFactorUserSettingConfigSMS = 22
	}
}
