using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The Text Document document type (*.txt, *.log, *.md, *.csv, *.xml, *.json).
	/// </summary>
	public sealed class TextDocumentHandler : EmbeddedViewerDocumentDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public TextDocumentHandler()
			: base(DocumentConnectionType.Text, string.Empty, "Text Document", "*.txt", "*.log", "*.md", "*.csv", "*.xml", "*.json")
		{
		}
	}
}
