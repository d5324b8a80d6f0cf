namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Where the content of a document entry is stored.
	/// </summary>
	public enum DocumentDataMode
	{
		Binary = 0,
		FileReference = 1,
		FullPath = 2,
		RemoteManagedFileId = 3
	}
}
