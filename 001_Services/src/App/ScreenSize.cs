namespace App
{
	/// <summary>
	/// The size of a remote desktop session's screen.
	/// </summary>
	public enum ScreenSize
	{
		/// <summary>The size of the program's option.</summary>
		Default = 0,

		/// <summary>640 x 480.</summary>
		Screen640 = 1,

		/// <summary>800 x 600.</summary>
		Screen800 = 2,

		/// <summary>1024 x 768.</summary>
		Screen1024 = 3,

		/// <summary>1152 x 864.</summary>
		Screen1152 = 4,

		/// <summary>1440 x 900.</summary>
		Screen1440 = 5,

		/// <summary>1600 x 1200.</summary>
		Screen1600 = 6,

		/// <summary>1680 x 1050.</summary>
		Screen1680 = 7,

		/// <summary>1920 x 1200.</summary>
		Screen1920 = 8,

		/// <summary>The whole screen.</summary>
		FullScreen = 9,

		/// <summary>The size of the current screen.</summary>
		CurrentScreen = 10,

		/// <summary>The maximized window.</summary>
		MaximizeWindow = 11,

		/// <summary>A size given in the entry.</summary>
		Custom = 12,

		/// <summary>1280 x 1024.</summary>
		Screen1280 = 13
	}
}
