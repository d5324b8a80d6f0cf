namespace App
{
	/// <summary>
	/// A GoTo company of the signed-in account.
	/// </summary>
	public sealed class Company
	{
		/// <summary>Gets or sets the company id.</summary>
		public string CompanyId { get; set; }

		/// <summary>Gets or sets the company name.</summary>
		public string CompanyName { get; set; }
	}
}
