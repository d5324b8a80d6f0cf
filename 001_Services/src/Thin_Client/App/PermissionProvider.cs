/*
 * Answers read, write and delete access checks by GUID and looks up groups by name, forwarding
 * each call unchanged to the static PermissionService.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace App
{
	public sealed class PermissionProvider : IPermissionSource, IConnectionType
	{
		#region Methods / Public
		public string DisplayName
		{
			get
			{
				return StringTable.DecodeString(953364);
			}
		}
		public bool HasReadAccess(Guid id)
		{
			return PermissionService.HasReadAccess(id);
		}
		public bool HasWriteAccess(Guid id)
		{
			return PermissionService.HasWriteAccess(id);
		}
		public ConnectionResult GetGroupByName(string name)
		{
			return PermissionService.GetGroupByName(name);
		}
		public bool HasDeleteAccess(Guid id)
		{
			return PermissionService.HasDeleteAccess(id);
		}
		/// <summary>
		/// All seven arguments pass through in the same order, so
		/// PermissionService.ApplyGroupSecurity decides what the three option flags mean.
		/// </summary>
		public void ApplyGroupSecurity(GroupInfoEntity[] groups, bool enabled, CustomSecurity security, List<Guid> ids, bool firstOption, bool secondOption, bool thirdOption)
		{
			PermissionService.ApplyGroupSecurity(groups, enabled, security, ids, firstOption, secondOption, thirdOption);
		}
		#endregion
	}
}
