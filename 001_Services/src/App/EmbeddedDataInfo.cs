using System;
using System.IO;

namespace App
{
	/// <summary>
	/// A file to be attached to an entry when it is saved: its path (or its content) and its sub type.
	/// </summary>
	[Serializable]
	public class EmbeddedDataInfo
	{
		/// <summary>Initializes an empty item (for the serializer).</summary>
		public EmbeddedDataInfo()
		{
		}

		/// <summary>
		/// Initializes an item for a file and sub type.
		/// </summary>
		public EmbeddedDataInfo(string path, string subType)
		{
			Path = path;
			SubType = subType;
		}

		/// <summary>Gets or sets the path of the file (empty when the content is held).</summary>
		public string Path { get; set; }

		/// <summary>Gets or sets the sub type of the attachment.</summary>
		public string SubType { get; set; }

		/// <summary>Gets or sets the content of the file, when it is held rather than read from the path.</summary>
		public byte[] Data { get; set; }
	}
}
