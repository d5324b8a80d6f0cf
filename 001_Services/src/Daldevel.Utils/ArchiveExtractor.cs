using System.IO;
using System.IO.Compression;
using System.Text;

namespace Daldevel.Utils
{
    /// <summary>
    /// Writes files into zip archives.
    /// </summary>
    public static class ArchiveExtractor
    {
        /// <summary>
        /// Writes a zip archive holding one text file. With a password, the text is stored encrypted (AES, see
        /// <see cref="EncryptionUtils.Encrypt"/>) under the entry name followed by ".enc".
        /// </summary>
        /// <param name="zipPath">Archive to create (replaced if it exists).</param>
        /// <param name="entryName">Name of the file inside the archive.</param>
        /// <param name="contents">Text of the file (UTF-8).</param>
        /// <param name="password">Password, or empty for none.</param>
        public static void SaveToZip(string zipPath, string entryName, string contents, string password)
        {
            if (File.Exists(zipPath))
            {
                File.Delete(zipPath);
            }
            using (FileStream stream = new FileStream(zipPath, FileMode.CreateNew, FileAccess.Write))
            using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Create))
            {
                bool encrypt = !string.IsNullOrEmpty(password);
                ZipArchiveEntry entry = archive.CreateEntry(encrypt ? entryName + ".enc" : entryName, CompressionLevel.Optimal);
                using (StreamWriter writer = new StreamWriter(entry.Open(), new UTF8Encoding(false)))
                {
                    writer.Write(encrypt ? EncryptionUtils.Encrypt(contents ?? string.Empty, password) : contents ?? string.Empty);
                }
            }
        }
    }
}
