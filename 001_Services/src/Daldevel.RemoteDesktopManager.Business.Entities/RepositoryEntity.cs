namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;
	using System.Data;

	/// <summary>
	/// A repository: a separate tree of entries inside a data source.
	/// </summary>
	[Serializable]
	public class RepositoryEntity
	{
		/// <summary>Gets or sets the identifier.</summary>
		public Guid ID { get; set; }

		/// <summary>Gets or sets the name.</summary>
		public string Name { get; set; }

		/// <summary>Gets or sets the description.</summary>
		public string Description { get; set; }

		/// <summary>Gets or sets a value indicating whether the repository is hidden from lists.</summary>
		public bool HideRepository { get; set; }

		/// <summary>Gets or sets a value indicating whether the repository may be used offline.</summary>
		public bool IsAllowedOffline { get; set; }

		/// <summary>Gets or sets the custom image.</summary>
		public byte[] ImageBytes { get; set; }

		/// <summary>Gets or sets the name (number) of the stock image.</summary>
		public string ImageName { get; set; }

		/// <summary>Gets or sets the settings of the repository.</summary>
		public Settings RepositorySettings { get; set; }

		/// <summary>Gets or sets the creation date.</summary>
		public DateTime CreationDate { get; set; }

		/// <summary>Gets or sets the date of the last change.</summary>
		public DateTime ModifiedDate { get; set; }

		/// <summary>Gets or sets the operating system user who made the last change.</summary>
		public string ModifiedLoggedUserName { get; set; }

		/// <summary>Gets or sets the user who made the last change.</summary>
		public string ModifiedUserName { get; set; }

		/// <summary>
		/// Reads a repository from the current record of a reader.
		/// </summary>
		/// <param name="reader">The reader.</param>
		/// <returns>The repository.</returns>
		public static RepositoryEntity FromDataReader(IDataReader reader)
		{
			var entity = new RepositoryEntity();
			entity.ID = EntityReader.ToGuid(EntityReader.GetValue(reader, "ID"));
			entity.Name = EntityReader.ToString(EntityReader.GetValue(reader, "Name"));
			entity.Description = EntityReader.ToString(EntityReader.GetValue(reader, "Description"));
			entity.HideRepository = EntityReader.ToBoolean(EntityReader.GetValue(reader, "HideRepository"));
			entity.IsAllowedOffline = EntityReader.ToBoolean(EntityReader.GetValue(reader, "IsAllowedOffline"));
			entity.ImageBytes = EntityReader.GetValue(reader, "ImageBytes") as byte[];
			entity.ImageName = EntityReader.ToString(EntityReader.GetValue(reader, "ImageName"));
			entity.RepositorySettings = Settings.Deserialize(EntityReader.ToString(EntityReader.GetValue(reader, "RepositorySettings")));
			entity.CreationDate = EntityReader.ToDateTime(EntityReader.GetValue(reader, "CreationTime") ?? EntityReader.GetValue(reader, "CreationDate"));
			entity.ModifiedDate = EntityReader.ToDateTime(EntityReader.GetValue(reader, "LastChange") ?? EntityReader.GetValue(reader, "ModifiedDate"));
			entity.ModifiedLoggedUserName = EntityReader.ToString(EntityReader.GetValue(reader, "ModifiedLoggedUserName"));
			entity.ModifiedUserName = EntityReader.ToString(EntityReader.GetValue(reader, "ModifiedUserName"));
			return entity;
		}

		/// <summary>
		/// Settings of a repository, stored serialized with it.
		/// </summary>
		[Serializable]
		public class Settings
		{
			/// <summary>Gets or sets a value indicating whether the entries of the repository are locked down by default.</summary>
			public bool IsLockedDownByDefault { get; set; }

			/// <summary>Gets or sets the message shown when the repository is opened.</summary>
			public string SystemMessage { get; set; }

			/// <summary>
			/// Serializes the settings to XML.
			/// </summary>
			/// <returns>The XML.</returns>
			public string Serialize()
			{
				return EntityReader.ToXml(this);
			}

			/// <summary>
			/// Reads settings from XML.
			/// </summary>
			/// <param name="xml">The XML.</param>
			/// <returns>The settings, or null.</returns>
			internal static Settings Deserialize(string xml)
			{
				return EntityReader.FromXml<Settings>(xml);
			}
		}
	}
}
