using System;
using System.Linq;
using System.Reflection;

namespace App
{
	/// <summary>
	/// Holds the application's description and runs the update check. Raises <see cref="On1Second"/> on
	/// each tick of the <see cref="Scheduler"/>.
	/// </summary>
	public static class AutoUpdater
	{
		/// <summary>The running application.</summary>
		public static class Instance
		{
			private static ApplicationBase application;

			/// <summary>
			/// The application's description: the concrete <see cref="ApplicationBase"/> built into the program.
			/// </summary>
			public static ApplicationBase Application
			{
				get
				{
					if (application == null)
					{
						Type type = typeof(ApplicationBase).Assembly.GetTypes()
							.FirstOrDefault(t => typeof(ApplicationBase).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null);
						if (type == null)
							throw new InvalidOperationException("No application description is built into the program.");
						application = (ApplicationBase)Activator.CreateInstance(type);
					}
					return application;
				}
			}
		}

		/// <summary>Raised when the state of the updater changes.</summary>
		public static event Action<ObservableBase> StateChanged;

		/// <summary>Raised every second.</summary>
		public static event Action On1Second;

		internal static void RaiseOneSecond()
		{
			Action handler = On1Second;
			if (handler == null)
				return;
			try
			{
				handler();
			}
			catch (Exception ex)
			{
				Logger.HandleError(ex);
			}
		}

		/// <summary>
		/// Checks for updates now, through the update checker when it is built into the program: it points the
		/// updater at the release or beta feed and clears the forced update.
		/// </summary>
		public static void StartUpdaterForce()
		{
			Type checker = typeof(AutoUpdater).Assembly.GetType("App.UpdateChecker");
			MethodInfo check = checker == null ? null : checker.GetMethod("ConfigureAndCheckForUpdates", BindingFlags.Public | BindingFlags.Static);
			if (check == null)
				throw new NotSupportedException("The update check is not part of this build.");
			check.Invoke(null, null);
		}

		/// <summary>Stops the timer and releases the updater's resources.</summary>
		public static void Release()
		{
			On1Second = null;
			Scheduler.Stop();
		}
	}
}
