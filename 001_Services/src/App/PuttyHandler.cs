using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of PuTTY entries (port 22): opens them with <c>putty -ssh [-i {KeyFile}] -P {Port} [{UserName}@]{Host}</c>.
	/// </summary>
	public sealed class PuttyHandler : PrivateKeyConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public PuttyHandler()
			: base(ConnectionType.PuTTY, "PuTTY", 22, "putty -ssh [-i {KeyFile}] -P {Port} [{UserName}@]{Host}")
		{
		}
	}
}
