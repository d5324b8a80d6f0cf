namespace App
{
	/// <summary>
	/// SQL of the SQLite data source: version, identifier conversion, preference and maintenance queries.
	/// </summary>
	public static class CommonResources
	{
		/// <summary>
		/// ID
		/// </summary>
		public static string Identity => "ID";

		/// <summary>
		/// SELECT Version FROM DatabaseInfo WHERE ID = 1
		/// </summary>
		public static string QueryDatabaseVersion => "SELECT Version FROM DatabaseInfo WHERE ID = 1";

		/// <summary>
		/// Connection
		/// </summary>
		public static string QueryDBScriptTestConnectionIdentity => "Connection";

		/// <summary>
		/// Credentials
		/// </summary>
		public static string QueryDBScriptTestCredentialIdentity => "Credentials";

		/// <summary>
		/// DELETE FROM {0} WHERE {1} = @Old_Identity
		/// </summary>
		public static string QueryDBScriptTestDelete => "DELETE FROM {0} WHERE {1} = @Old_Identity";

		/// <summary>
		/// -- Convert the identifiers stored as text to GUID values
		/// </summary>
		public static string QueryDBScriptTestPreferenceCount => "-- Convert the identifiers stored as text to GUID values";

		/// <summary>
		/// SELECT {1} FROM {0} WHERE typeof({1}) = 'text'
		/// </summary>
		public static string QueryDBScriptTestSelect => "SELECT {1} FROM {0} WHERE typeof({1}) = 'text'";

		/// <summary>
		/// UPDATE {0} SET {1} = @New_Identity WHERE {1} = @Old_Identity
		/// </summary>
		public static string QueryDBScriptTestUpdate => "UPDATE {0} SET {1} = @New_Identity WHERE {1} = @Old_Identity";

		/// <summary>
		/// CREATE TABLE IF NOT EXISTS DatabaseInfo (ID INTEGER PRIMARY KEY, Version INT NOT NULL DEFAULT 0, Creati...
		/// </summary>
		public static string QueryDefaultDataSourceUnsecureSQLite =>
			"CREATE TABLE IF NOT EXISTS DatabaseInfo (ID INTEGER PRIMARY KEY, Version INT NOT NULL DEFAULT 0, CreationDate DATETIME, UpgradeDate DATETIME);\r\n" +
			"INSERT INTO DatabaseInfo (ID, Version, CreationDate) SELECT 1, 0, CURRENT_TIMESTAMP WHERE NOT EXISTS (SELECT 1 FROM DatabaseInfo);\r\n";

		/// <summary>
		/// SELECT lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-4' || substr(hex(randomblob(2)), 2) || '-...
		/// </summary>
		public static string QueryGenerateGuid =>
			"SELECT lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-4' || substr(hex(randomblob(2)), 2) || '-' || substr('89ab', 1 + (abs(random()) % 4), 1) || substr(hex(randomblob(2)), 2) || '-' || hex(randomblob(6)))";

		/// <summary>
		/// SELECT ID AS ConnectionID, Data AS Value, SecurityGroup FROM Connection ORDER BY ModificationDate DESC LIMI...
		/// </summary>
		public static string QueryLastModifiedConnections =>
			"SELECT ID AS ConnectionID, Data AS Value, SecurityGroup FROM Connection ORDER BY ModificationDate DESC LIMIT 100";

		/// <summary>
		/// SELECT COUNT(*) FROM sqlite_master
		/// </summary>
		public static string QueryMasterKeyTest => "SELECT COUNT(*) FROM sqlite_master";

		/// <summary>
		/// SELECT COUNT(*) AS PreferenceCount FROM UserSettings
		/// </summary>
		public static string QueryPreferenceCount => "SELECT COUNT(*) AS PreferenceCount FROM UserSettings";

		/// <summary>
		/// SELECT COUNT(*) AS PreferenceCount FROM UserSettings --
		/// </summary>
		public static string QueryPreferenceCountQuery => "SELECT COUNT(*) AS PreferenceCount FROM UserSettings -- ";

		/// <summary>
		/// UPDATE Connection SET ModificationDate = CURRENT_TIMESTAMP WHERE ModificationDate IS NULL
		/// </summary>
		public static string QueryResetConnectionTimestamp => "UPDATE Connection SET ModificationDate = CURRENT_TIMESTAMP WHERE ModificationDate IS NULL";
	}
}
