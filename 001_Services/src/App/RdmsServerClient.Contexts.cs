namespace App
{
	using System;
	using Daldevel.RemoteDesktopManager.Business.Connections;
	using Daldevel.RemoteDesktopManager.Business.Entities;

	/// <summary>
	/// The calls of the server client that are run (and run again on failure) through a request object.
	/// </summary>
	public sealed partial class RdmsServerClient
	{
		/// <summary>
		/// Reads a value the server keeps for an item.
		/// </summary>
		internal sealed class GetInfoContext
		{
			/// <summary>The client calling.</summary>
			public RdmsServerClient Owner;

			/// <summary>The item.</summary>
			public Guid id;

			/// <summary>The section.</summary>
			public string section;

			/// <summary>The key.</summary>
			public string key;

			/// <summary>Runs the call.</summary>
			/// <returns>The answer of the server.</returns>
			public InfoDataEntity<ServerInfoEntity> Execute()
			{
				return this.Owner.BackupService.GetInfo(this.id, this.section, this.key);
			}
		}

		/// <summary>
		/// Sets the flag of an item.
		/// </summary>
		internal sealed class SetFlagContext
		{
			/// <summary>The client calling.</summary>
			public RdmsServerClient Owner;

			/// <summary>The item.</summary>
			public string id;

			/// <summary>The state of the flag.</summary>
			public bool state;

			/// <summary>Runs the call.</summary>
			/// <returns>The answer of the server.</returns>
			public BaseResultEntity Execute()
			{
				return this.Owner.BackupService.SetFlag(this.id, this.state);
			}
		}

		/// <summary>
		/// Checks backup codes of the second factor.
		/// </summary>
		internal sealed class BackupCodesContext
		{
			/// <summary>The client calling.</summary>
			public RdmsServerClient Owner;

			/// <summary>The codes.</summary>
			public string[] codes;

			/// <summary>Runs the call.</summary>
			/// <returns>The answer of the server.</returns>
			public BaseResultEntity Execute()
			{
				return this.Owner.BackupService.ValidateBackupCodes(this.codes);
			}
		}

		/// <summary>
		/// Reads a handbook page.
		/// </summary>
		internal sealed class HandbookPageContext
		{
			/// <summary>The client calling.</summary>
			public RdmsServerClient Owner;

			/// <summary>The page asked for.</summary>
			public ConnectionHandbookPage page;

			/// <summary>Runs the call.</summary>
			/// <returns>The answer of the server.</returns>
			public InfoDataEntity<ConnectionHandbookPage> Execute()
			{
				return this.Owner.BackupService.GetHandbook(this.page);
			}
		}

		/// <summary>
		/// Saves handbook summaries.
		/// </summary>
		internal sealed class HandbookSummaryContext
		{
			/// <summary>The client calling.</summary>
			public RdmsServerClient Owner;

			/// <summary>The summaries.</summary>
			public ConnectionHandbookPageSummary[] summaries;

			/// <summary>Runs the call.</summary>
			/// <returns>The answer of the server.</returns>
			public BaseResultEntity Execute()
			{
				return this.Owner.BackupService.SaveHandbookSummaries(this.summaries);
			}
		}

		/// <summary>
		/// Saves a record of the connection log.
		/// </summary>
		internal sealed class ConnectionLogContext2
		{
			/// <summary>The client calling.</summary>
			public RdmsServerClient Owner;

			/// <summary>The record.</summary>
			public ConnectionLogEntity log;

			/// <summary>Runs the call.</summary>
			/// <returns>The answer of the server.</returns>
			public SaveInfoEntity Execute()
			{
				return this.Owner.BackupService.SaveConnectionLogEvent(this.log);
			}
		}

		/// <summary>
		/// Saves an audit event.
		/// </summary>
		internal sealed class AuditContext
		{
			/// <summary>The client calling.</summary>
			public RdmsServerClient Owner;

			/// <summary>The action audited.</summary>
			public AuditAction action;

			/// <summary>The date of the event.</summary>
			public DateTime date;

			/// <summary>The message of the event.</summary>
			public string message;

			/// <summary>Runs the call.</summary>
			/// <returns>The answer of the server.</returns>
			public SaveInfoEntity Execute()
			{
				return this.Owner.BackupService.SaveAuditEvent(this.action, this.date, this.message);
			}
		}

		/// <summary>
		/// Saves a user.
		/// </summary>
		internal sealed class UserContext2
		{
			/// <summary>The client calling.</summary>
			public RdmsServerClient Owner;

			/// <summary>The user.</summary>
			public UserEntity user;

			/// <summary>Runs the call.</summary>
			/// <returns>The answer of the server.</returns>
			public BaseResultEntity Execute()
			{
				return this.Owner.BackupService.SaveUserInfos(this.user, this.user == null ? null : this.user.UserSecurity.Name);
			}
		}
	}
}
