namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// How an entry picks between its host and its alternate hosts.
	/// </summary>
	public enum AlternateHostMode
	{
		TryOriginalHostAlwaysFirst = 0,
		TryOriginalDefinedBeforeAndEvaluateFaster = 1,
		TryOriginalDefinedBeforeAndEvaluatePublicFaster = 2,
		Alternate = 3
	}
}
