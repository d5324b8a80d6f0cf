using System.Diagnostics;

namespace RemoteDesktopManager.AddOn
{
	/// <summary>
	/// Base of the session add-ons: the defaults every session add-on shares. The parameters are the add-on's
	/// own XML; a subclass reads and writes them.
	/// </summary>
	public abstract class BaseSessionAddOn4 : BaseAddOn, ISessionAddOn
	{
		#region Properties

		/// <summary>Gets the category the session belongs to.</summary>
		public virtual SessionAddOnConnectionCategory ConnectionCategory
		{
			get { return default(SessionAddOnConnectionCategory); }
		}

		/// <summary>Gets the words the add-on is found by.</summary>
		public virtual string[] Keywords
		{
			get { return new string[0]; }
		}

		/// <summary>Gets whether the session can take its credentials from a credential entry.</summary>
		public virtual bool SupportCredentialRepository
		{
			get { return false; }
		}

		/// <summary>Gets whether the session can be shown in a tab.</summary>
		public virtual bool SupportEmbedded
		{
			get { return false; }
		}

		/// <summary>Gets whether the session can be opened in an external program.</summary>
		public virtual bool SupportExternal
		{
			get { return true; }
		}

		#endregion

		#region Methods

		/// <summary>Opens the session in an external program.</summary>
		public abstract Process ConnectExternal(string parameters);

		/// <summary>Creates the editor of the parameters.</summary>
		public virtual ISessionEditorUserControl CreateEditor()
		{
			return null;
		}

		/// <summary>
		/// Creates the control shown when the session opens in a tab. Sessions without an embedded view
		/// have none.
		/// </summary>
		public virtual IEmbeddedSessionUserControl CreateEmbeddedFrame(string parameters)
		{
			return null;
		}

		#endregion
	}
}
