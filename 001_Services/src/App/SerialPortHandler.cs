using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Serial Port entries (port 9600): opens them with <c>screen {Host} {Port}</c>.
	/// </summary>
	public sealed class SerialPortHandler : NoCredentialConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public SerialPortHandler()
			: base(ConnectionType.SerialConnection, "Serial Port", 9600, "screen {Host} {Port}")
		{
		}
	}
}
