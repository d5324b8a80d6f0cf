using System;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// Settings of an entry overridden for a user or locally.
	/// </summary>
	[Serializable]
	public class BaseConnectionOverride
	{
		/// <summary>
		/// Id of the entry the override applies to.
		/// </summary>
		public Guid ConnectionID { get; set; }

		/// <summary>
		/// True when the credentials are overridden.
		/// </summary>
		public bool OverrideCredential { get; set; }

		/// <summary>
		/// Id of the credential entry used instead.
		/// </summary>
		public string CredentialConnectionID { get; set; }

		/// <summary>
		/// Id of the personal credential entry used instead.
		/// </summary>
		public string PersonalCredentialConnectionID { get; set; }

		/// <summary>
		/// Credential entry holding the overridden credentials.
		/// </summary>
		public Connection CredentialsConnection { get; set; }

		/// <summary>
		/// True when nothing is overridden.
		/// </summary>
		public bool IsEmpty
		{
			get { return !this.OverrideCredential && string.IsNullOrEmpty(this.CredentialConnectionID) && string.IsNullOrEmpty(this.PersonalCredentialConnectionID) && this.CredentialsConnection == null; }
		}

		/// <summary>
		/// Removes the overridden credentials.
		/// </summary>
		public void ClearConnectionCredentials()
		{
			this.OverrideCredential = false;
			this.CredentialConnectionID = null;
			this.PersonalCredentialConnectionID = null;
			this.CredentialsConnection = null;
		}
	}
}
