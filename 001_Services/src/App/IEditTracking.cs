/// <summary>
/// Whether something was edited.
/// </summary>
public interface IEditTracking
{
	/// <summary>Gets or sets whether something was edited.</summary>
	bool Edited { get; set; }
}
