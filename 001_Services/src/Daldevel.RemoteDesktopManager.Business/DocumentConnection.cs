using System;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// Document settings of an entry.
	/// </summary>
	[Serializable]
	public class DocumentConnection
	{
		/// <summary>
		/// Kind of document.
		/// </summary>
		public DocumentConnectionType DocumentType { get; set; }

		/// <summary>
		/// Add-on id of the document kind.
		/// </summary>
		public string ConnectionSubType { get; set; }

		/// <summary>
		/// Content of the document when stored in the entry.
		/// </summary>
		public byte[] Data { get; set; }

		/// <summary>
		/// Where the content is stored.
		/// </summary>
		public DocumentDataMode DocumentDataMode { get; set; }

		/// <summary>
		/// File (or url) of the document.
		/// </summary>
		public string Filename { get; set; }

		/// <summary>
		/// True when a download uses the default credentials.
		/// </summary>
		public bool UseWebDefaultCredentials { get; set; }

		/// <summary>
		/// Copy of the settings without the content kept in the entry.
		/// </summary>
		public DocumentConnection GetPublicDocument()
		{
			DocumentConnection copy = (DocumentConnection)this.MemberwiseClone();
			if (copy.DocumentDataMode == DocumentDataMode.Binary)
			{
				copy.Data = null;
			}
			return copy;
		}
	}
}
