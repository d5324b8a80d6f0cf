using System;

namespace App
{
	/// <summary>
	/// Identifiers of the entry types that add-ons used to bring and that are now built in.
	/// </summary>
	public static class AddOnIdentity
	{
		/// <summary>The sub type of the serial number (software license) data entry that replaced the serial vault add-on.</summary>
		public static readonly Guid SerialVaultEntryType = new Guid("B7A1C3D5-E9F2-4A6B-8C0D-1E2F3A4B5C6D");
	}
}
