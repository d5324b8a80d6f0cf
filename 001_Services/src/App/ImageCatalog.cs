using System.Collections.Generic;

namespace App
{
	/// <summary>
	/// A list of images that an add-on supplies, looked up by name (an image's name is its <see cref="ImageResource.Tag"/>
	/// or, for a <see cref="NamedImage"/>, its <see cref="NamedImage.Name"/>).
	/// </summary>
	public class ImageCatalog
	{
		private readonly List<ImageResource> images;

		/// <summary>
		/// Creates a catalog of the given images.
		/// </summary>
		public ImageCatalog(IEnumerable<ImageResource> images)
		{
			this.images = new List<ImageResource>(images ?? new ImageResource[0]);
		}

		/// <summary>
		/// Returns the image named <paramref name="name"/>, or null.
		/// </summary>
		public ImageResource GetImage(string name)
		{
			foreach (var image in this.images)
			{
				var named = image as NamedImage;
				if ((named != null && named.Name == name) || (image != null && name.Equals(image.Tag as string)))
				{
					return image;
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the position of <paramref name="image"/> in the catalog, or -1.
		/// </summary>
		public int IndexOf(ImageResource image)
		{
			return this.images.IndexOf(image);
		}
	}
}
