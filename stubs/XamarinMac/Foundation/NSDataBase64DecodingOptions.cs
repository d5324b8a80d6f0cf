// Stand-in for macOS Foundation: options for decoding Base64 text into NSData.
using System;

namespace Foundation
{
	/// <summary>
	/// Base64 decoding options.
	/// </summary>
	[Flags]
	public enum NSDataBase64DecodingOptions : ulong
	{
		None = 0,
		IgnoreUnknownCharacters = 1,
	}
}
