/*
 * Reports the main screen's backing scale factor as an integer percentage, read through the UI
 * thread dispatcher.
 */
using System;
using Foundation;
using AppKit;

namespace App
{
	public static class ScreenScale
	{
		public static int ScaleFactorPercent
		{
			get
			{
                // Stays 1, giving 100, when there is no main screen.
                nfloat scale = 1f;
				Dispatcher.RunOnUiThread(() =>
				{
					var mainScreen = NSScreen.MainScreen;
					if (mainScreen == null)
						return;
					scale = mainScreen.BackingScaleFactor;
                }, false);
                
                return (int)(scale * 100);
			}
		}
	}
}
