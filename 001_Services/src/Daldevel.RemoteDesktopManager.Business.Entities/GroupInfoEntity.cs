namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;
	using System.Data;

	/// <summary>
	/// A security group (or role used as a group) of a data source.
	/// </summary>
	[Serializable]
	public class GroupInfoEntity
	{
		/// <summary>Gets or sets the identifier.</summary>
		public Guid ID { get; set; }

		/// <summary>Gets or sets the name.</summary>
		public string Name { get; set; }

		/// <summary>Gets or sets the name the group had when it was loaded.</summary>
		public string OriginalName { get; set; }

		/// <summary>Gets or sets the description.</summary>
		public string Description { get; set; }

		/// <summary>
		/// Builds a group from a data row (columns ID or RoleID, Name, Description).
		/// </summary>
		/// <param name="row">The row.</param>
		/// <returns>The group.</returns>
		public static GroupInfoEntity ToEntity(DataRow row)
		{
			var entity = new GroupInfoEntity();
			if (row == null)
			{
				return entity;
			}

			entity.ID = EntityReader.ToGuid(EntityReader.GetValue(row, "ID") ?? EntityReader.GetValue(row, "RoleID"));
			entity.Name = EntityReader.ToString(EntityReader.GetValue(row, "Name"));
			entity.OriginalName = EntityReader.ToString(EntityReader.GetValue(row, "OriginalName")) ?? entity.Name;
			entity.Description = EntityReader.ToString(EntityReader.GetValue(row, "Description"));
			return entity;
		}

		/// <summary>
		/// Serializes the group to XML.
		/// </summary>
		/// <returns>The XML.</returns>
		public string ToXml()
		{
			return EntityReader.ToXml(this);
		}
	}
}
