namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Colour depth of a remote desktop session (values are bits per pixel).
	/// </summary>
	public enum ScreenColor
	{
		Color256 = 8,
		HighColor = 16,
		HighColor15 = 15,
		MaxRealColor = 32,
		RealColor = 24,
		_256 = Color256,
		_32767 = HighColor15,
		_65535 = HighColor,
		_16777215 = RealColor,
		_4294967295 = MaxRealColor
	}
}
