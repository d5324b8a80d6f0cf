using System.IO;
using System.Text;
using Ionic.Zip;

namespace Daldevel.Utils
{
    /// <summary>
    /// Writes files into zip archives.
    /// </summary>
    public static class ArchiveExtractor
    {
        /// <summary>
        /// The text of a file read in an encoding (by name, "utf-8" ...); null when the file is missing.
        /// </summary>
        public static string ReadFileText(string path, string encodingName)
        {
            return File.Exists(path) ? File.ReadAllText(path, Encoding.GetEncoding(encodingName)) : null;
        }

        /// <summary>
        /// Writes a zip archive holding one text file. With a password, the file is encrypted in the archive
        /// (WinZip AES-256, readable by the usual archive tools).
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
            using (ZipFile zip = new ZipFile(Encoding.UTF8))
            {
                if (!string.IsNullOrEmpty(password))
                {
                    zip.Password = password;
                    zip.Encryption = EncryptionAlgorithm.WinZipAes256;
                }
                zip.AddEntry(entryName, contents ?? string.Empty, new UTF8Encoding(false));
                zip.Save(zipPath);
            }
        }
    }
}
