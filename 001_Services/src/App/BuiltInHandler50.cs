using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of PuTTY entries (port 22): opens them with <c>putty -ssh [-i {KeyFile}] -P {Port} [{UserName}@]{Host}</c>.
	/// </summary>
	public sealed class BuiltInHandler50 : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public BuiltInHandler50()
			: base(ConnectionType.PuTTY, "PuTTY", 22, "putty -ssh [-i {KeyFile}] -P {Port} [{UserName}@]{Host}")
		{
		}

		/// <summary>Gets whether the session authenticates with a private key.</summary>
		public override bool SupportPrivateKey
		{
			get { return true; }
		}
	}
}
