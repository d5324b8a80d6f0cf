// Stands in for Rebex.Legacy.SftpExtensions of the Rebex SFTP library (paid licence, not used): the asynchronous connect of
// the SFTP session stand-in (Sftp.cs).
using System;
using System.Threading.Tasks;
using Rebex.Net;

namespace Rebex.Legacy
{
    /// <summary>
    /// Begin/End forms of the SFTP session's calls.
    /// </summary>
    public static class SftpExtensions
    {
        /// <summary>Starts <see cref="Sftp.Connect"/> in the background (<paramref name="parameters"/> is not used).</summary>
        public static IAsyncResult BeginConnect(this Sftp client, string serverName, int serverPort, object parameters, AsyncCallback callback, object state)
        {
            Task task = Task.Run(() => client.Connect(serverName, serverPort));
            if (callback != null)
            {
                task.ContinueWith(t => callback(t));
            }
            return task;
        }

        /// <summary>Ends <see cref="BeginConnect"/>; throws what the connect threw.</summary>
        public static void EndConnect(this Sftp client, IAsyncResult asyncResult)
        {
            try
            {
                ((Task)asyncResult).Wait();
            }
            catch (AggregateException ex)
            {
                throw ex.InnerException;
            }
        }
    }
}
