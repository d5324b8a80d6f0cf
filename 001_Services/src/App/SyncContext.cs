using System;
using System.Collections.Generic;

namespace App
{
	/// <summary>
	/// A synchronization job: the data source it runs for, the number of synchronizers to wait for and
	/// what each of them found.
	/// </summary>
	public class SyncContext
	{
		private readonly List<SyncSource> sources = new List<SyncSource>();

		/// <summary>
		/// Creates a job waiting for <paramref name="taskCount"/> synchronizers.
		/// </summary>
		public SyncContext(int taskCount, string dataSourceId, string dataSourcesFileName)
		{
			TaskCount = taskCount;
			DataSourceId = dataSourceId;
			DataSourcesFileName = dataSourcesFileName;
		}

		/// <summary>
		/// Number of synchronizers of the job.
		/// </summary>
		public int TaskCount { get; private set; }

		/// <summary>
		/// Number of synchronizers done.
		/// </summary>
		public int CompletedTaskCount { get; private set; }

		/// <summary>
		/// Id of the data source the job runs for.
		/// </summary>
		public string DataSourceId { get; private set; }

		/// <summary>
		/// File of the data source list the job runs for.
		/// </summary>
		public string DataSourcesFileName { get; private set; }

		/// <summary>
		/// What the synchronizers found.
		/// </summary>
		public SyncSource[] Sources
		{
			get
			{
				lock (sources)
				{
					return sources.ToArray();
				}
			}
		}

		/// <summary>
		/// Records the result of a synchronizer.
		/// </summary>
		public void Complete(SyncSource source)
		{
			lock (sources)
			{
				if (source != null)
				{
					sources.Add(source);
				}
				CompletedTaskCount++;
			}
		}
	}
}
