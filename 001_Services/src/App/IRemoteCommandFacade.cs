/// <summary>
/// Tells add-ons whether remote commands can be run on an entry's machine.
/// </summary>
public interface IRemoteCommandFacade
{
	/// <summary>Gets the title of the facade.</summary>
	string Title { get; }

	/// <summary>Gets whether remote commands can be run on an entry's machine.</summary>
	bool SupportsRemoteCommand(Daldevel.RemoteDesktopManager.Business.Connection connection);
}
