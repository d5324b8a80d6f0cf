using System;

namespace App
{
	/// <summary>
	/// Classification of entries in the database data sources.
	/// </summary>
	public static class ConnectionClassifier
	{
		/// <summary>The repository entries belong to when none is chosen (the default repository).</summary>
		public static readonly Guid DefaultRepositoryId = Guid.Empty;
	}
}
