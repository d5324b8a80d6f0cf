namespace App
{
	/// <summary>
	/// Tokens of the database upgrade scripts.
	/// </summary>
	public static class ConnectionDatabaseUpgrader
	{
		/// <summary>
		/// Token replaced by the name of the database in the upgrade statements.
		/// </summary>
		public const string RDSDatabaseToken = "$(DatabaseName)";

		/// <summary>
		/// Prefix of the database names, left out when the name replaces <see cref="RDSDatabaseToken"/>.
		/// </summary>
		public const string DatabaseVersionPrefix = "RDM_";
	}
}
