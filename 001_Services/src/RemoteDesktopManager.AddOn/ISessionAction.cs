namespace RemoteDesktopManager.AddOn
{
	/// <summary>
	/// An action offered on a session entry.
	/// </summary>
	public interface ISessionAction
	{
	}
}
