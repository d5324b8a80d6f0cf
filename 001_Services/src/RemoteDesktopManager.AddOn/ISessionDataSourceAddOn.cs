using System;
using App;

namespace RemoteDesktopManager.AddOn
{
	/// <summary>
	/// Add-on giving a kind of data source.
	/// </summary>
	public interface ISessionDataSourceAddOn : IAddOn
	{
		/// <summary>
		/// Large image of the kind of data source.
		/// </summary>
		ImageResource LargeImage { get; }

		/// <summary>
		/// Opens the storage of a data source defined with <paramref name="properties"/> (the add-on's own settings).
		/// </summary>
		ISessionDataSource CreateDataSource(Guid dataSourceId, string properties);
	}
}
