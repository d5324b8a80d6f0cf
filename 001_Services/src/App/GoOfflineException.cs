using System;
using System.Runtime.Serialization;

namespace App
{
	/// <summary>
	/// The data source can't reach its storage and must switch to offline mode.
	/// </summary>
	[Serializable]
	public class GoOfflineException : DataSourceException
	{
		/// <summary>
		/// Creates the error.
		/// </summary>
		public GoOfflineException()
			: base("The data source can't reach its storage; it must go offline.")
		{
		}

		/// <summary>
		/// Serialization constructor.
		/// </summary>
		protected GoOfflineException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
