using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;

/// <summary>
/// What the host needs of the online backup service.
/// </summary>
public interface IBackupFacade
{
	/// <summary>Whether the user is logged on the online service.</summary>
	bool IsLogged { get; }

	/// <summary>Saves a backup of a data source.</summary>
	RDMOSaveBackupResult SaveBackup(DataSource2 dataSource, string email, int accountId, int backupNumber, bool force);

	/// <summary>Creates an account on the online service.</summary>
	RDMOCreateAccountResult CreateAccount(RDMOCreateAccountInfo accountInfo);

	/// <summary>Backups kept for an account.</summary>
	RDMOBackupHistory[] GetBackupHistory(string email);

	/// <summary>Asks the user to log on the online service.</summary>
	void ShowLoginDialog(bool attemptTwoFactor, bool secondFactorMandatory, RDMOLoginDialogSource source);

	/// <summary>Entries of a backup.</summary>
	Connection[] GetConnections(string email, int accountId);
}
