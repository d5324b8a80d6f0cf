/*
 * Supplies display names by passing the given text to RtfTextExtractor.ExtractPlainText and
 * returning the result.
 */
namespace App
{
	public sealed class DisplayNameProvider : IDisplayNameSource, IConnectionType
	{
		public string DisplayName
		{
			get
			{
				return StringTable.DecodeString(951155);
			}
		}

		public string GetDisplayName(string text)
		{
			return RtfTextExtractor.ExtractPlainText(text);
		}
	}
}
