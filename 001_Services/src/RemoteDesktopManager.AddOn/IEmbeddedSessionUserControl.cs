namespace RemoteDesktopManager.AddOn
{
	/// <summary>
	/// The control an add-on shows when its session is opened in a tab.
	/// </summary>
	public interface IEmbeddedSessionUserControl
	{
	}
}
