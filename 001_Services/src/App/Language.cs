namespace App
{
	/// <summary>
	/// Fixed texts of the entry service: profiler step names and the status given to expired entries.
	/// </summary>
	public static class Language
	{
		/// <summary>
		/// The status id of an entry marked deleted.
		/// </summary>
		public const string Deleted = "Deleted";

		/// <summary>
		/// Profiler step: reopening the expanded ids.
		/// </summary>
		public static string ProfilingExpandHelperExpandIds => "ExpandHelper.ExpandIds";

		/// <summary>
		/// Profiler step: updating the status nodes.
		/// </summary>
		public static string ProfilingExpandHelperExpandStatusNode => "ExpandHelper.ExpandStatusNode";

		/// <summary>
		/// Profiler step: registering the tree nodes.
		/// </summary>
		public static string ProfilingExpandHelperExpandTreeNode => "ExpandHelper.ExpandTreeNode";

		/// <summary>
		/// Profiler step: reading the expanded state.
		/// </summary>
		public static string ProfilingExpandHelperGet => "ExpandHelper.Get";

		/// <summary>
		/// Profiler step: filtering the entries.
		/// </summary>
		public static string ProfilingFilterConnections => "FilterConnections";

		/// <summary>
		/// Profiler step: building the filtered nodes.
		/// </summary>
		public static string ProfilingGetConnectionFilteredNodes => "GetConnectionFilteredNodes";

		/// <summary>
		/// Profiler step: building the list tree nodes.
		/// </summary>
		public static string ProfilingGetListItemTreeNode => "GetListItemTreeNode";

		/// <summary>
		/// Profiler step: refreshing the macros.
		/// </summary>
		public static string ProfilingRefreshMacros => "RefreshMacros";
	}
}
