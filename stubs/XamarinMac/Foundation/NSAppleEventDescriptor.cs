// Stand-in for macOS Foundation: an Apple event descriptor holding the text form of a script result.
using System;
using System.Globalization;

namespace Foundation
{
	/// <summary>
	/// The result of an AppleScript.
	/// </summary>
	public class NSAppleEventDescriptor : NSObject
	{
		readonly string value;

		internal NSAppleEventDescriptor(string value)
		{
			this.value = value ?? string.Empty;
		}

		/// <summary>
		/// The result as a 32-bit integer; 0 when it is not a number.
		/// </summary>
		public int Int32Value
		{
			get
			{
				double number;
				if (!double.TryParse(value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out number) || number > int.MaxValue || number < int.MinValue)
					return 0;
				return (int)Math.Round(number);
			}
		}

		/// <summary>
		/// The result as text.
		/// </summary>
		public string StringValue
		{
			get { return value; }
		}

		/// <summary>
		/// Number of items of a list result; 0 for a plain value (osascript gives results as text).
		/// </summary>
		public nint NumberOfItems
		{
			get { return 0; }
		}

		/// <summary>
		/// Item <paramref name="index"/> (1-based) of a list result; null for a plain value.
		/// </summary>
		public NSAppleEventDescriptor DescriptorAtIndex(nint index)
		{
			return null;
		}

		/// <inheritdoc/>
		public override string Description
		{
			get { return value; }
		}
	}
}
