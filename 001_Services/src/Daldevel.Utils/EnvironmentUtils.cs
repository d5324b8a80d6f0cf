using System;

namespace Daldevel.Utils
{
    /// <summary>
    /// Facts about the machine and the user running the program.
    /// </summary>
    public static class EnvironmentUtils
    {
        /// <summary>
        /// Name of this machine.
        /// </summary>
        public static string MachineName
        {
            get { return Environment.MachineName; }
        }

        /// <summary>
        /// Name of the user running the program (with the domain when there is one other than the machine).
        /// </summary>
        public static string UserName
        {
            get
            {
                string domain = Environment.UserDomainName;
                if (string.IsNullOrEmpty(domain) || string.Equals(domain, Environment.MachineName, StringComparison.OrdinalIgnoreCase))
                {
                    return Environment.UserName;
                }
                return domain + "\\" + Environment.UserName;
            }
        }
    }
}
