namespace App
{
	/// <summary>
	/// A country: its ISO 3166 code and its name.
	/// </summary>
	public class CountryEntry
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CountryEntry"/> class.
		/// </summary>
		/// <param name="countryCode">The ISO 3166 code (empty for the "select a country" row).</param>
		/// <param name="countryName">The name.</param>
		public CountryEntry(string countryCode, string countryName)
		{
			this.CountryCode = countryCode;
			this.CountryName = countryName;
		}

		/// <summary>Gets the ISO 3166 code.</summary>
		public string CountryCode { get; private set; }

		/// <summary>Gets the name.</summary>
		public string CountryName { get; private set; }

		/// <summary>Returns the name.</summary>
		/// <returns>The name.</returns>
		public override string ToString()
		{
			return this.CountryName;
		}
	}
}
