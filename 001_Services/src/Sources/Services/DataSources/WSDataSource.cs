/*
 * Gives a connection's attachments list, download, lookup, upload and delete operations by
 * forwarding each call to the client held by the parent data source. Collections the client
 * returns are copied into a fresh ItemList, and slow calls show a status message that a finally
 * block always hides, even when the client throws. Saving content takes two steps: the
 * attachment's metadata is uploaded first, and the bytes follow only if that succeeds. Failed
 * saves are reported through the dialogs rather than thrown to the caller.
 */
namespace App
{
    using System;
    using Daldevel.RemoteDesktopManager.Business;
    using System.IO;
    using Daldevel.Utils;
    using Daldevel.RemoteDesktopManager;
    using Daldevel.RemoteDesktopManager.Business.DataSources;
    using Daldevel.RemoteDesktopManager.Business.Entities;

    public sealed class RdmsAttachmentProvider : AttachmentDataSourceBase
    {
        public RdmsAttachmentProvider() : base()
        {
        }

        public override bool SupportsAttachments
        {
            get { return true; }
        }

        public override bool SupportsDownload
        {
            get { return true; }
        }

        /// <summary>
        /// Every client call goes through this property, so Parent must be an
        /// RDMSConnectionDataSource; with any other parent the as-cast yields null and the next
        /// member access throws NullReferenceException.
        /// </summary>
        protected RDMSConnectionDataSource ParentDataSource
        {
            get { return this.Parent as RDMSConnectionDataSource; }
        }

        public override void DeleteAttachment(AttachmentItem attachment)
        {
            if (attachment == null)
                return;
            var br = this.ParentDataSource.Client.DeleteAttachment(attachment);
        }

        public override void ResetAttachments(Connection connection, object state)
        {

        }

        /// <summary>
        /// A null connection returns null, but a null result from the client returns an empty list,
        /// so callers can tell a missing connection from one with no attachments.
        /// </summary>
        public override ItemList<AttachmentItem> GetAttachments(Connection connection)
        {
            if (connection == null)
                return null;
            // The client looks attachments up by the connection ID in string form.
            var result = this.ParentDataSource.Client.GetAttachments(connection.ID.ToString());
            var r = new ItemList<AttachmentItem>();
            if (result != null)
            {
                foreach (var att in result)
                {
                    r.Add(att);
                }
            }
            return r;
        }

        public override byte[] DownloadAttachment(AttachmentItem attachment)
        {
            if (attachment == null)
                return null;
            
            // The status is shown before the try so that the finally block hides it whether the
            // download returns or throws.
            Diagnostics2.Dialogs.ShowStatus(Messages.DownloadingDocument, 2000);

            try
            {
                return this.ParentDataSource.Client.GetAttachmentData(attachment.ID);
            }
            finally
            {
                Diagnostics2.Dialogs.HideStatus();
            }
        }

        public override AttachmentItem FindAttachment(string id, PrivateAttachmentType attachmentType)
        {
            if (string.IsNullOrEmpty(id))
                return null;
            
            Diagnostics2.Dialogs.ShowStatus(Messages.DownloadingDocument, 2000);

            try
            {
                // The client hands back a serialized attachment, which is turned back into an
                // AttachmentItem here.
                return ObjectSerializer.Deserialize<AttachmentItem>(this.ParentDataSource.Client.FindAttachment(id, attachmentType), false);
            }
            finally
            {
                Diagnostics2.Dialogs.HideStatus();
            }
        }

        /// <summary>
        /// Follows the same null rules as GetAttachments: a null connection gives null, and a null
        /// client result gives an empty list.
        /// </summary>
        public override ItemList<AttachmentItem> GetAttachmentsByType(Connection connection, PrivateAttachmentType attachmentType)
        {
            if (connection == null)
                return null;
            var result = this.ParentDataSource.Client.GetAttachmentsByType(
                connection.ID.ToString(), attachmentType);
            
            var list = new ItemList<AttachmentItem>();

            if (result == null)
                return list;

            foreach (var items in result)
            {
                list.Add(items);
            }

            return list;
        }

        public override void UploadAttachment(AttachmentItem attachment)
        {
            if (attachment == null)
                return;

            Diagnostics2.Dialogs.ShowStatus(Messages.UploadingDocument);

            try
            {
                var result = this.ParentDataSource.Client.UploadAttachment(attachment);
                // A size-limit refusal is shown to the user as an error, while any other
                // non-success result is only logged with the result converted to text.
                if (result.Result == SaveResult.MaximumSizeReached)
                {
                    Diagnostics2.Dialogs.ShowError(Messages.UnableToSaveTheDocumentMaximumAttachmentSizeReached, false);
                }
                else if (result.Result != SaveResult.Success)
                {
                    Diagnostics2.Dialogs.LogError(
                        Messages.UnableToSaveTheDocumentErrorCode + (string)result, false);
                }
            }
            finally
            {
                Diagnostics2.Dialogs.HideStatus();
            }
        }

        /// <summary>
        /// Stamps the current user, the UTC time, the bare file name without its directory, and the
        /// byte count onto the attachment before it is sent.
        /// </summary>
        public override void SaveAttachmentContent(AttachmentItem attachment, string fileName, byte[] content)
        {
            if (attachment == null)
                return;

            attachment.CreatedBy = CurrentUser2.UserName2;
            attachment.CreationDateTime = DateTime.UtcNow;
            // For example, a path such as C:\docs\a.pdf is stored as a.pdf.
            attachment.Filename = Path.GetFileName(fileName);
            attachment.Size = content.Length;

            var s = this.ParentDataSource.Client.UploadAttachment(attachment);
            
            // The content upload relies on the attachment ID that the metadata upload has just
            // saved, so it runs only after a successful first step.
            if (s.Result == SaveResult.Success)
            {
                var res = this.ParentDataSource.Client.UploadAttachmentContent(attachment.ID, content);
                if (res.Result != SaveResult.Success)
                {
                    Diagnostics2.Dialogs.LogError(
                        Messages.UnableToSaveTheDocumentErrorCode + (string)res, false);
                }
            }
            else if (s.Result == SaveResult.MaximumSizeReached)
            {
                Diagnostics2.Dialogs.ShowError(Messages.UnableToSaveTheDocumentMaximumAttachmentSizeReached, false);
                return;
            }
            else
            {
                var ka = Diagnostics2.Dialogs.LogError(
                    Messages.UnableToSaveTheDocumentErrorCode + (string)s, false);
            }
        }

        public override void UploadAttachmentFile(AttachmentItem attachment, string fileName)
        {
            // Forwards to the two-argument base overload, not the three-argument override above.
            base.SaveAttachmentContent(attachment, fileName);
        }
    }
}
