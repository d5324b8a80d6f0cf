namespace RemoteDesktopManager.AddOn
{
	/// <summary>
	/// Category of a session add-on.
	/// </summary>
	public enum SessionAddOnConnectionCategory
	{
		Support = 0
	}
}
