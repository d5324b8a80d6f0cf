// Stand-in for macOS Foundation: an NSData is a plain object holding its bytes.
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace Foundation
{
	/// <summary>
	/// An immutable buffer of bytes.
	/// </summary>
	public class NSData : NSObject
	{
		readonly byte[] bytes;

		NSData(byte[] bytes)
		{
			this.bytes = bytes;
		}

		/// <summary>
		/// Decodes Base64 text; with <see cref="NSDataBase64DecodingOptions.IgnoreUnknownCharacters"/> characters
		/// outside the Base64 alphabet (line breaks, spaces) are skipped.
		/// </summary>
		public NSData(string base64String, NSDataBase64DecodingOptions options)
		{
			if (base64String == null)
				throw new ArgumentNullException("base64String");
			var text = (options & NSDataBase64DecodingOptions.IgnoreUnknownCharacters) != 0 ? Regex.Replace(base64String, "[^A-Za-z0-9+/=]", string.Empty) : base64String;
			try
			{
				bytes = Convert.FromBase64String(text);
			}
			catch (FormatException)
			{
				throw new Exception("Could not initialize an instance of the type 'Foundation.NSData': the native 'initWithBase64EncodedString:options:' method returned nil.");
			}
		}

		public NSData(IntPtr handle) : base(handle)
		{
			var peer = ObjCRuntime.Runtime.LookupPeer(handle) as NSData;
			bytes = peer != null ? peer.bytes : new byte[0];
		}

		/// <summary>
		/// A copy of the bytes.
		/// </summary>
		public static NSData FromArray(byte[] buffer)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");
			return new NSData((byte[])buffer.Clone());
		}

		/// <summary>
		/// The UTF-8 bytes of a string.
		/// </summary>
		public static NSData FromString(string s)
		{
			if (s == null)
				throw new ArgumentNullException("s");
			return new NSData(Encoding.UTF8.GetBytes(s));
		}

		/// <summary>
		/// A copy of the bytes.
		/// </summary>
		public byte[] ToArray()
		{
			return (byte[])bytes.Clone();
		}

		/// <summary>
		/// The bytes read as UTF-8 text.
		/// </summary>
		public override string ToString()
		{
			return Encoding.UTF8.GetString(bytes);
		}

		/// <summary>
		/// Data objects are equal when their bytes are.
		/// </summary>
		public override bool Equals(object obj)
		{
			var other = obj as NSData;
			if (other == null || other.bytes.Length != bytes.Length)
				return false;
			for (var i = 0; i < bytes.Length; i++)
			{
				if (bytes[i] != other.bytes[i])
					return false;
			}
			return true;
		}

		/// <inheritdoc/>
		public override int GetHashCode()
		{
			var hash = bytes.Length;
			for (var i = 0; i < Math.Min(bytes.Length, 32); i++)
				hash = hash * 31 + bytes[i];
			return hash;
		}
	}
}
