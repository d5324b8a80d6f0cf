namespace RemoteDesktopManager.AddOn
{
	/// <summary>
	/// The editor an add-on shows for its session parameters.
	/// </summary>
	public interface ISessionEditorUserControl
	{
	}
}
