namespace App
{
	using Daldevel.RemoteDesktopManager.Business;

	/// <summary>
	/// Base of the stores of the entries protected by a shared passphrase.
	/// </summary>
	public abstract class SharedPasswordStoreBase
	{
		/// <summary>The records, kept for the session.</summary>
		protected readonly SharedPasswordTemporaryStore temporaryStorage = new SharedPasswordTemporaryStore();

		/// <summary>Gets the records.</summary>
		public abstract SecurityProviderRecord[] Entries { get; }

		/// <summary>Finds the record that protects an entry; null when none does.</summary>
		public abstract SecurityProviderRecord FindEntryForConnection(Connection connection);
	}
}
