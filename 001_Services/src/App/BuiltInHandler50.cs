using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of PuTTY entries (port 22): opens them with <c>putty -ssh [-i {KeyFile}] -P {Port} [{UserName}@]{Host}</c>.
	/// </summary>
	public sealed class BuiltInHandler50 : PrivateKeyConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public BuiltInHandler50()
			: base(ConnectionType.PuTTY, "PuTTY", 22, "putty -ssh [-i {KeyFile}] -P {Port} [{UserName}@]{Host}")
		{
		}
	}
}
