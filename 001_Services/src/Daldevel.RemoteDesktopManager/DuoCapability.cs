namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Way a Duo second factor is given.
	/// </summary>
	public enum DuoCapability
	{
		/// <summary>Push notification to the Duo app.</summary>
		Push = 0,

		/// <summary>Phone call.</summary>
		Phone = 1,

		/// <summary>Passcodes sent by SMS.</summary>
		Sms = 2,

		/// <summary>A passcode typed by the user.</summary>
		Passcode = 3
	}
}
