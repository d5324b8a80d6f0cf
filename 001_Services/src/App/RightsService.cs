using System;
using System.Collections.Generic;
using System.Linq;
using App;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;

/// <summary>
/// Rights of the current user on the entries of the current data source: administrators may do everything;
/// other users see the entries of their security groups and add, edit or delete as their account allows.
/// </summary>
public static class RightsService
{
	/// <summary>
	/// Separator of the roles in their stored form.
	/// </summary>
	private const char RoleSeparator = ';';

	/// <summary>
	/// Gets a value indicating whether rights apply: the data source manages users and the user is not an administrator.
	/// </summary>
	public static bool IsEnabled
	{
		get
		{
			var dataSource = ConnectionService2.CurrentDataSource;
			var security = dataSource == null ? null : dataSource.Security;
			return security != null && security.IsUserSecurityEnabled && !CurrentUser2.IsAdministrator;
		}
	}

	/// <summary>
	/// Keeps the entries the user may see.
	/// </summary>
	/// <param name="connections">The entries.</param>
	/// <returns>The entries the user may see.</returns>
	public static Connection[] GetAccessibleConnections(Connection[] connections)
	{
		if (connections == null || !IsEnabled)
		{
			return connections;
		}

		return connections.Where(c => c != null && CanView(c, false)).ToArray();
	}

	/// <summary>
	/// Checks that the user has a right on an entry.
	/// </summary>
	/// <returns><c>true</c> when the user has it.</returns>
	public static bool UserHasRight(Connection connection, SecurityRoleRight right, bool exactMatch)
	{
		return HasConnectionRight(connection, right, exactMatch);
	}

