namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Kind of a folder entry.
	/// </summary>
	public enum GroupConnectionType
	{
		Normal = 0,
		Database = 1,
		ApplicationAliases = 2,
		Credential = 3,
		Docker = 4,
		HyperV = 5,
		Multi = 6,
		Purity = 7,
		Tabbed = 8,
		Unsorted = 9,
		VMware = 10,
		XenServer = 11,
		VaultFile = 12
	}
}
