using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Bitvise SSH entries (port 22): opens them with <c>BvSsh -host={Host} -port={Port} [-user={UserName}]</c>.
	/// </summary>
	public sealed class BitviseSshHandler : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public BitviseSshHandler()
			: base(ConnectionType.BitVisorConnection, "Bitvise SSH", 22, "BvSsh -host={Host} -port={Port} [-user={UserName}]")
		{
		}
	}
}
