using System;
using System.Linq;
using App;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// Store of the attachments of a data source. The defaults keep nothing: a data source without
	/// attachments uses them as they are, the stores of the other data sources override them.
	/// </summary>
	public abstract class AttachmentDataSourceBase
	{
		/// <summary>
		/// Data source the store belongs to.
		/// </summary>
		public DataSourceBase Parent { get; set; }

		#region Capabilities

		/// <summary>Whether the data source keeps attachments.</summary>
		public virtual bool SupportsAttachments => false;
		/// <summary>Whether attachments can be downloaded.</summary>
		public virtual bool SupportsDownload => SupportsAttachments;
		/// <summary>Whether the user may add attachments.</summary>
		public virtual bool CanAddAttachments => SupportsAttachments;
		/// <summary>Whether the user may delete attachments.</summary>
		public virtual bool CanDeleteAttachments => SupportsAttachments;
		/// <summary>Whether the store is enabled.</summary>
		public virtual bool IsEnabled => SupportsAttachments;
		/// <summary>Whether the store can be reached.</summary>
		public virtual bool IsAvailable => IsEnabled;
		/// <summary>Whether the user is allowed to use the store.</summary>
		public virtual bool IsAllowed => IsEnabled;
		/// <summary>Whether the store needs its parent data source.</summary>
		public virtual bool RequiresParent => true;
		/// <summary>Whether attachments can be kept in this data source.</summary>
		public bool HasAttachment => SupportsAttachments && IsAvailable;

		#endregion

		#region Reading

		/// <summary>Attachments of an entry.</summary>
		public virtual ItemList<AttachmentItem> GetAttachments(Connection connection)
		{
			return new ItemList<AttachmentItem>();
		}

		/// <summary>Attachments of an entry.</summary>
		public virtual ItemList<AttachmentItem> GetByConnection(Connection connection)
		{
			return GetAttachments(connection);
		}

		/// <summary>Attachments of an entry.</summary>
		public ItemList<AttachmentItem> GetAttachment(Connection connection)
		{
			return GetAttachments(connection);
		}

		/// <summary>Attachments of an entry of one kind.</summary>
		public virtual ItemList<AttachmentItem> GetAttachmentsByType(Connection connection, PrivateAttachmentType attachmentType)
		{
			var result = new ItemList<AttachmentItem>();
			var subType = attachmentType.ToString();
			foreach (var item in GetAttachments(connection).ToArray())
			{
				if (string.Equals(item.PrivateSubType, subType, StringComparison.OrdinalIgnoreCase))
				{
					result.Add(item);
				}
			}
			return result;
		}

		/// <summary>Attachments of an entry of one kind.</summary>
		public virtual ItemList<AttachmentItem> GetByConnectionAndType(Connection connection, PrivateAttachmentType attachmentType)
		{
			return GetAttachmentsByType(connection, attachmentType);
		}

		/// <summary>Private attachments of an entry of one kind.</summary>
		public virtual ItemList<AttachmentItem> GetPrivateAttachments(Connection connection, PrivateAttachmentType attachmentType)
		{
			var result = new ItemList<AttachmentItem>();
			foreach (var item in GetAttachmentsByType(connection, attachmentType).ToArray())
			{
				if (item.IsPrivate)
				{
					result.Add(item);
				}
			}
			return result;
		}

		/// <summary>Attachment of an entry with a file name.</summary>
		public virtual AttachmentItem GetByConnectionAndName(Connection connection, string fileName)
		{
			return GetAttachments(connection).ToArray().FirstOrDefault(a => string.Equals(a.Filename, fileName, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>Private attachment with a name.</summary>
		public virtual AttachmentItem GetByNameAndType(string fileName, PrivateAttachmentType attachmentType)
		{
			return null;
		}

		/// <summary>Private attachment with an id.</summary>
		public virtual AttachmentItem FindAttachment(string id, PrivateAttachmentType attachmentType)
		{
			return null;
		}

		/// <summary>Attachment embedded in a text.</summary>
		public virtual AttachmentItem GetEmbeddedAttachment(string text, PrivateAttachmentType attachmentType)
		{
			return null;
		}

		/// <summary>Private attachment of an entry of one kind.</summary>
		public AttachmentItem GetAttachmentItem(string connectionId, PrivateAttachmentType attachmentType)
		{
			return FindAttachment(connectionId, attachmentType);
		}

		/// <summary>Content of an attachment.</summary>
		public byte[] GetData(AttachmentItem attachment)
		{
			return GetContent(attachment);
		}

		/// <summary>Content of an attachment.</summary>
		public virtual byte[] GetContent(AttachmentItem attachment)
		{
			return null;
		}

		/// <summary>Downloads the content of an attachment.</summary>
		public virtual byte[] DownloadAttachment(AttachmentItem attachment)
		{
			return GetContent(attachment);
		}

		/// <summary>Downloads the document of an attachment.</summary>
		public virtual byte[] DownloadAttachmentDocument(AttachmentItem attachment)
		{
			return DownloadAttachment(attachment);
		}

		#endregion

		#region Writing

		/// <summary>Saves the description of an attachment.</summary>
		public virtual void Save(AttachmentItem item)
		{
			SaveAttachment(item);
		}

		/// <summary>Saves an attachment with its content.</summary>
		public virtual void Save(AttachmentItem item, string fileName, byte[] content)
		{
			SaveAttachmentContent(item, fileName, content);
		}

		/// <summary>Saves the description of an attachment.</summary>
		public virtual void SaveAttachment(AttachmentItem item)
		{
			throw new NotSupportedException(string.Format("The data source {0} keeps no attachment.", Parent == null ? string.Empty : Parent.Name));
		}

		/// <summary>Saves an attachment with its content.</summary>
		public virtual void SaveAttachmentContent(AttachmentItem item, string fileName, byte[] content)
		{
			if (item != null)
			{
				item.Filename = string.IsNullOrEmpty(item.Filename) ? System.IO.Path.GetFileName(fileName) : item.Filename;
				item.Size = content == null ? 0 : content.Length;
			}
			SaveAttachment(item);
		}

		/// <summary>Saves an attachment read from a file.</summary>
		public void SaveAttachmentContent(AttachmentItem item, string fileName)
		{
			SaveAttachmentContent(item, fileName, System.IO.File.ReadAllBytes(fileName));
		}

		/// <summary>Saves an attachment read from a file.</summary>
		public virtual void SaveAttachmentFile(AttachmentItem item, string fileName)
		{
			SaveAttachmentContent(item, fileName, System.IO.File.ReadAllBytes(fileName));
		}

		/// <summary>Saves an attachment read from a file.</summary>
		public void SaveAttachment(AttachmentItem item, string fileName)
		{
			SaveAttachmentFile(item, fileName);
		}

		/// <summary>Adds an attachment read from a file.</summary>
		public void Add(AttachmentItem item, string fileName)
		{
			SaveAttachmentFile(item, fileName);
		}

		/// <summary>Deletes an attachment.</summary>
		public void Delete(AttachmentItem attachment)
		{
			DeleteAttachment(attachment);
		}

		/// <summary>Deletes the attachments of an entry inside a transaction.</summary>
		public void DeleteAttachmentData(Connection connection, System.Data.IDbTransaction transaction)
		{
			DeleteByConnection(connection, transaction);
		}

		/// <summary>Sends an attachment to the storage.</summary>
		public virtual void UploadAttachment(AttachmentItem item)
		{
			SaveAttachment(item);
		}

		/// <summary>Sends an attachment with its content to the storage.</summary>
		public virtual void UploadAttachment(AttachmentItem item, string fileName, byte[] content)
		{
			SaveAttachmentContent(item, fileName, content);
		}

		/// <summary>Sends an attachment read from a file to the storage.</summary>
		public virtual void UploadAttachmentFile(AttachmentItem item, string fileName)
		{
			SaveAttachmentFile(item, fileName);
		}

		/// <summary>Imports a file as an attachment.</summary>
		public virtual void ImportFile(AttachmentItem item, string fileName)
		{
			SaveAttachmentFile(item, fileName);
		}

		/// <summary>Deletes an attachment.</summary>
		public virtual void DeleteAttachment(AttachmentItem attachment)
		{
		}

		/// <summary>Deletes the attachments of an entry.</summary>
		public virtual void DeleteByConnection(Connection connection, object transaction)
		{
			foreach (var item in GetAttachments(connection).ToArray())
			{
				DeleteAttachment(item);
			}
		}

		/// <summary>Forgets the cached attachments of an entry.</summary>
		public virtual void ResetAttachments(Connection connection, object state)
		{
		}

		/// <summary>Called when an entry changed.</summary>
		public virtual void OnConnectionChanged(Connection connection, object state)
		{
			ResetAttachments(connection, state);
		}

		#endregion

		#region Content protection

		/// <summary>
		/// Encrypts the content of an attachment before it is stored (with the master key, versioned).
		/// </summary>
		protected virtual byte[] EncryptContent(AttachmentItem item, byte[] content)
		{
			if (content == null)
			{
				return null;
			}
			return CryptoHelper.EncryptWithMasterkey(content);
		}

		/// <summary>
		/// Decrypts the content of an attachment as stored by <see cref="EncryptContent"/>.
		/// </summary>
		protected virtual byte[] DecryptContent(AttachmentItem item, byte[] data)
		{
			if (data == null || data.Length == 0)
			{
				return data;
			}
			return CryptoHelper.DecryptVersioned(data);
		}

		/// <summary>
		/// Decodes a stored attachment content (same as <see cref="DecryptContent"/>).
		/// </summary>
		protected byte[] DecodeContent(AttachmentItem item, byte[] data)
		{
			return DecryptContent(item, data);
		}

		#endregion
	}
}
