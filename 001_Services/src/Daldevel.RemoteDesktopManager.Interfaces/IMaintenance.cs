namespace Daldevel.RemoteDesktopManager.Interfaces
{
	/// <summary>
	/// The maintenance of the application: the check for a newer version and its installation.
	/// </summary>
	public interface IMaintenance
	{
		/// <summary>Checks for updates now.</summary>
		void StartMaintenance();

		/// <summary>Chooses the update feed, then checks for updates.</summary>
		void StopMaintenance();

		/// <summary>Checks for updates in the background, as at start-up.</summary>
		void RunMaintenance();

		/// <summary>Tells whether a newer version is available.</summary>
		/// <returns><c>true</c> when one is.</returns>
		bool IsMaintenanceNeeded();
	}
}
