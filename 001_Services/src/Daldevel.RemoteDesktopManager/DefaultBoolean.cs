namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// A boolean setting that can also defer to its default.
	/// </summary>
	public enum DefaultBoolean
	{
		Default = 0,
		True = 1,
		False = 2,
		TRUE = True,
		FALSE = False,
		UNDEFINED = Default,
		None = Default,
		Auto = Default
	}
}
