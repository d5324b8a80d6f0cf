namespace App
{
	/// <summary>
	/// Security provider that leaves the protection of the entries to the database: no extra encryption.
	/// </summary>
	public sealed class DatabaseSecurityProvider : SecurityProviderBase
	{
		/// <summary>
		/// Key stored in the data source settings when no security provider is used.
		/// </summary>
		public const string NONE_PROVIDER_KEY = "None";

		/// <summary>
		/// Key stored in the data source settings for the Windows (domain) security provider.
		/// </summary>
		public const string Windows = "Windows";

		/// <summary>
		/// Gets the name of the provider (its key in the data source settings).
		/// </summary>
		public static string ProviderName
		{
			get
			{
				return NONE_PROVIDER_KEY;
			}
		}

		/// <summary>
		/// Gets the name of the provider.
		/// </summary>
		public override string Name
		{
			get
			{
				return ProviderName;
			}
		}
	}
}
