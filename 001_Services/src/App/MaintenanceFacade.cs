using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.EntryType.Management;
using Daldevel.RemoteDesktopManager.Business.OptionWindow.RemoteSessionCommonSettings;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Interfaces;

namespace App
{
	public sealed class MaintenanceFacade : IMaintenance, IConnectionType
    {
        public string DisplayName
        {
            get { return StringTable.DecodeString(950320); }
        }

        #region Utils
        
        public void StartMaintenance()
        {
            UpdateChecker.CheckForUpdatesGuarded();
        }

        public void StopMaintenance()
        {
            UpdateChecker.ConfigureAndCheckForUpdates();
        }

        public void RunMaintenance()
        {
            UpdateChecker.CheckForUpdatesOnLaunch();
        }

        public bool IsMaintenanceNeeded()
        {
            return UpdateChecker.IsNewerVersionAvailable();
        }
        
        #endregion

        
	}
}
