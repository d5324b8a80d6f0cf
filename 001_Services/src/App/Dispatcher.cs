using System;
using System.Threading;
using System.Threading.Tasks;
using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Runs work now, later or in the background. The console has no UI thread: work "on the UI thread"
	/// runs on the calling thread.
	/// </summary>
	public static class Dispatcher
	{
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
			Task.Delay(Math.Max(0, delay)).ContinueWith(_ => Run(action));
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

		/// <summary>Runs work on the thread pool; its exceptions are written to the log.</summary>
		public static void QueueUserWorkItem(WaitCallback callback)
		{
			if (callback == null)
				return;
			ThreadPool.QueueUserWorkItem(state => Run(() => callback(state)));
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
