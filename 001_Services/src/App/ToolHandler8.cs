using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The Whois session tool.
	/// </summary>
	public sealed class ToolHandler8 : SessionToolConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public ToolHandler8()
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
