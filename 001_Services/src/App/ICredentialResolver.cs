using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Names the kind of entry a family's kind value and sub type stand for.
	/// </summary>
	public interface ICredentialResolver
	{
		/// <summary>Gets the name of a kind of credential.</summary>
		string ResolveCredential(CredentialResolverConnectionType connectionType, string value);

		/// <summary>Gets the name of a kind of document.</summary>
		string ResolveCredential(DocumentConnectionType connectionType, string value);

		/// <summary>Gets the name of a kind of folder.</summary>
		string ResolveCredential(GroupConnectionType connectionType, string value);

		/// <summary>Gets the name of a kind of information entry.</summary>
		string ResolveCredential(DataEntryConnectionType connectionType, string value);

		/// <summary>Gets the name of a kind of session.</summary>
		string ResolveCredential(ConnectionType connectionType, string value);

		/// <summary>Gets the name of a kind of synchronizer.</summary>
		string ResolveCredential(SyncConnectionType connectionType, string value);
	}
}
