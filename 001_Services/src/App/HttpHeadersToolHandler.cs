using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The HTTP Headers session tool.
	/// </summary>
	public sealed class HttpHeadersToolHandler : SessionToolConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public HttpHeadersToolHandler()
			: base(SessionToolConnectionType.Macro, "Curl", "HTTP Headers")
		{
		}

		/// <summary>Creates the executor that runs the tool.</summary>
		public override ToolExecutor CreateExecutor()
		{
			return new ToolExecutor.Command("curl", c => "-sI " + (c.Host.Contains("://") ? c.Host : "http://" + c.Host));
		}
	}
}
