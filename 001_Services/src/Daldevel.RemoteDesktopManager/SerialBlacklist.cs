namespace Daldevel.RemoteDesktopManager
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Security.Cryptography;
	using System.Text;

	/// <summary>
	/// Serials withdrawn by the maker. The list is a file beside the program ("SerialBlacklist.txt") holding,
	/// one a line, the SHA-256 (hexadecimal) of each withdrawn serial, normalized.
	/// </summary>
	public static class SerialBlacklist
	{
		/// <summary>
		/// Name of the file of the list.
		/// </summary>
		private const string FileName = "SerialBlacklist.txt";

		/// <summary>
		/// The hashes of the withdrawn serials.
		/// </summary>
		private static readonly HashSet<string> Hashes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Whether the list was read.
		/// </summary>
		private static bool initialized;

		/// <summary>
		/// Reads the list.
		/// </summary>
		public static void Initialize()
		{
			lock (Hashes)
			{
				Hashes.Clear();
				string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FileName);
				if (File.Exists(path))
				{
					foreach (string line in File.ReadAllLines(path))
					{
						string hash = line.Trim();
						if (hash.Length > 0 && !hash.StartsWith("#", StringComparison.Ordinal))
						{
							Hashes.Add(hash);
						}
					}
				}

				initialized = true;
			}
		}

		/// <summary>
		/// Tells whether a serial was withdrawn.
		/// </summary>
		/// <param name="serial">The serial.</param>
		/// <returns><c>true</c> when it was.</returns>
		public static bool IsBlacklisted(string serial)
		{
			string normalized = LicenseKey.Normalize(serial);
			if (normalized.Length == 0)
			{
				return false;
			}

			if (!initialized)
			{
				Initialize();
			}

			lock (Hashes)
			{
				return Hashes.Contains(Hash(normalized));
			}
		}

		/// <summary>
		/// Computes the SHA-256 of a normalized serial.
		/// </summary>
		/// <param name="normalized">The serial.</param>
		/// <returns>The hash in hexadecimal.</returns>
		private static string Hash(string normalized)
		{
			using (var sha = SHA256.Create())
			{
				byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(normalized));
				var builder = new StringBuilder(hash.Length * 2);
				foreach (byte b in hash)
				{
					builder.Append(b.ToString("x2", System.Globalization.CultureInfo.InvariantCulture));
				}

				return builder.ToString();
			}
		}
	}
}
