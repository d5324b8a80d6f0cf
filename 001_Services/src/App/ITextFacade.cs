/// <summary>
/// Tells add-ons about the desktop's browser and URL handlers.
/// </summary>
public interface ITextFacade
{
	/// <summary>Gets the title of the facade.</summary>
	string Title { get; }

	/// <summary>Gets the bundle id of the program that handles a URL scheme.</summary>
	string Transform(string value);

	/// <summary>Gets the bundle id of the default browser.</summary>
	string GetHostName();

	/// <summary>Gets the name and version of the default browser.</summary>
	string GetVersion();
}
