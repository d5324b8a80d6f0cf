namespace Daldevel.RemoteDesktopManager.Language
{
	/// <summary>
	/// Localized texts of the data layer. The texts themselves are kept in <c>App.Messages</c>,
	/// <c>App.LabelSource</c> and <c>App.ApplicationLabels</c>.
	/// </summary>
	[System.Runtime.CompilerServices.CompilerGenerated]
	internal static class NamespaceDoc
	{
	}
}
