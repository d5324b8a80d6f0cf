using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of PuTTY Shell entries (port 22): opens them with <c>putty -ssh [-i {KeyFile}] -P {Port} [{UserName}@]{Host}</c>.
	/// </summary>
	public sealed class PuttyShellHandler : PrivateKeyConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public PuttyShellHandler()
			: base(ConnectionType.PuttyShell, "PuTTY Shell", 22, "putty -ssh [-i {KeyFile}] -P {Port} [{UserName}@]{Host}")
		{
		}
	}
}
