namespace App
{
    /// <summary>
    /// Builds login names for database connections.
    /// </summary>
    public static class UserNameFormatter
    {
        /// <summary>
        /// "DOMAIN\user" when a domain is given and the user name holds none, else the user name.
        /// </summary>
        public static string FormatUserName(string domain, string userName)
        {
            userName = userName ?? string.Empty;
            if (string.IsNullOrEmpty(domain) || userName.Length == 0 || userName.IndexOf('\\') >= 0 || userName.IndexOf('@') >= 0)
            {
                return userName;
            }
            return domain + "\\" + userName;
        }
    }
}
