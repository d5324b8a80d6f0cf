using System;
using System.Threading;

namespace App
{
	/// <summary>
	/// Shows a wait message when the work in the scope lasts longer than a delay.
	/// </summary>
	public sealed class WaitProgressScope : IDisposable
	{
		private readonly Timer timer;

		/// <summary>Shows <paramref name="message"/> after <paramref name="delay"/> milliseconds unless disposed before.</summary>
		public WaitProgressScope(string message, int delay)
		{
			timer = new Timer(_ => Diagnostics2.Dialogs.ShowStatus(message), null, Math.Max(0, delay), Timeout.Infinite);
		}

		/// <summary>Ends the wait.</summary>
		public void Dispose()
		{
			timer.Dispose();
			Diagnostics2.Dialogs.HideStatus();
		}
	}
}
