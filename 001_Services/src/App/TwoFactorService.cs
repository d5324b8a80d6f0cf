namespace App
{
	using System;
	using Daldevel.RemoteDesktopManager;
	using Daldevel.RemoteDesktopManager.Business;

	/// <summary>
	/// Requests of second factors.
	/// </summary>
	public static class TwoFactorService
	{
		/// <summary>
		/// Makes the request of a second factor for a session. Time-based codes need no request (the user reads
		/// the code from the authenticator); the other kinds are sent by the server of the data source.
		/// </summary>
		/// <param name="sessionId">The session asking.</param>
		/// <param name="deviceId">The device the factor is sent to.</param>
		/// <param name="machineName">The machine of the session.</param>
		/// <param name="info">The two-factor settings of the user.</param>
		/// <returns>The result.</returns>
		public static TwoFactorResult Send(string sessionId, string deviceId, string machineName, TwoFactorInfo info)
		{
			if (!TwoFactorProviders.IsTwoFactorConfigured(info))
			{
				return new TwoFactorResult { ErrorMessage = "The second factor is not configured." };
			}

			var provider = TwoFactorProviders.FindProvider(info.AuthenticationType);
			if (provider == null)
			{
				return new TwoFactorResult { ErrorMessage = "Unknown second factor: " + info.AuthenticationType + "." };
			}

			if (!provider.IsValidatedLocally)
			{
				return new TwoFactorResult { ErrorMessage = "The " + provider.Name + " second factor is sent by the server of the data source." };
			}

			return new TwoFactorResult
			{
				Succeeded = true,
				RequestID = string.Join("/", new[] { sessionId, deviceId, machineName })
			};
		}
	}
}
