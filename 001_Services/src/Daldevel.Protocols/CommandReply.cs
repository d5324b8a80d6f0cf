namespace Daldevel.Protocols
{
	using System;

	/// <summary>
	/// Reply of a cloud drive to a command: its completion code and the items it lists.
	/// </summary>
	[Serializable]
	public class CommandReply
	{
		/// <summary>Gets or sets the completion code.</summary>
		public CompletionCode CompletionCode { get; set; }

		/// <summary>Gets or sets the items listed.</summary>
		public DriveItem[] Items { get; set; }

		/// <summary>
		/// A file or folder of a cloud drive.
		/// </summary>
		[Serializable]
		public struct DriveItem
		{
			/// <summary>Gets or sets the identifier given by the drive.</summary>
			public string Id { get; set; }

			/// <summary>Gets or sets the name.</summary>
			public string FileName { get; set; }

			/// <summary>Gets or sets a value indicating whether the item is a folder.</summary>
			public bool IsDirectory { get; set; }

			/// <summary>Gets or sets the size in bytes.</summary>
			public long Size { get; set; }
		}
	}
}
