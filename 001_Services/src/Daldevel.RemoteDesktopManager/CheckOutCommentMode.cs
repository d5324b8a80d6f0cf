namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// When a comment is asked on check-out.
	/// </summary>
	public enum CheckOutCommentMode
	{
		/// <summary>Never.</summary>
		Default = 0,

		/// <summary>Always.</summary>
		ALWAYS = 1
	}
}
