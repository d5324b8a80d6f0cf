using System;
using System.Collections.Generic;

namespace App
{
	/// <summary>
	/// Remembers when each data source was last loaded during the session.
	/// </summary>
	public static class DataSourceTracker
	{
		private static readonly Dictionary<Guid, DateTime> loaded = new Dictionary<Guid, DateTime>();

		/// <summary>
		/// Records that <paramref name="dataSource"/> was loaded now.
		/// </summary>
		public static void Register(DataSourceBase dataSource)
		{
			if (dataSource == null)
			{
				return;
			}
			lock (loaded)
			{
				loaded[dataSource.ID] = DateTime.UtcNow;
			}
		}
	}
}
