// Stands in for Microsoft.WindowsAzure.StorageClient.CloudBlob of the old Azure StorageClient library (not served):
// a blob reached through its address (a shared access signature in its query), written through the served
// WindowsAzure.Storage package; a refused request becomes the old library's StorageClientException.
using System;
using System.Net;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;

namespace Microsoft.WindowsAzure.StorageClient
{
    /// <summary>
    /// A blob of a storage account.
    /// </summary>
    public class CloudBlob
    {
        private readonly CloudBlockBlob blob;

        /// <summary>Creates the blob at the absolute address given (with its signature, if any).</summary>
        public CloudBlob(string blobAbsoluteUri)
        {
            this.blob = new CloudBlockBlob(new Uri(blobAbsoluteUri));
        }

        /// <summary>Writes the text (UTF-8) as the blob's content.</summary>
        public void UploadText(string content)
        {
            try
            {
                this.blob.UploadText(content);
            }
            catch (StorageException e)
            {
                throw StorageClientException.FromStatus((HttpStatusCode)e.RequestInformation.HttpStatusCode, e.Message, e);
            }
        }
    }
}
