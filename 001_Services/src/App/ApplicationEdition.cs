namespace App
{
	/// <summary>
	/// Edition of the product.
	/// </summary>
	public enum ApplicationEdition
	{
		Free,
		Enterprise
	}
}
