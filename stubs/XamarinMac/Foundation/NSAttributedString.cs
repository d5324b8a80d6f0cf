// Stand-in for macOS Foundation: an attributed string holding plain text, exported as RTF the way Cocoa
// writes a string in the default font.
using System;
using System.Text;

namespace Foundation
{
	/// <summary>
	/// A string with formatting attributes.
	/// </summary>
	public class NSAttributedString : NSObject
	{
		readonly string value;

		public NSAttributedString(string str)
		{
			if (str == null)
				throw new ArgumentNullException("str");
			value = str;
		}

		/// <summary>
		/// The number of UTF-16 characters.
		/// </summary>
		public nint Length
		{
			get { return value.Length; }
		}

		/// <summary>
		/// The RTF document of a range of the string.
		/// </summary>
		public NSData GetRtf(NSRange range, NSAttributedStringDocumentAttributes options)
		{
			if (range.Location < 0 || range.Length < 0 || (long)range.Location + (long)range.Length > value.Length)
				throw new ArgumentOutOfRangeException("range", "The range is outside the string.");
			var text = value.Substring((int)range.Location, (int)range.Length);
			var rtf = new StringBuilder();
			rtf.Append("{\\rtf1\\ansi\\ansicpg1252\\cocoartf1404\n");
			rtf.Append("{\\fonttbl\\f0\\fswiss\\fcharset0 Helvetica;}\n");
			rtf.Append("{\\colortbl;\\red255\\green255\\blue255;}\n");
			rtf.Append("\\pard\\tx560\\tx1120\\tx1680\\tx2240\\tx2800\\tx3360\\tx3920\\tx4480\\tx5040\\tx5600\\tx6160\\tx6720\\pardirnatural\\partightenfactor0\n\n");
			rtf.Append("\\f0\\fs24 \\cf0 ");
			var unicode = false;
			foreach (var c in text)
			{
				switch (c)
				{
					case '\\':
					case '{':
					case '}':
						rtf.Append('\\').Append(c);
						break;
					case '\r':
						break;
					case '\n':
						rtf.Append("\\\n");
						break;
					case '\t':
						rtf.Append("\\tab ");
						break;
					default:
						if (c < 0x80)
						{
							rtf.Append(c);
						}
						else
						{
							if (!unicode)
							{
								rtf.Append("\\uc0");
								unicode = true;
							}
							rtf.Append("\\u").Append((short)c).Append(' ');
						}
						break;
				}
			}
			rtf.Append('}');
			return NSData.FromArray(Encoding.ASCII.GetBytes(rtf.ToString()));
		}

		/// <inheritdoc/>
		public override string ToString()
		{
			return value;
		}
	}
}
