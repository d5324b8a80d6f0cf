using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Gives the connection string (URI) of an entry.
	/// </summary>
	public interface IConnectionStringProvider
	{
		/// <summary>Gets the connection string of <paramref name="connection"/>.</summary>
		string GetConnectionString(Connection connection);
	}
}
