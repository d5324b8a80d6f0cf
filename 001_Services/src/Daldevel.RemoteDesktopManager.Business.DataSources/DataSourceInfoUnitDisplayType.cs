using System;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
	/// <summary>
	/// How a value of the data source info view is shown.
	/// </summary>
	[Flags]
	public enum DataSourceInfoUnitDisplayType
	{
		None = 0,
		IN_NUMBER = 1,
		BYTE = 2,
		DETAIL = 4,
		TOTAL_PERCENT = 8,
		DETAIL_TOTAL_PERCENT = DETAIL | TOTAL_PERCENT
	}
}
