namespace Daldevel.Cloud.ApiWrapper
{
	using System;

	/// <summary>
	/// Parameters of a login to the online service.
	/// </summary>
	[Serializable]
	public class RDMOLoginParameters
	{
		/// <summary>Gets or sets the data source logged on.</summary>
		public string DataSourceID { get; set; }

		/// <summary>Gets or sets the password.</summary>
		public string Password { get; set; }
	}
}
