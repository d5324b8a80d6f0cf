namespace Daldevel.RemoteDesktopManager
{
	using System;
	using App;

	/// <summary>
	/// A serial of the former format: product, creation date and options, signed by the maker.
	/// </summary>
	public sealed class LegacyLicense
	{
		/// <summary>Flag: trial serial.</summary>
		private const byte FlagTrial = 1;

		/// <summary>Flag: subscription.</summary>
		private const byte FlagSubscription = 2;

		/// <summary>Flag: free serial of the local offline edition.</summary>
		private const byte FlagLocalOfflineFree = 4;

		/// <summary>
		/// Length of the trial period.
		/// </summary>
		private const int TrialDays = 30;

		/// <summary>The flags of the serial.</summary>
		private byte flags;

		/// <summary>The product code written in the serial.</summary>
		private string productCode;

		/// <summary>The product name written in the serial.</summary>
		private string productName;

		/// <summary>
		/// Initializes a new instance of the <see cref="LegacyLicense"/> class.
		/// </summary>
		private LegacyLicense()
		{
		}

		/// <summary>Gets the serial, normalized.</summary>
		public string SerialString { get; private set; }

		/// <summary>Gets the date the serial was made.</summary>
		public DateTime CreationDate { get; private set; }

		/// <summary>Gets a value indicating whether the serial is a subscription.</summary>
		public bool IsSubscription
		{
			get
			{
				return (this.flags & FlagSubscription) != 0;
			}
		}

		/// <summary>
		/// Reads a serial of the former format.
		/// </summary>
		/// <param name="serial">The serial.</param>
		/// <returns>The licence, or null when the serial is not one signed by the maker.</returns>
		public static LegacyLicense LoadFromSerial(string serial)
		{
			byte[] payload = LicenseKey.ReadSignedPayload(serial, LicenseKey.LegacyFormat);
			if (payload == null || payload.Length < 5)
			{
				return null;
			}

			try
			{
				var license = new LegacyLicense();
				license.flags = payload[1];
				license.CreationDate = LicenseKey.ReadDate(payload, 2) ?? LicenseKey.Epoch;
				int index = 4;
				license.productCode = LicenseKey.ReadText(payload, ref index);
				license.productName = LicenseKey.ReadText(payload, ref index);
				license.SerialString = LicenseKey.Normalize(serial);
				return license;
			}
			catch (ArgumentException)
			{
				return null;
			}
		}

		/// <summary>
		/// Gets the product a serial is for.
		/// </summary>
		/// <param name="serial">The serial.</param>
		/// <returns>The product, or null when the serial is not valid.</returns>
		public static Product GetProduct(string serial)
		{
			var license = LoadFromSerial(serial);
			if (license == null || string.IsNullOrEmpty(license.productName))
			{
				return null;
			}

			return new Product { Name = license.productName };
		}

		/// <summary>
		/// Gets the end of the trial period of a serial.
		/// </summary>
		/// <param name="license">The licence.</param>
		/// <returns>The last day of the trial.</returns>
		public static DateTime GetTrialExpiration(LegacyLicense license)
		{
			if (license == null)
			{
				return DateTime.MinValue;
			}

			return license.CreationDate.AddDays(TrialDays);
		}

		/// <summary>
		/// Tells whether a serial is a trial serial for a product.
		/// </summary>
		/// <param name="serial">The serial.</param>
		/// <param name="productName">The product name.</param>
		/// <param name="productCode">The product code.</param>
		/// <returns><c>true</c> when it is.</returns>
		public static bool IsTrial(string serial, string productName, string productCode)
		{
			var license = LoadFromSerial(serial);
			return license != null && license.IsTrial(productName, productCode);
		}

		/// <summary>
		/// Tells whether a serial is a free serial of the former local offline edition.
		/// </summary>
		/// <param name="serial">The serial.</param>
		/// <returns><c>true</c> when it is.</returns>
		public static bool IsOldLocalOfflineFreeSerial(string serial)
		{
			var license = LoadFromSerial(serial);
			return license != null && (license.flags & FlagLocalOfflineFree) != 0;
		}

		/// <summary>
		/// Tells whether the serial is a trial serial for a product.
		/// </summary>
		/// <param name="productName">The product name.</param>
		/// <param name="productCode">The product code.</param>
		/// <returns><c>true</c> when it is.</returns>
		public bool IsTrial(string productName, string productCode)
		{
			return (this.flags & FlagTrial) != 0 && this.IsValidFor(productName, productCode);
		}

		/// <summary>
		/// Tells whether the serial registers a product.
		/// </summary>
		/// <param name="productName">The product name.</param>
		/// <param name="productCode">The product code.</param>
		/// <returns><c>true</c> when it does.</returns>
		public bool IsValidFor(string productName, string productCode)
		{
			if (!string.IsNullOrEmpty(this.productCode) && !string.IsNullOrEmpty(productCode))
			{
				return string.Equals(this.productCode, productCode, StringComparison.OrdinalIgnoreCase);
			}

			return !string.IsNullOrEmpty(this.productName) && string.Equals(this.productName, productName, StringComparison.OrdinalIgnoreCase);
		}
	}
}
