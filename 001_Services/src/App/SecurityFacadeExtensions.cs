using Daldevel.RemoteDesktopManager;

/// <summary>
/// What a security override adds to a data source's users.
/// </summary>
public static class SecurityFacadeExtensions
{
	/// <summary>
	/// Gets the kinds of accounts a data source whose security is overridden can create: those the server allows,
	/// or database users for an override that keeps its own users.
	/// </summary>
	/// <param name="facade">The override.</param>
	/// <returns>The kinds of accounts.</returns>
	public static ServerUserType[] GetServerUserTypes(this ISecurityFacade facade)
	{
		var server = facade as App.IServerSecurity;
		if (server != null)
		{
			return server.GetServerUserTypes();
		}

		return facade == null ? new ServerUserType[0] : new[] { ServerUserType.Database };
	}
}
