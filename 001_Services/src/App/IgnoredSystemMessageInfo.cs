namespace App
{
	/// <summary>
	/// A system message of a data source that the user chose not to see again.
	/// </summary>
	public sealed class IgnoredSystemMessageInfo
	{
		/// <summary>Creates an empty record (for deserialization).</summary>
		public IgnoredSystemMessageInfo()
		{
		}

		/// <summary>Creates the record for a data source.</summary>
		public IgnoredSystemMessageInfo(string dbId)
		{
			DBID = dbId;
		}

		/// <summary>ID of the data source.</summary>
		public string DBID { get; set; }

		/// <summary>The ignored message.</summary>
		public string Message { get; set; }
	}
}
