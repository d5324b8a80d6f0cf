using System;
using System.Diagnostics;
using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// A timed operation: measures the time between <see cref="Start"/> and <see cref="Stop"/> (without the
	/// paused parts) and writes it to the log when disposed.
	/// </summary>
	public sealed class ProfilerScope : IDisposable
	{
		private readonly string name;
		private readonly ProfilerScope parent;
		private readonly bool enabled;
		private readonly Stopwatch stopwatch = new Stopwatch();
		private bool disposed;

		internal ProfilerScope(string name, ProfilerScope parent, bool enabled)
		{
			this.name = name;
			this.parent = parent;
			this.enabled = enabled;
		}

		/// <summary>Starts (or goes on) timing; <paramref name="reset"/> starts from zero.</summary>
		public void Start(bool reset)
		{
			if (reset)
				stopwatch.Reset();
			stopwatch.Start();
		}

		/// <summary>Stops timing.</summary>
		public void Stop()
		{
			stopwatch.Stop();
		}

		/// <summary>Pauses timing; <paramref name="writeElapsed"/> writes the time so far.</summary>
		public void Pause(bool writeElapsed)
		{
			stopwatch.Stop();
			if (writeElapsed)
				Write();
		}

		/// <summary>Goes on timing after <see cref="Pause"/>.</summary>
		public void Resume()
		{
			stopwatch.Start();
		}

		private void Write()
		{
			if (!enabled)
				return;
			string fullName = parent == null ? name : parent.name + " / " + name;
			Logger.HandleError(string.Format("{0}: {1} ms", fullName, stopwatch.ElapsedMilliseconds), DebugLevel.ProfilerTime, false);
		}

		/// <summary>Ends the operation and writes its time.</summary>
		public void Dispose()
		{
			if (disposed)
				return;
			disposed = true;
			stopwatch.Stop();
			Write();
		}
	}
}
