// Stand-in for macOS Metal: the stand-in host has no Metal graphics device.
namespace Metal
{
	/// <summary>
	/// A graphics device.
	/// </summary>
	public interface IMTLDevice
	{
	}

	/// <summary>
	/// Access to the graphics devices.
	/// </summary>
	public static class MTLDevice
	{
		/// <summary>
		/// The preferred device; null when the machine has none.
		/// </summary>
		public static IMTLDevice SystemDefault
		{
			get { return null; }
		}
	}
}
