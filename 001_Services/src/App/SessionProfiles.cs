namespace App
{
	/// <summary>
	/// The user sessions opened on data sources.
	/// </summary>
	public static class SessionProfiles
	{
		/// <summary>
		/// Ends the user's session on a data source: when it is the current one, the user and the repository
		/// are forgotten so that the next use logs in again.
		/// </summary>
		public static void LogOff(DataSourceBase dataSource)
		{
			if (dataSource == null)
			{
				return;
			}
			DataSourceBase current = ConnectionService2.CurrentDataSource;
			if (current != null && current.ID == dataSource.ID)
			{
				CurrentUser2.Reset();
				ConnectionIdentity.ResetState();
			}
			Logger.Log(string.Format("Logged off from {0}.", dataSource.Name));
		}
	}
}
