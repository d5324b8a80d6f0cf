using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Radmin entries (port 4899): opens them with <c>radmin /connect:{Host}:{Port}</c>.
	/// </summary>
	public sealed class RadminHandler : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public RadminHandler()
			: base(ConnectionType.RADPAnywhere, "Radmin", 4899, "radmin /connect:{Host}:{Port}")
		{
		}
	}
}
