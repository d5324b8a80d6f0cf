namespace Daldevel.Server.Models
{
	using System;

	/// <summary>
	/// The profile of the user, as sent to the server.
	/// </summary>
	[Serializable]
	public class UserProfileModel
	{
		/// <summary>Gets or sets the user.</summary>
		public Guid ID { get; set; }

		/// <summary>Gets or sets the profile (serialized).</summary>
		public string Data { get; set; }
	}
}
