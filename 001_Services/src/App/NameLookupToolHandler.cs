using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The Name Lookup session tool.
	/// </summary>
	public sealed class NameLookupToolHandler : SessionToolConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public NameLookupToolHandler()
			: base(SessionToolConnectionType.Macro, "Nslookup", "Name Lookup")
		{
		}

		/// <summary>Creates the executor that runs the tool.</summary>
		public override ToolExecutor CreateExecutor()
		{
			return new ToolExecutor.Command("nslookup", c => c.Host);
		}
	}
}
