namespace Daldevel.RemoteDesktopManager.Business
{
	using System;
	using System.Xml.Serialization;
	using App;
	using Daldevel.Utils;

	/// <summary>
	/// Custom security settings of a user, stored as XML with the user's security.
	/// </summary>
	[Serializable]
	public class CustomSecurity : ICustomSecurity
	{
		/// <summary>
		/// The user settings, kept in sync with <see cref="UserSettingsValue"/>.
		/// </summary>
		private DataSourceUserSettings userSettings;

		/// <summary>
		/// The serialized user settings.
		/// </summary>
		private string userSettingsValue;

		/// <summary>Gets or sets the Azure AD federation domain of the login.</summary>
		public string AzureADFederation { get; set; }

		/// <summary>Gets or sets a value indicating whether the login is a contained database user.</summary>
		public bool ContainedDatabaseUser { get; set; }

		/// <summary>Gets or sets the TLS requirement of the login.</summary>
		public TlsOption TlsOption { get; set; }

		/// <summary>Gets or sets a value indicating whether the login uses integrated security.</summary>
		public bool IntegratedSecurity { get; set; }

		/// <summary>Gets or sets the custom (database) roles of the login.</summary>
		public string[] CustomRoles { get; set; }

		/// <summary>Gets or sets the offline mode allowed to the user.</summary>
		public OfflineMode OfflineMode { get; set; }

		/// <summary>Gets or sets the serialized user settings.</summary>
		public string UserSettingsValue
		{
			get
			{
				return this.userSettingsValue;
			}

			set
			{
				this.userSettingsValue = value;
				this.userSettings = null;
			}
		}

		/// <summary>
		/// Gets the user settings, read from <see cref="UserSettingsValue"/>.
		/// </summary>
		[XmlIgnore]
		public DataSourceUserSettings UserSettings
		{
			get
			{
				if (this.userSettings == null)
				{
					this.userSettings = string.IsNullOrEmpty(this.userSettingsValue)
						? new DataSourceUserSettings()
						: ObjectSerializer.Deserialize<DataSourceUserSettings>(this.userSettingsValue) ?? new DataSourceUserSettings();
				}

				return this.userSettings;
			}
		}

		/// <summary>
		/// Serializes the custom security to XML.
		/// </summary>
		/// <returns>The XML.</returns>
		public string ToXml()
		{
			if (this.userSettings != null)
			{
				this.userSettingsValue = this.userSettings.ToXml();
			}

			var serializer = new XmlSerializer(typeof(CustomSecurity));
			using (var writer = new System.IO.StringWriter(System.Globalization.CultureInfo.InvariantCulture))
			{
				serializer.Serialize(writer, this);
				return writer.ToString();
			}
		}

		/// <summary>
		/// Reads a custom security from XML.
		/// </summary>
		/// <param name="xml">The XML.</param>
		/// <returns>The custom security, or null when the XML is empty or not valid.</returns>
		internal static CustomSecurity FromXml(string xml)
		{
			if (string.IsNullOrEmpty(xml))
			{
				return null;
			}

			try
			{
				var serializer = new XmlSerializer(typeof(CustomSecurity));
				using (var reader = new System.IO.StringReader(xml))
				{
					return serializer.Deserialize(reader) as CustomSecurity;
				}
			}
			catch (InvalidOperationException)
			{
				return null;
			}
		}
	}
}
