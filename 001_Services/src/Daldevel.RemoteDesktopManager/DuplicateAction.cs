namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// What to do with an entry that already exists.
	/// </summary>
	public enum DuplicateAction
	{
		Cancel = 0,
		Duplicate = 1,
		DuplicateAll = 2,
		Overwrite = 3,
		OverwriteAll = 4,
		Skip = 5,
		SkipAll = 6
	}
}
