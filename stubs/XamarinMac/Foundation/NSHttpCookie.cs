// Stand-in for macOS Foundation: an HTTP cookie is a plain object holding its name, value, path and domain.
using System;

namespace Foundation
{
	/// <summary>
	/// An HTTP cookie.
	/// </summary>
	public class NSHttpCookie : NSObject
	{
		public NSHttpCookie(string name, string value, string path, string domain)
		{
			if (name == null)
				throw new ArgumentNullException("name");
			Name = name;
			Value = value ?? string.Empty;
			Path = string.IsNullOrEmpty(path) ? "/" : path;
			Domain = domain ?? string.Empty;
		}

		public string Name { get; private set; }

		public string Value { get; private set; }

		public string Path { get; private set; }

		public string Domain { get; private set; }
	}
}
