namespace App
{
	/// <summary>
	/// Where Windows key combinations go in a remote session.
	/// </summary>
	public enum KeyboardHook
	{
		Local = 0,
		Remote = 1,
		FullScreenOnly = 2,
		OnRemoteSession = FullScreenOnly,
		RemoteSession = Remote
	}
}
