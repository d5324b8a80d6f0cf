namespace App
{
	/// <summary>
	/// The stored values of a user's custom security.
	/// </summary>
	public interface ICustomSecurity
	{
		/// <summary>Gets or sets the custom (database) roles of the login.</summary>
		string[] CustomRoles { get; set; }

		/// <summary>Gets or sets a value indicating whether the login uses integrated security.</summary>
		bool IntegratedSecurity { get; set; }

		/// <summary>Gets or sets the serialized user settings.</summary>
		string UserSettingsValue { get; set; }
	}
}
