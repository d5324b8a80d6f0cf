namespace RemoteDesktopManager.AddOn
{
	/// <summary>
	/// An action offered on the process of an opened session.
	/// </summary>
	public interface IOpenedProcessAction
	{
	}
}
