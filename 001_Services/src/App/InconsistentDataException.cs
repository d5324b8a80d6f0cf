using System;
using System.Runtime.Serialization;

namespace App
{
	/// <summary>
	/// The database holds inconsistent data.
	/// </summary>
	[Serializable]
	public class InconsistentDataException : DataSourceException
	{
		/// <summary>
		/// Data source whose database is inconsistent.
		/// </summary>
		[NonSerialized]
		private readonly DataSourceBase dataSource;

		/// <summary>
		/// Creates the error for a data source.
		/// </summary>
		public InconsistentDataException(string message, DataSourceBase dataSource)
			: base(message)
		{
			this.dataSource = dataSource;
		}

		/// <summary>
		/// Data source whose database is inconsistent.
		/// </summary>
		public DataSourceBase DataSource => dataSource;

		/// <summary>
		/// Serialization constructor.
		/// </summary>
		protected InconsistentDataException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
