/*
 * Wraps the legacy Azure Storage client library with static helpers that upload, download, copy,
 * move, list and delete blobs and virtual directories. Each public call builds a fresh blob client
 * from a StorageAccountSettings value, resolves a container reference and usually checks that the
 * container exists before acting, so callers get false, null or an empty list for a missing
 * container. Directory operations recurse over the non-flat listing, in which subfolders appear as
 * CloudBlobDirectory items and files as CloudBlockBlob items. The static LocalAccount value is
 * shared by the path helpers, which strip it from URI paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Auth;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.Shared.Protocol;

// User of the service should handle the exceptions accordingly.
namespace App
{
    public static class BlobStorageHelper
    {
        public static string DefaultName;

        /// <summary>
        /// Account-name prefix removed from URI local paths by NormalizeBlobPath and
        /// GetRelativePath, as with emulator URIs whose first path segment is the account name;
        /// empty or null turns the stripping off.
        /// </summary>
        private static string m_localAccount;
        public static string LocalAccount
        {
            get { return m_localAccount; }
            set { m_localAccount = value; }
        }

        /// <summary>
        /// Connection settings for one storage account. When UseDevelopmentStorage is true the
        /// name, key and SSL flag are ignored by CreateBlobClient.
        /// </summary>
        public sealed class StorageAccountSettings
        {
            public StorageAccountSettings() { }
            public StorageAccountSettings(string accountName, string accountSharedKey, bool useSSL, bool useDevelopmentStorage)
            {
                AccountName = accountName;
                AccountSharedKey = accountSharedKey;
                UseSSL = useSSL;
                UseDevelopmentStorage = useDevelopmentStorage;
            }

            private string m_accountName;
            public string AccountName
            {
                get { return m_accountName; }
                set { m_accountName = value; }
            }

            private string m_accountSharedKey;
            public string AccountSharedKey
            {
                get { return m_accountSharedKey; }
                set { m_accountSharedKey = value; }
            }

            private bool m_useDevelopmentStorage = false;
            public bool UseDevelopmentStorage
            {
                get { return m_useDevelopmentStorage; }
                set { m_useDevelopmentStorage = value; }
            }

            private bool m_useSSL;
            public bool UseSSL
            {
                get { return m_useSSL; }
                set { m_useSSL = value; }
            }
        }

        /// <summary>
        /// Builds a new client on every call, with no caching. The development flag selects the
        /// local emulator account. Otherwise the name and shared key form the credentials, and
        /// UseSSL chooses https or http endpoints.
        /// </summary>
        private static CloudBlobClient CreateBlobClient(StorageAccountSettings creds)
        {
            if (creds.UseDevelopmentStorage)
            {
                return CloudStorageAccount.DevelopmentStorageAccount.CreateCloudBlobClient();
            }
            else
            {
                StorageCredentials blobCredendentials = new StorageCredentials(creds.AccountName, creds.AccountSharedKey);
                CloudStorageAccount account = new CloudStorageAccount(blobCredendentials, creds.UseSSL);
                CloudBlobClient client = account.CreateCloudBlobClient();
                return client;
            }
        }

        /// <summary>
        /// Only builds a reference and makes no request, so the returned container may not exist
        /// yet.
        /// </summary>
        private static CloudBlobContainer GetContainer(StorageAccountSettings creds, string containerName)
        {
            CloudBlobClient client = CreateBlobClient(creds);
            CloudBlobContainer container = client.GetContainerReference(containerName);
            return container;
        }

        /// <summary>
        /// Turns both a null reference and a failed existence request into false, so callers can
        /// treat "missing" and "unreachable" alike.
        /// </summary>
        private static bool IsCloudBlobValid(CloudBlob blob)
        {
            if (blob == null)
                return false;

            try
            {
                return blob.Exists();
            }
            catch (StorageException)
            {
                return false;
            }
        }

        /// <summary>
        /// FetchAttributes makes a real request. A 404 means the container is absent and gives
        /// false. Any other storage error, such as bad credentials, is rethrown to the caller.
        /// </summary>
        private static bool IsContainerValid(CloudBlobContainer container)
        {
            if (container == null)
                return false;
            try
            {
                container.FetchAttributes();
                return true;
            }
            catch (StorageException e)
            {
                if (e.RequestInformation.HttpStatusCode == 404)
                {
                    return false;
                }
                else
                {
                    // throw on other exceptions
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns a reference to a block blob without checking that the blob exists. With
        /// createContainerIfNotExists the container is created first, so the validity check that
        /// follows passes. Null comes back when the container is missing or the name is blank.
        /// </summary>
        private static CloudBlockBlob GetBlob(StorageAccountSettings creds, string containerName, string fileName, bool createContainerIfNotExists)
        {
            CloudBlobContainer container = GetContainer(creds, containerName);

            if (createContainerIfNotExists)
                container.CreateIfNotExists();

            if (!IsContainerValid(container))
                return null;

            if (String.IsNullOrWhiteSpace(fileName))
                return null;

            return container.GetBlockBlobReference(fileName);
        }

        public static bool CopyBlob(StorageAccountSettings creds, string fromContainer, string fromFileName, string toContainer, string toFileName)
        {
            return CopyBlob(creds, fromContainer, fromFileName, toContainer, toFileName, false);
        }

        /// <summary>
        /// The variable named toBlob is resolved from the source container and path, and fromBlob
        /// from the destination. StartCopyAsync on the destination then pulls from the source. If
        /// the source is not an existing blob it is treated as a virtual directory, unless
        /// removeSource is true, in which case false is returned; the recursive directory copy
        /// passes true so that a missing file does not recurse again.
        /// </summary>
        public static bool CopyBlob(StorageAccountSettings creds, string fromContainer, string fromFileName, string toContainer, string toFileName, bool removeSource)
        {
            CloudBlockBlob toBlob = GetBlob(creds, fromContainer, fromFileName, false);
            CloudBlockBlob fromBlob = GetBlob(creds, toContainer, toFileName, false);

            if (!IsCloudBlobValid(toBlob))
            {
                if (removeSource)
                    return false;
                else
                    return CopyDirectory(creds, fromContainer, fromFileName, toContainer, toFileName);
            }

            if (fromBlob == null)
                return false;

            // Server-side copies can finish asynchronously, so the state is polled every 500 ms,
            // blocking the thread. FetchAttributes refreshes CopyState, and only Success counts as
            // a copied blob.
            fromBlob.StartCopyAsync(toBlob).Wait();
            while (fromBlob.CopyState.Status == CopyStatus.Pending)
            {
                System.Threading.Thread.Sleep(500);
                fromBlob.FetchAttributes();
            }

            return fromBlob.CopyState.Status == CopyStatus.Success;
        }

        /// <summary>
        /// Copies a virtual directory depth-first. For each subdirectory, its path relative to the
        /// source root is appended to the destination path and the method recurses. Each block blob
        /// then keeps its file name under the destination path. For example, with fromFileName "a",
        /// a subdirectory "a/b" becomes toFileName + separator + "b".
        /// </summary>
        public static bool CopyDirectory(StorageAccountSettings creds, string fromContainer, string fromFileName, string toContainer, string toFileName)
        {
            CloudBlobDirectory fromDirectory = GetDirectory(creds, fromContainer, fromFileName);

            foreach (CloudBlobDirectory fromSubDirectory in ListDirectories(fromDirectory))
            {
                string dirName = GetRelativeBlobName(fromSubDirectory.Uri.LocalPath);

                string toSubDirectory = GetRelativePath(fromFileName, dirName);

                toSubDirectory = toFileName + Constants.PathDirectorySeparator + toSubDirectory;

                bool success = CopyDirectory(creds, fromContainer, dirName, toContainer, toSubDirectory);
            }

            foreach (CloudBlockBlob fromBlock in ListBlockBlobs(fromDirectory))
            {
                string fileName = Path.GetFileName(fromBlock.Uri.LocalPath);

                string toFilePath = toFileName + Constants.PathDirectorySeparator + fileName;

                bool success = CopyBlob(creds, fromContainer, fromBlock.Name, toContainer, toFilePath, true);
            }

            return true;
        }

        /// <summary>
        /// CreateIfNotExists makes the call idempotent. Its result, which tells whether the
        /// container was new, is discarded.
        /// </summary>
        public static void CreateContainer(StorageAccountSettings creds, string containerName)
        {
             CloudBlobContainer container = GetContainer(creds, containerName);
             bool result = container.CreateIfNotExists();
        }

        /// <summary>
        /// Blob storage has no real folders; a directory exists only as a name prefix. A zero-byte
        /// marker blob named with the directory path, a trailing separator and
        /// ContentFileNameSuffix makes the prefix visible. UploadBytes also creates the container
        /// if it is missing.
        /// </summary>
        public static bool CreateDirectory(StorageAccountSettings creds, string containerName, string fileName)
        {
            if (!fileName.EndsWith(Constants.PathDirectorySeparator))
                fileName = fileName + Constants.PathDirectorySeparator;

            string name = fileName + Constants.ContentFileNameSuffix;
            bool success = UploadBytes(creds, containerName, name, new byte[0]);

            return true;
        }

        /// <summary>
        /// Returns false when the container is already absent (404). Other storage errors propagate
        /// from IsContainerValid.
        /// </summary>
        public static bool DeleteContainer(StorageAccountSettings creds, string containerName)
        {
            CloudBlobContainer container = GetContainer(creds, containerName);
            if(!IsContainerValid(container))
                return false;

            container.Delete();
            return true;
        }

        /// <summary>
        /// Deletes subdirectories first, then this level's block blobs. Only CloudBlockBlob items
        /// are deleted because ListBlockBlobs filters out every other blob type. A null directory
        /// lists nothing, so the call still returns true.
        /// </summary>
        public static bool DeleteDirectory(StorageAccountSettings creds, string containerName, CloudBlobDirectory directory)
        {            
            foreach (CloudBlobDirectory subDirectory in ListDirectories(directory))
            {

                bool success = DeleteDirectory(creds, containerName, subDirectory);
            }

            foreach (CloudBlockBlob blob in ListBlockBlobs(directory))
            {
                bool success = blob.DeleteIfExists();
            }

            return true;
        }

        /// <summary>
        /// If the container is missing, GetDirectory yields null, and the overload above then
        /// returns true without deleting anything.
        /// </summary>
        public static bool DeleteDirectory(StorageAccountSettings creds, string containerName, string directoryPath)
        {          
            CloudBlobDirectory directory = GetDirectory(creds, containerName, directoryPath);
            return DeleteDirectory(creds, containerName, directory);
        }

        public static bool DeleteBlob(StorageAccountSettings creds, string containerName, string fileName)
        {
            CloudBlockBlob blob = GetBlob(creds, containerName, fileName, false);
            if (blob == null)
                return false;
            // DeleteIfExists returns false when the blob was not there, which MoveBlob uses to
            // detect that a path named a directory.
            return blob.DeleteIfExists();
        }

        public static bool DownloadBlobToFile(StorageAccountSettings creds, string containerName, string fileName, string targetPath)
        {
            CloudBlockBlob contentBlob = GetBlob(creds, containerName, fileName, false);
            if (!IsCloudBlobValid(contentBlob))
                return false;

            // FileMode.Create overwrites any existing file at targetPath.
            contentBlob.DownloadToFile(targetPath, FileMode.Create);
            return true;
        }

        /// <summary>
        /// Buffers the whole blob in memory, then copies it to an array, so memory use is about
        /// twice the blob size.
        /// </summary>
        public static byte[] DownloadBlobBytes(StorageAccountSettings creds, string containerName, string fileName)
        {
            Stream blobContent = DownloadBlobStream(creds, containerName, fileName);
            if (blobContent == null)
                return null;

            return StreamToBytes(blobContent);
        }

        /// <summary>
        /// Returns null for a missing blob or container. The stream's position is left at the end
        /// of the download, so readers must rewind, as StreamToBytes does.
        /// </summary>
        public static Stream DownloadBlobStream(StorageAccountSettings creds, string containerName, string fileName)
        {
            CloudBlob blob = GetBlob(creds, containerName, fileName, false);
            if (!IsCloudBlobValid(blob))
                return null;
            MemoryStream blobContent = new MemoryStream();
            blob.DownloadToStream(blobContent);

            return blobContent;
        }

        /// <summary>
        /// Strips leading slashes and the LocalAccount prefix plus the one character after it, then
        /// returns the text before the first separator. For example, with LocalAccount "devacct",
        /// "/devacct/x" becomes "devacct/x" and then "x".
        /// </summary>
        public static string NormalizeBlobPath(string path)
        {
            if (string.IsNullOrEmpty(path))
                return String.Empty;

            path = path.TrimStart('/');

            if (!string.IsNullOrEmpty(LocalAccount))
            {
                if (path.StartsWith(LocalAccount))
                {
                    path = path.Remove(0, LocalAccount.Length + 1);
                }
            }

            if (!path.Contains(Constants.PathDirectorySeparator))
                return path;

            int index = path.IndexOf(Constants.PathDirectorySeparator);
            return path.Substring(0, index);
        }

        /// <summary>
        /// Returns a directory reference only; an empty or nonexistent prefix still gives a
        /// non-null directory whose listing is empty.
        /// </summary>
        public static CloudBlobDirectory GetDirectory(StorageAccountSettings creds, string containerName, string directoryPath)
        {
            CloudBlobContainer container = GetContainer(creds, containerName);
            if (!IsContainerValid(container))
                return null;

            return container.GetDirectoryReference(directoryPath);
        }

        public static CloudBlob GetBlob(StorageAccountSettings creds, string containerName, string fileName)
        {
            CloudBlobContainer container = GetContainer(creds, containerName);
            if (!IsContainerValid(container))
                return null;

            return container.GetBlobReference(fileName);
        }

        /// <summary>
        /// Removes the leading segment found by NormalizeBlobPath from the same path, which leaves
        /// the name inside the container for a URI local path such as a listed directory's.
        /// </summary>
        public static string GetRelativeBlobName(string filePath)
        {
            return GetRelativePath(NormalizeBlobPath(filePath), filePath);
        }

        //fetch whole container
        public static List<IListBlobItem> ListBlobItems(StorageAccountSettings creds, string containerName)
        {
            CloudBlobContainer container = GetContainer(creds, containerName);
            if (container == null)
                return new List<IListBlobItem>();

            return new List<IListBlobItem>(container.ListBlobs());
        }

        //fetch container or folder inside container
        public static List<IListBlobItem> ListBlobItems(StorageAccountSettings creds, string containerName, string folderPath)
        {
            if (String.IsNullOrEmpty(folderPath))
                return ListBlobItems(creds, containerName);

            CloudBlobDirectory directory = GetDirectory(creds, containerName, folderPath);
            if (directory == null)
                return new List<IListBlobItem>();

            List<IListBlobItem> foldersAndBlobs = new List<IListBlobItem>(directory.ListBlobs());
            if (foldersAndBlobs.Count > 0)
                return foldersAndBlobs;

            //If folderPath is file return it
            IListBlobItem file = GetBlob(creds, containerName, folderPath);
            foldersAndBlobs.Add(file);
            return foldersAndBlobs;
        }

        public static List<CloudBlobContainer> ListContainers2(StorageAccountSettings creds)
        {
            return new List<CloudBlobContainer>(CreateBlobClient(creds).ListContainers());
        }

        /// <summary>
        /// Non-flat listing: only the immediate child prefixes of the folder are returned, not
        /// deeper ones.
        /// </summary>
        public static List<CloudBlobDirectory> ListDirectories(CloudBlobDirectory folder)
        {
            if (folder == null)
                return new List<CloudBlobDirectory>();

            List<CloudBlobDirectory> subFolders = new List<CloudBlobDirectory>();
            foreach (IListBlobItem item in folder.ListBlobs())
            {
                if (item is CloudBlobDirectory)
                    subFolders.Add(item as CloudBlobDirectory);
            }
            return subFolders;
        }

        public static List<CloudBlobDirectory> ListDirectories(StorageAccountSettings creds, string containerName)
        {
            CloudBlobContainer container = GetContainer(creds, containerName);
            if (container == null)
                return new List<CloudBlobDirectory>();

            List<CloudBlobDirectory> subFolders = new List<CloudBlobDirectory>();
            foreach (IListBlobItem item in container.ListBlobs())
            {
                if (item is CloudBlobDirectory)
                    subFolders.Add(item as CloudBlobDirectory);
            }
            return subFolders;
        }

        public static List<CloudBlobDirectory> ListDirectories(StorageAccountSettings creds, string containerName, string directoryPath)
        {
            CloudBlobDirectory folder = GetDirectory(creds, containerName, directoryPath);
            if (folder == null)
                return new List<CloudBlobDirectory>();

            List<CloudBlobDirectory> subFolders = new List<CloudBlobDirectory>();
            foreach (IListBlobItem item in folder.ListBlobs())
            {
                if (item is CloudBlobDirectory)
                    subFolders.Add(item as CloudBlobDirectory);
            }
            return subFolders;
        }

        public static List<CloudBlockBlob> ListBlockBlobs(StorageAccountSettings creds, string containerName)
        {
            CloudBlobContainer container = GetContainer(creds, containerName);
            if (container == null)
                return new List<CloudBlockBlob>();

            List<CloudBlockBlob> blobs = new List<CloudBlockBlob>();
            foreach (IListBlobItem item in container.ListBlobs())
            {
                if (item is CloudBlockBlob)
                    blobs.Add(item as CloudBlockBlob);
            }
            return blobs;
        }

        public static List<CloudBlockBlob> ListBlockBlobs(CloudBlobDirectory directory)
        {
            if (directory == null)
                return new List<CloudBlockBlob>();

            List<CloudBlockBlob> blobs = new List<CloudBlockBlob>();
            foreach (IListBlobItem item in directory.ListBlobs())
            {
                if (item is CloudBlockBlob)
                    blobs.Add(item as CloudBlockBlob);
            }
            return blobs;
        }

        public delegate byte[] BytesTransform(byte[] data);

        /// <summary>
        /// Moves within one container by copying and then deleting. If the blob delete finds
        /// nothing, the source was copied as a directory, so the directory tree is removed instead.
        /// A failed copy leaves the source in place.
        /// </summary>
        public static bool MoveBlob(StorageAccountSettings creds, string containerName, string currentPath, string newPath)
        {
            if (String.IsNullOrEmpty(currentPath) || String.IsNullOrEmpty(newPath))
                return false;

            if (CopyBlob(creds, containerName, currentPath, containerName, newPath))
            {
                if (!DeleteBlob(creds, containerName, currentPath))
                {
                    return DeleteDirectory(creds, containerName, currentPath);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Strips leading slashes and the LocalAccount prefix, then removes rootPath when it is a
        /// prefix. For example, root "docs" and path "/docs/a/b" give "docs/a/b", then "/a/b", then
        /// "a/b". When the path does not start with rootPath, rootPath itself is returned trimmed
        /// of slashes.
        /// </summary>
        public static string GetRelativePath(string rootPath, string path)
        {
            path = path.TrimStart('/');

            if (!string.IsNullOrEmpty(LocalAccount))
            {
                if (path.StartsWith(LocalAccount))
                {
                    path = path.Remove(0, LocalAccount.Length + 1);
                }
            }

            string relativePath = rootPath;
            if (path.StartsWith(relativePath))
                relativePath = path.Substring(relativePath.Length, path.Length - relativePath.Length);

            return relativePath.Trim('/');
        }

        /// <summary>
        /// fileName is the local source file and targetName the blob name. The content type is set
        /// in a second request, after the upload, and only when a MIME type was found.
        /// </summary>
        public static bool UploadFile(StorageAccountSettings creds, string containerName, string fileName, string targetName)
        {
            CloudBlockBlob blob = GetBlob(creds, containerName, targetName, true);
            if(blob == null)
                return false;

            blob.UploadFromFile(fileName);
            string mimeType = AppDirectories.GetFileTypeDescription(fileName);

            if (mimeType == Constants.MimeTypeNotFound)
                return true;

            blob.Properties.ContentType = mimeType;
            blob.SetProperties();

            return true;
        }

        /// <summary>
        /// Creates the container if needed. A zero-length array uploads an empty blob.
        /// </summary>
        public static bool UploadBytes(StorageAccountSettings creds, string containerName, string fileName, byte[] blobContent)
        {
            CloudBlockBlob blob = GetBlob(creds, containerName, fileName, true);
            if (blob == null)
                return false;

            blob.UploadFromByteArray(blobContent, 0, blobContent.Length);
            return true;
        }

        public static bool UploadStream(StorageAccountSettings creds, string containerName, string fileName, Stream blobContent)
        {
            CloudBlockBlob blob = GetBlob(creds, containerName, fileName, true);
            if (blob == null)
                return false;

            // Reads from the stream's current position, so callers should rewind a stream they
            // have just written.
            blob.UploadFromStream(blobContent);
            return true;
        }

        /// <summary>
        /// The listing is materialised so that at least one request is actually sent. Any
        /// exception, including bad credentials or an unreachable endpoint, gives false.
        /// </summary>
        public static bool TestConnection(StorageAccountSettings cred)
        {
            try
            {
                List<CloudBlobContainer> containers = new List<CloudBlobContainer>(CreateBlobClient(cred).ListContainers());
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Rewinds and sizes the buffer from Length, so the stream must be seekable. The int cast
        /// limits it to about 2 GB.
        /// </summary>
        public static byte[] StreamToBytes(Stream stream)
        {
            if (stream == null)
                return null;

            stream.Position = 0;
            byte[] buffer = new byte[stream.Length];
            int length = stream.Read(buffer, 0, (int)stream.Length);

            return buffer;
        }
    }
}
