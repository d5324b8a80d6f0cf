using System;

/// <summary>
/// What the user may do with an entry.
/// </summary>
[Flags]
public enum RightsMask
{
	/// <summary>Nothing.</summary>
	None = 0,

	/// <summary>See the entry.</summary>
	View = 1,

	/// <summary>Open (run) the entry.</summary>
	Open = 2,

	/// <summary>Edit the entry.</summary>
	Edit = 4,

	/// <summary>Delete the entry.</summary>
	Delete = 8,

	/// <summary>Copy the entry.</summary>
	Copy = 16,

	/// <summary>Manage the security of the entry.</summary>
	Manage = 32
}
