using System;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Storage flags of an attachment.
	/// </summary>
	[Flags]
	public enum AttachmentFlags
	{
		None = 0,
		Encrypted = 1,
		EncryptedWithMemoryProtection = 2
	}
}
