using App;

/// <summary>
/// The two-factor providers, as offered to the add-ons.
/// </summary>
public interface ITwoFactorFacade
{
	/// <summary>Gets the providers.</summary>
	TwoFactorOption[] TwoFactorOptions { get; }

	/// <summary>Gets the title of the facade.</summary>
	string Title { get; }

	/// <summary>Gets the provider of a kind of second factor.</summary>
	TwoFactorOption GetOptions(Daldevel.RemoteDesktopManager.TwoFactorAuthenticationType type);

	/// <summary>Gets a provider by name.</summary>
	TwoFactorOption GetOptionsFor(string name);

	/// <summary>Checks the code of a second factor.</summary>
	bool Verify(Daldevel.RemoteDesktopManager.Business.TwoFactorInfo info, DataSource2 dataSource);
}
