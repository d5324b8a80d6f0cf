/// <summary>
/// A facade the program offers to add-ons; each has a title.
/// </summary>
public interface IAdapter
{
	/// <summary>Gets the title of the facade.</summary>
	string Title { get; }
}
