using System;

namespace App
{
	/// <summary>
	/// Names of the running product and platform, as sent to servers; read once and kept until
	/// <see cref="Reset2"/>.
	/// </summary>
	public static class ProductInfo
	{
		/// <summary>The application.</summary>
		public static class Application
		{
			internal static string name;

			/// <summary>Name of the application.</summary>
			public static string Name => name ?? (name = AppEnvironment.InstanceName);
		}

		/// <summary>The platform.</summary>
		public static class Platform
		{
			internal static string name;

			/// <summary>Name and version of the operating system.</summary>
			public static string Name => name ?? (name = Environment.OSVersion.VersionString);
		}

		/// <summary>
		/// Lets pending work of the user interface run while a caller waits; the console program has no message loop,
		/// so the waiting thread gives way to the others.
		/// </summary>
		public static void DoEvents()
		{
			System.Threading.Thread.Yield();
		}

		/// <summary>Forgets the kept names so they are read again.</summary>
		public static void Reset2()
		{
			Application.name = null;
			Platform.name = null;
		}
	}
}
