namespace App
{
	using Daldevel.RemoteDesktopManager;

	/// <summary>
	/// The user administration of a server, which overrides the security of its data source.
	/// </summary>
	public interface IServerSecurity
	{
		/// <summary>
		/// Gets the kinds of accounts the server lets its users log on with.
		/// </summary>
		/// <returns>The kinds of accounts.</returns>
		ServerUserType[] GetServerUserTypes();
	}
}
