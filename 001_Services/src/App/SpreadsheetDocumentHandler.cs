using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The Spreadsheet document type (*.xls, *.xlsx, *.ods).
	/// </summary>
	public sealed class SpreadsheetDocumentHandler : DocumentConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public SpreadsheetDocumentHandler()
			: base(DocumentConnectionType.Excel, string.Empty, "Spreadsheet", "*.xls", "*.xlsx", "*.ods")
		{
		}
	}
}
