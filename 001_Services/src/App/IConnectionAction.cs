using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// An action run on one entry.
	/// </summary>
	public interface IConnectionAction
	{
		/// <summary>Runs the action on <paramref name="connection"/>.</summary>
		void ExecuteOnConnection(Connection connection);
	}
}
