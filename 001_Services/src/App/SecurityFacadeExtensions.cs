using Daldevel.RemoteDesktopManager;

/// <summary>
/// What a security override adds to a data source's users.
/// </summary>
public static class SecurityFacadeExtensions
{
	/// <summary>
	/// Gets the kinds of accounts a data source whose security is overridden can create: the override keeps
	/// its own users, so they are database users.
	/// </summary>
	/// <param name="facade">The override.</param>
	/// <returns>The kinds of accounts.</returns>
	public static ServerUserType[] GetServerUserTypes(this ISecurityFacade facade)
	{
		return facade == null ? new ServerUserType[0] : new[] { ServerUserType.Database };
	}
}
