namespace Daldevel.RemoteDesktopManager
{
	using System;
	using System.Collections.Generic;
	using System.Security.Cryptography;
	using System.Text;
	using App;

	/// <summary>
	/// A licence key: a serial carrying the product, edition, dates and options of a licence, signed by the maker.
	/// A serial whose signature does not verify with the maker's public key is not a licence key.
	/// </summary>
	public sealed class LicenseKey
	{
		#region Constants

		/// <summary>
		/// Format byte of licence keys.
		/// </summary>
		internal const byte KeyFormat = 2;

		/// <summary>
		/// Format byte of legacy serials.
		/// </summary>
		internal const byte LegacyFormat = 1;

		/// <summary>
		/// Length of the signature at the end of a serial.
		/// </summary>
		private const int SignatureLength = 128;

		/// <summary>
		/// Letters of the serials (no I, O, 0 or 1).
		/// </summary>
		private const string Alphabet = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";

		/// <summary>
		/// Modulus of the maker's public key that signs the serials.
		/// </summary>
		private const string PublicModulus = "Y+b2MFfFULMp5a2cGTHhPyMVdgp/1Mn/A0mTU8wu3POIGxUcOMdgp3o+H750l63BP10i5lQ4ZWXJWSdS67Dh+a5CHJ06XvPLLTAUZJWccjOHzJ04iXogEt0w47FS6Bli2cPuRC3Z21om46+TffMiMG47xylW5ZMnjuM+P6/W5MU=";

		/// <summary>
		/// First day of the dates written in serials.
		/// </summary>
		internal static readonly DateTime Epoch = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>Flag: trial licence.</summary>
		private const byte FlagTrial = 1;

		/// <summary>Flag: subscription.</summary>
		private const byte FlagSubscription = 2;

		/// <summary>Flag: also valid for the free edition.</summary>
		private const byte FlagAllowWhenFree = 4;

		/// <summary>Flag: unlocks the enterprise features.</summary>
		private const byte FlagEnterprise = 8;

		#endregion

		#region Fields

		/// <summary>The flags of the licence.</summary>
		private byte flags;

		/// <summary>The product name written in the serial.</summary>
		private string productName;

		/// <summary>The expiration date, if any.</summary>
		private DateTime? expiration;

		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="LicenseKey"/> class.
		/// </summary>
		private LicenseKey()
		{
		}

		#region Properties

		/// <summary>Gets the edition the licence is for.</summary>
		public ApplicationEdition ProductType { get; private set; }

		/// <summary>Gets a value indicating whether the licence is a trial.</summary>
		public bool IsTrial
		{
			get
			{
				return (this.flags & FlagTrial) != 0;
			}
		}

		/// <summary>Gets a value indicating whether the licence is a subscription.</summary>
		public bool IsSubscription
		{
			get
			{
				return (this.flags & FlagSubscription) != 0;
			}
		}

