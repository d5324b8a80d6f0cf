namespace App
{
	/// <summary>
	/// Settings of the security provider of a data source.
	/// </summary>
	public class ProviderSettings
	{
		/// <summary>
		/// Configuration of the security provider, as stored in the data source settings.
		/// </summary>
		public string Configuration { get; set; }
	}
}
