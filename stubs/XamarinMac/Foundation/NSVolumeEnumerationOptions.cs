// Stand-in for macOS Foundation: options of the volume listing, with the Cocoa values.
using System;

namespace Foundation
{
	/// <summary>
	/// Options of <see cref="NSFileManager.GetMountedVolumes"/>.
	/// </summary>
	[Flags]
	public enum NSVolumeEnumerationOptions : ulong
	{
		None = 0,
		SkipHiddenVolumes = 1 << 1,
		ProduceFileReferenceUrls = 1 << 2,
	}
}
