// Stand-in for macOS Foundation: an NSDate is a plain object holding seconds since 2001-01-01 UTC.
using System;
using System.Globalization;

namespace Foundation
{
	/// <summary>
	/// A point in time.
	/// </summary>
	public class NSDate : NSObject
	{
		static readonly DateTime referenceDate = new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		readonly double seconds;

		NSDate(double seconds)
		{
			this.seconds = seconds;
		}

		public NSDate(IntPtr handle) : base(handle)
		{
			var peer = ObjCRuntime.Runtime.LookupPeer(handle) as NSDate;
			seconds = peer != null ? peer.seconds : 0;
		}

		/// <summary>
		/// The date the given number of seconds after 2001-01-01 00:00:00 UTC.
		/// </summary>
		public static NSDate FromTimeIntervalSinceReferenceDate(double secs)
		{
			return new NSDate(secs);
		}

		/// <summary>
		/// A date in the distant past (year 1).
		/// </summary>
		public static NSDate DistantPast
		{
			get { return new NSDate(-63113904000); }
		}

		/// <summary>
		/// Seconds since 2001-01-01 00:00:00 UTC.
		/// </summary>
		public double SecondsSinceReferenceDate
		{
			get { return seconds; }
		}

		internal static NSDate FromDateTime(DateTime date)
		{
			return new NSDate((date.ToUniversalTime() - referenceDate).TotalSeconds);
		}

		internal DateTime ToDateTime()
		{
			return referenceDate.AddSeconds(seconds);
		}

		/// <summary>
		/// The date as "yyyy-MM-dd HH:mm:ss +0000".
		/// </summary>
		public override string Description
		{
			get { return ToDateTime().ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + " +0000"; }
		}

		/// <inheritdoc/>
		public override bool Equals(object obj)
		{
			var other = obj as NSDate;
			return other != null && other.seconds == seconds;
		}

		/// <inheritdoc/>
		public override int GetHashCode()
		{
			return seconds.GetHashCode();
		}
	}
}
