using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The Archive document type (*.zip, *.tar, *.gz, *.7z, *.rar).
	/// </summary>
	public sealed class ArchiveDocumentHandler : DocumentConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public ArchiveDocumentHandler()
			: base(DocumentConnectionType.Reference, "Archive", "Archive", "*.zip", "*.tar", "*.gz", "*.7z", "*.rar")
		{
		}
	}
}
