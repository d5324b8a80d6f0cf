using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The Presentation document type (*.ppt, *.pptx, *.odp).
	/// </summary>
	public sealed class PresentationDocumentHandler : DocumentConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public PresentationDocumentHandler()
			: base(DocumentConnectionType.Powerpoint, string.Empty, "Presentation", "*.ppt", "*.pptx", "*.odp")
		{
		}
	}
}
