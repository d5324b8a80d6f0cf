using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The Web Page document type (*.html, *.htm).
	/// </summary>
	public sealed class WebDocumentHandler : DocumentConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public WebDocumentHandler()
			: base(DocumentConnectionType.Html, string.Empty, "Web Page", "*.html", "*.htm")
		{
		}

		/// <summary>Gets whether the document shows in a tab.</summary>
		public override bool SupportEmbedded
		{
			get { return true; }
		}
	}
}
