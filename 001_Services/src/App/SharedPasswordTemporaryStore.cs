namespace App
{
	using System;
	using System.Collections.Generic;
	using System.IO;

	/// <summary>
	/// The records of the entries protected by a shared passphrase, kept for the session in a file of the temporary folder.
	/// </summary>
	public class SharedPasswordTemporaryStore
	{
		private List<SecurityProviderRecord> records;

		private static string FilePath
		{
			get { return Path.Combine(Path.GetTempPath(), "Daldevel.SharedPasswordStore." + Environment.UserName + ".xml"); }
		}

		private List<SecurityProviderRecord> Records
		{
			get
			{
				if (this.records == null)
				{
					SecurityProviderRecord[] stored = File.Exists(FilePath) ? ObjectSerializer.Deserialize<SecurityProviderRecord[]>(File.ReadAllText(FilePath), false) : null;
					this.records = new List<SecurityProviderRecord>(stored ?? new SecurityProviderRecord[0]);
				}

				return this.records;
			}
		}

		/// <summary>Gets the records.</summary>
		public SecurityProviderRecord[] ProtectedConnections
		{
			get { return this.Records.ToArray(); }
		}

		/// <summary>Forgets the record of a data source.</summary>
		public void ClearCache(string connectionString)
		{
			this.Records.RemoveAll(record => string.Equals(record.ConnectionString, connectionString, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>Starts the record of a data source anew with one protected entry.</summary>
		public void ClearCache(string connectionString, string identifier)
		{
			this.ClearCache(connectionString);
			this.Records.Add(new SecurityProviderRecord { ConnectionString = connectionString, IDs = new[] { identifier } });
		}

		/// <summary>Writes the records to the file.</summary>
		public void Save()
		{
			File.WriteAllText(FilePath, ObjectSerializer.Serialize(this.Records.ToArray()));
		}
	}
}
