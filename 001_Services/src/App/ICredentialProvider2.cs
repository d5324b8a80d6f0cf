namespace App
{
	/// <summary>
	/// Text rules of credential keys and values.
	/// </summary>
	public interface ICredentialProvider2
	{
		/// <summary>Checks a value.</summary>
		bool IsValid(string value);

		/// <summary>Builds a key from a text.</summary>
		string BuildKey(string text, string separator);

		/// <summary>Normalizes a text.</summary>
		string Normalize(string text);

		/// <summary>Joins a value with a separator.</summary>
		string Join(string separator, string value);

		/// <summary>Splits a text in two.</summary>
		bool TrySplit(string text, out string first, out string second);

		/// <summary>Removes what may not stand in a text.</summary>
		string Sanitize(string text);
	}
}
