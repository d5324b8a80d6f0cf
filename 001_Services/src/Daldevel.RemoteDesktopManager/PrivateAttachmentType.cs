namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Kind of private attachment.
	/// </summary>
	public enum PrivateAttachmentType
	{
		None = 0,
		Generic
	}
}
