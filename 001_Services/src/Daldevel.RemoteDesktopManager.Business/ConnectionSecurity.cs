using System;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// Security settings of an entry.
	/// </summary>
	[Serializable]
	public class ConnectionSecurity
	{
		/// <summary>
		/// Whether the entry is kept offline.
		/// </summary>
		public AllowOffline AllowOffline { get; set; }

		/// <summary>
		/// When a comment is asked for on check out.
		/// </summary>
		public CheckOutCommentMode CheckOutCommentMode { get; set; }

		/// <summary>
		/// How the entry is checked out.
		/// </summary>
		public CheckOutMode CheckOutMode { get; set; }

		/// <summary>
		/// How the permissions of the folder are overridden.
		/// </summary>
		public SecurityRoleOverride RoleOverride { get; set; }

		/// <summary>
		/// Time windows the entry may be opened in ("days;HH:mm-HH:mm", several separated by '|'; empty: any time).
		/// </summary>
		public string AllowDate { get; set; }

		/// <summary>
		/// Time window the entry may be opened in.
		/// </summary>
		public string GetAllowDate()
		{
			return this.AllowDate;
		}

		/// <summary>
		/// Text that changes when the security settings change.
		/// </summary>
		public string GetSignature()
		{
			return string.Join("|", new[]
			{
				this.RoleOverride.ToString(),
				this.AllowOffline.ToString(),
				this.CheckOutMode.ToString(),
				this.CheckOutCommentMode.ToString(),
				this.AllowDate ?? string.Empty
			});
		}
	}
}
