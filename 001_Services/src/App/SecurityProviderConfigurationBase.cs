namespace App
{
	using Daldevel.RemoteDesktopManager.Business;

	/// <summary>
	/// Configuration of a security provider for a data source.
	/// </summary>
	public class SecurityProviderConfigurationBase
	{
		/// <summary>
		/// Whether the configuration was changed and must be written by <see cref="Persist"/>.
		/// </summary>
		private readonly bool isModified;

		/// <summary>
		/// Initializes a new instance of the <see cref="SecurityProviderConfigurationBase"/> class.
		/// </summary>
		/// <param name="dataSource">The data source configured.</param>
		/// <param name="isModified">Whether the configuration is new or changed.</param>
		/// <param name="configuration">The serialized configuration.</param>
		public SecurityProviderConfigurationBase(ConnectionContext2 dataSource, bool isModified, string configuration)
		{
			this.DataSource = dataSource;
			this.isModified = isModified;
			this.Configuration = configuration;
		}

		/// <summary>
		/// Gets the data source configured.
		/// </summary>
		protected ConnectionContext2 DataSource { get; private set; }

		/// <summary>
		/// Gets or sets the serialized configuration.
		/// </summary>
		public string Configuration { get; set; }

		/// <summary>
		/// Checks (and keeps) the passphrase the configuration was made with; the base has none.
		/// </summary>
		public virtual void CheckPassphrase()
		{
		}

		/// <summary>
		/// Writes a new or changed configuration into the settings of the data source.
		/// </summary>
		public virtual void Persist()
		{
			if (!this.isModified)
			{
				return;
			}

			var dataSource = (object)this.DataSource as DataSourceBase;
			if (dataSource == null)
			{
				return;
			}

			var settings = dataSource.GetDataSourceSettings() ?? new DataSourceSettings();
			settings.SecurityProviderSettings = this.Configuration;
			dataSource.SaveSettings(settings);
		}
	}
}
