// Stand-in for macOS Foundation: the document attributes used when an attributed string is exported.
namespace Foundation
{
	/// <summary>
	/// Options of a document export.
	/// </summary>
	public class NSAttributedStringDocumentAttributes
	{
		/// <summary>
		/// The encoding of the exported text.
		/// </summary>
		public NSStringEncoding? StringEncoding { get; set; }
	}
}
