namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;

	/// <summary>
	/// A setting of the server application, with who created and last changed it.
	/// </summary>
	[Serializable]
	public class AppSettingEntity
	{
		/// <summary>Gets or sets the name.</summary>
		public string Name { get; set; }

		/// <summary>Gets or sets the value.</summary>
		public string Value { get; set; }

		/// <summary>Gets or sets a value indicating whether the value is stored encrypted.</summary>
		public bool Encrypt { get; set; }

		/// <summary>Gets or sets when the setting was created.</summary>
		public DateTime? CreationDate { get; set; }

		/// <summary>Gets or sets the logged user who created the setting.</summary>
		public string CreatedByLoggedUserName { get; set; }

		/// <summary>Gets or sets the user who created the setting.</summary>
		public string CreatedByUserName { get; set; }

		/// <summary>Gets or sets when the setting was last changed.</summary>
		public DateTime? ModifiedDate { get; set; }

		/// <summary>Gets or sets the logged user who last changed the setting.</summary>
		public string ModifiedLoggedUserName { get; set; }

		/// <summary>Gets or sets the user who last changed the setting.</summary>
		public string ModifiedUserName { get; set; }
	}
}
