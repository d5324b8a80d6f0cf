using System.IO;
using System.IO.Compression;

namespace Daldevel.Utils
{
    /// <summary>
    /// Stream helpers.
    /// </summary>
    public static class StreamUtils
    {
        /// <summary>
        /// The text of a web page, fetched through the program's proxy settings.
        /// </summary>
        public static string ReadFileContentFromWeb(string url)
        {
            using (System.Net.WebClient client = new System.Net.WebClient())
            {
                App.ProxyHelper.ApplyProxySettings(client);
                return client.DownloadString(url);
            }
        }

        /// <summary>
        /// Copies the rest of <paramref name="source"/> into <paramref name="destination"/>.
        /// </summary>
        public static void Copy(this Stream source, Stream destination)
        {
            byte[] buffer = new byte[81920];
            int read;
            while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
            {
                destination.Write(buffer, 0, read);
            }
        }

        /// <summary>
        /// All the bytes of a stream (from the start when it can seek).
        /// </summary>
        public static byte[] ToArray(Stream stream)
        {
            if (stream == null)
            {
                return new byte[0];
            }
            MemoryStream memory = stream as MemoryStream;
            if (memory != null)
            {
                return memory.ToArray();
            }
            if (stream.CanSeek)
            {
                stream.Position = 0;
            }
            using (MemoryStream copy = new MemoryStream())
            {
                Copy(stream, copy);
                return copy.ToArray();
            }
        }

        /// <summary>
        /// All the bytes of a stream (as <see cref="ToArray"/>).
        /// </summary>
        public static byte[] ReadFully(Stream stream)
        {
            return ToArray(stream);
        }

        /// <summary>
        /// A new memory stream, positioned at its start, holding the GZip compression of <paramref name="source"/>.
        /// </summary>
        public static Stream GetCompressedGZipStream(Stream source)
        {
            if (source.CanSeek)
            {
                source.Position = 0;
            }
            MemoryStream result = new MemoryStream();
            using (GZipStream gzip = new GZipStream(result, CompressionLevel.Optimal, true))
            {
                Copy(source, gzip);
            }
            result.Position = 0;
            return result;
        }

        /// <summary>
        /// A new memory stream, positioned at its start, holding the decompressed content of GZip data.
        /// </summary>
        public static Stream GetUncompressedGZipStream(Stream source)
        {
            if (source.CanSeek)
            {
                source.Position = 0;
            }
            MemoryStream result = new MemoryStream();
            using (GZipStream gzip = new GZipStream(source, CompressionMode.Decompress, true))
            {
                Copy(gzip, result);
            }
            result.Position = 0;
            return result;
        }
    }
}
