namespace App
{
	/// <summary>
	/// An image the program hands around (icons of entries, data sources, add-ons). The images named by the
	/// program are blank placeholders: only their names and sizes are kept.
	/// </summary>
	public class TaggedImage : ImageResource
	{
		/// <summary>
		/// A free value attached to the image (image lists use it as the image key).
		/// </summary>
		public object Tag { get; set; }

		/// <summary>
		/// Returns a copy of the image.
		/// </summary>
		public ImageResource Clone()
		{
			return (ImageResource)this.MemberwiseClone();
		}
	}
}
