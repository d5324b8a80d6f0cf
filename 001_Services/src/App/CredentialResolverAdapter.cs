/*
 * Implements a credential resolver by forwarding each overload straight to the static
 * CredentialResolverService, so the class holds no state and every instance gives the same
 * results. The six overloads differ only in the connection-type parameter, and C# picks one at
 * compile time from the argument's static type.
 */
using Daldevel.RemoteDesktopManager;

namespace App
{
	public sealed class CredentialResolverAdapter : ICredentialResolver, IConnectionType
	{
		#region Methods / Public
		public string ResolveCredential(CredentialResolverConnectionType connectionType, string value)
		{
			return CredentialResolverService.ResolveCredential(connectionType, value);
		}
		public string ResolveCredential(DocumentConnectionType connectionType, string value)
		{
			return CredentialResolverService.ResolveCredential(connectionType, value);
		}
		public string ResolveCredential(GroupConnectionType connectionType, string value)
		{
			return CredentialResolverService.ResolveCredential(connectionType, value);
		}
		public string ResolveCredential(DataEntryConnectionType connectionType, string value)
		{
			return CredentialResolverService.ResolveCredential(connectionType, value);
		}
		public string ResolveCredential(ConnectionType connectionType, string value)
		{
			return CredentialResolverService.ResolveCredential(connectionType, value);
		}
		public string ResolveCredential(SyncConnectionType connectionType, string value)
		{
			return CredentialResolverService.ResolveCredential(connectionType, value);
		}
		#endregion

		#region Properties / Public
		/// <summary>
		/// The display text is looked up in the string table by its numeric key on every read
		/// rather than stored.
		/// </summary>
		public string DisplayName
		{
			get
			{
				return StringTable.DecodeString(953536);
			}
		}
		#endregion
	}
}
