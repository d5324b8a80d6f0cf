namespace App
{
	/// <summary>
	/// A web login preset: the login page, the site's name and icon, and the names or ids of the page's
	/// user name, password and submit fields.
	/// </summary>
	public class ConnectionTemplate
	{
		/// <summary>
		/// Initializes a preset.
		/// </summary>
		public ConnectionTemplate(string url, string name, string iconName, DataEntryTemplateGroup group, ImageResource icon)
		{
			Urls = new[] { url };
			Name = name;
			IconName = iconName;
			Group = group;
			Icon = icon;
		}

		/// <summary>Gets the login pages of the site.</summary>
		public string[] Urls { get; private set; }

		/// <summary>Gets the site's name.</summary>
		public string Name { get; private set; }

		/// <summary>Gets the icon's file name.</summary>
		public string IconName { get; private set; }

		/// <summary>Gets the group the preset is listed under.</summary>
		public DataEntryTemplateGroup Group { get; private set; }

		/// <summary>Gets the icon.</summary>
		public ImageResource Icon { get; private set; }

		/// <summary>Gets or sets the name or id of the user name field.</summary>
		public string HtmlUserNameOrID { get; set; }

		/// <summary>Gets or sets the name or id of the password field.</summary>
		public string HtmlPasswordNameOrID { get; set; }

		/// <summary>Gets or sets the name or id of the submit button.</summary>
		public string HtmlSubmitNameOrID { get; set; }
	}
}
