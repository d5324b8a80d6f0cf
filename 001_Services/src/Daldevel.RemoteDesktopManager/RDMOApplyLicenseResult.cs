namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Answer of an online licence application.
	/// </summary>
	public enum RDMOApplyLicenseResult
	{
		/// <summary>Failed.</summary>
		Failed = 0
	}
}
