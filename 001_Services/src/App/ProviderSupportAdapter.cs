/*
 * Implements IProviderSupport by passing QuickConnectOptions to
 * QuickConnectHelper.OpenQuickConnect and returning its boolean result; DisplayName is looked up
 * by numeric key.
 */
using Daldevel.RemoteDesktopManager.Business;

using Daldevel;

namespace App
{
    sealed public class ProviderSupportAdapter : IProviderSupport, IConnectionType
    {
        public ProviderSupportAdapter() { }

        public string DisplayName {
            get { return StringTable.DecodeString(952728); }
        }

        public bool SupportsProvider(QuickConnectOptions options)
        {
            return QuickConnectHelper.OpenQuickConnect(options);
        }
    }
}
