using System;
using System.IO;
using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Base of the document types: the document type and sub type, the file patterns it takes, and whether
	/// it opens in a tab or in the desktop's program for the file.
	/// </summary>
	public abstract class DocumentConnectionTypeDescriptor : ApplicationGroup
	{
		private readonly string[] filter;

		/// <summary>
		/// Initializes a descriptor for a document type, sub type and file patterns (like <c>*.pdf</c>).
		/// </summary>
		protected DocumentConnectionTypeDescriptor(DocumentConnectionType type, string subType, string name, params string[] filter)
			: base(type, subType, name)
		{
			Type = type;
			this.filter = filter ?? new string[0];
		}

		/// <summary>Gets the document type.</summary>
		public DocumentConnectionType Type { get; private set; }

		/// <summary>Gets the document type (the key of the type's images).</summary>
		public DocumentConnectionType ConnectionType
		{
			get { return Type; }
		}

		/// <summary>Gets the sub type served (empty for the plain type).</summary>
		public string ConnectionSubType
		{
			get { return SubTypeValue; }
		}

		/// <summary>Gets the file patterns the type takes.</summary>
		public string[] Filter
		{
			get { return (string[])filter.Clone(); }
		}

		/// <summary>Gets whether the document shows in a tab.</summary>
		public virtual bool SupportEmbedded
		{
			get { return false; }
		}

		/// <summary>Gets whether the document opens in the desktop's program for the file.</summary>
		public virtual bool SupportExternal
		{
			get { return true; }
		}

		/// <summary>Gets the image key of the large image.</summary>
		protected override ImageKey LargeImageKey
		{
			get { return ImageKey.DocumentDefaultLarge; }
		}

		/// <summary>Gets the image key of the small image.</summary>
		protected override ImageKey SmallImageKey
		{
			get { return ImageKey.DocumentDefaultSmall; }
		}

		/// <summary>Gets whether a file matches the type's patterns.</summary>
		public bool SupportsFile(string fileName)
		{
			if (string.IsNullOrEmpty(fileName))
			{
				return false;
			}
			string extension = Path.GetExtension(fileName);
			foreach (string pattern in filter)
			{
				if (pattern == "*.*" || pattern == "*")
				{
					return true;
				}
				if (pattern.StartsWith("*.", StringComparison.Ordinal) && string.Equals(pattern.Substring(1), extension, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}
	}
}
