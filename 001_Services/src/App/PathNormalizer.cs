using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace App
{
    /// <summary>
    /// Resolves the variables an entry's fields may hold ($HOST$, $USERNAME$, %ENV%...) and normalizes paths and
    /// host names.
    /// </summary>
    public static class PathNormalizer
    {
        /// <summary>Variable replaced by the entry's host.</summary>
        public const string HostVariable = "$HOST$";

        /// <summary>Variable replaced by the entry's host without its domain part.</summary>
        public const string ShortHostVariable = "$HOST_SHORT$";

        /// <summary>Variable replaced by the host used for remote management.</summary>
        public const string RemoteManagementHostVariable = "$REMOTE_MANAGEMENT_HOST$";

        private const int MaxDepth = 5;
        private static readonly Regex VariablePattern = new Regex(@"\$[A-Z][A-Z0-9_]*\$", RegexOptions.Compiled);

        #region Variables

        private static string ValueOf(string variable, Connection connection, bool includePassword)
        {
            switch (variable)
            {
                case "$WINDOWS_USERNAME$": return Environment.UserName;
                case "$WINDOWS_DOMAIN$": return Environment.UserDomainName;
                case "$MACHINE_NAME$": return Environment.MachineName;
                case "$DATE$": return DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                case "$TIME$": return DateTime.Now.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
                case "$DATE_TIME$": return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                case "$MY_DOCUMENTS$": return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                case "$DESKTOP$": return Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                case "$APPDATA$": return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                case "$HOME$": return Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                case "$TEMP$": return Path.GetTempPath().TrimEnd(Path.DirectorySeparatorChar);
            }
            if (connection == null)
            {
                return null;
            }
            switch (variable)
            {
                case HostVariable: return connection.Host;
                case RemoteManagementHostVariable: return connection.Host;
                case ShortHostVariable: return GetShortHostName(connection.Host);
                case "$PORT$": return connection.HostPort > 0 ? connection.HostPort.ToString(CultureInfo.InvariantCulture) : string.Empty;
                case "$NAME$":
                case "$CONNECTION_NAME$": return connection.Name;
                case "$CONNECTION_ID$": return connection.ID.ToString();
                case "$GROUP$": return connection.Group;
                case "$USERNAME$": return connection.UserName;
                case "$DOMAIN$": return connection.Domain;
                case "$URL$": return connection.Url;
                case "$DESCRIPTION$": return connection.Description;
                case "$PASSWORD$": return includePassword ? connection.ClearTextPassword : null;
            }
            return null;
        }

        private static string Resolve(string text, Connection connection, bool includePassword, bool expandEnvironment, int depth)
        {
            if (string.IsNullOrEmpty(text) || depth > MaxDepth)
            {
                return text ?? string.Empty;
            }
            string result = VariablePattern.Replace(text, match =>
            {
                string value = ValueOf(match.Value, connection, includePassword);
                if (value == null)
                {
                    return match.Value;
                }
                // A value may itself hold variables (a host "$NAME$.domain.com").
                return value.IndexOf('$') >= 0 && value != match.Value ? Resolve(value, connection, includePassword, expandEnvironment, depth + 1) : value;
            });
            if (expandEnvironment && result.IndexOf('%') >= 0)
            {
                result = Environment.ExpandEnvironmentVariables(result);
            }
            return result;
        }

        /// <summary>
        /// Replaces the variables of a text with the entry's values and the environment's.
        /// </summary>
        /// <param name="text">Text holding variables.</param>
        /// <param name="includePassword">Replace $PASSWORD$ by the entry's password too.</param>
        /// <param name="connection">The entry (may be null: environment variables only).</param>
        /// <param name="depth">Nesting level of the resolution (0 for a first call).</param>
        public static string ResolveVariables(string text, bool includePassword, Connection connection, int depth)
        {
            return Resolve(text, connection, includePassword, true, depth);
        }

        /// <summary>
        /// Replaces the variables of a text with the entry's values; <paramref name="expandEnvironment"/> also expands %VARIABLES%.
        /// </summary>
        public static string ResolveVariables(string text, Connection connection, int depth, bool expandEnvironment)
        {
            return Resolve(text, connection, false, expandEnvironment, depth);
        }

        /// <summary>
        /// Same as <see cref="ResolveVariables(string, bool, Connection, int)"/>.
        /// </summary>
        public static string ReplaceVariables(string text, bool includePassword, Connection connection, int depth)
        {
            return Resolve(text, connection, includePassword, true, depth);
        }

        /// <summary>
        /// Same as <see cref="ResolveVariables(string, Connection, int, bool)"/>.
        /// </summary>
        public static string Normalize(string text, Connection connection, int depth, bool expandEnvironment)
        {
            return Resolve(text, connection, false, expandEnvironment, depth);
        }

        /// <summary>
        /// A host with its variables resolved and surrounding blanks removed.
        /// </summary>
        public static string NormalizeHost(string host, Connection connection, int depth, bool expandEnvironment)
        {
            return Resolve(host, connection, false, expandEnvironment, depth).Trim();
        }

        /// <summary>
        /// A host with its variables resolved; the entry's own host when the text is empty.
        /// </summary>
        public static string ResolveHost(string host, bool includePassword, Connection connection, int depth)
        {
            if (string.IsNullOrEmpty(host) && connection != null)
            {
                host = connection.Host;
            }
            return Resolve(host, connection, includePassword, true, depth).Trim();
        }

        /// <summary>
        /// Resolves the variables of a macro and escapes, in the values put in their place, the characters that
        /// keystroke sending treats as commands (+ ^ % ~ ( ) { } [ ]), so the values are typed as they are; the
        /// macro's own keys ({ENTER}, +, ...) stay commands.
        /// </summary>
        public static string EncodeSpecialCharacters(string text, Connection connection, int depth, bool expandEnvironment)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text ?? string.Empty;
            }
            return VariablePattern.Replace(text, match => EncodeSpecialCharacters(Resolve(match.Value, connection, false, expandEnvironment, depth)));
        }

        private static string EncodeSpecialCharacters(string resolved)
        {
            StringBuilder sb = new StringBuilder(resolved.Length + 8);
            foreach (char c in resolved)
            {
                switch (c)
                {
                    case '+':
                    case '^':
                    case '%':
                    case '~':
                    case '(':
                    case ')':
                    case '{':
                    case '}':
                    case '[':
                    case ']':
                        sb.Append('{').Append(c).Append('}');
                        break;
                    default:
                        sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }

        #endregion

        #region Entries

        private static Connection ResolveCopy(bool includeChildren, bool includePassword, Connection connection, int depth)
        {
            if (connection == null)
            {
                return null;
            }
            Connection copy = connection.Clone(false, includeChildren);
            copy.Name = Resolve(connection.Name, connection, includePassword, true, depth);
            copy.Host = Resolve(connection.Host, connection, includePassword, true, depth);
            copy.Url = Resolve(connection.Url, connection, includePassword, true, depth);
            copy.UserName = Resolve(connection.UserName, connection, includePassword, true, depth);
            copy.Domain = Resolve(connection.Domain, connection, includePassword, true, depth);
            copy.Description = Resolve(connection.Description, connection, includePassword, true, depth);
            return copy;
        }

        /// <summary>
        /// A copy of the entry with the variables of its fields resolved.
        /// </summary>
        /// <param name="includeChildren">Copy the sub entries too.</param>
        /// <param name="includePassword">Resolve $PASSWORD$ too.</param>
        /// <param name="connection">The entry.</param>
        /// <param name="depth">Nesting level of the resolution (0 for a first call).</param>
        public static Connection ResolveVariables(bool includeChildren, bool includePassword, Connection connection, int depth)
        {
            return ResolveCopy(includeChildren, includePassword, connection, depth);
        }

        /// <summary>
        /// Same as <see cref="ResolveVariables(bool, bool, Connection, int)"/>.
        /// </summary>
        public static Connection ResolveConnection(bool includeChildren, bool includePassword, Connection connection, int depth)
        {
            return ResolveCopy(includeChildren, includePassword, connection, depth);
        }

        /// <summary>
        /// The resolved copy of an entry that a macro runs against.
        /// </summary>
        public static Connection GetMacroConnection(bool includeChildren, bool includePassword, Connection connection, int depth)
        {
            return ResolveCopy(includeChildren, includePassword, connection, depth);
        }

        /// <summary>
        /// The resolved copy of an entry written to an export; its password is removed unless <paramref name="showPassword"/>.
        /// </summary>
        public static Connection GetExportRawDataEntryAdapter(bool includeChildren, bool showPassword, Connection connection, int depth)
        {
            Connection copy = ResolveCopy(includeChildren, showPassword, connection, depth);
            if (copy != null && !showPassword)
            {
                copy.ClearTextPassword = null;
            }
            return copy;
        }

        /// <summary>
        /// A copy of the entry with its variables resolved (passwords left alone).
        /// </summary>
        public static Connection Normalize(Connection connection)
        {
            return ResolveCopy(true, false, connection, 0);
        }

        #endregion

        #region Paths and values

        /// <summary>
        /// A path with its variables, environment variables and leading "~" expanded.
        /// </summary>
        public static string ExpandPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path ?? string.Empty;
            }
            string result = Resolve(path.Trim(), null, false, true, 0);
            if (result == "~" || result.StartsWith("~/", StringComparison.Ordinal))
            {
                result = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + result.Substring(1);
            }
            return result;
        }

        /// <summary>
        /// The folder of a 1Password vault: the path expanded, without a trailing separator or "default" profile folder.
        /// </summary>
        public static string OnePasswordFixPath(string path)
        {
            string folder = ExpandPath(path).TrimEnd('/', '\\');
            return string.Equals(System.IO.Path.GetFileName(folder), "default", StringComparison.Ordinal) ? System.IO.Path.GetDirectoryName(folder) : folder;
        }

        /// <summary>
        /// Same as <see cref="ExpandPath"/>.
        /// </summary>
        public static string Expand(string path)
        {
            return ExpandPath(path);
        }

        /// <summary>
        /// A path with its macros resolved: same as <see cref="ExpandPath"/>.
        /// </summary>
        public static string ResolveMacro(string path)
        {
            return ExpandPath(path);
        }

        /// <summary>
        /// Same as <see cref="ExpandPath"/>.
        /// </summary>
        public static string ReplaceMacros(string path)
        {
            return ExpandPath(path);
        }

        /// <summary>
        /// An expanded, absolute path without a trailing separator (empty for an empty path).
        /// </summary>
        public static string NormalizePath(string path)
        {
            string expanded = ExpandPath(path);
            if (string.IsNullOrEmpty(expanded))
            {
                return string.Empty;
            }
            expanded = Path.DirectorySeparatorChar == '/' ? expanded.Replace('\\', '/') : expanded.Replace('/', '\\');
            string full = FileUtils.GetFullPath(expanded);
            return full.Length > 1 && full != Path.GetPathRoot(full) ? full.TrimEnd(Path.DirectorySeparatorChar) : full;
        }

        /// <summary>
        /// A value (path, user name, password) with its variables resolved: same as <see cref="ExpandPath"/>.
        /// </summary>
        public static string Normalize(string path)
        {
            return ExpandPath(path);
        }

        /// <summary>
        /// The value with environment variables resolved; empty for null.
        /// </summary>
        public static string GetValueOrDefault(string value)
        {
            return Resolve(value, null, false, true, 0);
        }

        /// <summary>
        /// The value as shown to the user: environment variables resolved, blanks trimmed, empty for null.
        /// </summary>
        public static string GetClearValue(string value)
        {
            return Resolve(value, null, false, true, 0).Trim();
        }

        /// <summary>
        /// A host name without its domain part ("server.domain.com" gives "server"); IP addresses are kept whole.
        /// </summary>
        public static string GetShortHostName(string host)
        {
            if (string.IsNullOrEmpty(host))
            {
                return string.Empty;
            }
            string trimmed = host.Trim();
            IPAddress address;
            if (IPAddress.TryParse(trimmed, out address))
            {
                return trimmed;
            }
            int dot = trimmed.IndexOf('.');
            return dot > 0 ? trimmed.Substring(0, dot) : trimmed;
        }

        /// <summary>
        /// The text with its line breaks removed.
        /// </summary>
        public static string RemoveLineBreaks(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text ?? string.Empty;
            }
            return text.Replace("\r\n", string.Empty).Replace("\n", string.Empty).Replace("\r", string.Empty);
        }

        /// <summary>
        /// A text stored encrypted with the program's key, in clear; a text that is not encrypted is returned as is.
        /// </summary>
        public static string Decrypt(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text ?? string.Empty;
            }
            try
            {
                return StringCipher.Decrypt(text, StringCipher.GetDefaultKey());
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                return text;
            }
        }

        #endregion
    }
}
