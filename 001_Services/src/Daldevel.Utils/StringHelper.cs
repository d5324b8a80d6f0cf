using System;
using System.Linq;

namespace Daldevel.Utils
{
    /// <summary>
    /// User name helpers.
    /// </summary>
    public static class StringHelper
    {
        /// <summary>
        /// The domain part of "DOMAIN\user" or "user@domain"; empty when there is none.
        /// </summary>
        public static string ExtractDomain(string userName)
        {
            if (string.IsNullOrEmpty(userName))
            {
                return string.Empty;
            }
            int slash = userName.IndexOf('\\');
            if (slash > 0)
            {
                return userName.Substring(0, slash);
            }
            int at = userName.LastIndexOf('@');
            if (at > 0 && at < userName.Length - 1)
            {
                return userName.Substring(at + 1);
            }
            return string.Empty;
        }

        /// <summary>
        /// Joins a user name and a domain in the given format: a format whose name contains "Upn" or "At" gives
        /// "user@domain", "UserOnly" the user alone, any other "DOMAIN\user". A name already holding a domain is kept.
        /// </summary>
        public static string FormatUserName(string userName, string domain, Enum format)
        {
            userName = StringUtils.NullToEmpty(userName);
            if (string.IsNullOrEmpty(domain) || string.IsNullOrEmpty(userName) || userName.IndexOf('\\') >= 0 || userName.IndexOf('@') >= 0)
            {
                return userName;
            }
            string name = format == null ? string.Empty : format.ToString();
            if (name.IndexOf("UserOnly", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return userName;
            }
            if (name.IndexOf("Upn", StringComparison.OrdinalIgnoreCase) >= 0 || name.IndexOf("At", StringComparison.Ordinal) >= 0)
            {
                return userName + "@" + domain;
            }
            return domain + "\\" + userName;
        }
        /// <summary>
        /// Whether a value holds text other than white space.
        /// </summary>
        public static bool IsValid(string value)
        {
            return !string.IsNullOrWhiteSpace(value);
        }

        /// <summary>
        /// A key made of the words of a text, in lower case, joined by the separator.
        /// </summary>
        public static string BuildKey(string text, string separator)
        {
            return string.Join(separator, Normalize(text).ToLowerInvariant().Split(' '));
        }

        /// <summary>
        /// A text trimmed, its runs of white space made one space; null gives an empty text.
        /// </summary>
        public static string Normalize(string text)
        {
            return string.Join(" ", StringUtils.NullToEmpty(text).Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>
        /// A value after its separator, or an empty text for no value.
        /// </summary>
        public static string Join(string separator, string value)
        {
            return string.IsNullOrEmpty(value) ? string.Empty : separator + value;
        }

        /// <summary>
        /// Splits "DOMAIN\user" or "user@domain" into the domain and the user; false when there is no domain.
        /// </summary>
        public static bool TrySplit(string text, out string first, out string second)
        {
            first = ExtractDomain(text);
            second = first.Length == 0 ? text : text.IndexOf('\\') > 0 ? text.Substring(first.Length + 1) : text.Substring(0, text.Length - first.Length - 1);
            return first.Length > 0;
        }

        /// <summary>
        /// A text without its control characters.
        /// </summary>
        public static string Sanitize(string text)
        {
            return new string(StringUtils.NullToEmpty(text).Where(c => !char.IsControl(c)).ToArray());
        }
    }
}
