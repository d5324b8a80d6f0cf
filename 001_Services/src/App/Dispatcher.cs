using System;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Runs work now, later or in the background. The console has no UI thread: work "on the UI thread"
	/// runs on the calling thread.
	/// </summary>
	public static class Dispatcher
	{
		private static readonly object pendingLock = new object();
		private static int pendingWork;

		/// <summary>Runs work on the main thread of the user interface.</summary>
		public interface IThreadDispatcher
		{
			/// <summary>Whether the calling thread is the main thread.</summary>
			bool IsMainThread { get; }

			/// <summary>Runs an action on the main thread.</summary>
			void RunOnMainThread(Action action);
		}

		/// <summary>Whether a failed login may be tried again (not while the program closes).</summary>
		public static bool IsRetryAllowed => !AppEnvironment.IsClosing;

		/// <summary>Runs an action on the UI thread; <paramref name="async"/> runs it in the background.</summary>
		public static void RunOnUiThread(Action action, bool async)
		{
			if (action == null)
				return;
			if (async)
				QueueUserWorkItem(_ => action());
			else
				action();
		}

		/// <summary>Runs an action after a delay in milliseconds, in the background.</summary>
		public static void RunDelayed(Action action, int delay)
		{
			if (action == null)
				return;
			ChangePendingWork(1);
			Task.Delay(Math.Max(0, delay)).ContinueWith(_ => { try { Run(action); } finally { ChangePendingWork(-1); } });
		}

		/// <summary>Runs an action after a delay in milliseconds.</summary>
		public static void ExecuteDelayed(Action action, int delay)
		{
			RunDelayed(action, delay);
		}

		/// <summary>Runs an action after a delay in milliseconds.</summary>
		public static void InvokeAfterDelay(Action action, int delay)
		{
			RunDelayed(action, delay);
		}

		/// <summary>Runs an action after a delay in milliseconds.</summary>
		public static void Invoke(Action action, int delay)
		{
			RunDelayed(action, delay);
		}

		/// <summary>Runs work on the thread pool; its exceptions are written to the log. The run waits for it before it ends.</summary>
		public static void QueueUserWorkItem(WaitCallback callback)
		{
			if (callback == null)
				return;
			ChangePendingWork(1);
			ThreadPool.QueueUserWorkItem(state => { try { Run(() => callback(state)); } finally { ChangePendingWork(-1); } });
		}

		/// <summary>
		/// Counts a timer's handler (such as a typing macro's) as pending work until it has run once: the run
		/// does not end before (<see cref="WaitForPendingWork"/>).
		/// </summary>
		public static ElapsedEventHandler Pending(ElapsedEventHandler handler)
		{
			int done = 0;
			ChangePendingWork(1);
			return (sender, e) => { try { handler(sender, e); } finally { if (Interlocked.Exchange(ref done, 1) == 0) ChangePendingWork(-1); } };
		}

		/// <summary>Waits until the work queued in the background and the pending timers' handlers have run.</summary>
		public static void WaitForPendingWork()
		{
			lock (pendingLock)
				while (pendingWork > 0)
					Monitor.Wait(pendingLock);
		}

		private static void ChangePendingWork(int change)
		{
			lock (pendingLock)
			{
				pendingWork += change;
				Monitor.PulseAll(pendingLock);
			}
		}

		/// <summary>Shows the login of the online account.</summary>
		public static void ShowLoginForm(bool forcePrompt, RDMOLoginDialogSource source)
		{
			OnlineAccountService.TryLogin(forcePrompt, false, source);
		}

		private static void Run(Action action)
		{
			try
			{
				action();
			}
			catch (Exception ex)
			{
				Logger.HandleError(ex);
			}
		}
	}
}
