namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// What to do with items the user has no rights on.
	/// </summary>
	public enum MissingRightsAction
	{
		/// <summary>Skip them all.</summary>
		SkipAll = 0
	}
}
