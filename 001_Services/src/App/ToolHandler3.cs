using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The IP Scanner session tool.
	/// </summary>
	public sealed class ToolHandler3 : SessionToolConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public ToolHandler3()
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
