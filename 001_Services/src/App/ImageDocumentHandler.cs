using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The Image document type (*.png, *.jpg, *.jpeg, *.gif, *.bmp, *.tif, *.tiff).
	/// </summary>
	public sealed class ImageDocumentHandler : DocumentConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public ImageDocumentHandler()
			: base(DocumentConnectionType.Image, string.Empty, "Image", "*.png", "*.jpg", "*.jpeg", "*.gif", "*.bmp", "*.tif", "*.tiff")
		{
		}

		/// <summary>Gets whether the document shows in a tab.</summary>
		public override bool SupportEmbedded
		{
			get { return true; }
		}
	}
}
