namespace App
{
	/// <summary>
	/// The running program as seen by add-ons.
	/// </summary>
	public interface IRemoteDesktopManagerProxy
	{
	}
}
