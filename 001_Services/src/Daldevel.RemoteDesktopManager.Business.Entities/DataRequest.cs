namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	/// <summary>
	/// A call to a server, run (and run again on failure) by the server client.
	/// </summary>
	public delegate T DataRequest<T>();
}
