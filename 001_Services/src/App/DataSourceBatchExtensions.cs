using System.Threading;

namespace App
{
	/// <summary>
	/// Batch mode and entry lock of any data source: the data sources keeping all their entries in one
	/// document (<see cref="DataSourceBase3"/>) keep the changes in memory until the batch is flushed; the
	/// others write each change at once.
	/// </summary>
	public static class DataSourceBatchExtensions
	{
		/// <summary>
		/// Starts keeping the changes in memory when the data source can.
		/// </summary>
		public static void BeginBatch(this DataSourceBase dataSource)
		{
			var document = dataSource as DataSourceBase3;
			if (document != null)
			{
				document.BeginBatch();
			}
		}

		/// <summary>
		/// Writes the changes kept during the batch.
		/// </summary>
		public static void FlushBatch(this DataSourceBase dataSource)
		{
			var document = dataSource as DataSourceBase3;
			if (document != null)
			{
				document.FlushBatch();
			}
		}

		/// <summary>
		/// Keeps the other threads from changing the entries of the data source until
		/// <see cref="UnlockConnections"/>.
		/// </summary>
		public static void LockConnections(this DataSourceBase dataSource)
		{
			Monitor.Enter(dataSource);
		}

		/// <summary>
		/// Lets the other threads change the entries of the data source again.
		/// </summary>
		public static void UnlockConnections(this DataSourceBase dataSource)
		{
			if (Monitor.IsEntered(dataSource))
			{
				Monitor.Exit(dataSource);
			}
		}
	}
}
