namespace App
{
	/// <summary>
	/// The icons an entry can pick by name (its <c>ImageName</c>), in two sizes.
	/// </summary>
	public static class ConnectionTypeImages
	{
		/// <summary>
		/// Returns the large (32 x 32) icon named <paramref name="imageName"/>.
		/// </summary>
		public static ImageResource GetLargeImage(string imageName)
		{
			return string.IsNullOrEmpty(imageName) ? null : ImageLoader.LoadImage(imageName + "Large");
		}

		/// <summary>
		/// Returns the small (16 x 16) icon named <paramref name="imageName"/>.
		/// </summary>
		public static ImageResource GetSmallImage(string imageName)
		{
			return string.IsNullOrEmpty(imageName) ? null : ImageLoader.LoadImage(imageName + "Small");
		}
	}
}
