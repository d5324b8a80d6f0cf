namespace App
{
	/// <summary>
	/// Names of the files of the offline cache: <c>{number}OfflineCache.cache</c>, numbered in the order
	/// they are applied.
	/// </summary>
	public static class OfflineCacheManager
	{
		/// <summary>
		/// Extension of the files of the offline cache.
		/// </summary>
		public const string OfflineCacheExtension = ".cache";

		/// <summary>
		/// Name of the files of the offline cache, after their number.
		/// </summary>
		public const string OfflineCacheFileName = "OfflineCache";
	}
}
