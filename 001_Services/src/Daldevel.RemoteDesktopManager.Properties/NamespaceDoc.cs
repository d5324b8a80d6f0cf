namespace Daldevel.RemoteDesktopManager.Properties
{
	/// <summary>
	/// Resources of the application. The texts are kept in <c>App.Messages</c>, <c>App.LabelSource</c> and
	/// <c>App.ApplicationLabels</c>, the images in <c>App.ImageKey</c> and <c>App.DataSourceImages</c>.
	/// </summary>
	[System.Runtime.CompilerServices.CompilerGenerated]
	internal static class NamespaceDoc
	{
	}
}
