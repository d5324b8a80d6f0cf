using System;
using System.Text;
using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Section of the data source information report: where the data is and how it is used offline.
	/// The kinds of data sources override the values and add their own details.
	/// </summary>
	public abstract class DataSourceInfoSection
	{
		/// <summary>
		/// Data source described.
		/// </summary>
		public DataSourceBase Parent { get; set; }

		/// <summary>Name of the database.</summary>
		protected virtual string Database => Parent == null ? string.Empty : Parent.GetLocation();

		/// <summary>Host of the database.</summary>
		protected virtual string Host => string.Empty;

		/// <summary>Schema version of the data source.</summary>
		protected virtual string Version => Parent == null ? string.Empty : Parent.DatabaseVersion.ToString(System.Globalization.CultureInfo.InvariantCulture);

		/// <summary>Caption of the host value.</summary>
		protected virtual string HostLabel => "Server";

		/// <summary>Caption of the database value.</summary>
		protected virtual string SchemaLabel => "Database";

		/// <summary>Whether the data source keeps the password.</summary>
		protected virtual bool SupportsPasswordSaving => true;

		/// <summary>Whether the data source can be shared.</summary>
		protected virtual bool SupportsSharing => Parent != null && Parent.IsAdvancedDataSource;

		/// <summary>
		/// Appends the details of the data source.
		/// </summary>
		protected virtual void AppendDetails(StringBuilder builder, OfflineMode parentOfflineMode, string dataSourceOfflineMode, string policyType)
		{
			if (!string.IsNullOrEmpty(Host))
			{
				builder.AppendLine(string.Format("{0}: {1}", HostLabel, Host));
			}
			if (!string.IsNullOrEmpty(Database))
			{
				builder.AppendLine(string.Format("{0}: {1}", SchemaLabel, Database));
			}
			builder.AppendLine(string.Format("Password saving: {0}", SupportsPasswordSaving));
			builder.AppendLine(string.Format("Sharing: {0}", SupportsSharing));
			AppendOfflineDetails(builder, parentOfflineMode, dataSourceOfflineMode, policyType);
		}

		/// <summary>
		/// Appends the offline mode of the data source.
		/// </summary>
		protected virtual void AppendOfflineDetails(StringBuilder builder, OfflineMode offlineMode, string caption, string description)
		{
			builder.AppendLine(string.Format("Offline mode: {0}", offlineMode));
			if (!string.IsNullOrEmpty(caption))
			{
				builder.AppendLine(string.IsNullOrEmpty(description) ? caption : string.Format("{0}: {1}", caption, description));
			}
		}

		/// <summary>
		/// The report of the section.
		/// </summary>
		public override string ToString()
		{
			var builder = new StringBuilder();
			if (Parent != null)
			{
				builder.AppendLine(string.Format("{0} ({1})", Parent.Name, Parent.TypeName));
				AppendDetails(builder, Parent.OfflineMode, Parent.OfflineMode.ToString(), Parent.CachingType.ToString());
			}
			return builder.ToString();
		}
	}
}
