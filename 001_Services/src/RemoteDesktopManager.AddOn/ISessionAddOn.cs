using System;
using System.Diagnostics;
using App;

namespace RemoteDesktopManager.AddOn
{
	/// <summary>
	/// An add-on that brings a session type: it opens an external program from its stored parameters.
	/// </summary>
	public interface ISessionAddOn : IParameterizedAddOn
	{
		/// <summary>Gets whether the session can be shown in a tab.</summary>
		bool SupportEmbedded { get; }

		/// <summary>Gets whether the session can be opened in an external program.</summary>
		bool SupportExternal { get; }

		/// <summary>Gets whether the session can take its credentials from a credential entry.</summary>
		bool SupportCredentialRepository { get; }

		/// <summary>Gets the category the session belongs to.</summary>
		SessionAddOnConnectionCategory ConnectionCategory { get; }

		/// <summary>Opens the session in an external program.</summary>
		Process ConnectExternal(string parameters);
	}
}
