namespace App
{
	/// <summary>
	/// Opens quick-connect sessions for the host.
	/// </summary>
	public interface IProviderSupport
	{
		/// <summary>Opens a quick-connect session from the options; true when it was opened.</summary>
		bool SupportsProvider(QuickConnectOptions options);
	}
}
