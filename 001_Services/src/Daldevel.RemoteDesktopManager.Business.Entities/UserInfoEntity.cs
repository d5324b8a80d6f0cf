namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;
	using App;
	using Daldevel.RemoteDesktopManager;

	/// <summary>
	/// A user of the online data source.
	/// </summary>
	[Serializable]
	public class UserInfoEntity
	{
		/// <summary>Gets or sets the identifier.</summary>
		public Guid ID { get; set; }

		/// <summary>Gets or sets the login name.</summary>
		public string Name { get; set; }

		/// <summary>Gets or sets the full name.</summary>
		public string FullName { get; set; }

		/// <summary>Gets or sets the e-mail.</summary>
		public string Email { get; set; }

		/// <summary>Gets or sets a value indicating whether the user is an administrator.</summary>
		public bool IsAdministrator { get; set; }

		/// <summary>Gets or sets a value indicating whether the user owns the data source.</summary>
		public bool IsOwner { get; set; }

		/// <summary>Gets or sets a value indicating whether the user is enabled.</summary>
		public bool IsEnabled { get; set; }

		/// <summary>Gets or sets a value indicating whether the user may add entries.</summary>
		public bool CanAdd { get; set; }

		/// <summary>Gets or sets a value indicating whether the user may edit entries.</summary>
		public bool CanEdit { get; set; }

		/// <summary>Gets or sets a value indicating whether the user may delete entries.</summary>
		public bool CanDelete { get; set; }

		/// <summary>Gets or sets the custom security (XML).</summary>
		public string CustomSecurity { get; set; }

		/// <summary>Gets or sets the connection overrides.</summary>
		public string ConnectionOverrides { get; set; }

		/// <summary>Gets or sets a value indicating whether the user may use the desktop application.</summary>
		public bool HasAccessRDM { get; set; }

		/// <summary>Gets or sets a value indicating whether the user may use the password vault manager.</summary>
		public bool HasAccessPVM { get; set; }

		/// <summary>Gets or sets a value indicating whether the user may use the web interface.</summary>
		public bool HasAccessWeb { get; set; }

		/// <summary>Gets or sets a value indicating whether the user may use the web login.</summary>
		public bool HasAccessWebLogin { get; set; }

		/// <summary>Gets or sets a value indicating whether the user may use the launcher.</summary>
		public bool HasAccessLauncher { get; set; }
	}
}
