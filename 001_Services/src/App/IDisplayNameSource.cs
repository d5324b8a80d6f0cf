namespace App
{
	/// <summary>
	/// Gives the plain text shown for a rich text (RTF) value.
	/// </summary>
	public interface IDisplayNameSource
	{
		/// <summary>Gets the plain text of an RTF text.</summary>
		string GetDisplayName(string text);
	}
}
