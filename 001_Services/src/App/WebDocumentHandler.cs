using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The Web Page document type (*.html, *.htm).
	/// </summary>
	public sealed class WebDocumentHandler : EmbeddedViewerDocumentDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public WebDocumentHandler()
			: base(DocumentConnectionType.Html, string.Empty, "Web Page", "*.html", "*.htm")
		{
		}
	}
}
