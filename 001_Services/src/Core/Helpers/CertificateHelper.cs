/*
 * Produces an unencrypted copy of an encrypted RSA private key by running /usr/bin/openssl twice.
 * ConvertFile checks the input file and makes a fresh GUID-named directory under the temp path. It
 * then takes a file name from the first line of the key's text dump and runs openssl rsa in that
 * directory to write the key under that name, returning its path. The passphrase goes to each
 * process's standard input rather than onto the command line.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Diagnostics;

namespace App
{
    public static class ExternalFileConverter
    {
        /// <summary>
        /// Decrypt a private key,
        /// write the unencrypted RSA private key to a file in directoryPath,
        /// returns the file path on success, null otherwise
        /// </summary>
        /// <param name="pemFilePath"></param>
        /// <param name="passphrase"></param>
        /// <param name="directoryPath">directory that contains the decrypted file</param>
        public static string ConvertFile(string pemFilePath, string passphrase, out string directoryPath)
        {
            // A missing input returns null with directoryPath also null. Later failures return
            // null while directoryPath still names the created directory.
            if (!File.Exists(pemFilePath))
            {
                directoryPath = null;
                return null;
            }

            var path = Path.GetTempPath();

            //the directory will contain one unencrypted key file.
            directoryPath = Path.Combine(path, Guid.NewGuid().ToString());
            DirectoryInfo directory = Directory.CreateDirectory(directoryPath);

            var commonName = Certificate_GetSubjectCommonName(pemFilePath, passphrase);

            if (String.IsNullOrEmpty(commonName))
            {
                return null;
            }

            // The output name is relative, so WorkingDirectory is what places the file inside
            // directoryPath.
            var p = Process.Start(new ProcessStartInfo()
            {
                FileName = "/usr/bin/openssl",
                Arguments = String.Format("rsa -in \"{0}\" -passin stdin -out \"{1}\"", EscapeArgument(pemFilePath), EscapeArgument(commonName)),
                UseShellExecute = false,
                RedirectStandardInput = true,
                WorkingDirectory = directoryPath
            });

            // Closing standard input after the passphrase line ends openssl's input. WaitForExit
            // ensures the file is written before the existence check.
            p.StandardInput.WriteLine(passphrase);
            p.StandardInput.Close();

            p.WaitForExit();

            //verify file exists
            var decryptedFilePath = Path.Combine(directoryPath, commonName);

            if (!File.Exists(decryptedFilePath))
            {
                return null;
            }

            return decryptedFilePath;
        }

        private static string Certificate_GetSubjectCommonName(string pemFilePath, string passphrase)
        {
            var openssl = Process.Start(new ProcessStartInfo()
            {
                FileName = "/usr/bin/openssl",
                Arguments = String.Format("rsa -in \"{0}\" -passin stdin -noout -text", EscapeArgument(pemFilePath)),
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            });

            openssl.StandardInput.WriteLine(passphrase);
            openssl.StandardInput.Close();

            openssl.WaitForExit();

            // Only the first line of the -noout -text output is returned; a null or empty line
            // makes ConvertFile return null.
            return openssl.StandardOutput.ReadLine();
        }

        private static string EscapeArgument(string value)
        {
            if (value == null)
            {
                return null;
            }

            // Only double quotes are escaped, with a backslash, because each argument is wrapped
            // in double quotes in the format string.
            return value.Replace("\"", "\\\"");
        }
    }
}
