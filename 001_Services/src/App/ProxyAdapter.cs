/*
 * Exposes the static AddOnRegistry2 as an IProxyProvider. The proxy object and each string or
 * connection query go straight to a registry member, with arguments and results passed through
 * unchanged.
 */
using Daldevel;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
    sealed public class ProxyAdapter : IProxyProvider, IConnectionType
    {
        public ProxyAdapter() { }

        public IRemoteDesktopManagerProxy Proxy
        {
            // Read from the registry on every access, so it reflects whatever proxy the registry
            // holds at that moment.
            get { return AddOnRegistry2.Proxy; }
        }

        public string DisplayName {
            get { return StringTable.DecodeString(952767); }
        }

        public string Unprotect(string value)
        {
            return AddOnRegistry2.ResolveConnectionName(value);
        }

        public string Protect(string key, string value)
        {
            return AddOnRegistry2.ProtectSetting(key, value);
        }

        public string Rewrite(string source, string value)
        {
            return AddOnRegistry2.UnprotectSetting(source, value);
        }

        public bool HasProxy(Connection connection)
        {
            return AddOnRegistry2.IsMissingAddOn(connection);
        }
    }
}
