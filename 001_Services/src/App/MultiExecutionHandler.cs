using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Multi-Execution entries (port 22): opens them with <c>ssh [-i {KeyFile}] -p {Port} [{UserName}@]{Host}</c>.
	/// </summary>
	public sealed class MultiExecutionHandler : PrivateKeyConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public MultiExecutionHandler()
			: base(ConnectionType.MultiExec, "Multi-Execution", 22, "ssh [-i {KeyFile}] -p {Port} [{UserName}@]{Host}")
		{
		}
	}
}
