using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// What every entry-type handler and descriptor tells about itself: its name, its sub type and how it names
	/// an entry's type.
	/// </summary>
	public interface ISubTypedDocumentHandler
	{
		/// <summary>Gets the sub type the handler is registered for (empty for the plain type).</summary>
		string ConnectionSubType { get; }

		/// <summary>Gets or sets whether the handler was brought by an add-on.</summary>
		bool IsAddOn { get; set; }

		/// <summary>Gets the display name of the type.</summary>
		string Name { get; }

		/// <summary>Gets the sub type name used when looking the handler up by sub type.</summary>
		string SubConnectionTypeName { get; }

		/// <summary>Gets the sub type, compared case-insensitively.</summary>
		string SubType { get; }

		/// <summary>Gets the vault type a contact or vault handler serves.</summary>
		string VaultType { get; }

		/// <summary>Reloads the texts after the language has changed.</summary>
		void RefreshControlsFromLanguage();

		/// <summary>Gets the name of the type of an entry.</summary>
		string TypeName(Connection connection);
	}
}
