namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Level of detail of a profiled operation; an operation is timed when its level is at or below
	/// the profiler's level.
	/// </summary>
	public enum ProfilerLevel
	{
		None = 0,
		Light = 1,
		Basic = 2,
		Normal = 3,
		Advanced = 4,
		Detailed = 5,
		Database = 6,
		File = 7,
		FineLevel1 = 8,
		FineLevel2 = 9,
		TooDetailed = 10,
		Verbose = 11,
		All = 12
	}
}
