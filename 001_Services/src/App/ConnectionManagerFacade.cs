namespace App
{
	/// <summary>
	/// The entry service as the views see it.
	/// </summary>
	public sealed class ConnectionManagerFacade
	{
		internal ConnectionManagerFacade()
		{
		}

		/// <summary>
		/// The data source the entries are read from and saved to.
		/// </summary>
		public DataSourceBase CurrentDataSource
		{
			get { return ConnectionService2.CurrentDataSource; }
		}
	}
}
