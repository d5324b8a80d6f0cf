using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Answer to a prompt for credentials.
	/// </summary>
	public class CredentialPromptResult
	{
		/// <summary>
		/// True when the prompt was canceled.
		/// </summary>
		public bool Canceled { get; set; }

		/// <summary>
		/// True when the user chose to go offline.
		/// </summary>
		public bool GoOffline { get; set; }

		/// <summary>
		/// User name.
		/// </summary>
		public string UserName { get; set; }

		/// <summary>
		/// Domain.
		/// </summary>
		public string Domain { get; set; }

		/// <summary>
		/// Password.
		/// </summary>
		public string Password { get; set; }

		/// <summary>
		/// Kind of credential chosen.
		/// </summary>
		public CredentialResolverConnectionType CredentialType { get; set; }

		/// <summary>
		/// Add-on id of the kind chosen.
		/// </summary>
		public string ConnectionSubType { get; set; }

		/// <summary>
		/// True when the prompt was canceled.
		/// </summary>
		public bool Cancel
		{
			get { return this.Canceled; }
		}
	}
}
