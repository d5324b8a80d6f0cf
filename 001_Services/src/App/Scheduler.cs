using System;
using System.Collections.Generic;
using System.Threading;

namespace App
{
	/// <summary>
	/// Runs actions on a one-second timer: once at a given tick, or again and again at an interval.
	/// Each tick also raises <see cref="AutoUpdater.On1Second"/>.
	/// </summary>
	public static class Scheduler
	{
		private sealed class Job
		{
			public string Name;
			public int DueTick;
			public int Interval;
			public bool Repeat;
			public Action Action;
		}

		private static readonly object jobsLock = new object();
		private static readonly List<Job> jobs = new List<Job>();
		private static Timer timer;
		private static int tickCount;

		/// <summary>Seconds since the scheduler started.</summary>
		public static int TickCount => tickCount;

		/// <summary>
		/// Runs an action after <paramref name="initialDelay"/> seconds, then every
		/// <paramref name="interval"/> seconds when <paramref name="repeat"/> is set. A job of the same name
		/// is replaced.
		/// </summary>
		public static void Schedule(string name, int interval, int initialDelay, Action action, bool repeat)
		{
			if (action == null)
				return;
			lock (jobsLock)
			{
				jobs.RemoveAll(j => j.Name != null && j.Name == name);
				jobs.Add(new Job { Name = name, DueTick = tickCount + Math.Max(0, initialDelay), Interval = Math.Max(1, interval), Repeat = repeat && interval > 0, Action = action });
			}
			Start();
		}

		/// <summary>
		/// Runs an action once at the given tick (see <see cref="TickCount"/>); with
		/// <paramref name="repeat"/> it runs again every as many seconds as it waited.
		/// </summary>
		public static void Schedule(int tick, Action action, bool repeat)
		{
			if (action == null)
				return;
			lock (jobsLock)
				jobs.Add(new Job { DueTick = tick, Interval = Math.Max(1, tick - tickCount), Repeat = repeat, Action = action });
			Start();
		}

		/// <summary>Starts the timer.</summary>
		internal static void Start()
		{
			lock (jobsLock)
			{
				if (timer == null)
					timer = new Timer(OnTick, null, 1000, 1000);
			}
		}

		/// <summary>Stops the timer and forgets the jobs.</summary>
		internal static void Stop()
		{
			lock (jobsLock)
			{
				timer?.Dispose();
				timer = null;
				jobs.Clear();
			}
		}

		private static void OnTick(object state)
		{
			int now = Interlocked.Increment(ref tickCount);
			List<Job> due = new List<Job>();
			lock (jobsLock)
			{
				foreach (Job job in jobs.ToArray())
				{
					if (job.DueTick > now)
						continue;
					due.Add(job);
					if (job.Repeat)
						job.DueTick = now + job.Interval;
					else
						jobs.Remove(job);
				}
			}
			AutoUpdater.RaiseOneSecond();
			foreach (Job job in due)
			{
				try
				{
					job.Action();
				}
				catch (Exception ex)
				{
					Logger.HandleError(ex);
				}
			}
		}
	}
}
