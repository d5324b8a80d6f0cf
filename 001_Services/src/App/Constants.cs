namespace App
{
	/// <summary>
	/// Constants of the blob storage helper: the separator of blob paths, the blob that marks an empty folder
	/// and the type reported for files of no known type.
	/// </summary>
	public static class Constants
	{
		/// <summary>
		/// Separator of the folders in a blob name.
		/// </summary>
		public const string PathDirectorySeparator = "/";

		/// <summary>
		/// Name of the empty blob that keeps a folder (blob storage has no folders of its own).
		/// </summary>
		public const string ContentFileNameSuffix = "$$$.$$$";

		/// <summary>
		/// Type description given by <see cref="AppDirectories.GetFileTypeDescription"/> for a file of no known type.
		/// </summary>
		public static readonly string MimeTypeNotFound = StringTable.DecodeString(904848);
	}
}
