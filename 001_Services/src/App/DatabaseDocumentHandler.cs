using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The Database File document type (*.db, *.sqlite, *.mdb, *.accdb).
	/// </summary>
	public sealed class DatabaseDocumentHandler : DocumentConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public DatabaseDocumentHandler()
			: base(DocumentConnectionType.Reference, "Database", "Database File", "*.db", "*.sqlite", "*.mdb", "*.accdb")
		{
		}
	}
}
