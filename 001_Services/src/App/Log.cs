namespace App
{
	/// <summary>
	/// The activity log of entries.
	/// </summary>
	public static class Log
	{
		/// <summary>Whether actions on entries can be written to the data source's activity log (it is online).</summary>
		public static bool CanRegisterActions => ConnectionService2.CurrentDataSource != null && !AppRuntime.IsOffline;
	}
}
