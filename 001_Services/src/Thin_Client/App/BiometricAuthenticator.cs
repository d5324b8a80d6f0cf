/*
 * Wraps the iOS LocalAuthentication framework in two static calls that both return an immutable
 * AuthenticationResult. One checks whether a policy can be evaluated, and the other prompts the
 * user and blocks until the system replies. Both choose the policy the same way: biometrics only,
 * or device owner authentication, which also allows the passcode. The error fields stay 0 and
 * empty unless the framework reports an NSError.
 */
using Foundation;
using LocalAuthentication;
using System;
using System.Threading;

namespace App
{
	public static class BiometricAuthenticator
	{
		#region Methods / Public
		public static AuthenticationResult EvaluateAvailability(bool biometricsOnly)
		{
			LAPolicy policy = biometricsOnly ? LAPolicy.DeviceOwnerAuthenticationWithBiometrics : LAPolicy.DeviceOwnerAuthentication;
			LAContext context = new LAContext();
			NSError error;
			// This only asks whether the policy is usable on this device; no prompt is shown.
			var canEvaluate = context.CanEvaluatePolicy(policy, out error);

			bool hasError = false;
			int errorCode = 0;
			string errorReason = String.Empty;
			string errorDescription = String.Empty;
			if (error != null)
			{
				hasError = true;
				errorCode = (int)error.Code;
				errorReason = error.LocalizedFailureReason;
				errorDescription = error.LocalizedDescription;
			}

			return new AuthenticationResult(canEvaluate, hasError, errorCode, errorReason, errorDescription);
		}
		public static AuthenticationResult AuthenticateUser(bool biometricsOnly, string reason, string fallbackTitle = null)
		{
			LAPolicy policy = biometricsOnly ? LAPolicy.DeviceOwnerAuthenticationWithBiometrics : LAPolicy.DeviceOwnerAuthentication;
			LAContext context = new LAContext();
			// A null title keeps the system's default fallback button text.
			if (fallbackTitle != null){
				context.LocalizedFallbackTitle = fallbackTitle;
			}

			bool isSuccess = false;
			bool hasError = false;
			int errorCode = 0;
			string errorReason = String.Empty;
			string errorDescription = String.Empty;

			// EvaluatePolicy replies asynchronously, so this event holds the caller until the
			// callback has written the locals captured by the lambda.
			ManualResetEvent completed = new ManualResetEvent(false);

			context.EvaluatePolicy(policy, reason, (success, error) =>
			{
				isSuccess = success;
				if (error != null)
				{
					hasError = true;
					errorCode = (int)error.Code;
					errorReason = error.LocalizedFailureReason;
					errorDescription = error.LocalizedDescription;
				}
				// The event is set last, so WaitOne returns only after every result field has been
				// assigned.
				completed.Set();
			});

			completed.WaitOne();

			return new AuthenticationResult(isSuccess, hasError, errorCode, errorReason, errorDescription);
		}
		#endregion
	}
	/// <summary>
	/// Read-only snapshot of one availability check or prompt, with values fixed at construction.
	/// </summary>
	public sealed class AuthenticationResult
	{
		#region Data
		private readonly int errorCode;
		private readonly bool isSuccess;
		private readonly string errorDescription;
		private readonly string errorReason;
		private readonly bool hasError;
		#endregion

		#region Constructors / Public
		public AuthenticationResult(bool isSuccess, bool hasError, int errorCode, string errorReason, string errorDescription)
		{
			this.isSuccess = isSuccess;
			this.hasError = hasError;
			this.errorCode = errorCode;
			this.errorReason = errorReason;
			this.errorDescription = errorDescription;
		}
		#endregion

		#region Properties / Public
		public int ErrorCode
		{
			get
			{
				return errorCode;
			}
		}
		public bool IsSuccess
		{
			get
			{
				return isSuccess;
			}
		}
		public string ErrorDescription
		{
			get
			{
				return errorDescription;
			}
		}
		public string ErrorReason
		{
			get
			{
				return errorReason;
			}
		}
		public bool HasError
		{
			get
			{
				return hasError;
			}
		}
		#endregion
	}
}
