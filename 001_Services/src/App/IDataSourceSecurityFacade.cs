/// <summary>
/// Access rights on data sources, as offered to the add-ons.
/// </summary>
public interface IDataSourceSecurityFacade
{
	/// <summary>Gets the title of the facade.</summary>
	string Title { get; }

	/// <summary>Checks that the user may open a data source.</summary>
	bool CanAccessDataSource(DataSource2 dataSource);

	/// <summary>Applies the rights of the user to a data source.</summary>
	void ApplyDataSourceRights(DataSource2 dataSource);
}
