// Stand-in for the macOS native float type (CGFloat): a 64-bit floating point value.
using System.Globalization;

namespace System
{
	/// <summary>
	/// A native-sized floating point number (CGFloat), 64 bits wide.
	/// </summary>
	[Serializable]
	public struct nfloat : IComparable<nfloat>, IEquatable<nfloat>
	{
		readonly double v;

		public nfloat(double v)
		{
			this.v = v;
		}

		public nfloat(float v)
		{
			this.v = v;
		}

		public static readonly nfloat MaxValue = new nfloat(double.MaxValue);
		public static readonly nfloat MinValue = new nfloat(double.MinValue);

		public static implicit operator nfloat(int v) { return new nfloat(v); }
		public static implicit operator nfloat(long v) { return new nfloat(v); }
		public static implicit operator nfloat(float v) { return new nfloat(v); }
		public static implicit operator nfloat(double v) { return new nfloat(v); }
		public static implicit operator double(nfloat v) { return v.v; }
		public static explicit operator float(nfloat v) { return (float)v.v; }
		public static explicit operator int(nfloat v) { return (int)v.v; }
		public static explicit operator long(nfloat v) { return (long)v.v; }

		public static nfloat operator +(nfloat v) { return v; }
		public static nfloat operator -(nfloat v) { return new nfloat(-v.v); }
		public static nfloat operator +(nfloat l, nfloat r) { return new nfloat(l.v + r.v); }
		public static nfloat operator -(nfloat l, nfloat r) { return new nfloat(l.v - r.v); }
		public static nfloat operator *(nfloat l, nfloat r) { return new nfloat(l.v * r.v); }
		public static nfloat operator /(nfloat l, nfloat r) { return new nfloat(l.v / r.v); }
		public static nfloat operator %(nfloat l, nfloat r) { return new nfloat(l.v % r.v); }
		public static bool operator ==(nfloat l, nfloat r) { return l.v == r.v; }
		public static bool operator !=(nfloat l, nfloat r) { return l.v != r.v; }
		public static bool operator <(nfloat l, nfloat r) { return l.v < r.v; }
		public static bool operator >(nfloat l, nfloat r) { return l.v > r.v; }
		public static bool operator <=(nfloat l, nfloat r) { return l.v <= r.v; }
		public static bool operator >=(nfloat l, nfloat r) { return l.v >= r.v; }

		/// <inheritdoc/>
		public int CompareTo(nfloat other)
		{
			return v.CompareTo(other.v);
		}

		/// <inheritdoc/>
		public bool Equals(nfloat other)
		{
			return v.Equals(other.v);
		}

		/// <inheritdoc/>
		public override bool Equals(object obj)
		{
			return obj is nfloat && Equals((nfloat)obj);
		}

		/// <inheritdoc/>
		public override int GetHashCode()
		{
			return v.GetHashCode();
		}

		/// <inheritdoc/>
		public override string ToString()
		{
			return v.ToString(CultureInfo.CurrentCulture);
		}
	}
}
