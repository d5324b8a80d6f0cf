using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Keeps the bookkeeping of an entry (its data source, repository, security group and creation stamp)
	/// so that it can be put back on a copy rebuilt from the entry's serialized form.
	/// </summary>
	public class ConnectionCopier
	{
		private readonly Connection source;

		/// <summary>
		/// Initializes a copier for an entry.
		/// </summary>
		public ConnectionCopier(Connection source)
		{
			this.source = source;
		}

		/// <summary>
		/// Puts the source entry's bookkeeping back on a copy.
		/// </summary>
		public void Apply(Connection target)
		{
			if (source == null || target == null)
			{
				return;
			}
			target.DataSourceID = source.DataSourceID;
			target.RepositoryID = source.RepositoryID;
			target.SecurityGroup = source.SecurityGroup;
			target.CreatedBy = source.CreatedBy;
			target.CreationDateTime = source.CreationDateTime;
		}
	}
}
