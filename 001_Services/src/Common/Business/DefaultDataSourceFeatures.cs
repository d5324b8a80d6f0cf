/*
 * Reports a fixed set of capability flags for a local data source. Each override returns a
 * constant, so every read gives the same answer, and IsLocal is the only flag that returns true.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
    public sealed class DefaultDataSourceFeatures : UserRepository
    {
        public DefaultDataSourceFeatures()
        {
        }

        public override bool SupportsSharing
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Returns false because this class never reads base.Parent, unlike the attachment store
        /// that needs one.
        /// </summary>
        public override bool RequiresParent
        {
            get
            {
                return false;
            }
        }

        public override bool IsLocal
        {
            get
            {
                return true;
            }
        }

        public override bool SupportsTransactions2
        {
            get
            {
                return false;
            }
        }

        public override bool SupportsVersioning
        {
            get
            {
                return false;
            }
        }
    }
}
