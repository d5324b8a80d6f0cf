using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Base of the document types the program shows in a tab (images, PDF, text, web pages).
	/// </summary>
	public abstract class EmbeddedViewerDocumentDescriptor : DocumentConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes a document type.
		/// </summary>
		/// <param name="type">The document type.</param>
		/// <param name="subType">The sub type (empty for the plain type).</param>
		/// <param name="name">The display name.</param>
		/// <param name="filter">The file patterns of the type.</param>
		protected EmbeddedViewerDocumentDescriptor(DocumentConnectionType type, string subType, string name, params string[] filter)
			: base(type, subType, name, filter)
		{
		}

		/// <summary>Gets whether the document shows in a tab.</summary>
		public override bool SupportEmbedded
		{
			get { return true; }
		}
	}
}
