using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The Web Port Scanner session tool.
	/// </summary>
	public sealed class WebPortScannerToolHandler : SessionToolConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public WebPortScannerToolHandler()
			: base(SessionToolConnectionType.PortScanner, "Web", "Web Port Scanner")
		{
		}

		/// <summary>Creates the executor that runs the tool.</summary>
		public override ToolExecutor CreateExecutor()
		{
			return new ToolExecutor.PortScan(new[] { 80, 443, 8000, 8080, 8443, 8888 });
		}
	}
}
