// Stand-in for macOS Foundation: an NSString is a plain object holding its managed string.
using System;
using System.IO;
using System.Text;

namespace Foundation
{
	/// <summary>
	/// An immutable string.
	/// </summary>
	public class NSString : NSObject
	{
		readonly string value;

		public NSString(string str)
		{
			if (str == null)
				throw new ArgumentNullException("str");
			value = str;
		}

		public NSString(IntPtr handle) : base(handle)
		{
			var peer = ObjCRuntime.Runtime.LookupPeer(handle) as NSString;
			value = peer != null ? peer.value : string.Empty;
		}

		/// <summary>
		/// Decodes data in an encoding; null when the bytes are not valid in it.
		/// </summary>
		public static NSString FromData(NSData data, NSStringEncoding encoding)
		{
			if (data == null)
				throw new ArgumentNullException("data");
			try
			{
				return new NSString(GetEncoding(encoding).GetString(data.ToArray()));
			}
			catch (DecoderFallbackException)
			{
				return null;
			}
		}

		/// <summary>
		/// The path with a leading "~" or "~user" replaced by that user's home directory.
		/// </summary>
		public NSString ExpandTildeInPath()
		{
			if (!value.StartsWith("~", StringComparison.Ordinal))
				return new NSString(value);
			var slash = value.IndexOf('/');
			var user = slash < 0 ? value.Substring(1) : value.Substring(1, slash - 1);
			var rest = slash < 0 ? string.Empty : value.Substring(slash);
			var home = Environment.GetEnvironmentVariable("HOME");
			if (string.IsNullOrEmpty(home))
				home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
			if (user.Length > 0)
			{
				var parent = Path.GetDirectoryName(home.TrimEnd('/'));
				home = parent == null ? null : Path.Combine(parent, user);
				if (home == null || !Directory.Exists(home))
					return new NSString(value);
			}
			return new NSString(home.TrimEnd('/') + rest);
		}

		/// <summary>
		/// The .NET encoding of an NSStringEncoding; the decoders reject invalid bytes.
		/// </summary>
		internal static Encoding GetEncoding(NSStringEncoding encoding)
		{
			switch (encoding)
			{
				case NSStringEncoding.UTF8:
					return new UTF8Encoding(false, true);
				default:
					throw new ArgumentOutOfRangeException("encoding", encoding, "Unsupported string encoding.");
			}
		}

		public static implicit operator string(NSString str)
		{
			return str == null ? null : str.value;
		}

		public static explicit operator NSString(string str)
		{
			return str == null ? null : new NSString(str);
		}

		/// <inheritdoc/>
		public override string Description
		{
			get { return value; }
		}

		/// <summary>
		/// Strings are equal when their characters are.
		/// </summary>
		public override bool Equals(object obj)
		{
			var other = obj as NSString;
			return other != null && string.Equals(value, other.value, StringComparison.Ordinal);
		}

		/// <inheritdoc/>
		public override int GetHashCode()
		{
			return value.GetHashCode();
		}

		/// <inheritdoc/>
		public override string ToString()
		{
			return value;
		}
	}
}
