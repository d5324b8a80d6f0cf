using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of SSH Shell entries (port 22): opens them with <c>ssh [-i {KeyFile}] -p {Port} [{UserName}@]{Host}</c>.
	/// </summary>
	public sealed class BuiltInHandler03 : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public BuiltInHandler03()
			: base(ConnectionType.SshConnection, "SSH Shell", 22, "ssh [-i {KeyFile}] -p {Port} [{UserName}@]{Host}")
		{
		}

		/// <summary>Gets whether the session authenticates with a private key.</summary>
		public override bool SupportPrivateKey
		{
			get { return true; }
		}
	}
}
