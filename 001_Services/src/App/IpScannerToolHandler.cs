using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The IP Scanner session tool.
	/// </summary>
	public sealed class IpScannerToolHandler : SessionToolConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public IpScannerToolHandler()
			: base(SessionToolConnectionType.IPScanner, string.Empty, "IP Scanner")
		{
		}

		/// <summary>Creates the executor that runs the tool.</summary>
		public override ToolExecutor CreateExecutor()
		{
			return new ToolExecutor.IpScan();
		}
	}
}
