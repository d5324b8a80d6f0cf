using System;

namespace Daldevel.LastPassManagement
{
	/// <summary>
	/// The log-on failed.
	/// </summary>
	public class LoginException : Exception
	{
		/// <summary>Why the log-on failed.</summary>
		public enum FailureReason
		{
			/// <summary>The user name is unknown.</summary>
			InvalidUsernameOrPassword,

			/// <summary>The password is wrong.</summary>
			IncorrectPassword,

			/// <summary>The Google Authenticator code is wrong.</summary>
			InvalidGoogleAuthenticatorCode,

			/// <summary>The YubiKey code is wrong.</summary>
			IncorrectYubikeyPassword,

			/// <summary>The log-on waits for an approval on another device.</summary>
			BlockedPendingOutOfbandApproval,

			/// <summary>The approval on another device failed.</summary>
			OutOfBandApprovalFailed,

			/// <summary>The server gave another error.</summary>
			OtherError,

			/// <summary>The server gave no reason.</summary>
			UnknownError,

			/// <summary>The account needs a feature this client lacks.</summary>
			UnsupportedFeature,

			/// <summary>The answer has an unknown form.</summary>
			UnknownResponseSchema,

			/// <summary>The answer could not be read.</summary>
			InvalidResponse,

			/// <summary>The server could not be reached.</summary>
			WebException
		}

		/// <summary>Initializes a new instance of the <see cref="LoginException"/> class.</summary>
		public LoginException(FailureReason reason, string message, Exception innerException = null)
			: base(message, innerException)
		{
			this.Reason = reason;
		}

		/// <summary>Gets why the log-on failed.</summary>
		public FailureReason Reason { get; private set; }
	}
}
