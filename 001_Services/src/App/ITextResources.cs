namespace App
{
	/// <summary>
	/// The texts of the program's messages and buttons, and the opening of links.
	/// </summary>
	public interface ITextResources
	{
		/// <summary>Gets the title.</summary>
		string Title { get; }

		/// <summary>Gets the subtitle.</summary>
		string Subtitle { get; }

		/// <summary>Gets the caption.</summary>
		string Caption { get; }

		/// <summary>Gets the description.</summary>
		string Description { get; }

		/// <summary>Gets the message.</summary>
		string Message { get; }

		/// <summary>Gets the error message.</summary>
		string ErrorMessage { get; }

		/// <summary>Gets the warning message.</summary>
		string WarningMessage { get; }

		/// <summary>Gets the information message.</summary>
		string InfoMessage { get; }

		/// <summary>Gets the text of the OK button.</summary>
		string ButtonOk { get; }

		/// <summary>Gets the text of the Cancel button.</summary>
		string ButtonCancel { get; }

		/// <summary>Gets the text of the Yes button.</summary>
		string ButtonYes { get; }

		/// <summary>Gets the text of the No button.</summary>
		string ButtonNo { get; }

		/// <summary>Opens <paramref name="url"/>.</summary>
		void ShowMessage(string url);

		/// <summary>Opens <paramref name="url"/> in <paramref name="target"/>.</summary>
		void ShowMessage(string url, string target);
	}
}
