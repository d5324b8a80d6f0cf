using System;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// A file attached to an entry (or a private attachment of the user).
	/// </summary>
	[Serializable]
	public class AttachmentItem
	{
		/// <summary>
		/// Id of the attachment.
		/// </summary>
		public Guid ID { get; set; } = Guid.NewGuid();

		/// <summary>
		/// Id of the entry the file is attached to.
		/// </summary>
		public Guid ConnectionID { get; set; }

		/// <summary>
		/// Name of the file.
		/// </summary>
		public string Filename { get; set; }

		/// <summary>
		/// Title shown for the attachment.
		/// </summary>
		public string Title { get; set; }

		/// <summary>
		/// User who attached the file.
		/// </summary>
		public string CreatedBy { get; set; }

		/// <summary>
		/// When the file was attached (UTC).
		/// </summary>
		public DateTime CreationDateTime { get; set; }

		/// <summary>
		/// Size of the file in bytes.
		/// </summary>
		public long Size { get; set; }

		/// <summary>
		/// Group the attachment is shown in.
		/// </summary>
		public string GroupName { get; set; }

		/// <summary>
		/// Security group whose members may see the attachment.
		/// </summary>
		public Guid SecurityGroup { get; set; }

		/// <summary>
		/// The attachment belongs to the user only.
		/// </summary>
		public bool IsPrivate { get; set; }

		/// <summary>
		/// Kind of private attachment.
		/// </summary>
		public string PrivateSubType { get; set; }

		/// <summary>
		/// Id of the entry history record the attachment belongs to.
		/// </summary>
		public Guid? HistoryID { get; set; }

		/// <summary>
		/// How the attached document is opened.
		/// </summary>
		public ConnectionDisplayMode DisplayMode { get; set; }

		/// <summary>
		/// Document settings of the attachment.
		/// </summary>
		public DocumentConnection Document { get; set; }
	}
}
