using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Matches the security group of an entry in a saved search.
	/// </summary>
	public sealed class SecurityGroupSearchHandler : ISearchHandler
	{
		/// <inheritdoc/>
		public SearchItemType SearchItemType
		{
			get { return SearchItemType.SecurityGroup; }
		}

		/// <inheritdoc/>
		public string DisplayName
		{
			get { return "Security group"; }
		}

		/// <inheritdoc/>
		public string GetValue(Connection connection)
		{
			return connection == null ? null : connection.SecurityGroup.ToString();
		}
	}
}
