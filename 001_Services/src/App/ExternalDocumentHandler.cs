using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The File Reference document type (*.*).
	/// </summary>
	public sealed class ExternalDocumentHandler : DocumentConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public ExternalDocumentHandler()
			: base(DocumentConnectionType.Reference, string.Empty, "File Reference", "*.*")
		{
		}
	}
}
