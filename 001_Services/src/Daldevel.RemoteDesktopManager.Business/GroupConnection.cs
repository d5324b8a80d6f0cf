using System;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// Folder settings of an entry.
	/// </summary>
	[Serializable]
	public class GroupConnection
	{
		/// <summary>
		/// Kind of folder.
		/// </summary>
		public GroupConnectionType GroupType { get; set; }

		/// <summary>
		/// Add-on id of the folder kind.
		/// </summary>
		public string ConnectionSubType { get; set; }

		/// <summary>
		/// True when the folder only exists through its entries.
		/// </summary>
		public bool IsVirtual { get; set; }

		/// <summary>
		/// True when the folder holds only credentials.
		/// </summary>
		public bool IsCredendialOnly { get; set; }

		/// <summary>
		/// True when the folder holds only session tools.
		/// </summary>
		public bool IsSessionToolOnly { get; set; }
	}
}
