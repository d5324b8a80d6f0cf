namespace App
{
	/// <summary>
	/// Names of the main edition of the product, against which the serials of the other editions are also checked.
	/// </summary>
	public class EditionNames
	{
		/// <summary>
		/// The product name written in the serials of the main edition.
		/// </summary>
		public string ProductName
		{
			get { return "Remote Desktop Manager"; }
		}

		/// <summary>
		/// The product code written in the serials of the main edition.
		/// </summary>
		public string ProductCode
		{
			get { return "RDM"; }
		}
	}
}
