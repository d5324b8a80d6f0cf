namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;
	using App;
	using Daldevel.Utils;

	/// <summary>
	/// Result of saving one item.
	/// </summary>
	[Serializable]
	public class SaveInfoItem
	{
		/// <summary>Gets or sets the identifier of the item.</summary>
		public Guid ID { get; set; }

		/// <summary>Gets or sets how the item was saved.</summary>
		public SaveMode SaveMode { get; set; }

		/// <summary>Gets or sets the result.</summary>
		public SaveResult Result { get; set; }
	}
}
