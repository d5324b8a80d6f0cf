// Stand-in for macOS LocalAuthentication: the stand-in host has no Touch ID sensor nor owner password prompt,
// so every policy is reported as not available (LAErrorBiometryNotAvailable) unless a device answer is set.
using System;
using Foundation;

namespace LocalAuthentication
{
	/// <summary>
	/// An authentication context.
	/// </summary>
	public class LAContext : NSObject
	{
		const string ErrorDomain = "com.apple.LocalAuthentication";

		/// <summary>
		/// The answer of the device's owner to every authentication (true: recognised); null (the default) when
		/// the machine has no such device.
		/// </summary>
		public static bool? DeviceAnswer { get; set; }

		/// <summary>
		/// The title of the fallback button (enter the password).
		/// </summary>
		public string LocalizedFallbackTitle { get; set; }

		/// <summary>
		/// Whether a policy can be evaluated; the error says why not.
		/// </summary>
		public bool CanEvaluatePolicy(LAPolicy policy, out NSError error)
		{
			error = DeviceAnswer.HasValue ? null : Error(-6, "Biometry is not available on this device.");
			return error == null;
		}

		/// <summary>
		/// Asks the device's owner to authenticate; the reply gets the outcome and, on failure, the error.
		/// </summary>
		public void EvaluatePolicy(LAPolicy policy, string localizedReason, Action<bool, NSError> reply)
		{
			if (reply == null)
				throw new ArgumentNullException("reply");
			NSError error;
			if (!CanEvaluatePolicy(policy, out error))
				reply(false, error);
			else if (DeviceAnswer.Value)
				reply(true, null);
			else
				reply(false, Error(-1, "Application retry limit exceeded."));
		}

		static NSError Error(int code, string description)
		{
			var userInfo = new NSMutableDictionary();
			userInfo.Add(new NSString("NSLocalizedDescription"), new NSString(description));
			return new NSError(new NSString(ErrorDomain), code, userInfo);
		}
	}
}
