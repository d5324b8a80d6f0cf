using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The Remote Control Port Scanner session tool.
	/// </summary>
	public sealed class RemoteControlPortScannerToolHandler : SessionToolConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public RemoteControlPortScannerToolHandler()
			: base(SessionToolConnectionType.PortScanner, "RemoteControl", "Remote Control Port Scanner")
		{
		}

		/// <summary>Creates the executor that runs the tool.</summary>
		public override ToolExecutor CreateExecutor()
		{
			return new ToolExecutor.PortScan(new[] { 22, 23, 3389, 5900, 5901, 5938, 7070 });
		}
	}
}
