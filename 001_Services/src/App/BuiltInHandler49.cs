using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Radmin entries (port 4899): opens them with <c>radmin /connect:{Host}:{Port}</c>.
	/// </summary>
	public sealed class BuiltInHandler49 : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public BuiltInHandler49()
			: base(ConnectionType.RADPAnywhere, "Radmin", 4899, "radmin /connect:{Host}:{Port}")
		{
		}
	}
}
