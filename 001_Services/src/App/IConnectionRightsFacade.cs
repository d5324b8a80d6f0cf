using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

/// <summary>
/// The rights of the user on entries, as offered to the add-ons.
/// </summary>
public interface IConnectionRightsFacade
{
	/// <summary>Gets the title of the facade.</summary>
	string Title { get; }

	/// <summary>Checks that the user may open an entry.</summary>
	bool CanOpen(Connection connection);

	/// <summary>Checks that the user may edit an entry.</summary>
	bool CanEdit(Connection connection);

	/// <summary>Checks that the user may delete an entry.</summary>
	bool CanDelete(Connection connection, bool exactMatch);

	/// <summary>Checks that the user may run an entry.</summary>
	bool CanRun(Connection connection, bool exactMatch);

	/// <summary>Checks that the user may copy an entry.</summary>
	bool CanCopy(Connection connection, bool exactMatch);

	/// <summary>Checks that the user may see an entry.</summary>
	bool CanView(Connection connection, bool exactMatch);

	/// <summary>Checks that the user may manage an entry's security.</summary>
	bool CanManage(Connection connection, bool exactMatch);

	/// <summary>Joins security roles into their stored form.</summary>
	string JoinRights(string[] securityRoles);

	/// <summary>Gets what the user may do with an entry, for a right.</summary>
	RightsMask GetRightsMask(Connection connection, SecurityRoleRight right);

	/// <summary>Checks a right of the user on the data source.</summary>
	bool HasDataSourceRight(SecurityRoleDataSourceRight right, bool exactMatch = false);

	/// <summary>Checks a right of the user on an entry.</summary>
	bool HasConnectionRight(Connection connection, SecurityRoleRight right, bool exactMatch);

	/// <summary>Checks that security roles grant a right.</summary>
	bool IsAllowedByRoles(string[] securityRoles, string requestedRole, string requestedRight);
}
