// Stand-in for macOS Foundation: cookie stores kept in memory, one per identifier, for the life of the process.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Foundation
{
	/// <summary>
	/// A store of HTTP cookies.
	/// </summary>
	public class NSHttpCookieStorage : NSObject
	{
		static readonly Dictionary<string, NSHttpCookieStorage> shared = new Dictionary<string, NSHttpCookieStorage>(StringComparer.Ordinal);

		readonly List<KeyValuePair<NSHttpCookie, DateTime>> cookies = new List<KeyValuePair<NSHttpCookie, DateTime>>();

		NSHttpCookieStorage()
		{
		}

		/// <summary>
		/// The store shared under an identifier (an application group).
		/// </summary>
		public static NSHttpCookieStorage GetSharedCookieStorage(string identifier)
		{
			if (identifier == null)
				throw new ArgumentNullException("identifier");
			lock (shared)
			{
				NSHttpCookieStorage storage;
				if (!shared.TryGetValue(identifier, out storage))
					shared[identifier] = storage = new NSHttpCookieStorage();
				return storage;
			}
		}

		/// <summary>
		/// The cookies in the store.
		/// </summary>
		public NSHttpCookie[] Cookies
		{
			get
			{
				lock (cookies)
					return cookies.Select(c => c.Key).ToArray();
			}
		}

		/// <summary>
		/// Stores a cookie, replacing one of the same name, domain and path.
		/// </summary>
		public void SetCookie(NSHttpCookie cookie)
		{
			if (cookie == null)
				throw new ArgumentNullException("cookie");
			lock (cookies)
			{
				cookies.RemoveAll(c => c.Key.Name == cookie.Name && c.Key.Domain == cookie.Domain && c.Key.Path == cookie.Path);
				cookies.Add(new KeyValuePair<NSHttpCookie, DateTime>(cookie, DateTime.UtcNow));
			}
		}

		/// <summary>
		/// Removes the cookies stored since a date.
		/// </summary>
		public void RemoveCookiesSinceDate(NSDate date)
		{
			if (date == null)
				throw new ArgumentNullException("date");
			var since = date.ToDateTime();
			lock (cookies)
				cookies.RemoveAll(c => c.Value >= since);
		}
	}
}
