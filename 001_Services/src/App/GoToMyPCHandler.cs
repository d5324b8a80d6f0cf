using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of GoToMyPC entries (no port): opens them with <c>url https://www.gotomypc.com/</c>.
	/// </summary>
	public sealed class GoToMyPCHandler : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public GoToMyPCHandler()
			: base(ConnectionType.GoToMyPCConnection, "GoToMyPC", 0, "url https://www.gotomypc.com/")
		{
		}
	}
}
