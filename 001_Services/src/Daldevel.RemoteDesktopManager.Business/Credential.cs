using System.Security;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// Credentials typed for a data source during the session (kept in memory only).
	/// </summary>
	public class Credential
	{
		/// <summary>
		/// Id of the data source.
		/// </summary>
		public string DataSourceId { get; set; }

		/// <summary>
		/// User name.
		/// </summary>
		public string UserName { get; set; }

		/// <summary>
		/// Password.
		/// </summary>
		public SecureString Password { get; set; }
	}
}
