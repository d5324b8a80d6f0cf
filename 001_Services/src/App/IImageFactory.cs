using System.IO;

namespace App
{
	/// <summary>
	/// Decodes and resizes images.
	/// </summary>
	public interface IImageFactory
	{
		/// <summary>
		/// Decodes the image held by <paramref name="stream"/>.
		/// </summary>
		IImageSource Create(Stream stream);

		/// <summary>
		/// Returns <paramref name="image"/> resized to <paramref name="width"/> x <paramref name="height"/> pixels.
		/// </summary>
		IImageSource Create(IImageSource image, int width, int height);
	}
}
