namespace App
{
	/// <summary>
	/// Shared definitions of the program's core.
	/// </summary>
	public static class Core
	{
		/// <summary>Version of the Remote Desktop client.</summary>
		public enum ClientSpec
		{
			v6,
			v7,
			v8
		}

		/// <summary>Graphics definitions.</summary>
		public static class Graphics
		{
			/// <summary>Image formats.</summary>
			public static class ImageFormat
			{
				/// <summary>The PNG format.</summary>
				public static System.Drawing.Imaging.ImageFormat Png => System.Drawing.Imaging.ImageFormat.Png;
			}
		}
	}
}
