/*
 * Resolves a document connection's contents as bytes or as an openable file path, according to its
 * data mode. The mode is one of three: inline data held on the document, an attachment fetched
 * through AttachmentHelper, or a filename that is read locally or, when it is an http/https URL,
 * downloaded into the caches directory first. A descriptor list, filled once by the static
 * constructor, is searched by document type and case-insensitive sub type to answer filter,
 * embedding and external-support questions. GetDocumentPath leaves cached copies read-only, while
 * GetDocumentData deletes a downloaded copy once it has read it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace App
{
    /// <summary>
    /// Helper for RDM DataDocument
    /// </summary>
    internal static class DocumentConnections
    {
        #region Fields

        /// <summary>
        /// Filled only by InitializeData. The order of entries matters, because FindHandler returns
        /// the first descriptor whose type and sub type both match.
        /// </summary>
        private static readonly List<DocumentConnectionTypeDescriptor> handlers = new List<DocumentConnectionTypeDescriptor>();

        #endregion

        #region Constructors

        static DocumentConnections()
        {
            DocumentConnections.InitializeData();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Get the list of all the supported document connection type
        /// </summary>
        public static DocumentConnectionTypeDescriptor[] Handlers
        {
            // Hands out a copy, so callers cannot add or remove entries in the shared list.
            get { return DocumentConnections.handlers.ToArray(); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Try to download a file to the local cache folder
        /// </summary>
        /// <param name="url"></param>
        /// <param name="useDefaultCredentials"></param>
        /// <returns></returns>
        public static string DownloadToTemp(string url, bool useDefaultCredentials)
        {
            // Stays null when the URL has no file name part or the download throws, so callers
            // treat null or empty as failure.
            string localPath = null;

            // The download runs inside the lambda passed to the wait-progress dialog, and
            // localPath is captured and set from there.
            Diagnostics2.Dialogs.ShowWaitProgress("Downloading...", () =>
            {
                string fileName = Path.GetFileName(url);
                if (string.IsNullOrEmpty(fileName))
                {
                    return;
                }

                // Named after the URL's last segment only, so two URLs ending in the same name
                // share one cached file.
                string tempFile = FileUtils.Combine(AppDirectories.CachesDirectory, fileName);

                // A previous GetDocumentPath download of the same name is left read-only, so the
                // flag is cleared here before DownloadFile writes over it.
                FileUtils.SetFileReadOnly(tempFile, false);

                try
                {
                    var clientHelper = new WebClient();
                    if (useDefaultCredentials)
                    {
                        // The process's default credentials are sent only when the document asks
                        // for them.
                        clientHelper.Credentials = CredentialCache.DefaultCredentials;
                    }
                    clientHelper.DownloadFile(url, tempFile);

                    if (File.Exists(tempFile))
                    {
                        localPath = tempFile;
                    }
                }
                catch (Exception ex)
                {
                    // The exception is not rethrown: an error naming the file is reported, and the
                    // method returns null.
                    Logger.IsRetryable(ex);
                    Diagnostics2.Dialogs.LogError(string.Format(Messages.UnableToRetrieveX, fileName), false);
                }
            }, null);

            return localPath;
        }

        /// <summary>
        /// Chooses the byte source by DocumentDataMode. Binary returns the inline array,
        /// RemoteManagedFileId fetches the attachment keyed by the connection ID, and any other
        /// mode treats Filename as a local path or web URL.
        /// </summary>
        public static byte[] GetDocumentData(Connection connection)
        {
            switch (connection.Document.DocumentDataMode)
            {

                case DocumentDataMode.Binary:
                    {
                        return DocumentConnections.GetInlineData(connection);
                    }
                case DocumentDataMode.RemoteManagedFileId:
                    {
                        return AttachmentHelper.GetAttachmentData(connection.ID.ToString(), string.Empty);
                    }
                default:
                    {
                        // A Filename that is not an absolute http/https URL is read directly from
                        // disk.
                        if (!IsRemoteFile(connection.Document.Filename))
                        {
                            return Daldevel.Utils.FileUtils.ReadAllBytes(connection.Document.Filename);
                        }

                        string downloadedFile = DocumentConnections.DownloadToTemp(connection.Document.Filename, connection.Document.UseWebDefaultCredentials);
                        if (string.IsNullOrEmpty(downloadedFile))
                        {
                            // A failed download yields null instead of an exception.
                            return null;
                        }
                        byte[] bytes = Daldevel.Utils.FileUtils.ReadAllBytes(downloadedFile);
                        // The temporary copy is deleted once read, unlike GetDocumentPath, which
                        // keeps its download.
                        System.IO.File.Delete(downloadedFile);
                        return bytes;

                    }
            }
        }

        /// <summary>
        /// Returns a file path the caller can open rather than bytes. With isLocalPath true, a URL
        /// Filename is returned as stored, without downloading.
        /// </summary>
        public static string GetDocumentPath(Connection connection, bool isLocalPath = false)
        {
            switch (connection.Document.DocumentDataMode)
            {
                case DocumentDataMode.Binary:
                    {
                        // Inline data is written to the caches folder as a read-only file named
                        // after Filename.
                        return DocumentConnections.GetFileFullPath(connection, true, connection.Document.Filename);
                    }
                case DocumentDataMode.RemoteManagedFileId:
                    {
                        return AttachmentHelper.SaveAttachmentToFile(connection.ID.ToString(), string.Empty, true, connection.Document.Filename);
                    }
                default:
                    {
                        if (!isLocalPath)
                        {
                            if (IsRemoteFile(connection.Document.Filename))
                            {
                                string dlFile = DocumentConnections.DownloadToTemp(connection.Document.Filename, connection.Document.UseWebDefaultCredentials);

                                if (string.IsNullOrEmpty(dlFile))
                                {
                                    return null;
                                }
                                // The downloaded copy is kept and marked read-only; DownloadToTemp
                                // clears the flag before any later download to the same name.
                                FileUtils.SetFileReadOnly(dlFile, true);

                                return dlFile;
                            }
                        }
                        // Reached for local paths, and for URLs when isLocalPath is true.
                        return connection.Document.Filename;
                    }
            }
        }

        /// <summary>
        /// Get the document as a string
        /// </summary>
        /// <param name="connection"></param>
        /// <returns></returns>
        public static string GetDocumentText(Connection connection)
        {
            // Decodes whatever GetDocumentData returns, including inline, attachment or downloaded
            // bytes.
            return StringUtils.FromBytes(GetDocumentData(connection));
        }

        public static byte[] GetInlineData(Connection connection)
        {
            // A null connection gives null; the Document itself is not checked.
            if (connection == null)
            {
                return null;
            }
            return connection.Document.Data;
        }

        /// <summary>
        /// Get the document connection type
        /// </summary>
        /// <param name="connection"></param>
        /// <returns></returns>
        public static DocumentConnectionTypeDescriptor FindHandler(Connection connection)
        {
            // Non-document connections never get a descriptor.
            if (connection == null || connection.ConnectionType != ConnectionType.Document)
            {
                return null;
            }

            foreach (DocumentConnectionTypeDescriptor type in handlers)
            {
                if (type.Type == connection.Document.DocumentType)
                {
                    // Every descriptor is cast to ISubTypedDocumentHandler. Sub types are compared
                    // after null-to-empty and upper-casing, so null matches "" and "pdf" matches
                    // "PDF".
                    if (StringUtils.NullToEmpty(((ISubTypedDocumentHandler)type).SubType).ToUpper() != StringUtils.NullToEmpty(connection.Document.ConnectionSubType).ToUpper())
                    {
                        continue;
                    }
                    return type;
                }
            }
            return null;
        }

        /// <summary>
        /// Get the document connection type
        /// </summary>
        /// <param name="type"></param>
        /// <param name="subType"></param>
        /// <returns></returns>
        public static DocumentConnectionTypeDescriptor FindHandler(DocumentConnectionType type, string subType)
        {
            // Same matching as the connection overload, but without the connection-type check.
            foreach (DocumentConnectionTypeDescriptor handler in handlers)
            {
                if (handler.Type == type)
                {
                    if (StringUtils.NullToEmpty(((ISubTypedDocumentHandler)handler).SubType).ToUpper() != StringUtils.NullToEmpty(subType).ToUpper())
                    {
                        continue;
                    }
                    return handler;
                }
            }
            return null;
        }

        /// <summary>
        /// Get the document connection type filter
        /// </summary>
        /// <param name="type"></param>
        /// <param name="subType"></param>
        /// <returns></returns>
        public static string[] GetFilters(DocumentConnectionType type, string subType)
        {
            DocumentConnectionTypeDescriptor t = FindHandler(type, subType);

            if (t == null)
            {
                // An unknown type gives an empty array here, whereas the connection overload
                // returns null, so callers of the two differ.
                return ArrayUtils.EmptyArray<string>();
            }
            return t.Filter;
        }

        /// <summary>
        /// Get the document connection type filter
        /// </summary>
        /// <param name="connection"></param>
        /// <returns></returns>
        public static string[] GetFilters(Connection connection)
        {
            DocumentConnectionTypeDescriptor t = FindHandler(connection);

            if (t == null)
            {
                // Null when the connection is null, not a document, or has no matching descriptor.
                return null;
            }
            return t.Filter;
        }

        /// <summary>
        /// Concatenates the enum name and the sub type with no separator, e.g. a type named "A"
        /// with sub type "B" gives "AB". A null or empty sub type gives just "A".
        /// </summary>
        public static string BuildHandlerKey(DocumentConnectionType type, string subType)
        {
            if (string.IsNullOrEmpty(subType))
            {
                return type.ToString();
            }

            return type.ToString() + subType;
        }

        /// <summary>
        /// Return true if the document is stored as an attachment
        /// </summary>
        /// <param name="connection"></param>
        /// <returns></returns>
        public static bool IsDatabaseDocument(Connection connection)
        {
            if (connection == null)
            {
                return false;
            }

            // Only the RemoteManagedFileId mode counts as stored in the database.
            return connection.Document.DocumentDataMode == DocumentDataMode.RemoteManagedFileId;
        }

        /// <summary>
        /// Return true if the document is associated to a local control
        /// </summary>
        /// <returns></returns>
        public static bool IsEmbeddable(DocumentConnection documentConnection)
        {
            // False when no descriptor matches; otherwise the data provider helper decides whether
            // the descriptor is a document connection controller.
            DocumentConnectionTypeDescriptor t = FindHandler(documentConnection.DocumentType, documentConnection.ConnectionSubType);

            if (t != null)
            {
                return Diagnostics2.DataProviderHelper.IsDocumentConnectionController(t);
            }

            return false;
        }

        /// <summary>
        /// Return true if the document is associated to a local control
        /// </summary>
        /// <returns></returns>
        public static bool IsEmbeddable(DocumentConnectionType documentType, string custom)
        {
            // Same as the overload above, with type and sub type passed directly.
            DocumentConnectionTypeDescriptor t = FindHandler(documentType, custom);

            if (t != null)
            {
                return Diagnostics2.DataProviderHelper.IsDocumentConnectionController(t);
            }

            return false;
        }

        public static string GetDocumentFilePath(Connection connection)
        {
            // Always passes false, so remote URLs are downloaded to the cache.
            return GetDocumentPath(connection, false);
        }

        public static bool IsEmbeddedSupported(Connection connection)
        {
            // Unknown or non-document connections report no embedded support.
            DocumentConnectionTypeDescriptor t = FindHandler(connection);

            if (t == null)
            {
                return false;
            }
            return t.SupportEmbedded;
        }

        public static bool IsExternalSupported(Connection connection)
        {
            // Unknown or non-document connections report no external support.
            DocumentConnectionTypeDescriptor t = FindHandler(connection);

            if (t == null)
            {
                return false;
            }
            return t.SupportExternal;
        }

        /// <summary>
        /// Get a file to contain the data
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="readOnly"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private static string GetFileFullPath(Connection connection, bool readOnly, string fileName)
        {
            // A null connection gives null instead of a path.
            if (connection == null)
            {
                return null;
            }

            // Only the name part of fileName is kept, so any folders in the stored Filename are
            // dropped and the copy goes into the caches directory.
            string filePath = Path.GetFileName(fileName);
            filePath = FileUtils.Combine(AppDirectories.CachesDirectory, filePath);

            byte[] fileData = connection.Document.Data;

            // An earlier copy may be read-only, so the flag is cleared before deleting it.
            if (File.Exists(filePath))
            {
                FileUtils.SetFileReadOnly(filePath, false);
                File.Delete(filePath);
            }

            // Writes Document.Data as-is. The read-only flag is applied afterwards, so the write
            // itself is not blocked.
            File.WriteAllBytes(filePath, fileData);

            if (readOnly)
            {
                FileUtils.SetFileReadOnly(filePath, true);
            }

            return filePath;
        }

        /// <summary>
        /// Return true if the path is a remote file
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        private static bool IsRemoteFile(String filename)
        {
            // The filename must first parse as a well-formed absolute URI; only then is its scheme
            // checked.
            if (!Uri.IsWellFormedUriString(filename, UriKind.Absolute))
            {
                return false;
            }

            if (filename.StartsWith(Uri.UriSchemeHttp, StringComparison.InvariantCultureIgnoreCase)
                || filename.StartsWith(Uri.UriSchemeHttps, StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Initialize the list of all the document supported
        /// </summary>
        private static void InitializeData()
        {
            // Each call adds one instance per document kind in a fixed order, which FindHandler
            // relies on when it takes the first match.
            handlers.Add(new PdfDocumentHandler());
            handlers.Add(new ImageDocumentHandler());
            handlers.Add(new TextDocumentHandler());
            handlers.Add(new VideoDocumentHandler());
            handlers.Add(new AudioDocumentHandler());
            handlers.Add(new ArchiveDocumentHandler());
            handlers.Add(new SpreadsheetDocumentHandler());
            handlers.Add(new PresentationDocumentHandler());
            handlers.Add(new WebDocumentHandler());
            handlers.Add(new EmbeddedDocumentHandler());
            handlers.Add(new ExternalDocumentHandler());
            handlers.Add(new DatabaseDocumentHandler());
        }

        #endregion
    }
}
