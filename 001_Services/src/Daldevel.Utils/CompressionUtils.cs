using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Daldevel.Utils
{
    /// <summary>
    /// Compresses texts into base64 strings (GZip) and back.
    /// </summary>
    public static class CompressionUtils
    {
        /// <summary>
        /// GZip-compresses the UTF-8 bytes of a text and returns them as base64.
        /// </summary>
        public static string CompressStringBase64(string text, CompressionUtilsMode mode)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
            using (MemoryStream output = new MemoryStream())
            {
                using (GZipStream gzip = new GZipStream(output, mode == CompressionUtilsMode.Best ? CompressionLevel.Optimal : CompressionLevel.Fastest, true))
                {
                    gzip.Write(bytes, 0, bytes.Length);
                }
                return Convert.ToBase64String(output.ToArray());
            }
        }

        /// <summary>
        /// Reverses <see cref="CompressStringBase64"/>.
        /// </summary>
        public static string DecompressBase64AsString(string base64, CompressionUtilsMode mode)
        {
            if (string.IsNullOrEmpty(base64))
            {
                return string.Empty;
            }
            byte[] bytes = Convert.FromBase64String(base64);
            using (MemoryStream input = new MemoryStream(bytes))
            using (GZipStream gzip = new GZipStream(input, CompressionMode.Decompress))
            using (StreamReader reader = new StreamReader(gzip, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
