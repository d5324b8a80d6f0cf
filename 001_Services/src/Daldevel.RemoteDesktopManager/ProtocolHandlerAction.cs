namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Action requested through the rdm:// protocol handler.
	/// </summary>
	public enum ProtocolHandlerAction
	{
		None = 0,
		Connect = 1,
		Duplicate = 2,
		Edit = 3,
		Download = 4,
		Launch = Connect,
		Open = Connect,
		Quick = 7
	}
}
