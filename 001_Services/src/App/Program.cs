namespace App
{
	/// <summary>
	/// Entry point of the program: starts the environment, runs the command line and cleans up on exit.
	/// </summary>
	public static class Program
	{
		/// <summary>
		/// Starts the program with the given arguments and returns the process exit code.
		/// </summary>
		public static int Main(string[] args)
		{
			int? exitCode = AppEnvironment.Main(args);
			if (exitCode.HasValue)
				return exitCode.Value;

			AppEnvironment.Initialize(args);
			int? result;
			try
			{
				result = CommandLineHandler.ProcessStartupArguments(args);
				if (result == null || QuickConnect.Close)
				{
					bool dataSourceAsked = QuickConnect.DataSourceID != System.Guid.Empty;
					// The host loads its current data source at its start: a link to it loads it here.
					if (dataSourceAsked && !ConnectionService2.IsReady && QuickConnect.DataSourceID.ToString() == DataSourceManager.CurrentDataSourceId)
						ConnectionService2.RefreshSource();
					QuickConnect.Launch();
					// A link whose data source could not be loaded (the data source has reported why) fails the run.
					if (dataSourceAsked && !ConnectionService2.IsAvailable)
						result = -1;
				}
				Dispatcher.WaitForPendingWork();
			}
			catch (System.Exception ex) when (ex is DataSourceException || ex is System.Data.Common.DbException)
			{
				// A data source that can't be used (a refused log-on, an unanswered password prompt) is reported, and the run fails.
				Diagnostics2.Dialogs.ShowError(ex.Message);
				result = -1;
			}
			AppEnvironment.CleanupOnExit();

			return result ?? 0;
		}
	}
}
