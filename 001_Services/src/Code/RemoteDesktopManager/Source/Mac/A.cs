/*
 * Wraps a keychain store in the credential-source interface. Most members forward straight to a
 * static KeychainStore call keyed by a string, so removing, listing, reading, checking and saving
 * entries all act on that one shared store. No state is kept in this class.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	public sealed class CredentialProvider : ICredentialSource, IConnectionType
	{
		public string DisplayName
		{
			get
			{
				return StringTable.DecodeString(951055);
			}
		}

		/// <summary>
		/// Removes any password stored under key; it does not create or prepare anything.
		/// </summary>
		public void Initialize(string key)
		{
			KeychainStore.RemovePassword(key);
		}

		public CredentialEntry[] GetCredentialEntries()
		{
			CredentialEntry[] result = KeychainStore.GetAllPasswordEntries();
			return result;
		}

		public bool TryGetCredentials(string key, out string userName, out string password)
		{
			bool result = KeychainStore.TryGetPassword(key, out userName, out password);
			return result;
		}

		/// <summary>
		/// Ignores the connection and always returns a lookup whose Result is false, with user
		/// name, password and domain left null, so this path never yields credentials.
		/// </summary>
		public ICredentialLookupResult GetCredentialLookup(CredentialsConnection connection)
		{
			return new CredentialLookupResult(){Result = false};
		}

		public bool IsSupported(string key)
		{
			bool result = KeychainStore.HasPassword(key);
			return result;
		}

		/// <summary>
		/// Returns the outcome of writing user name, password and domain under key to the keychain
		/// store.
		/// </summary>
		public bool ValidateCredentials(string key, string userName, string password, string domain)
		{
			bool result = KeychainStore.SavePassword(key, userName, password, domain);
			return result;
		}

		private string GetDynamicCredentialValue(CredentialsConnection credentialsConnection)
		{
			CredentialSession connection = Diagnostics2.Dialogs.GetCredentialSession(credentialsConnection);
			if (!connection.IsConnected) return null;
			return connection.CredentialDynamicParameter.Result ? connection.CredentialDynamicParameter.Value : null;
		}

		/// <summary>
		/// A plain settable holder for a lookup answer; every field starts at its default value,
		/// which is null for the strings and false for Result.
		/// </summary>
		private sealed class CredentialLookupResult : ICredentialLookupResult
		{
			private string domain;
			private string password;
			private bool result;
			private string userName;

			public CredentialLookupResult()
			{
			}

			public string Domain
			{
				get { return domain; }
				set { domain = value; }
			}

			public string Password
			{
				get { return password; }
				set { password = value; }
			}

			public bool Result
			{
				get { return result; }
				set { result = value; }
			}

			public string UserName
			{
				get { return userName; }
				set { userName = value; }
			}
		}
	}
}
