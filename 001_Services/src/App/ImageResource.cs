namespace App
{
	/// <summary>
	/// An image the program hands around (icons of entries, data sources, add-ons).
	/// </summary>
	public interface ImageResource
	{
		/// <summary>
		/// A free value attached to the image (image lists use it as the image key).
		/// </summary>
		object Tag { get; set; }

		/// <summary>
		/// Returns a copy of the image.
		/// </summary>
		ImageResource Clone();
	}
}
