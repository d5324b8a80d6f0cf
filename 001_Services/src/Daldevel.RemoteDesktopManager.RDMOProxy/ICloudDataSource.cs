namespace Daldevel.RemoteDesktopManager.RDMOProxy
{
	/// <summary>
	/// A data source of the online service: the address of its server and its login.
	/// </summary>
	public interface ICloudDataSource
	{
		/// <summary>
		/// Gets the address of the server.
		/// </summary>
		string Server { get; }

		/// <summary>
		/// Logs on the online service.
		/// </summary>
		void Login();

		/// <summary>
		/// Logs off the online service.
		/// </summary>
		/// <param name="clearPassword">Whether the password kept is forgotten.</param>
		void Logoff(bool clearPassword);
	}
}
