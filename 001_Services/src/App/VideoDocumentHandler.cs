using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The Video document type (*.mp4, *.mov, *.avi, *.mkv, *.webm).
	/// </summary>
	public sealed class VideoDocumentHandler : DocumentConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public VideoDocumentHandler()
			: base(DocumentConnectionType.Reference, "Video", "Video", "*.mp4", "*.mov", "*.avi", "*.mkv", "*.webm")
		{
		}
	}
}
