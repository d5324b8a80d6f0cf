namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Kind of connection log entry.
	/// </summary>
	public enum ConnectionLogMessage
	{
		/// <summary>Open.</summary>
		Open = 0,

		/// <summary>Open connection.</summary>
		OpenConnection = 1,

		/// <summary>Connect.</summary>
		Connect = 2,

		/// <summary>Connected.</summary>
		Connected = 3,

		/// <summary>Connection start.</summary>
		ConnectionStart = 4,

		/// <summary>Connection end.</summary>
		ConnectionEnd = 5,

		/// <summary>Close.</summary>
		Close = 6,

		/// <summary>Connection error.</summary>
		ConnectionError = 7,

		/// <summary>Unexpected.</summary>
		Unexpected = 8,

		/// <summary>Information.</summary>
		Information = 9,

		/// <summary>Prompt.</summary>
		Prompt = 10,

		/// <summary>Detail request.</summary>
		DetailRequest = 11,

		/// <summary>Log request.</summary>
		LogRequest = 12,

		/// <summary>Password used.</summary>
		PasswordUsed = 13,

		/// <summary>View password.</summary>
		ViewPassword = 14,

		/// <summary>Connection string viewed.</summary>
		ConnectionStringViewed = 15,

		/// <summary>Connection user profile.</summary>
		ConnectionUserProfile = 16,

		/// <summary>Debug connection.</summary>
		DebugConnection = 17,

		/// <summary>Duplicate.</summary>
		Duplicate = 18,

		/// <summary>Edit vault.</summary>
		EditVault = 19,

		/// <summary>Generate api key.</summary>
		GenerateApiKey = 20,

		/// <summary>Impersonate.</summary>
		Impersonate = 21,

		/// <summary>Stop impersonate.</summary>
		StopImpersonate = 22,

		/// <summary>Process open.</summary>
		ProcessOpen = 23,

		/// <summary>Command result.</summary>
		CommandResult = 24,

		/// <summary>Typing macro executed.</summary>
		TypingMacroExecuted = 25,

		/// <summary>Send shutdown signal.</summary>
		SendShutdownSignal = 26,

		/// <summary>Server application settings change.</summary>
		ServerApplicationSettingsChange = 27,

		/// <summary>Folder created.</summary>
		FolderCreate = 28,

		/// <summary>Folder modified.</summary>
		FolderModify = 29,

		/// <summary>Folder deleted.</summary>
		FolderDelete = 30,

		/// <summary>Vault created.</summary>
		VaultCreate = 31,

		/// <summary>Vault modified.</summary>
		VaultModify = 32,

		/// <summary>Vault opened.</summary>
		VaultOpenSession = 33,

		/// <summary>Role created.</summary>
		RoleCreate = 34,

		/// <summary>Role modified.</summary>
		RoleModify = 35,

		/// <summary>Role deleted.</summary>
		RoleDelete = 36,

		/// <summary>User connection successful.</summary>
		UserConnectionSuccessful = 37,

		/// <summary>User connection failed.</summary>
		UserConnectionFailed = 38,

		/// <summary>Password recovery set.</summary>
		PasswordRecoverySet = 39,

		/// <summary>User create.</summary>
		UserCreate = 40,

		/// <summary>User modify.</summary>
		UserModify = 41,

		/// <summary>User delete.</summary>
		UserDelete = 42
	}
}
