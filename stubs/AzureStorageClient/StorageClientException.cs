// Stands in for Microsoft.WindowsAzure.StorageClient.StorageClientException of the old Azure StorageClient
// library (not served): the error a storage request ended with, with its kind and HTTP status.
using System;
using System.Net;

namespace Microsoft.WindowsAzure.StorageClient
{
    /// <summary>
    /// A storage request failed.
    /// </summary>
    [Serializable]
    public class StorageClientException : Exception
    {
        /// <summary>Creates the exception with its kind, message and HTTP status.</summary>
        public StorageClientException(StorageErrorCode errorCode, string message, HttpStatusCode statusCode, Exception innerException)
            : base(message, innerException)
        {
            this.ErrorCode = errorCode;
            this.StatusCode = statusCode;
        }

        /// <summary>Kind of error.</summary>
        public StorageErrorCode ErrorCode { get; private set; }

        /// <summary>HTTP status of the failed request.</summary>
        public HttpStatusCode StatusCode { get; private set; }

        /// <summary>
        /// The exception matching an HTTP status (401/403: authentication, 404: not found, 5xx: server).
        /// </summary>
        public static StorageClientException FromStatus(HttpStatusCode statusCode, string message, Exception innerException)
        {
            StorageErrorCode code;
            int status = (int)statusCode;
            if (status == 401 || status == 403)
            {
                code = StorageErrorCode.AuthenticationFailure;
            }
            else if (status == 404)
            {
                code = StorageErrorCode.ResourceNotFound;
            }
            else if (status == 400)
            {
                code = StorageErrorCode.BadRequest;
            }
            else if (status == 408)
            {
                code = StorageErrorCode.ServiceTimeout;
            }
            else if (status >= 500)
            {
                code = StorageErrorCode.ServiceInternalError;
            }
            else
            {
                code = StorageErrorCode.TransportError;
            }
            return new StorageClientException(code, message, statusCode, innerException);
        }
    }
}
