namespace Daldevel.RemoteDesktopManager.Business
{
	using System;

	/// <summary>
	/// Two-factor authentication settings of a user and the code of the current validation.
	/// </summary>
	[Serializable]
	public class TwoFactorInfo
	{
		/// <summary>Gets or sets the account name shown by the authenticator.</summary>
		public string AccountName { get; set; }

		/// <summary>Gets or sets the kind of second factor.</summary>
		public TwoFactorAuthenticationType AuthenticationType { get; set; }

		/// <summary>Gets or sets a value indicating whether the second factor is configured.</summary>
		public bool IsConfigured { get; set; }

		/// <summary>Gets or sets a value indicating whether the second factor was configured by an administrator.</summary>
		public bool IsPreConfigured { get; set; }

		/// <summary>Gets or sets the shared secret.</summary>
		public string Key { get; set; }

		/// <summary>Gets or sets the code entered to validate.</summary>
		public string ValidationCode { get; set; }

		/// <summary>Gets or sets the Duo capability chosen.</summary>
		public DuoCapability DuoSelectedCapability { get; set; }

		/// <summary>Gets or sets the Duo device chosen.</summary>
		public string DuoSelectedDeviceID { get; set; }
	}
}
