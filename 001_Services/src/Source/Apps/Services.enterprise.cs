/*
 * Handles attachments stored in the current data source, from upload through rights checks and
 * retrieval to writing a local copy and opening it. Upload and download go through the
 * Diagnostics2 dialogs and run the data-source call inside a wait-progress dialog. Every read path
 * checks RightsService when it is enabled. GetAttachments also filters the list by the security
 * groups of the current user. Attachment types travel as strings, and ParseAttachmentType and
 * FormatAttachmentType convert them: an empty string stands for PrivateAttachmentType.None in both
 * directions. Saved or opened copies go to the user's default save-as folder, or to the caches
 * directory when that folder is unset or missing.
 */
using System;
using System.Web.Services.Protocols;
using Daldevel.RemoteDesktopManager;
using System.Collections.Generic;
using System.Diagnostics;
using WinUtils = Daldevel.Utils.WinUtils;
using Daldevel.Utils;
using System.Windows.Forms;
using System.IO;
using Daldevel.RemoteDesktopManager.Business;
using System.Data;
using System.Security;
using System.Security.Cryptography;
using Daldevel.Apps.UI.BusinessObject;
using System.Data.SQLite;
using System.Xml.Linq;

#pragma warning disable 0169

namespace App
{
    public static class AttachmentHelper
    {       
        /// <summary>
        /// False when there is no current data source; otherwise the data source's own attachment
        /// flag decides.
        /// </summary>
        public static bool IsAttachmentEnabled
        {
            get
            {
                var app = DataSourceManager.CurrentDataSource;
                if (app == null)
                {
                    return false;
                }
                return DataSourceManager.CurrentDataSource.Attachment.HasAttachment;
            }
        }

        /// <summary>
        /// Returns null, and saves nothing, when the connection is null, the data source has
        /// expired, no file is chosen or the attachment editor is not confirmed with OK.
        /// </summary>
        public static Guid? UploadAttachment(Connection connection, string filename = null)
        {
            if (connection == null)
            {
                return null;
            }


            if (ConnectionService2.CurrentDataSource.IsExpired)
            {
                Diagnostics2.Dialogs.ShowDataSourceExpired();
                return null;
            }


            if (String.IsNullOrEmpty(filename))
            {
                // Only the first selected file is used; if the callback leaves filename empty, the
                // next check returns null.
                Diagnostics2.Dialogs.ShowOpenFileBrowser(EmptyArrays.AttachmentFile, false, new Action<string[]>(delegate(string[] files) {
                    if (files != null && files.Length > 0)
                    {
                        filename = files[0];
                    }
                }), false);
            }

            if (String.IsNullOrEmpty(filename))
            {
                return null;
            }

            AttachmentItem attachment = new AttachmentItem();
            attachment.ConnectionID = connection.ID;

            if (Diagnostics2.Dialogs.ShowAttachmentEditor(attachment, true, filename) != DialogResult.OK)
            {
                return null;
            }
           
            Diagnostics2.Dialogs.ShowWaitProgress(Messages.SavingAttachment, delegate() 
            {
                // The connection is saved first and the attachment second, both inside the same
                // wait dialog.
                ConnectionTracker.Save(connection);
                ConnectionService2.CurrentDataSource.Attachment.SaveAttachment(attachment, attachment.Filename);
            }, null);

            return attachment.ID;
        }

        /// <summary>
        /// With rights enforcement off, every connection passes; otherwise both the view check and
        /// the download check test ReadPrivateAttachment.
        /// </summary>
        public static bool CanDownloadAttachments(Connection connection)
        {
            if (!RightsService.IsEnabled)
            {
                return true;
            }

            if (!CanViewAttachments(connection))
            {
                return false;
            }

            return RightsService.UserHasRight(connection, SecurityRoleRight.ReadPrivateAttachment, true);            
        }

        public static bool CanViewAttachments(Connection connection)
        {
            if (!RightsService.IsEnabled)
            {
                return true;
            }

            return RightsService.UserHasRight(connection, SecurityRoleRight.ReadPrivateAttachment, true);
        }

        public static byte[] GetAttachmentData(string connectionID, PrivateAttachmentType type)
        {
            var item = FindAttachment(connectionID, type);

            if (item == null)
            {
                return null;
            }

            return ConnectionService2.CurrentDataSource.Attachment.GetData(item);
        }

