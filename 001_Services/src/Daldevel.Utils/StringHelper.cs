using System;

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
    }
}