		/// <summary>Gets a value indicating whether the licence also registers the free edition.</summary>
		public bool AllowWhenFree
		{
			get
			{
				return (this.flags & FlagAllowWhenFree) != 0;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the licence is in force: trials and subscriptions until their expiration,
		/// other licences always (their expiration only ends the free upgrades).
		/// </summary>
		public bool IsValid
		{
			get
			{
				if (!this.IsTrial && !this.IsSubscription)
				{
					return true;
				}

				return !this.expiration.HasValue || this.expiration.Value >= DateTime.Today;
			}
		}

		/// <summary>Gets the creation date of the licence.</summary>
		internal DateTime CreationDate { get; private set; }

		#endregion

		#region Methods

		/// <summary>
		/// Reads a licence key from a serial.
		/// </summary>
		/// <param name="serial">The serial.</param>
		/// <returns>The licence, or null when the serial is not a licence key signed by the maker.</returns>
		public static LicenseKey LoadFromSerial(string serial)
		{
			byte[] payload = ReadSignedPayload(serial, KeyFormat);
			if (payload == null || payload.Length < 8)
			{
				return null;
			}

			try
			{
				var key = new LicenseKey();
				key.ProductType = (ApplicationEdition)payload[1];
				key.flags = payload[2];
				key.CreationDate = ReadDate(payload, 3) ?? Epoch;
				key.expiration = ReadDate(payload, 5);
				int index = 7;
				key.productName = ReadText(payload, ref index);
				return key;
			}
			catch (ArgumentException)
			{
				return null;
			}
		}

		/// <summary>
		/// Gets the date the licence expires (trials and subscriptions) or the free upgrades end.
		/// </summary>
		/// <returns>The date; <see cref="DateTime.MaxValue"/> when the licence never expires.</returns>
		public DateTime GetExpirationDate()
		{
			return this.expiration ?? DateTime.MaxValue;
		}

		/// <summary>
		/// Gets the product the licence is for.
		/// </summary>
		/// <returns>The product, or null when the serial names none.</returns>
		public Product GetProduct()
		{
			return string.IsNullOrEmpty(this.productName) ? null : new Product { Name = this.productName };
		}

		/// <summary>
		/// Tells whether the licence unlocks the enterprise features.
		/// </summary>
		/// <returns><c>true</c> when it does.</returns>
		public bool HasEnterpriseFeatures()
		{
			return (this.flags & FlagEnterprise) != 0 || this.ProductType == ApplicationEdition.Enterprise;
		}

		/// <summary>
		/// Decodes a serial and checks the maker's signature.
		/// </summary>
		/// <param name="serial">The serial.</param>
		/// <param name="format">The format expected.</param>
		/// <returns>The signed data (format byte first), or null.</returns>
		internal static byte[] ReadSignedPayload(string serial, byte format)
		{
			byte[] data = Decode(serial);
			if (data == null || data.Length <= SignatureLength + 1 || data[0] != format)
			{
				return null;
			}

			var payload = new byte[data.Length - SignatureLength];
			var signature = new byte[SignatureLength];
			Buffer.BlockCopy(data, 0, payload, 0, payload.Length);
			Buffer.BlockCopy(data, payload.Length, signature, 0, SignatureLength);

			try
			{
				using (var rsa = new RSACryptoServiceProvider())
				{
					rsa.ImportParameters(new RSAParameters { Modulus = Convert.FromBase64String(PublicModulus), Exponent = new byte[] { 1, 0, 1 } });
					using (var sha = SHA256.Create())
					{
						return rsa.VerifyHash(sha.ComputeHash(payload), CryptoConfig.MapNameToOID("SHA256"), signature) ? payload : null;
					}
				}
			}
			catch (CryptographicException)
			{
				return null;
			}
		}

		/// <summary>
		/// Normalizes a serial: letters and digits only, upper case.
		/// </summary>
		/// <param name="serial">The serial.</param>
		/// <returns>The normalized serial.</returns>
		internal static string Normalize(string serial)
		{
			if (string.IsNullOrEmpty(serial))
			{
				return string.Empty;
			}

			var builder = new StringBuilder(serial.Length);
			foreach (char c in serial)
			{
				if (char.IsLetterOrDigit(c))
				{
					builder.Append(char.ToUpperInvariant(c));
				}
			}

			return builder.ToString();
		}

		/// <summary>
		/// Reads a date written as a number of days since <see cref="Epoch"/> (two bytes, 0 meaning none).
		/// </summary>
		internal static DateTime? ReadDate(byte[] data, int index)
		{
			if (index + 1 >= data.Length)
			{
				throw new ArgumentException("The serial is too short.");
			}

			int days = (data[index] << 8) | data[index + 1];
			return days == 0 ? (DateTime?)null : Epoch.AddDays(days).ToLocalTime().Date;
		}

		/// <summary>
		/// Reads a text written as its length (one byte) then its UTF-8 bytes.
		/// </summary>
		internal static string ReadText(byte[] data, ref int index)
		{
			if (index >= data.Length)
			{
				throw new ArgumentException("The serial is too short.");
			}

			int length = data[index++];
			if (index + length > data.Length)
			{
				throw new ArgumentException("The serial is too short.");
			}

			string text = Encoding.UTF8.GetString(data, index, length);
			index += length;
			return text;
		}

		/// <summary>
		/// Decodes the letters of a serial into bytes.
		/// </summary>
		/// <param name="serial">The serial.</param>
		/// <returns>The bytes, or null when the serial holds other letters.</returns>
		private static byte[] Decode(string serial)
		{
			string text = Normalize(serial);
			if (text.Length == 0)
			{
				return null;
			}

			var bytes = new List<byte>(text.Length * 5 / 8);
			int buffer = 0;
			int bits = 0;
			foreach (char c in text)
			{
				int value = Alphabet.IndexOf(c);
				if (value < 0)
				{
					return null;
				}

				buffer = (buffer << 5) | value;
				bits += 5;
				if (bits >= 8)
				{
					bits -= 8;
					bytes.Add((byte)((buffer >> bits) & 0xFF));
				}
			}

			return bytes.ToArray();
		}

		#endregion
	}
}
