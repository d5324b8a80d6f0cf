using System;

namespace Daldevel.Utils
{
    /// <summary>
    /// Shows user identifiers.
    /// </summary>
    public static class UserNameHelper
    {
        /// <summary>
        /// The name to show for a user: a name is returned as is, an identifier as its text, nothing for an empty one.
        /// </summary>
        public static string GetUserName(object user)
        {
            if (user == null || user == DBNull.Value)
            {
                return string.Empty;
            }
            if (user is Guid)
            {
                return (Guid)user == Guid.Empty ? string.Empty : ((Guid)user).ToString();
            }
            return Convert.ToString(user, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
