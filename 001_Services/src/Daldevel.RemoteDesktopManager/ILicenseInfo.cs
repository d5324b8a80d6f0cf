namespace Daldevel.RemoteDesktopManager
{
	using System;

	/// <summary>
	/// The licence of the application as the other modules see it: edition, trial, upgrade period and registration.
	/// </summary>
	public interface ILicenseInfo
	{
		/// <summary>Gets the label of the running edition.</summary>
		string ProductName { get; }

		/// <summary>Gets a value indicating whether the paid edition is registered.</summary>
		bool IsActivated { get; }

		/// <summary>Gets or sets a value indicating whether the application runs as the free edition.</summary>
		bool IsFreeEdition { get; set; }

		/// <summary>Gets a value indicating whether the licence is a trial.</summary>
		bool IsTrial { get; }

		/// <summary>Gets a value indicating whether the trial has expired.</summary>
		bool IsExpired { get; }

		/// <summary>Gets the days left in the trial.</summary>
		int RemainingDays { get; }

		/// <summary>Gets the end of the free upgrade period, if any.</summary>
		DateTime? UpgradeExpiration { get; }

		/// <summary>Validates the stored serial.</summary>
		/// <returns>The result of the validation.</returns>
		RegistrationError GetRegistrationError();

		/// <summary>Gets the expiration of a serial.</summary>
		/// <param name="serial">The serial.</param>
		/// <returns>The expiration, or null when the serial is not valid.</returns>
		DateTime? GetExpiration(string serial);

		/// <summary>Tells whether a serial is valid for this product.</summary>
		/// <param name="key">The serial.</param>
		/// <returns><c>true</c> when it is.</returns>
		bool IsFeatureEnabled(string key);

		/// <summary>Checks the registration.</summary>
		/// <param name="showMessages">Whether the messages are shown.</param>
		/// <param name="forceCheck">Whether the check is forced.</param>
		/// <returns><c>true</c> when the registration was checked.</returns>
		bool Validate(bool showMessages, bool forceCheck = false);
	}
}
