// Stand-in for macOS Foundation: an NSNumber is a plain object holding a boolean, an integer or a real.
using System;
using System.Globalization;

namespace Foundation
{
	/// <summary>
	/// A boxed number or boolean.
	/// </summary>
	public class NSNumber : NSObject
	{
		/// <summary>
		/// A bool, a long, a ulong or a double.
		/// </summary>
		internal readonly object Value;

		NSNumber(object value)
		{
			Value = value;
		}

		public NSNumber(IntPtr handle) : base(handle)
		{
			var peer = ObjCRuntime.Runtime.LookupPeer(handle) as NSNumber;
			Value = peer != null ? peer.Value : 0L;
		}

		/// <summary>
		/// A boolean number.
		/// </summary>
		public static NSNumber FromBoolean(bool value)
		{
			return new NSNumber(value);
		}

		/// <summary>
		/// An integer number.
		/// </summary>
		public static NSNumber FromInt32(int value)
		{
			return new NSNumber((long)value);
		}

		internal static NSNumber FromValue(object value)
		{
			if (value is bool)
				return new NSNumber(value);
			if (value is ulong)
				return new NSNumber(value);
			if (value is float || value is double || value is decimal)
				return new NSNumber(Convert.ToDouble(value, CultureInfo.InvariantCulture));
			return new NSNumber(Convert.ToInt64(value, CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// The value as a 32-bit integer (truncated like a C cast).
		/// </summary>
		public int Int32Value
		{
			get
			{
				if (Value is bool)
					return (bool)Value ? 1 : 0;
				if (Value is double)
					return (int)(double)Value;
				if (Value is ulong)
					return unchecked((int)(ulong)Value);
				return unchecked((int)(long)Value);
			}
		}

		/// <summary>
		/// The value as text: 1 or 0 for booleans, the invariant form of numbers.
		/// </summary>
		public override string Description
		{
			get
			{
				if (Value is bool)
					return (bool)Value ? "1" : "0";
				return Convert.ToString(Value, CultureInfo.InvariantCulture);
			}
		}

		/// <summary>
		/// Numbers are equal when their values are.
		/// </summary>
		public override bool Equals(object obj)
		{
			var other = obj as NSNumber;
			if (other == null)
				return false;
			if (Value is double || other.Value is double)
				return ToDouble() == other.ToDouble();
			return Description == other.Description;
		}

		/// <inheritdoc/>
		public override int GetHashCode()
		{
			return ToDouble().GetHashCode();
		}

		double ToDouble()
		{
			return Value is bool ? ((bool)Value ? 1 : 0) : Convert.ToDouble(Value, CultureInfo.InvariantCulture);
		}
	}
}
