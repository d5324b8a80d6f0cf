using System;
using System.Collections.Generic;
using System.IO;
using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Settings that an administrator imposes on the program.
	/// </summary>
	public static class AppConfiguration
	{
		/// <summary>
		/// The administrator's policy, read once from <c>Policy.cfg</c> in the program's data folder (or the
		/// file named by the environment variable <c>RDM_POLICY_FILE</c>): one <c>Name=Value</c> a line.
		/// Without a file nothing is imposed.
		/// </summary>
		public static class Policy
		{
			private static Dictionary<string, string> values;

			private static string Read(string name)
			{
				if (values == null)
				{
					Dictionary<string, string> read = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					string path = Environment.GetEnvironmentVariable("RDM_POLICY_FILE");
					if (string.IsNullOrEmpty(path))
						path = Path.Combine(AppDirectories.DataDirectory, "Policy.cfg");
					if (File.Exists(path))
					{
						foreach (string line in File.ReadAllLines(path))
						{
							int equal = line.IndexOf('=');
							if (equal > 0 && !line.TrimStart().StartsWith("#", StringComparison.Ordinal))
								read[line.Substring(0, equal).Trim()] = line.Substring(equal + 1).Trim();
						}
					}
					values = read;
				}
				string value;
				return values.TryGetValue(name, out value) ? value : null;
			}

			private static bool ReadBool(string name)
			{
				bool value;
				return bool.TryParse(Read(name), out value) && value;
			}

			/// <summary>Whether credential entries are loaded with the sessions.</summary>
			public static bool EnableMergeCredentialListWithSessions => ReadBool(nameof(EnableMergeCredentialListWithSessions));

			/// <summary>Whether session tools are loaded with the sessions.</summary>
			public static bool EnableMergeSessionToolListWithSessions => ReadBool(nameof(EnableMergeSessionToolListWithSessions));

			/// <summary>Whether the default configuration is always loaded.</summary>
			public static bool ForceDefaultConfigurationLoading => ReadBool(nameof(ForceDefaultConfigurationLoading));

			/// <summary>The offline mode allowed; <see cref="OfflineMode.None"/> when not imposed.</summary>
			public static OfflineMode OfflineMode
			{
				get
				{
					OfflineMode mode;
					return Enum.TryParse(Read(nameof(OfflineMode)), true, out mode) ? mode : OfflineMode.None;
				}
			}

			/// <summary>Whether sub-connections are refused when the data source leaves them to the default.</summary>
			public static bool RestrictSubConnections => ReadBool(nameof(RestrictSubConnections));

			/// <summary>Whether the program runs as a kiosk.</summary>
			internal static bool Kiosk => ReadBool(nameof(Kiosk));
		}
	}
}
