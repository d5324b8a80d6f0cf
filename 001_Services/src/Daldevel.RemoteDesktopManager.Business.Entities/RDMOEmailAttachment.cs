namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;
	using App;
	using Daldevel.RemoteDesktopManager;

	/// <summary>
	/// A file attached to a message sent to the maker.
	/// </summary>
	[Serializable]
	public class RDMOEmailAttachment
	{
		/// <summary>Gets or sets the file name.</summary>
		public string Name { get; set; }

		/// <summary>Gets or sets the content.</summary>
		public byte[] Bytes { get; set; }
	}
}
