/// <summary>
/// Network services offered to add-ons.
/// </summary>
public interface INetworkFacade
{
	/// <summary>Gets the local IP address.</summary>
	string LocalHostName { get; }

	/// <summary>Gets the title of the facade.</summary>
	string Title { get; }

	/// <summary>Resolves a host name to an address (empty when it can't be resolved).</summary>
	string ResolveHostAddress(string hostName);

	/// <summary>Wakes the machine of an entry (Wake-on-LAN); returns whether the packet was sent.</summary>
	bool IsReachable(Daldevel.RemoteDesktopManager.Business.Connection connection);
}
