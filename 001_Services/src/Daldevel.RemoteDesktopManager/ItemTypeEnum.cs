namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Kind of an item in a list of entries.
	/// </summary>
	public enum ItemTypeEnum
	{
		Contact = 0,
		Credential = 1,
		DataEntry = 2,
		Document = 3,
		Information = 4,
		Macro = 5,
		Session = 6,
		Vpn = 7
	}
}
