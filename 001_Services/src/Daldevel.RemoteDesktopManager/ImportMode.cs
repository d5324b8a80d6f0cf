namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// How entries are brought into a data source.
	/// </summary>
	public enum ImportMode
	{
		Default = 0,
		Import = 1,
		Paste = 2
	}
}
