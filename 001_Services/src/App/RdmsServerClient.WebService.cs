namespace App
{
	/// <summary>
	/// Access of the data source to the web API of the server.
	/// </summary>
	public sealed partial class RdmsServerClient
	{
		/// <summary>
		/// The web API client of the server, logged on first when needed (null when offline).
		/// </summary>
		internal RDMSWebClient WebService
		{
			get { return this.BackupService; }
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
