using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The Image document type (*.png, *.jpg, *.jpeg, *.gif, *.bmp, *.tif, *.tiff).
	/// </summary>
	public sealed class ImageDocumentHandler : EmbeddedViewerDocumentDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public ImageDocumentHandler()
			: base(DocumentConnectionType.Image, string.Empty, "Image", "*.png", "*.jpg", "*.jpeg", "*.gif", "*.bmp", "*.tif", "*.tiff")
		{
		}
	}
}
