using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Daldevel.Utils
{
    /// <summary>
    /// File and folder helpers.
    /// </summary>
    public static class FileUtils
    {
        #region Paths

        /// <summary>
        /// Combines two path parts (null parts count as empty).
        /// </summary>
        public static string Combine(string path1, string path2)
        {
            return Path.Combine(path1 ?? string.Empty, (path2 ?? string.Empty).TrimStart('/', '\\'));
        }

        /// <summary>
        /// Combines three path parts (null parts count as empty).
        /// </summary>
        public static string Combine(string path1, string path2, string path3)
        {
            return Combine(Combine(path1, path2), path3);
        }

        /// <summary>
        /// Appends the directory separator unless the path already ends with one.
        /// </summary>
        public static string IncludeTraillingSlash(string path)
        {
            return StringUtils.EnsureTraillingSlash(path);
        }

        /// <summary>
        /// Full path of <paramref name="path"/>, or the path itself when it cannot be resolved.
        /// </summary>
        public static string GetFullPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }
            try
            {
                return Path.GetFullPath(path);
            }
            catch (ArgumentException)
            {
                return path;
            }
            catch (NotSupportedException)
            {
                return path;
            }
        }

        /// <summary>
        /// Lower-case extension of a file name, with its dot ("" when there is none).
        /// </summary>
        public static string GetExtension(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return string.Empty;
            }
            string name = fileName.Replace('\\', '/');
            int slash = name.LastIndexOf('/');
            int dot = name.LastIndexOf('.');
            if (dot < 0 || dot < slash)
            {
                return string.Empty;
            }
            return name.Substring(dot).ToLowerInvariant();
        }

        /// <summary>
        /// Removes characters that are illegal in a file name.
        /// </summary>
        public static string TrimIllegalFileChars(string fileName)
        {
            return TrimIllegalChars(fileName, string.Empty, Path.GetInvalidFileNameChars().Concat(new[] { '/', '\\', ':', '*', '?', '"', '<', '>', '|' }).ToArray());
        }

        /// <summary>
        /// Removes characters that are illegal in a path.
        /// </summary>
        public static string TrimIllegalPathChars(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }
            char[] illegal = Path.GetInvalidPathChars().Concat(new[] { '"', '<', '>', '|' }).ToArray();
            return new string(path.Where(c => Array.IndexOf(illegal, c) < 0 && c >= ' ').ToArray());
        }

        /// <summary>
        /// Replaces each illegal file-name character (and each of <paramref name="additionalChars"/>) by <paramref name="replacement"/>.
        /// </summary>
        public static string TrimIllegalChars(string text, string replacement, char[] additionalChars)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            char[] illegal = additionalChars ?? Path.GetInvalidFileNameChars().Concat(new[] { '/', '\\', ':', '*', '?', '"', '<', '>', '|' }).ToArray();
            if (additionalChars != null)
            {
                illegal = illegal.Concat(Path.GetInvalidFileNameChars()).ToArray();
            }
            System.Text.StringBuilder sb = new System.Text.StringBuilder(text.Length);
            foreach (char c in text)
            {
                if (Array.IndexOf(illegal, c) >= 0 || c < ' ')
                {
                    sb.Append(replacement ?? string.Empty);
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        #endregion

        #region Files

        /// <summary>
        /// True if the name is not empty and the file exists.
        /// </summary>
        public static bool FileIsValid(string fileName)
        {
            return !string.IsNullOrEmpty(fileName) && File.Exists(fileName);
        }

        /// <summary>
        /// Size of a file in bytes, 0 when it does not exist.
        /// </summary>
        public static long GetFileSize(string fileName)
        {
            if (!FileIsValid(fileName))
            {
                return 0;
            }
            return new FileInfo(fileName).Length;
        }

        /// <summary>
        /// Version text of an assembly or executable file; for other files the first version number found in their
        /// text (a readme); empty when there is none.
        /// </summary>
        public static string GetFileVersion(string fileName)
        {
            if (!FileIsValid(fileName))
            {
                return string.Empty;
            }
            try
            {
                FileVersionInfo info = FileVersionInfo.GetVersionInfo(fileName);
                if (!string.IsNullOrEmpty(info.FileVersion))
                {
                    return info.FileVersion.Split(' ')[0];
                }
            }
            catch (Exception)
            {
            }
            try
            {
                using (StreamReader reader = new StreamReader(fileName, true))
                {
                    char[] buffer = new char[4096];
                    int read = reader.Read(buffer, 0, buffer.Length);
                    System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(new string(buffer, 0, read), @"\d+\.\d+(\.\d+){0,2}");
                    if (match.Success)
                    {
                        return match.Value;
                    }
                }
            }
            catch (IOException)
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// Reads a whole file as bytes.
        /// </summary>
        public static byte[] ReadAllBytes(string fileName)
        {
            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            using (MemoryStream memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        /// <summary>
        /// Reads a whole text file, even while another process has it open.
        /// </summary>
        public static string ReadAllText(string fileName)
        {
            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            using (StreamReader reader = new StreamReader(stream, true))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Sets or clears the read-only attribute of a file.
        /// </summary>
        public static void SetFileReadOnly(string fileName, bool readOnly)
        {
            if (!FileIsValid(fileName))
            {
                return;
            }
            FileAttributes attributes = File.GetAttributes(fileName);
            attributes = readOnly ? attributes | FileAttributes.ReadOnly : attributes & ~FileAttributes.ReadOnly;
            File.SetAttributes(fileName, attributes);
        }

        /// <summary>
        /// A description of the type of a file or folder ("Folder", "TXT File", ...).
        /// </summary>
        public static string GetFileTypeName(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return string.Empty;
            }
            if (Directory.Exists(path))
            {
                return "Folder";
            }
            string extension = GetExtension(path).TrimStart('.');
            return string.IsNullOrEmpty(extension) ? "File" : extension.ToUpperInvariant() + " File";
        }

        #endregion

        #region Folders

        /// <summary>
        /// Creates a folder and its parents.
        /// </summary>
        /// <param name="path">The folder.</param>
        /// <param name="catchErrors">True to return false when the folder cannot be created rather than throw.</param>
        /// <returns>True when the folder exists afterwards.</returns>
        public static bool CreateDirectory(string path, bool catchErrors)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }
            try
            {
                Directory.CreateDirectory(path);
                return true;
            }
            catch (Exception ex) when (catchErrors && (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException))
            {
                return false;
            }
        }

        /// <summary>
        /// Copies the files and sub-folders of a folder into another; existing files are kept unless <paramref name="overwrite"/>.
        /// </summary>
        public static void CopyDirectoryContent(string sourceDirectory, string destinationDirectory, bool overwrite)
        {
            Directory.CreateDirectory(destinationDirectory);
            foreach (string file in Directory.GetFiles(sourceDirectory))
            {
                string target = Path.Combine(destinationDirectory, Path.GetFileName(file));
                if (overwrite || !File.Exists(target))
                {
                    File.Copy(file, target, overwrite);
                }
            }
            foreach (string directory in Directory.GetDirectories(sourceDirectory))
            {
                CopyDirectoryContent(directory, Path.Combine(destinationDirectory, Path.GetFileName(directory)), overwrite);
            }
        }

        /// <summary>
        /// Deletes the content of a folder.
        /// </summary>
        /// <param name="path">The folder.</param>
        /// <param name="recursive">Also empty and delete the sub-folders.</param>
        /// <param name="force">Clear the read-only attribute of files before deleting them.</param>
        /// <param name="ignoreErrors">Carry on when a file cannot be deleted.</param>
        /// <param name="deleteRoot">Delete the folder itself once empty.</param>
        /// <param name="excludedExtensions">Extensions (".ext") of the files to keep.</param>
        /// <param name="excludedDirectories">Folders to keep (full paths or names).</param>
        /// <param name="excludedFiles">Files to keep (full paths or names).</param>
        /// <returns>True when everything that had to go was deleted.</returns>
        public static bool DeleteDirectory(string path, bool recursive, bool force, bool ignoreErrors, bool deleteRoot, string[] excludedExtensions, string[] excludedDirectories, string[] excludedFiles)
        {
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
            {
                return true;
            }
            bool result = true;
            bool keptSomething = false;
            foreach (string file in Directory.GetFiles(path))
            {
                if (IsExcluded(file, excludedFiles) || (excludedExtensions != null && excludedExtensions.Any(e => string.Equals(e, Path.GetExtension(file), StringComparison.OrdinalIgnoreCase))))
                {
                    keptSomething = true;
                    continue;
                }
                try
                {
                    if (force)
                    {
                        File.SetAttributes(file, FileAttributes.Normal);
                    }
                    File.Delete(file);
                }
                catch (Exception)
                {
                    result = false;
                    keptSomething = true;
                    if (!ignoreErrors)
                    {
                        throw;
                    }
                }
            }
            if (recursive)
            {
                foreach (string directory in Directory.GetDirectories(path))
                {
                    if (IsExcluded(directory, excludedDirectories))
                    {
                        keptSomething = true;
                        continue;
                    }
                    if (!DeleteDirectory(directory, true, force, ignoreErrors, true, excludedExtensions, excludedDirectories, excludedFiles))
                    {
                        result = false;
                    }
                    if (Directory.Exists(directory))
                    {
                        keptSomething = true;
                    }
                }
            }
            if (deleteRoot && !keptSomething && Directory.GetFileSystemEntries(path).Length == 0)
            {
                try
                {
                    Directory.Delete(path, false);
                }
                catch (Exception)
                {
                    result = false;
                    if (!ignoreErrors)
                    {
                        throw;
                    }
                }
            }
            return result;
        }

        private static bool IsExcluded(string path, string[] excluded)
        {
            if (excluded == null || excluded.Length == 0)
            {
                return false;
            }
            string full = Path.GetFullPath(path).TrimEnd('/', '\\');
            string name = Path.GetFileName(full);
            foreach (string item in excluded)
            {
                if (string.IsNullOrEmpty(item))
                {
                    continue;
                }
                if (item.IndexOfAny(new[] { '/', '\\' }) >= 0)
                {
                    if (string.Equals(Path.GetFullPath(item).TrimEnd('/', '\\'), full, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
                else if (string.Equals(item, name, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        #endregion
    }
}
