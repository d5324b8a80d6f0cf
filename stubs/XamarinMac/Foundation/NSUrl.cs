// Stand-in for macOS Foundation: an NSUrl is a plain object holding a URL string that follows the
// RFC 3986 syntax NSURL accepts.
using System;
using System.Text.RegularExpressions;

namespace Foundation
{
	/// <summary>
	/// A URL.
	/// </summary>
	public class NSUrl : NSObject
	{
		static readonly Regex schemePattern = new Regex("^([A-Za-z][A-Za-z0-9+.-]*):", RegexOptions.Compiled);
		static readonly Regex invalidPattern = new Regex("[^A-Za-z0-9\\-._~:/?#\\[\\]@!$&'()*+,;=%]|%(?![0-9A-Fa-f]{2})", RegexOptions.Compiled);

		readonly string value;

		public NSUrl(string urlString)
		{
			if (urlString == null)
				throw new ArgumentNullException("urlString");
			if (!IsValid(urlString))
				throw new Exception("Could not initialize an instance of the type 'Foundation.NSUrl': the native 'initWithString:' method returned nil.");
			value = urlString;
		}

		/// <summary>
		/// The URL of a string; null when the string is not a valid URL (spaces, non-ASCII characters,
		/// bad percent escapes).
		/// </summary>
		public static NSUrl FromString(string s)
		{
			return s != null && IsValid(s) ? new NSUrl(s) : null;
		}

		static bool IsValid(string s)
		{
			return !invalidPattern.IsMatch(s);
		}

		internal readonly System.Collections.Generic.Dictionary<NSObject, NSObject> Resources = new System.Collections.Generic.Dictionary<NSObject, NSObject>();

		/// <summary>
		/// Reads a resource value (a volume's name ...) of a file URL; false when the URL has none.
		/// </summary>
		public bool TryGetResource(NSString key, out NSObject value)
		{
			return Resources.TryGetValue(key, out value);
		}

		/// <summary>
		/// The scheme, e.g. "https"; null for a relative URL.
		/// </summary>
		public string Scheme
		{
			get
			{
				var match = schemePattern.Match(value);
				return match.Success ? match.Groups[1].Value : null;
			}
		}

		/// <summary>
		/// The URL as a string.
		/// </summary>
		public string AbsoluteString
		{
			get { return value; }
		}

		/// <inheritdoc/>
		public override string Description
		{
			get { return value; }
		}
	}
}
