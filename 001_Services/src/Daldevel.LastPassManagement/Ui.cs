namespace Daldevel.LastPassManagement
{
	/// <summary>
	/// What the log-on asks of the user: a second-factor code, or an approval on another device.
	/// </summary>
	public abstract class Ui
	{
		/// <summary>The second factors that take a code.</summary>
		public enum SecondFactorMethod
		{
			/// <summary>Google Authenticator.</summary>
			GoogleAuth,

			/// <summary>A YubiKey.</summary>
			Yubikey
		}

		/// <summary>The approvals made on another device.</summary>
		public enum OutOfBandMethod
		{
			/// <summary>LastPass Authenticator.</summary>
			LastPassAuthenticator,

			/// <summary>Toopher.</summary>
			Toopher,

			/// <summary>Duo.</summary>
			Duo
		}

		/// <summary>Asks the code of a second factor.</summary>
		public abstract string ProvideSecondFactorPassword(SecondFactorMethod method);

		/// <summary>Asks the user to approve the log-on on another device.</summary>
		public abstract void AskToApproveOutOfBand(OutOfBandMethod method);
	}
}
