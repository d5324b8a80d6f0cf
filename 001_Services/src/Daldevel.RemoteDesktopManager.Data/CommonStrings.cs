namespace Daldevel.RemoteDesktopManager.Data
{
	/// <summary>
	/// Texts written as is into data source files.
	/// </summary>
	public static class CommonStrings
	{
		/// <summary>
		/// Content of an entries file that holds no entry (an empty serialized entry array).
		/// </summary>
		public const string NoConnection = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<ArrayOfConnection xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" />";
	}
}
