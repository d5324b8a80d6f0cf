namespace Daldevel.RemoteDesktopManager.RDMOProxy
{
	/// <summary>
	/// The program's log as seen from the online-service client: every member is the one of
	/// <see cref="Daldevel.RemoteDesktopManager.Business.Logger"/>.
	/// </summary>
	public class Logger : Daldevel.RemoteDesktopManager.Business.Logger
	{
	}
}
