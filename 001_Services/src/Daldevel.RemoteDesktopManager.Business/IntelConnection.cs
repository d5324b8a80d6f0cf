namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// The Intel AMT account of an entry's machine.
	/// </summary>
	public class IntelConnection
	{
		/// <summary>Gets or sets the AMT user name.</summary>
		public string Username { get; set; }

		/// <summary>Gets or sets the AMT password.</summary>
		public string Password { get; set; }
	}
}
