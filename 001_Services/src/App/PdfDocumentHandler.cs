using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The PDF Document document type (*.pdf).
	/// </summary>
	public sealed class PdfDocumentHandler : DocumentConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public PdfDocumentHandler()
			: base(DocumentConnectionType.PDF, string.Empty, "PDF Document", "*.pdf")
		{
		}

		/// <summary>Gets whether the document shows in a tab.</summary>
		public override bool SupportEmbedded
		{
			get { return true; }
		}
	}
}
