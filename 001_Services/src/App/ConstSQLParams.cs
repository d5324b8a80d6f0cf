namespace App
{
	/// <summary>
	/// Names of the SQL parameters shared by the database data sources.
	/// </summary>
	public static class ConstSQLParams
	{
		/// <summary>Azure tenant of the users.</summary>
		public const string AzureTenantId = "@AzureTenantId";

		/// <summary>Kind of directory of the users.</summary>
		public const string IsAd = "@IsAd";

		/// <summary>Settings of the data source (xml).</summary>
		public const string SettingsData = "@SettingsData";

		/// <summary>Kind of history record.</summary>
		public const string Type = "@type";

		/// <summary>Id of the user.</summary>
		public const string UserInfoID = "@userInfoID";

		/// <summary>Id of the history record.</summary>
		public const string Uuid = "@uuid";
	}
}
