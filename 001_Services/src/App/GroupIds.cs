namespace App
{
	using System;
	using System.IO;
	using System.Security;
	using Daldevel.RemoteDesktopManager;
	using Daldevel.Utils;

	/// <summary>
	/// Well-known groups of the application: the logger of the crypto helpers, the default repository and the
	/// store of the protected master key.
	/// </summary>
	public static class GroupIds
	{
		/// <summary>
		/// Log of the crypto helpers.
		/// </summary>
		public static class Logger
		{
			/// <summary>
			/// Logs an error.
			/// </summary>
			/// <param name="message">The message.</param>
			/// <param name="level">The level of detail it belongs to.</param>
			public static void Error(string message, DebugLevel level)
			{
				global::App.Logger.HandleError(message, level, false);
			}
		}

		/// <summary>
		/// Well-known repositories.
		/// </summary>
		public static class Repositories
		{
			/// <summary>
			/// Identifier of the default repository.
			/// </summary>
			public static readonly Guid Default = AuditConstants.DefaultRepositoryId;
		}

		/// <summary>
		/// Store of the master key, protected by the user's password, kept in the user's application data.
		/// </summary>
		public static class SecretStore
		{
			/// <summary>
			/// Name of the file of the store.
			/// </summary>
			private const string FileName = "secretstore.dat";

			/// <summary>
			/// Gets or sets the password that protects the store in its former format.
			/// </summary>
			public static SecureString Password { get; set; }

			/// <summary>
			/// Gets or sets the protected master key (base 64); null when none is stored.
			/// </summary>
			public static string Data
			{
				get
				{
					string path = FilePath;
					return File.Exists(path) ? File.ReadAllText(path).Trim() : null;
				}

				set
				{
					string path = FilePath;
					if (string.IsNullOrEmpty(value))
					{
						if (File.Exists(path))
						{
							File.Delete(path);
						}

						return;
					}

					Directory.CreateDirectory(Path.GetDirectoryName(path));
					File.WriteAllText(path, value);
				}
			}

			/// <summary>
			/// Gets the path of the file of the store.
			/// </summary>
			private static string FilePath
			{
				get
				{
					string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
					return Path.Combine(Path.Combine(folder, "Daldevel"), FileName);
				}
			}
		}
	}
}
