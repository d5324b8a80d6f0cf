// Stands in for Microsoft.WindowsAzure.StorageClient.StorageErrorCode of the old Azure StorageClient library
// (not served): the kind of error a storage request ended with.
namespace Microsoft.WindowsAzure.StorageClient
{
    /// <summary>
    /// Kind of storage error.
    /// </summary>
    public enum StorageErrorCode
    {
        /// <summary>No error.</summary>
        None = 0,
        /// <summary>The request's signature or credentials were refused (HTTP 401/403).</summary>
        AuthenticationFailure,
        /// <summary>The blob or container does not exist (HTTP 404).</summary>
        ResourceNotFound,
        /// <summary>The server failed (HTTP 5xx).</summary>
        ServiceInternalError,
        /// <summary>The request timed out.</summary>
        ServiceTimeout,
        /// <summary>The request was malformed (HTTP 400).</summary>
        BadRequest,
        /// <summary>Any other error.</summary>
        TransportError
    }
}
