namespace App
{
	using System;
	using System.Linq;
	using System.Security.Cryptography;
	using Daldevel.RemoteDesktopManager;
	using Daldevel.RemoteDesktopManager.Business;

	/// <summary>
	/// The providers of second factors. Time-based codes (authenticator applications) are checked here; the
	/// other kinds are checked by the server of the data source.
	/// </summary>
	public static class TwoFactorProviders
	{
		/// <summary>
		/// Length of a time step of the time-based codes, in seconds.
		/// </summary>
		private const int TimeStep = 30;

		/// <summary>
		/// The providers.
		/// </summary>
		private static readonly TwoFactorOption[] AllProviders =
		{
			new TwoFactorOption(TwoFactorAuthenticationType.Google, "Authenticator", true),
			new TwoFactorOption(TwoFactorAuthenticationType.YubiKey, "YubiKey", false),
			new TwoFactorOption(TwoFactorAuthenticationType.Email, "Email", false),
			new TwoFactorOption(TwoFactorAuthenticationType.Twilio, "SMS", false),
			new TwoFactorOption(TwoFactorAuthenticationType.Duo, "Duo", false),
			new TwoFactorOption(TwoFactorAuthenticationType.AuthAnvil, "AuthAnvil", false),
			new TwoFactorOption(TwoFactorAuthenticationType.SafeNet, "SafeNet", false),
			new TwoFactorOption(TwoFactorAuthenticationType.Radius, "RADIUS", false),
			new TwoFactorOption(TwoFactorAuthenticationType.AzureMfa, "Azure MFA", false),
			new TwoFactorOption(TwoFactorAuthenticationType.Ars, "ARS", false)
		};

		/// <summary>
		/// Gets the providers.
		/// </summary>
		public static TwoFactorOption[] Providers
		{
			get
			{
				return (TwoFactorOption[])AllProviders.Clone();
			}
		}

		/// <summary>
		/// Gets the provider of a kind of second factor.
		/// </summary>
		/// <param name="type">The kind.</param>
		/// <returns>The provider, or null.</returns>
		public static TwoFactorOption FindProvider(TwoFactorAuthenticationType type)
		{
			return AllProviders.FirstOrDefault(p => p.Type == type);
		}

		/// <summary>
		/// Gets a provider by name (or by the name of its kind).
		/// </summary>
		/// <param name="name">The name.</param>
		/// <returns>The provider, or null.</returns>
		public static TwoFactorOption FindProviderByName(string name)
		{
			return AllProviders.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase) || string.Equals(p.Type.ToString(), name, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// Tells whether a second factor is configured.
		/// </summary>
		/// <param name="info">The two-factor settings.</param>
		/// <returns><c>true</c> when it is.</returns>
		public static bool IsTwoFactorConfigured(TwoFactorInfo info)
		{
			return info != null && info.AuthenticationType != TwoFactorAuthenticationType.None && (info.IsConfigured || info.IsPreConfigured);
		}

		/// <summary>
		/// Checks the code entered for a second factor. Time-based codes are computed from the shared key
		/// (RFC 6238, one step of tolerance); the other kinds are checked by the server, not here.
		/// </summary>
		/// <param name="info">The settings, with the code entered.</param>
		/// <param name="dataSource">The data source logged on.</param>
		/// <returns><c>true</c> when the code is right.</returns>
		public static bool Validate(TwoFactorInfo info, DataSource2 dataSource)
		{
			if (info == null || string.IsNullOrEmpty(info.ValidationCode) || string.IsNullOrEmpty(info.Key))
			{
				return false;
			}

			var provider = FindProvider(info.AuthenticationType);
			if (provider == null || !provider.IsValidatedLocally)
			{
				return false;
			}

			byte[] key = Daldevel.Utils.PasswordGenerator.DecodeBase32(info.Key);
			if (key == null || key.Length == 0)
			{
				return false;
			}

			string code = info.ValidationCode.Replace(" ", string.Empty);
			long step = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds / TimeStep;
			for (long offset = -1; offset <= 1; offset++)
			{
				if (string.Equals(ComputeCode(key, step + offset, code.Length == 8 ? 8 : 6), code, StringComparison.Ordinal))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Computes the code of a time step (HOTP, RFC 4226, HMAC-SHA1).
		/// </summary>
		private static string ComputeCode(byte[] key, long counter, int digits)
		{
			byte[] message = BitConverter.GetBytes(counter);
			if (BitConverter.IsLittleEndian)
			{
				Array.Reverse(message);
			}

			using (var hmac = new HMACSHA1(key))
			{
				byte[] hash = hmac.ComputeHash(message);
				int offset = hash[hash.Length - 1] & 0x0F;
				int binary = ((hash[offset] & 0x7F) << 24) | (hash[offset + 1] << 16) | (hash[offset + 2] << 8) | hash[offset + 3];
				int modulo = digits == 8 ? 100000000 : 1000000;
				return (binary % modulo).ToString(new string('0', digits), System.Globalization.CultureInfo.InvariantCulture);
			}
		}
	}
}
