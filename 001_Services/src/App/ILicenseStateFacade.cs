/// <summary>
/// State of the licence, as offered to the add-ons.
/// </summary>
public interface ILicenseStateFacade
{
	/// <summary>Gets a value indicating whether the application is licensed.</summary>
	bool IsLicensed { get; }

	/// <summary>Gets a value indicating whether the licence is a trial.</summary>
	bool IsTrial { get; }

	/// <summary>Gets the title of the facade.</summary>
	string Title { get; }
}
