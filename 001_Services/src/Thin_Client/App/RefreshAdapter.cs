/*
 * Implements a refreshable entry whose Refresh simply calls QuickConnect.Launch.
 */
namespace App
{
	public sealed class RefreshAdapter : IRefreshable, IConnectionType
	{
		public string DisplayName
		{
			get
			{
				return StringTable.DecodeString(953592);
			}
		}
		public void Refresh()
		{
			QuickConnect.Launch();
		}
	}
}
