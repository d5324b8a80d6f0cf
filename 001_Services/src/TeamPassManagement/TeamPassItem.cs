namespace TeamPassManagement
{
	/// <summary>
	/// An item of a TeamPass server: its label, login and password.
	/// </summary>
	public class TeamPassItem
	{
		/// <summary>Gets or sets the item's id.</summary>
		public string Id { get; set; }

		/// <summary>Gets or sets the item's label.</summary>
		public string Label { get; set; }

		/// <summary>Gets or sets the login.</summary>
		public string Login { get; set; }

		/// <summary>Gets or sets the password.</summary>
		public string Password { get; set; }
	}
}
