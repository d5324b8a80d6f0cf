/*
 * Supplies the Dropbox app key and secret, path normalization and client creation. Each credential
 * property returns a different string-table entry when the current user scope is beta.
 */
using System;
using Dropbox.Api;

namespace App
{
	public static class DropboxHelper
	{
		public static string AppKeyValue
		{
			get
			{
				if (Diagnostics2.CurrentUserScope.IsBeta)
				{
					return StringTable.DecodeString(902308);
				}

				return StringTable.DecodeString(902339);
			}
		}

		public static string AppSecretValue
		{
			get
			{
				if (Diagnostics2.CurrentUserScope.IsBeta)
				{
					return StringTable.DecodeString(902370);
				}

				return StringTable.DecodeString(902401);
			}
		}

		public static string NormalizePath(string path)
		{
			// Null or empty input gives an empty string; otherwise every occurrence of one decoded
			// string is replaced with another.
			if (string.IsNullOrEmpty(path))
			{
				return string.Empty;
			}

			return path.Replace(StringTable.DecodeString(13455), StringTable.DecodeString(13449));
		}

		public static DropboxClient CreateClient(string token)
		{
			try
			{
				DropboxClient dropbox = new DropboxClient(token);
				return dropbox;
			}
			catch (Exception ex)
			{
				// A failed construction is logged and turned into a null client, so callers must
				// check the result for null.
				Logger.IsRetryable(ex);
				return null;
			}
		}

        private sealed class DropboxTokenInfo : DataObjectBase
        {
            public bool BadToken { get; set; }
            public string Secret { get; set; }
            public string Token { get; set; }
        }
	}
}
