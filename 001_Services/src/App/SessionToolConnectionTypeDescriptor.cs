using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Base of the session tools (ping, port scan, SSH tunnel ...): the tool type and sub type, whether it
	/// shows by default, and the executor that runs it.
	/// </summary>
	public abstract class SessionToolConnectionTypeDescriptor : ApplicationGroup
	{
		/// <summary>
		/// Initializes a descriptor for a tool type and sub type.
		/// </summary>
		protected SessionToolConnectionTypeDescriptor(SessionToolConnectionType connectionType, string subType, string name)
			: base(connectionType, subType, name)
		{
			ConnectionType = connectionType;
		}

		/// <summary>Gets the tool type.</summary>
		public SessionToolConnectionType ConnectionType { get; private set; }

		/// <summary>Gets whether the tool shows in the tool lists by default.</summary>
		public virtual MacroScriptToolVisibility DefaultVisibility
		{
			get { return MacroScriptToolVisibility.ShowByDefault; }
		}

		/// <summary>Gets whether the tool can run here.</summary>
		public virtual bool IsSupported
		{
			get { return true; }
		}

		/// <summary>Gets the image key of the large image.</summary>
		protected override ImageKey LargeImageKey
		{
			get { return ImageKey.MacroScriptSessionToolLarge; }
		}

		/// <summary>Gets the image key of the small image.</summary>
		protected override ImageKey SmallImageKey
		{
			get { return ImageKey.MacroScriptSessionToolSmall; }
		}

		/// <summary>Creates the executor that runs the tool.</summary>
		public abstract ToolExecutor CreateExecutor();
	}
}
