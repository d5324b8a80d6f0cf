namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;
	using System.Data;

	/// <summary>
	/// A to-do item attached to an entry.
	/// </summary>
	[Serializable]
	public class TodoEntity
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="TodoEntity"/> class.
		/// </summary>
		public TodoEntity()
		{
			this.ID = Guid.NewGuid();
			this.CreationDate = DateTime.UtcNow;
		}

		/// <summary>Gets or sets the identifier.</summary>
		public Guid ID { get; set; }

		/// <summary>Gets or sets the entry.</summary>
		public Guid? ConnectionID { get; set; }

		/// <summary>Gets or sets the name.</summary>
		public string Name { get; set; }

		/// <summary>Gets or sets the comment.</summary>
		public string Comment { get; set; }

		/// <summary>Gets or sets the data.</summary>
		public string Data { get; set; }

		/// <summary>Gets or sets the due date.</summary>
		public DateTime? DueDate { get; set; }

		/// <summary>Gets or sets the priority.</summary>
		public int Priority { get; set; }

		/// <summary>Gets or sets the state.</summary>
		public int Status { get; set; }

		/// <summary>Gets or sets a value indicating whether only its creator sees it.</summary>
		public bool IsPrivate { get; set; }

		/// <summary>Gets or sets the first custom field.</summary>
		public string CustomField1 { get; set; }

		/// <summary>Gets or sets the second custom field.</summary>
		public string CustomField2 { get; set; }

		/// <summary>Gets or sets the third custom field.</summary>
		public string CustomField3 { get; set; }

		/// <summary>Gets or sets the user it is assigned to.</summary>
		public Guid? AssignedToUserID { get; set; }

		/// <summary>Gets or sets when it was closed.</summary>
		public DateTime? ClosedDate { get; set; }

		/// <summary>Gets or sets when it was created.</summary>
		public DateTime CreationDate { get; set; }

		/// <summary>Gets or sets the user who saved it.</summary>
		public Guid? UserInfoID { get; set; }

		/// <summary>
		/// Fills the item from a row of the to-do table.
		/// </summary>
		/// <param name="row">The row.</param>
		public void FromDataRow(DataRow row)
		{
			this.ID = EntityReader.ToGuid(EntityReader.GetValue(row, "TodoID") ?? EntityReader.GetValue(row, "ID"));
			this.ConnectionID = NullableGuid(EntityReader.GetValue(row, "ConnectionID"));
			this.Name = EntityReader.ToString(EntityReader.GetValue(row, "Name"));
			this.Comment = EntityReader.ToString(EntityReader.GetValue(row, "Text") ?? EntityReader.GetValue(row, "Comment"));
			this.Data = EntityReader.ToString(EntityReader.GetValue(row, "Data"));
			this.DueDate = NullableDate(EntityReader.GetValue(row, "DueDate"));
			this.Priority = EntityReader.ToInt(EntityReader.GetValue(row, "Priority"));
			this.Status = EntityReader.ToInt(EntityReader.GetValue(row, "Status"));
			this.IsPrivate = EntityReader.ToBoolean(EntityReader.GetValue(row, "IsPrivate"));
			this.CustomField1 = EntityReader.ToString(EntityReader.GetValue(row, "CustomField1"));
			this.CustomField2 = EntityReader.ToString(EntityReader.GetValue(row, "CustomField2"));
			this.CustomField3 = EntityReader.ToString(EntityReader.GetValue(row, "CustomField3"));
			this.AssignedToUserID = NullableGuid(EntityReader.GetValue(row, "AssignedToUserID"));
			this.ClosedDate = NullableDate(EntityReader.GetValue(row, "ClosedDate"));
			this.CreationDate = EntityReader.ToDateTime(EntityReader.GetValue(row, "CreationDate"));
			this.UserInfoID = NullableGuid(EntityReader.GetValue(row, "CreatedByUserID"));
		}

		/// <summary>Reads a Guid that may be missing.</summary>
		private static Guid? NullableGuid(object value)
		{
			return value == null ? (Guid?)null : EntityReader.ToGuid(value);
		}

		/// <summary>Reads a date that may be missing.</summary>
		private static DateTime? NullableDate(object value)
		{
			return value == null ? (DateTime?)null : EntityReader.ToDateTime(value);
		}
	}
}
