namespace App
{
	/// <summary>
	/// A product a licence is for.
	/// </summary>
	public class Product
	{
		/// <summary>The products of the maker.</summary>
		public enum ProductNames
		{
			ProductVault
		}

		/// <summary>Name of the product.</summary>
		public string Name { get; set; }
	}
}
