/*
 * Locates embedded manifest resources by name, then either copies one to a file on disk or reads
 * it as text. ExtractResourceToFile looks only in the executing assembly and then the entry
 * assembly. FindResourceStream scans every non-dynamic assembly loaded in the current domain and
 * returns the first match. Both ReadResourceText overloads build on that search and return null
 * when nothing is found.
 */
namespace App {
    using System;
    using System.IO;
    using System.Reflection;
    using System.Text;
    
    using Daldevel.Utils;
    
    public static class ResourceHelper
    {
        public static string UnusedText01;
        public static string UnusedText02;
        public static string UnusedText03;
        public static string UnusedText04;
        public static string UnusedText05;
        public static string UnusedText06;
        public static string UnusedText07;
        public static string UnusedText08;
        public static string UnusedText09;
        public static string UnusedText10;
        public static string UnusedText11;
        public static string UnusedText12;
        public static string UnusedText13;
        public static string UnusedText14;
        public static string UnusedText15;
        
        public static void ExtractResourceToFile(string fileName, string resourceName)
        {
            Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
            // The entry assembly is tried second, so a resource of the same name in the executing
            // assembly takes precedence.
            if (stream == null) {
                stream = Assembly.GetEntryAssembly().GetManifestResourceStream(resourceName);
            }
            if (stream == null) {
                // When the resource is missing, the error is logged and the method returns without
                // creating the target file.
                Diagnostics2.Dialogs.LogError(String.Format(Messages.UnableToFindTheEmbeddedX, fileName), false);
                return;
            }
            // File.Create overwrites any existing file at that path.
            using (FileStream fileStream = File.Create(fileName)) {
                StreamUtils.Copy(stream, fileStream);
            }
        }

        public static Stream FindResourceStream(string resourceName)
        {
            if (String.IsNullOrEmpty(resourceName)) {
                return null;
            }
            Stream stream = null;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies()) {
                // Dynamic assemblies are skipped because GetManifestResourceStream is not
                // supported on them.
                if (assembly.IsDynamic) {
                    continue;
                }
                stream = assembly.GetManifestResourceStream(resourceName);
                // With duplicate resource names, the first assembly in GetAssemblies order wins.
                if (stream != null) {
                    break;
                }
            }
            return stream;
        }

        public static string ReadResourceText(string resourceName)
        {
            return ReadResourceText(resourceName, (Encoding) null);
        }

        public static string ReadResourceText(string resourceName, Encoding encoding)
        {
            // Disposing the reader also closes this stream, so the caller never holds it open.
            Stream stream = FindResourceStream(resourceName);
            if (stream == null) {
                return null;
            }
            if (encoding == null) {
                // Passing true makes the reader detect the encoding from a byte order mark,
                // falling back to UTF-8 when there is none.
                using (StreamReader reader = new StreamReader(stream, true)) {
                    return reader.ReadToEnd();
                }
            }
            using (StreamReader encodedReader = new StreamReader(stream, encoding)) {
                return encodedReader.ReadToEnd();
            }
        }
    }
}
