// Stand-in for macOS Foundation: a scheduled timer fires on a thread pool thread while holding the main
// thread, as run loop timers fire on the main thread; it stays scheduled until invalidated.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Foundation
{
	/// <summary>
	/// A timer that calls a block.
	/// </summary>
	public class NSTimer : NSObject
	{
		/// <summary>
		/// The scheduled timers (the run loop keeps them).
		/// </summary>
		static readonly HashSet<NSTimer> scheduled = new HashSet<NSTimer>();

		readonly Action<NSTimer> block;
		readonly bool repeats;
		Timer timer;
		volatile bool valid = true;

		NSTimer(Action<NSTimer> block, bool repeats)
		{
			this.block = block;
			this.repeats = repeats;
		}

		/// <summary>
		/// Schedules a timer that calls the block every <paramref name="seconds"/> seconds until invalidated.
		/// </summary>
		public static NSTimer CreateRepeatingScheduledTimer(double seconds, Action<NSTimer> block)
		{
			if (block == null)
				throw new ArgumentNullException("block");
			var result = new NSTimer(block, true);
			var period = TimeSpan.FromSeconds(Math.Max(seconds, 0.0001));
			lock (scheduled)
				scheduled.Add(result);
			result.timer = new Timer(_ => result.Fire(), null, period, period);
			return result;
		}

		/// <summary>
		/// Whether the timer will still fire.
		/// </summary>
		public bool IsValid
		{
			get { return valid; }
		}

		/// <summary>
		/// Stops the timer for good.
		/// </summary>
		public void Invalidate()
		{
			valid = false;
			var current = Interlocked.Exchange(ref timer, null);
			if (current != null)
				current.Dispose();
			lock (scheduled)
				scheduled.Remove(this);
		}

		void Fire()
		{
			lock (MainThread)
			{
				if (!valid)
					return;
				block(this);
				if (!repeats)
					Invalidate();
			}
		}
	}
}
