namespace App
{
	/// <summary>
	/// The entries of a data source (known by its connection string) protected by a shared passphrase.
	/// </summary>
	public class SecurityProviderRecord
	{
		/// <summary>Gets or sets the connection string of the data source.</summary>
		public string ConnectionString { get; set; }

		/// <summary>Gets or sets the identifiers of the protected entries.</summary>
		public string[] IDs { get; set; } = new string[0];
	}
}
