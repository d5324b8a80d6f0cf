namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;
	using App;
	using Daldevel.RemoteDesktopManager;
	using Daldevel.Server.Models;

	/// <summary>
	/// Filter of the to-do items.
	/// </summary>
	[Serializable]
	public class TodoFilter
	{
		/// <summary>Gets or sets the item.</summary>
		public Guid? TodoID { get; set; }

		/// <summary>Gets or sets the entry.</summary>
		public Guid? ConnectionID { get; set; }

		/// <summary>Gets or sets the users assigned.</summary>
		public Guid[] UserInfoID { get; set; }

		/// <summary>Gets or sets the states.</summary>
		public int[] Status { get; set; }

		/// <summary>Gets or sets the first due date.</summary>
		public DateTime? DueStartDateTime { get; set; }

		/// <summary>Gets or sets the last due date.</summary>
		public DateTime? DueEndDateTime { get; set; }

		/// <summary>Gets or sets the first creation date.</summary>
		public DateTime? CreationStartDateTime { get; set; }

		/// <summary>Gets or sets the last creation date.</summary>
		public DateTime? CreationEndDateTime { get; set; }

		/// <summary>Gets or sets whether only open items are wanted.</summary>
		public bool? Active { get; set; }
	}
}
