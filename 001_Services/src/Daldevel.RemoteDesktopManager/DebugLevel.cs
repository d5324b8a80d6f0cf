namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Level of a log message, from the most important (<see cref="Error"/>) to the most verbose.
	/// A message is written when its level is at or below the minimum level set on the logger.
	/// </summary>
	public enum DebugLevel
	{
		Error = 0,
		Warning = 1,
		Notice = 2,
		Notification = 3,
		Information = 4,
		Info = Information,
		Normal = 5,
		Performance = 6,
		ProfilerTime = 7,
		Connection = 8,
		Connections = 9,
		Database = 10,
		CloudCache = 11,
		IntelligentCache = 12,
		Memory = 13,
		Method = 14,
		Detailed = 15,
		DetailedProfilerTime = 16,
		Debug = 17,
		DebugDB = 18,
		Verbose = 19,
		FullDebug = 20,
		GenerateCredentialsProfileDefaultFile = 21,
		Critical = 22
	}
}
