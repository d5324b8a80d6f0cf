namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Result of the validation of a registration serial.
	/// </summary>
	public enum RegistrationError
	{
		/// <summary>Not validated yet.</summary>
		None = 0,

		/// <summary>The serial is valid.</summary>
		Valid = 1,

		/// <summary>The registration succeeded.</summary>
		Succeed = 2,

		/// <summary>The serial is not valid.</summary>
		SerialInvalid = 3,

		/// <summary>The serial has expired.</summary>
		SerialExpired = 4,

		/// <summary>The serial does not cover this version.</summary>
		SerialIncompatibleVersion = 5,

		/// <summary>The trial has expired.</summary>
		Expired = 6,

		/// <summary>This build of the application has expired.</summary>
		ApplicationExpired = 7,

		/// <summary>The feature needs an enterprise serial.</summary>
		EnterpriseFeaturesRequired = 8,

		/// <summary>No offline serial is available.</summary>
		OfflineSerialMissing = 9
	}
}
