namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Format a user password is stored in.
	/// </summary>
	public enum UserEntityPasswordFormat
	{
		/// <summary>SHA-1 hash.</summary>
		SHA1 = 0,

		/// <summary>SHA-1 hash (same as SHA1).</summary>
		Sha1 = 0,

		/// <summary>SHA-2 (SHA-256) hash.</summary>
		SHA2 = 1,

		/// <summary>Blowfish based hash.</summary>
		BlowFish = 2,

		/// <summary>PBKDF2 derived key.</summary>
		Pbkdf2 = 3,

		/// <summary>Not hashed: the server hashes it.</summary>
		Clear = 4
	}
}
