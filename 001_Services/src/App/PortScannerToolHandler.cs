using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The Port Scanner session tool.
	/// </summary>
	public sealed class PortScannerToolHandler : SessionToolConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public PortScannerToolHandler()
			: base(SessionToolConnectionType.PortScanner, string.Empty, "Port Scanner")
		{
		}

		/// <summary>Creates the executor that runs the tool.</summary>
		public override ToolExecutor CreateExecutor()
		{
			return new ToolExecutor.PortScan(new[] { 21, 22, 23, 25, 53, 80, 110, 135, 139, 143, 389, 443, 445, 993, 995, 1433, 3306, 3389, 5900, 8080 });
		}
	}
}
