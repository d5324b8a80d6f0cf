using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The Word Document document type (*.doc, *.docx, *.odt, *.rtf).
	/// </summary>
	public sealed class EmbeddedDocumentHandler : DocumentConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public EmbeddedDocumentHandler()
			: base(DocumentConnectionType.Word, string.Empty, "Word Document", "*.doc", "*.docx", "*.odt", "*.rtf")
		{
		}
	}
}
