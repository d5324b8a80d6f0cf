namespace App
{
	/// <summary>
	/// The program's log as seen from the <c>App</c> namespace: every member is the one of
	/// <see cref="Daldevel.RemoteDesktopManager.Business.Logger"/>.
	/// </summary>
	public class Logger : Daldevel.RemoteDesktopManager.Business.Logger
	{
	}
}
