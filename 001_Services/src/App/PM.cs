namespace App
{
	/// <summary>
	/// Names of the profiler's measures.
	/// </summary>
	public static class PM
	{
		/// <summary>The measure of the data source's overrides.</summary>
		public const string DSV = "DataSource.Overrides";
	}
}
