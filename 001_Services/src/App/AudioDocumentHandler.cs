using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The Audio document type (*.mp3, *.wav, *.m4a, *.ogg, *.flac).
	/// </summary>
	public sealed class AudioDocumentHandler : DocumentConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public AudioDocumentHandler()
			: base(DocumentConnectionType.Reference, "Audio", "Audio", "*.mp3", "*.wav", "*.m4a", "*.ogg", "*.flac")
		{
		}
	}
}
