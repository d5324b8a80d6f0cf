/*
 * Forwards attachment operations for connections to the client of the parent connection data
 * source, and turns the client's results into item lists, byte arrays or entities. Every client
 * call goes through ConnectionDataSource, so Parent must be an RDMOConnectionDataSource, or those
 * calls throw on a null reference. Downloads, embedded lookups and plain saves show a progress
 * dialog, which is ended in a finally block. Uploading saves the item's metadata first and sends
 * the bytes only when that save reports an update.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.RDMOProxy;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace App
{
	public sealed class ConnectionAttachmentDataSource : AttachmentDataSourceBase
	{
		/// <summary>
		/// Defaults to false, so CanAddAttachments and CanDeleteAttachments report false until a
		/// caller sets DataSourceAllowAttachments.
		/// </summary>
		private bool _dataSourceAllowAttachments = false;

		public ConnectionAttachmentDataSource()
		{
		}

		/// <summary>
		/// XmlSerializer skips this property, so the flag must be set at run time rather than read
		/// back from serialized data.
		/// </summary>
		[XmlIgnore]
		public bool DataSourceAllowAttachments
		{
			get { return this._dataSourceAllowAttachments; }
			set { this._dataSourceAllowAttachments = value; }
		}

		public override bool CanAddAttachments
		{
			get
			{
				return DataSourceAllowAttachments;
			}
		}

		public override bool CanDeleteAttachments
		{
			get
			{
				return this.DataSourceAllowAttachments;
			}
		}

		/// <summary>
		/// Casts Parent on every access; yields null when Parent is any other type.
		/// </summary>
		protected RDMOConnectionDataSource ConnectionDataSource
		{
			get
			{
				return this.Parent as RDMOConnectionDataSource;
			}
		}

		/// <summary>
		/// A null item is ignored and nothing is sent to the client.
		/// </summary>
		public override void DeleteAttachment(AttachmentItem att)
		{
			if (att == null)
				return;

			BaseResultEntity result = ConnectionDataSource.Client.DeleteAttachment(att);
		}

		public override void OnConnectionChanged(Connection connection, object obj)
		{
		}

		/// <summary>
		/// A null connection returns null, not an empty list; otherwise each item the client yields
		/// is copied into a new ItemList.
		/// </summary>
		public override ItemList<AttachmentItem> GetAttachments(Connection connection)
		{
			if (connection == null)
                return null;

			IEnumerable<AttachmentItem> items = ConnectionDataSource.Client.GetAttachments(connection.ID.ToString());
			ItemList<AttachmentItem> atts = new ItemList<AttachmentItem>();

			foreach (AttachmentItem item in items)
				atts.Add(item);

			return atts;
		}

		public override byte[] DownloadAttachmentDocument(AttachmentItem att)
		{
			if (att == null)
				return null;

			// The dialog starts before the client call and is ended in finally, so it closes even
			// if the call throws.
			Diagnostics2.Dialogs.StartForThread(Messages.DownloadingDocument, 2000);

			try
			{
				// The client takes both keys as strings, built from the attachment's ConnectionID
				// and ID.
				return ConnectionDataSource.Client.GetAttachmentDocument(att.ConnectionID.ToString(), att.ID.ToString());
			}
			finally
			{
				Diagnostics2.Dialogs.End();
			}
		}

		public override AttachmentItem GetEmbeddedAttachment(string text, PrivateAttachmentType p_attachmenType)
		{
			if (string.IsNullOrEmpty(text))
				return null;

			Diagnostics2.Dialogs.StartForThread(Messages.DownloadingDocument, 2000);
			
			try
			{
				// The client receives the attachment type as formatted by AttachmentHelper and
				// returns serialized text, not an entity.
				string attachment = this.ConnectionDataSource.Client.GetEmbeddedAttachment(text, AttachmentHelper.FormatAttachmentType(p_attachmenType));

				if (string.IsNullOrEmpty(attachment))
					return null;

	            // Two localized strings are replaced across the whole text, in this order, before
	            // it is deserialized.
	            attachment = attachment.Replace(Daldevel.RemoteDesktopManager.Resources.Language.T("invalid_row_empty"), Daldevel.RemoteDesktopManager.Resources.Language.T("invalid_row_null"));
		        attachment = attachment.Replace(Daldevel.RemoteDesktopManager.Resources.Language.T("invalid_row_date"), Daldevel.RemoteDesktopManager.Resources.Language.T("invalid_row_date_short"));

				return ObjectSerializer.ToEntity<AttachmentItem>(attachment, false);
			}
			finally
			{
				Diagnostics2.Dialogs.End();
			}
		}

		/// <summary>
		/// Same copy pattern as GetAttachments, but here the attachment type goes to the client
		/// unformatted.
		/// </summary>
		public override ItemList<AttachmentItem> GetPrivateAttachments(Connection connection, PrivateAttachmentType p_attachmenType)
		{
			if (connection == null)
				return null;

			IEnumerable<AttachmentItem> items = ConnectionDataSource.Client.GetPrivateAttachments(connection.ID.ToString(), p_attachmenType);
			ItemList<AttachmentItem> atts = new ItemList<AttachmentItem>();

			foreach (AttachmentItem item in items)
				atts.Add(item);

			return atts;
		}

		public override void SaveAttachment(AttachmentItem att)
		{
			if (att == null)
				return;

			Diagnostics2.Dialogs.StartForThread(Messages.UploadingDocument);

			try
			{
				BaseResultEntity result = ConnectionDataSource.Client.SaveAttachment(att);
			}
			finally
			{
				Diagnostics2.Dialogs.End();
			}
		}

		public override void UploadAttachment(AttachmentItem att, string filename, byte[] docBytes)
		{
			if (att == null)
				return;
			
			// Stamps the creator, UTC time, bare file name and size before saving; a path ending
			// in report.pdf is stored as report.pdf, and docBytes must not be null.
			att.CreatedBy = CurrentUser2.UserName2;
            att.CreationDateTime = DateTime.UtcNow;
			att.Filename = System.IO.Path.GetFileName(filename);
			att.Size = docBytes.Length;

			BaseResultEntity result = ConnectionDataSource.Client.SaveAttachment(att);
			// Only an Update result uploads the bytes; CouldNotGetFreeSpace shows an error, and
			// any other result is logged after being converted to a string.
			if (result.Result == SaveResult.Update)
			{
				BaseResultEntity resultDoc = ConnectionDataSource.Client.SaveAttachmentDocument(att.ConnectionID.ToString(), att.ID.ToString(), docBytes);
			}
			else if (result.Result == SaveResult.CouldNotGetFreeSpace)
				Diagnostics2.Dialogs.ShowError(Messages.UnableToSaveTheDocumentMaximumAttachmentSizeReached, false);
			else
				Diagnostics2.Dialogs.LogError(Messages.UnableToSaveTheDocumentErrorCode, (String)result, false);
		}

		public override void SaveAttachmentFile(AttachmentItem att, string filename)
		{
			// Calls the base class's two-argument SaveAttachment, not this class's one-argument
			// override.
			base.SaveAttachment(att, filename);
		}
	}
}
