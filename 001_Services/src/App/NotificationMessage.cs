namespace App
{
	/// <summary>
	/// A notification shown to the user: a title, a message and an image.
	/// </summary>
	public class NotificationMessage : NotificationEventArgs
	{
		/// <summary>Gets or sets the title.</summary>
		public string Title { get; set; }

		/// <summary>Gets or sets the message.</summary>
		public string Message { get; set; }

		/// <summary>Gets or sets the image.</summary>
		public ImageResource Image { get; set; }
	}
}
