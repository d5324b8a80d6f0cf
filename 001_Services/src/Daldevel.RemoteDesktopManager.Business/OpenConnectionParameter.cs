namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// How an entry is to be opened.
	/// </summary>
	public class OpenConnectionParameter
	{
		/// <summary>
		/// Creates the parameters of an opening in the given mode.
		/// </summary>
		public OpenConnectionParameter(OpenConnectionMode mode)
		{
			this.Mode = mode;
		}

		/// <summary>
		/// How the entry is opened.
		/// </summary>
		public OpenConnectionMode Mode { get; set; }

		/// <summary>
		/// True when the application gets the focus.
		/// </summary>
		public bool FocusApplication { get; set; }

		/// <summary>
		/// Jump host the entry opens through.
		/// </summary>
		public Connection Jump { get; set; }

		/// <summary>
		/// True when the user is warned that the entry is already open.
		/// </summary>
		public bool WarnOnMultipleOpen { get; set; } = true;

		/// <summary>
		/// Copy of the settings.
		/// </summary>
		public OpenConnectionParameter Clone()
		{
			OpenConnectionParameter copy = (OpenConnectionParameter)this.MemberwiseClone();
			return copy;
		}
	}
}
