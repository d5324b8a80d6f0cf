namespace App
{
	/// <summary>
	/// The default security provider: entries are stored by the data source without extra encryption.
	/// </summary>
	public sealed class LocalSecurityProvider : SecurityProviderBase
	{
		/// <summary>
		/// Gets the name of the provider (its key in the data source settings).
		/// </summary>
		public static string ProviderName
		{
			get
			{
				return "Local";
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
