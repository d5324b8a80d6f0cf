namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Format of an entry's description.
	/// </summary>
	public enum DescriptionMode
	{
		NotSpecified = 0,
		Text,
		Rtf,
		Url
	}
}
