/// <summary>
/// The state of the entry editor: the entry edited and what the editor shows.
/// </summary>
public interface IConnectionEditorState
{
	/// <summary>Gets or sets whether the entry's type may be changed.</summary>
	bool CanChangeType { get; set; }

	/// <summary>Gets or sets the entry edited.</summary>
	Daldevel.RemoteDesktopManager.Business.Connection Connection { get; set; }

	/// <summary>Gets or sets who the edit applies to.</summary>
	Daldevel.RemoteDesktopManager.ConnectionEditMode ConnectionEditMode { get; set; }

	/// <summary>Gets or sets whether the user's default private key is edited.</summary>
	bool IsMyDefaultPrivateKeyMode { get; set; }

	/// <summary>Gets or sets whether the entry is new.</summary>
	bool IsNew { get; set; }

	/// <summary>Gets or sets whether the general tab is shown.</summary>
	bool ShowGeneralTab { get; set; }

	/// <summary>Gets or sets whether the side bar is shown.</summary>
	bool ShowSidebar { get; set; }
}