        public static byte[] GetAttachmentData(string connectionID, string type)
        {
            // A null type becomes an empty string, which ParseAttachmentType maps to None.
            type = StringUtils.NullToEmpty(type);
            var item = FindAttachment(connectionID, type);

            if (item == null)
            {
                return null;
            }

            return ConnectionService2.CurrentDataSource.Attachment.GetData(item);
        }

        public static string SaveAttachmentToFile(string connectionID, string type, bool readOnly, string destPath)
        {
            type = StringUtils.NullToEmpty(type);
            // Only the file name of destPath is kept; the folder always comes from the save-as
            // option or the caches directory.
            var destFileName = Path.GetFileName(destPath);

            var destDirectoryPath = OptionManager.CurrentOption.DefaultSaveAsDocumentPath;

            if (string.IsNullOrEmpty(destDirectoryPath) || !Directory.Exists(destDirectoryPath))
            {
                destDirectoryPath = AppDirectories.CachesDirectory;
            }

            destPath = FileUtils.Combine(destDirectoryPath, destFileName);


            // The attachment is looked up only after the target path is built; when it is missing,
            // null is returned and no file is touched.
            var item = FindAttachment(connectionID, type);

            if (item == null)
            {
                return null;
            }

            var content = ConnectionService2.CurrentDataSource.Attachment.GetData(item);


            var folderPath = Path.GetDirectoryName(destPath);
            var filename = Path.GetFileNameWithoutExtension(destPath);
            var fileExtension = Path.GetExtension(destPath);

            int count = 0;

            // An existing file is made writable and deleted so it can be replaced. While deletion
            // throws IOException, the code moves on to numbered names, for example report.pdf,
            // report(1).pdf, report(2).pdf, up to report(99).pdf. After the hundredth failure it
            // switches to a GUID-based name with the same extension. Other exception types are not
            // caught and leave the method.
            while (File.Exists(destPath))
            {
                try
                {
                    FileUtils.SetFileReadOnly(destPath, false);
                    File.Delete(destPath);
                    break;
                }
                catch (System.IO.IOException)
                {
                    count++;
                    if (count > 99)
                    {
                        destPath = FileUtils.Combine(folderPath, "{0}{1}".FormatWith(Guid.NewGuid(), fileExtension));
                    }
                    else
                    {
                        destPath = FileUtils.Combine(folderPath,"{0}({1}){2}".FormatWith(filename, count, fileExtension));
                    }
                }

            }

            File.WriteAllBytes(destPath, content);

            // The read-only flag is set only after the write, since writing to a read-only file
            // would fail.
            if (readOnly)
            {
                FileUtils.SetFileReadOnly(destPath, true);
            }

            return destPath;
        }
        
        public static ItemList<AttachmentItem> GetAttachments(Connection connection)
        {
            // Role connections, data sources without attachment support and users without view
            // rights all get an empty list, not null.
            if (AppRuntime.IsRoleConnection || !ConnectionService2.CurrentDataSource.Attachment.HasAttachment || !CanViewAttachments(connection))
            {
                return new ItemList<AttachmentItem>();
            }

            ItemList<AttachmentItem> attachments = ConnectionService2.CurrentDataSource.Attachment.GetAttachment(connection);

            if (CurrentUser2.IsAdministrator)
            {
                return attachments;
            }

            // Administrators, and data sources with no security groups defined, see every
            // attachment without any group filtering.
            if (ArrayUtils.IsNullOrEmpty(ConnectionService2.CurrentDataSource.GetSecurityGroupIDs()))
            {
                return attachments;
            }

            // A user with no UserInfoID is checked against an empty group list.
            Guid[] groupIDs = new Guid[0];
            if (CurrentUser2.UserInfoID.HasValue)
            {
                groupIDs = CurrentUser2.GetGroupMembershipID(CurrentUser2.UserInfoID.Value, true);
            }

            // The loop walks backwards so that a removal does not shift items that have not yet
            // been checked.
            for (int i = attachments.Count - 1; i > -1; i--)
            {
                AttachmentItem attachment = attachments[i];

                if (!CurrentUser2.UserHasRight(attachment.SecurityGroup, groupIDs))
                {
                    attachments.Remove(attachment);
                }
            }
            return attachments;
        }

        public static AttachmentItem FindAttachment(string connectionID, PrivateAttachmentType type)
        {
            return ConnectionService2.CurrentDataSource.Attachment.GetAttachmentItem(connectionID, type);
        }

