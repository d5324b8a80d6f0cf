namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// How an entry is being edited.
	/// </summary>
	public enum ConnectionEditMode
	{
		Default = 0,
		CurrentUserOnly = 1,
		Edit = 2,
		Template = 3
	}
}
