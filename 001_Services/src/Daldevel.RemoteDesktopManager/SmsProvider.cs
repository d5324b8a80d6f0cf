namespace Daldevel.RemoteDesktopManager
{
	using Daldevel.RemoteDesktopManager.Business;

	/// <summary>
	/// The second factor sent by SMS that the user is asked for.
	/// </summary>
	public static class SmsProvider
	{
		/// <summary>
		/// Gets or sets the settings of the second factor sent by SMS (phone, key and expected code).
		/// </summary>
		public static TwoFactorInfo TwoFactorUserinfo { get; set; }
	}
}
