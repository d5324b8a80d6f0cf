using System;

namespace Daldevel.PasswordBoxManagement
{
	/// <summary>
	/// Thrown when the PasswordBox service refuses or fails a log on.
	/// </summary>
	public class LoginException : Exception
	{
		/// <summary>Why a log on failed.</summary>
		public enum FailureReason
		{
			/// <summary>The e-mail or password is wrong.</summary>
			InvalidCredentials,
			/// <summary>The service answered something that is not a log on answer.</summary>
			InvalidResponse,
			/// <summary>The service asked for a second step the client does not know.</summary>
			ChallengeNotUnderstood,
			/// <summary>The log on failed for another reason (service unreachable ...).</summary>
			Failed
		}

		/// <summary>Initializes the exception.</summary>
		public LoginException(FailureReason reason, string message, Exception innerException = null)
			: base(message, innerException)
		{
			Reason = reason;
		}

		/// <summary>Gets why the log on failed.</summary>
		public FailureReason Reason { get; private set; }
	}
}
