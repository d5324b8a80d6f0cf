using System;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// Settings of a macro run through a jump host.
	/// </summary>
	[Serializable]
	public class JumpCommandConnection
	{
		/// <summary>
		/// Data source of the jump host.
		/// </summary>
		public string DataSourceID { get; set; }

		/// <summary>
		/// Jump host entry the macro runs through.
		/// </summary>
		public Connection ParentConnection { get; set; }

		/// <summary>
		/// True when the macro runs through a jump host.
		/// </summary>
		public bool IsJump
		{
			get { return this.ParentConnection != null; }
		}
	}
}
