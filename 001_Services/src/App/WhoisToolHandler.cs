using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The Whois session tool.
	/// </summary>
	public sealed class WhoisToolHandler : SessionToolConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public WhoisToolHandler()
			: base(SessionToolConnectionType.Macro, "Whois", "Whois")
		{
		}

		/// <summary>Creates the executor that runs the tool.</summary>
		public override ToolExecutor CreateExecutor()
		{
			return new ToolExecutor.Command("whois", c => c.Host);
		}
	}
}
