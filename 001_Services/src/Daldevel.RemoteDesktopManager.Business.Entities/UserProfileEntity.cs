namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;
	using System.Data;

	/// <summary>
	/// Profile part of a user: name, company and contact details.
	/// </summary>
	[Serializable]
	public class UserProfileEntity
	{
		/// <summary>Gets or sets the identifier.</summary>
		public Guid ID { get; set; }

		/// <summary>Gets or sets the identifier of the user the profile belongs to.</summary>
		public Guid UserID { get; set; }

		/// <summary>Gets or sets the first name.</summary>
		public string FirstName { get; set; }

		/// <summary>Gets or sets the last name.</summary>
		public string LastName { get; set; }

		/// <summary>Gets or sets the company name.</summary>
		public string CompanyName { get; set; }

		/// <summary>Gets or sets the phone number.</summary>
		public string Phone { get; set; }

		/// <summary>Gets or sets the work phone number.</summary>
		public string Workphone { get; set; }

		/// <summary>Gets or sets the cell phone number.</summary>
		public string CellPhone { get; set; }

		/// <summary>Gets or sets the fax number.</summary>
		public string Fax { get; set; }

		/// <summary>Gets or sets the address.</summary>
		public string Address { get; set; }

		/// <summary>Gets or sets the state.</summary>
		public string State { get; set; }

		/// <summary>Gets or sets the country code.</summary>
		public string CountryCode { get; set; }

		/// <summary>Gets or sets the country name.</summary>
		public string CountryName { get; set; }

		/// <summary>Gets or sets the e-mail used for the avatar.</summary>
		public string GravatarEmail { get; set; }

		/// <summary>Gets or sets the culture.</summary>
		public string Culture { get; set; }

		/// <summary>Gets or sets the job title.</summary>
		public string JobTitle { get; set; }

		/// <summary>Gets or sets the department.</summary>
		public string Department { get; set; }

		/// <summary>
		/// Builds a profile from a data row.
		/// </summary>
		/// <param name="row">The row.</param>
		/// <returns>The profile.</returns>
		public static UserProfileEntity ToEntity(DataRow row)
		{
			var entity = new UserProfileEntity();
			if (row == null)
			{
				return entity;
			}

			entity.ID = EntityReader.ToGuid(EntityReader.GetValue(row, "UserProfileID") ?? EntityReader.GetValue(row, "ID"));
			entity.UserID = EntityReader.ToGuid(EntityReader.GetValue(row, "UserID") ?? EntityReader.GetValue(row, "ID"));
			entity.FirstName = EntityReader.ToString(EntityReader.GetValue(row, "FirstName"));
			entity.LastName = EntityReader.ToString(EntityReader.GetValue(row, "LastName"));
			entity.CompanyName = EntityReader.ToString(EntityReader.GetValue(row, "CompanyName"));
			entity.Phone = EntityReader.ToString(EntityReader.GetValue(row, "Phone"));
			entity.Workphone = EntityReader.ToString(EntityReader.GetValue(row, "Workphone"));
			entity.CellPhone = EntityReader.ToString(EntityReader.GetValue(row, "CellPhone"));
			entity.Fax = EntityReader.ToString(EntityReader.GetValue(row, "Fax"));
			entity.Address = EntityReader.ToString(EntityReader.GetValue(row, "Address"));
			entity.State = EntityReader.ToString(EntityReader.GetValue(row, "State"));
			entity.CountryCode = EntityReader.ToString(EntityReader.GetValue(row, "CountryCode"));
			entity.CountryName = EntityReader.ToString(EntityReader.GetValue(row, "CountryName"));
			entity.GravatarEmail = EntityReader.ToString(EntityReader.GetValue(row, "GravatarEmail"));
			entity.Culture = EntityReader.ToString(EntityReader.GetValue(row, "Culture"));
			entity.JobTitle = EntityReader.ToString(EntityReader.GetValue(row, "JobTitle"));
			entity.Department = EntityReader.ToString(EntityReader.GetValue(row, "Department"));
			return entity;
		}

		/// <summary>
		/// Copies the values of this part.
		/// </summary>
		/// <returns>The copy.</returns>
		internal object CopyMembers()
		{
			return this.MemberwiseClone();
		}
	}
}
