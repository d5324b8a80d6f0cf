using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace App
{
	/// <summary>
	/// The current user's access to the entries and the security groups of the current data source.
	/// </summary>
	public interface IPermissionSource
	{
		/// <summary>Gets whether the user may see an entry.</summary>
		bool HasReadAccess(Guid id);

		/// <summary>Gets whether the user may change an entry.</summary>
		bool HasWriteAccess(Guid id);

		/// <summary>Gets whether the user may delete an entry.</summary>
		bool HasDeleteAccess(Guid id);

		/// <summary>Finds a folder by its name or path.</summary>
		ConnectionResult GetGroupByName(string name);

		/// <summary>Puts entries in a security group.</summary>
		void ApplyGroupSecurity(GroupInfoEntity[] groups, bool enabled, CustomSecurity security, List<Guid> ids, bool firstOption, bool secondOption, bool thirdOption);
	}
}
