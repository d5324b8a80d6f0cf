/*
 * Declares two tear-off style values, backed by int and numbered from zero.
 */
using AppKit;
using Foundation;
using ObjCRuntime;

namespace Daldevel.MMTabBar
{
	public enum MMTabBarTearOffStyle : int
	{ 
		MMTabBarTearOffAlphaWindow, 
		MMTabBarTearOffMiniwindow 
	}
}
