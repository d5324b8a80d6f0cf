/// <summary>
/// The security providers, as offered to the add-ons.
/// </summary>
public interface IRoleSetFacade
{
	/// <summary>Gets the provider of the current data source.</summary>
	ISecurityProviderHost RootRole { get; }

	/// <summary>Gets every provider.</summary>
	ISecurityProviderHost[] Roles { get; }

	/// <summary>Gets the title of the facade.</summary>
	string Title { get; }
}