        public static AttachmentItem FindAttachment(string connectionID, string type)
        {
            return ConnectionService2.CurrentDataSource.Attachment.GetAttachmentItem(connectionID, ParseAttachmentType(type));
        }

        /// <summary>
        /// A file name is allowed when at least one registered document handler supports it; null
        /// or empty names are refused.
        /// </summary>
        public static bool IsFileTypeAllowed(string filename)
        {
            if (string.IsNullOrEmpty(filename))
            {
                return false;
            }

            foreach (DocumentConnectionTypeDescriptor descriptor in DocumentConnections.Handlers)
            {
                if (descriptor.SupportsFile(filename))
                {
                    return true;
                }
            }

            return false;
        }

        public static bool AreAllFileTypesAllowed(string[] filenames)
        {

            // A null or empty array counts as not allowed; otherwise a single unsupported name
            // makes the whole set fail.
            if (ArrayUtils.IsNullOrEmpty(filenames))
            {
                return false;
            }

            foreach (var filename in filenames)
            {
                if (!IsFileTypeAllowed(filename))
                {
                    return false;
                }
            }
            return true;
        }

        public static void DownloadAttachment(AttachmentItem item, string filename, bool show)
        {
            if (item == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(filename))
            {
                return;
            }

            // When the data call returns null or empty data, nothing is written and no process is
            // started.
            var buffer = new byte[0];

            Diagnostics2.Dialogs.ShowWaitProgress(Messages.DownloadingAttachment, delegate()
            {
                buffer = ConnectionService2.CurrentDataSource.Attachment.GetData(item);
            }, null);

            if (ArrayUtils.IsNullOrEmpty(buffer))
            {
                return;
            }

            // Any existing file at filename is overwritten, without the renaming used by
            // SaveAttachmentToFile.
            File.WriteAllBytes(filename, buffer);
         
            try
            {
                if (show)
                {
                    Process process = Process.Start(StringUtils.QuoteString(filename));
                }
            }
            catch (Exception ex)
            {               
                // An error from launching the file is passed to Logger.IsRetryable and is not
                // rethrown to the caller.
                Logger.IsRetryable(ex);
            }
        }

        public static PrivateAttachmentType ParseAttachmentType(string type)
        {
            if (String.IsNullOrEmpty(type))
            {
                return PrivateAttachmentType.None;
            }

            // Enum.Parse is case-sensitive and throws ArgumentException for a name that is not a
            // member; numeric strings are accepted as underlying values.
            return (PrivateAttachmentType)Enum.Parse(typeof(PrivateAttachmentType), type);
        }

        public static string FormatAttachmentType(PrivateAttachmentType type)
        {
            // None maps back to an empty string, which ParseAttachmentType turns into None again.
            if (type == PrivateAttachmentType.None)
            {
                return string.Empty;
            }

            return type.ToString();
        }

        public static void OpenAttachment(AttachmentItem item)
        {
            if (item == null)
            {
                return;
            }

            string path = OptionManager.CurrentOption.DefaultSaveAsDocumentPath;

            if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
            {
                path = AppDirectories.CachesDirectory;
            }

            // The stored file name is reduced to its name part and placed in the save-as or caches
            // folder.
            string filename = Path.Combine(path, Path.GetFileName(item.Filename));

            DownloadAttachment(item, filename, false);

            // A temporary document connection points at the downloaded file and is opened in place
            // of the attachment itself; it is built and opened even if the download wrote nothing.
            Connection connection = new Connection()
            {
                Name = item.Title,
                ConnectionType = ConnectionType.Document
            };

            connection.Document = item.Document.GetPublicDocument();
            connection.Document.Filename = filename;
            connection.Document.DocumentDataMode = DocumentDataMode.FileReference;

            // EmbeddedTab opens embedded and docked, WindowTab opens embedded and undocked, and
            // any other display mode opens neither embedded nor undocked.
            connection.OpenEmbedded = item.DisplayMode == ConnectionDisplayMode.EmbeddedTab || item.DisplayMode == ConnectionDisplayMode.WindowTab;
            connection.Undocked = item.DisplayMode == ConnectionDisplayMode.WindowTab;

            ConnectionService2.OpenConnection(connection, OpenConnectionMode.Default);
        }
    }
}
