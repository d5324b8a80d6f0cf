namespace App
{
	/// <summary>
	/// Access of the data source to the web API of the server.
	/// </summary>
	public sealed partial class RdmsServerClient
	{
		/// <summary>
		/// A call to the server, run (and run again on failure) by the client.
		/// </summary>
		/// <typeparam name="T">The type of the answer.</typeparam>
		/// <returns>The answer of the server.</returns>
		public delegate T DataRequest<T>();

		/// <summary>
		/// The data source is logging on through the client.
		/// </summary>
		private bool loggingOn;

		/// <summary>
		/// The web API client of the server, logged on first when needed (null when offline).
		/// </summary>
		internal RDMSWebClient WebService
		{
			get { return this.BackupService; }
		}

		/// <summary>
		/// The web API client for a call in the session of the user: logged on first when the data source is not
		/// (unless it is logging on already).
		/// </summary>
		internal RDMSWebClient SessionWebClient
		{
			get
			{
				if (this.loggingOn || this.DataSource == null || this.DataSource.IsLogged)
				{
					return this.CurrentWebClient;
				}

				this.loggingOn = true;
				try
				{
					return this.BackupService;
				}
				finally
				{
					this.loggingOn = false;
				}
			}
		}

		/// <summary>
		/// The web API client of the server as it stands, made when missing, without logging on.
		/// </summary>
		internal RDMSWebClient CurrentWebClient
		{
			get
			{
				if (this.webClient == null)
				{
					this.InitializeWebClient();
				}

				return this.webClient;
			}
		}
	}
}
