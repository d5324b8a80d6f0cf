/*
 * Decides whether sub-connections may be used. They never are in the free edition. Otherwise the
 * data source's AllowSubConnection setting decides: False denies, Default defers to the current
 * user's restriction, and any other value allows.
 */
using Daldevel.RemoteDesktopManager;

namespace App
{
    public static class SubConnectionPolicy
    {
        public static bool IsSubConnectionAllowed
        {
            get
            {
                if (LicenseManager.IsFreeEdition)
                {
                    return false;
                }

                switch (DataSourceManager.CurrentSettings.AllowSubConnection)
                {
                    case DefaultBoolean.Default:
                        if (Diagnostics2.CurrentUserScope.RestrictSubConnections)
                        {
                            return false;
                        }
                        return true;
                    case DefaultBoolean.False:
                        return false;
                    default:
                        return true;
                }
            }
        }
    }
}
