namespace App
{
	public static partial class Diagnostics2
	{
		private static readonly ConnectionManagerFacade connectionManager = new ConnectionManagerFacade();

		/// <summary>
		/// The entry service as the views see it.
		/// </summary>
		public static ConnectionManagerFacade ConnectionManager => connectionManager;
	}
}
