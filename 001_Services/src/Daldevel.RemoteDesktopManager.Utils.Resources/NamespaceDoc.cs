namespace Daldevel.RemoteDesktopManager.Utils.Resources
{
	/// <summary>
	/// Resources of the utilities. The labels are kept in <c>App.LabelSource</c>.
	/// </summary>
	[System.Runtime.CompilerServices.CompilerGenerated]
	internal static class NamespaceDoc
	{
	}
}
