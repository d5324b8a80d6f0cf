namespace Daldevel.PasswordBoxManagement
{
	/// <summary>
	/// A logged-on session of a PasswordBox member: the session cookie the service handed out.
	/// </summary>
	public class Session
	{
		/// <summary>Gets or sets the member's e-mail.</summary>
		public string Email { get; set; }

		/// <summary>Gets or sets the session id.</summary>
		public string Id { get; set; }
	}
}
