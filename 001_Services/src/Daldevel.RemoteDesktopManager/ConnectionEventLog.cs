namespace Daldevel.RemoteDesktopManager
{
	using App;

	/// <summary>
	/// State of the connection event log.
	/// </summary>
	public static class ConnectionEventLog
	{
		/// <summary>
		/// Gets a value indicating whether the application runs restricted: events are stamped with the local
		/// clock rather than the data source's and nothing is written to the data source.
		/// </summary>
		public static bool IsRestricted
		{
			get
			{
				return AppRuntime.IsRestricted;
			}
		}
	}
}
