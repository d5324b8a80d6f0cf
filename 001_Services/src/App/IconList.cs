using System;
using System.Collections.Generic;

namespace App
{
	/// <summary>
	/// An image list of a tree or a list view: the images, in order, each with an optional key.
	/// </summary>
	public class IconList
	{
		/// <summary>
		/// Creates an empty list.
		/// </summary>
		public IconList()
		{
			this.Images = new ImageCollection();
		}

		/// <summary>
		/// The images.
		/// </summary>
		public ImageCollection Images { get; private set; }

		/// <summary>
		/// The images of an <see cref="IconList"/>. An image's key is its <see cref="ImageResource.Tag"/> as a string.
		/// </summary>
		public sealed class ImageCollection
		{
			private readonly List<ImageResource> items = new List<ImageResource>();
			private readonly object sync = new object();

			/// <summary>
			/// The number of images.
			/// </summary>
			public int Count
			{
				get { lock (this.sync) return this.items.Count; }
			}

			/// <summary>
			/// Adds an image, drawn through <paramref name="render"/> when one is given (for instance grayed out).
			/// </summary>
			public void Add(ImageResource image, Func<ImageResource, ImageResource> render)
			{
				var shown = render != null && image != null ? render(image) : image;
				lock (this.sync)
				{
					this.items.Add(shown);
				}
			}

			/// <summary>
			/// Adds images; the image at a position is drawn through the function at the same position, if any.
			/// </summary>
			public void AddObjects(ImageResource[] images, Func<ImageResource, ImageResource>[] renders)
			{
				if (images == null)
				{
					return;
				}

				for (var i = 0; i < images.Length; i++)
				{
					this.Add(images[i], renders != null && i < renders.Length ? renders[i] : null);
				}
			}

			/// <summary>
			/// Removes every image.
			/// </summary>
			public void RemoveAllObjects()
			{
				lock (this.sync)
				{
					this.items.Clear();
				}
			}

			/// <summary>
			/// Tells whether an image has the key <paramref name="key"/>.
			/// </summary>
			public bool ContainsKey(string key)
			{
				return this.IndexOfKey(key) >= 0;
			}

			/// <summary>
			/// Returns the position of the first image with the key <paramref name="key"/>, or -1.
			/// </summary>
			public int IndexOfKey(string key)
			{
				lock (this.sync)
				{
					for (var i = 0; i < this.items.Count; i++)
					{
						if (this.items[i] != null && string.Equals(this.items[i].Tag as string, key, StringComparison.Ordinal))
						{
							return i;
						}
					}
				}

				return -1;
			}
		}
	}
}
