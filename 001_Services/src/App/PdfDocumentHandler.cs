using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The PDF Document document type (*.pdf).
	/// </summary>
	public sealed class PdfDocumentHandler : EmbeddedViewerDocumentDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public PdfDocumentHandler()
			: base(DocumentConnectionType.PDF, string.Empty, "PDF Document", "*.pdf")
		{
		}
	}
}
