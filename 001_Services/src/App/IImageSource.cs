namespace App
{
	/// <summary>
	/// An image with a size in pixels.
	/// </summary>
	public interface IImageSource : ImageResource
	{
		/// <summary>
		/// The width in pixels.
		/// </summary>
		int Width { get; }

		/// <summary>
		/// The height in pixels.
		/// </summary>
		int Height { get; }
	}
}
