namespace App
{
	/// <summary>
	/// Security provider for data sources used with Windows accounts: the data source's own access control protects the entries.
	/// </summary>
	public sealed class DomainSecurityProvider : SecurityProviderBase
	{
		/// <summary>
		/// Gets the name of the provider (its key in the data source settings).
		/// </summary>
		public static string ProviderName
		{
			get
			{
				return DatabaseSecurityProvider.Windows;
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
