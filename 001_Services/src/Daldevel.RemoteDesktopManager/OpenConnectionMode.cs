namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// How an entry is opened.
	/// </summary>
	public enum OpenConnectionMode
	{
		Default = 0,
		Chained = 1,
		EmbeddedOnly = 2,
		ExternalOnly = 3,
		QuickConnectOnly = 4,
		AlternateHost = 5,
		AskCredentials = 6,
		AsUser = 7,
		Console = 8,
		EmbeddedPromptCredentials = 9,
		ExportCsv = 10,
		External = 11,
		External_Admin = 12,
		External_Kernel = 13,
		ExternalPromptCredentials = 14,
		JetEmbeddedSingle = 15,
		Normal = 16,
		PreLogon = 17,
		PromptCredentials = 18,
		SshTunnel = 19,
		Temp = 20,
		Tools = 21,
		Undocked = 22,
		ViewConnectionString = 23,
		WebLogin = 24
	}
}