	/// <summary>
	/// Checks that the user has a right on an entry.
	/// </summary>
	/// <returns><c>true</c> when the user has it.</returns>
	public static bool HasConnectionRight(Connection connection, SecurityRoleRight right, bool exactMatch)
	{
		if (!IsEnabled)
		{
			return true;
		}

		if (connection == null || !CanView(connection, exactMatch))
		{
			return false;
		}

		if ((right & SecurityRoleRight.DeletePrivateAttachment) != 0 && !CanDelete(connection, exactMatch))
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Checks a right of the user on the data source.
	/// </summary>
	/// <returns><c>true</c> when the user has it.</returns>
	public static bool HasDataSourceRight(SecurityRoleDataSourceRight right, bool exactMatch = false)
	{
		return !IsEnabled || right == SecurityRoleDataSourceRight.None;
	}

	/// <summary>Checks that the user may open an entry.</summary>
	/// <param name="connection">The entry.</param>
	/// <returns><c>true</c> when allowed.</returns>
	public static bool CanOpen(Connection connection)
	{
		return CanView(connection, false);
	}

	/// <summary>Checks that the user may edit an entry.</summary>
	/// <param name="connection">The entry.</param>
	/// <returns><c>true</c> when allowed.</returns>
	public static bool CanEdit(Connection connection)
	{
		return !IsEnabled || CurrentUser2.CanEdit(connection);
	}

	/// <summary>Checks that the user may delete an entry.</summary>
	/// <returns><c>true</c> when allowed.</returns>
	public static bool CanDelete(Connection connection, bool exactMatch)
	{
		if (!IsEnabled)
		{
			return true;
		}

		var user = CurrentUser2.GetUserEntity();
		return user != null && user.UserSecurity.CanDelete && CanView(connection, exactMatch);
	}

	/// <summary>Checks that the user may run an entry.</summary>
	/// <returns><c>true</c> when allowed.</returns>
	public static bool CanRun(Connection connection, bool exactMatch)
	{
		return CanView(connection, exactMatch);
	}

	/// <summary>Checks that the user may copy an entry.</summary>
	/// <returns><c>true</c> when allowed.</returns>
	public static bool CanCopy(Connection connection, bool exactMatch)
	{
		if (!IsEnabled)
		{
			return true;
		}

		var user = CurrentUser2.GetUserEntity();
		return user != null && user.UserSecurity.CanAdd && CanView(connection, exactMatch);
	}

	/// <summary>Checks that the user may see an entry.</summary>
	/// <returns><c>true</c> when allowed.</returns>
	public static bool CanView(Connection connection, bool exactMatch)
	{
		if (connection == null)
		{
			return false;
		}

		if (!IsEnabled)
		{
			return true;
		}

		var id = CurrentUser2.UserInfoID;
		var groups = id.HasValue ? CurrentUser2.GetSecurityGroupIds(id.Value, !exactMatch) : new Guid[0];
		return CurrentUser2.ContainsAnyGroup(connection.SecurityGroup, groups);
	}

	/// <summary>Checks that the user may manage the security of an entry.</summary>
	/// <returns><c>true</c> when allowed.</returns>
	public static bool CanManage(Connection connection, bool exactMatch)
	{
		return connection != null && !IsEnabled;
	}

	/// <summary>
	/// Gets what the user may do with an entry, when the user has a right on it.
	/// </summary>
	/// <returns>The operations allowed; none when the right is missing.</returns>
	public static RightsMask GetRightsMask(Connection connection, SecurityRoleRight right)
	{
		if (!HasConnectionRight(connection, right, false))
		{
			return RightsMask.None;
		}

		var mask = RightsMask.View;
		if (CanRun(connection, false))
		{
			mask |= RightsMask.Open;
		}

		if (CanEdit(connection))
		{
			mask |= RightsMask.Edit;
		}

		if (CanDelete(connection, false))
		{
			mask |= RightsMask.Delete;
		}

		if (CanCopy(connection, false))
		{
			mask |= RightsMask.Copy;
		}

		if (CanManage(connection, false))
		{
			mask |= RightsMask.Manage;
		}

		return mask;
	}

	/// <summary>
	/// Joins security roles into their stored form: "role" or "role=right,right", separated by ';'.
	/// </summary>
	/// <param name="securityRoles">The roles.</param>
	/// <returns>The stored form.</returns>
	public static string JoinRights(string[] securityRoles)
	{
		if (securityRoles == null)
		{
			return string.Empty;
		}

		return string.Join(RoleSeparator.ToString(), securityRoles
			.Where(r => !string.IsNullOrWhiteSpace(r))
			.Select(r => r.Trim())
			.Distinct(StringComparer.OrdinalIgnoreCase)
			.OrderBy(r => r, StringComparer.OrdinalIgnoreCase));
	}

	/// <summary>
	/// Checks that security roles grant a right: a role matches by name (or "*") and grants every right when it
	/// lists none, else the rights it lists (or "*").
	/// </summary>
	/// <param name="securityRoles">The roles, each "role" or "role=right,right".</param>
	/// <param name="requestedRole">The role asked for.</param>
	/// <param name="requestedRight">The right asked for.</param>
	/// <returns><c>true</c> when granted.</returns>
	public static bool IsAllowedByRoles(string[] securityRoles, string requestedRole, string requestedRight)
	{
		if (securityRoles == null)
		{
			return false;
		}

		foreach (string entry in securityRoles.SelectMany(r => (r ?? string.Empty).Split(RoleSeparator)))
		{
			string text = entry.Trim();
			if (text.Length == 0)
			{
				continue;
			}

			int equal = text.IndexOf('=');
			string role = (equal < 0 ? text : text.Substring(0, equal)).Trim();
			if (role != "*" && !string.Equals(role, requestedRole, StringComparison.OrdinalIgnoreCase))
			{
				continue;
			}

			if (equal < 0 || string.IsNullOrEmpty(requestedRight))
			{
				return true;
			}

			IEnumerable<string> rights = text.Substring(equal + 1).Split(',').Select(r => r.Trim());
			if (rights.Any(r => r == "*" || string.Equals(r, requestedRight, StringComparison.OrdinalIgnoreCase)))
			{
				return true;
			}
		}

		return false;
	}
}
