// Stand-in for the macOS dynamic loader (dlopen/dlsym) over the frameworks this stand-in replaces: opening
// one of them gives a handle whose exported string constants hold their macOS values; other libraries
// open only when the file exists, and export nothing known.
using System;
using System.Collections.Generic;
using System.IO;
using Foundation;

namespace ObjCRuntime
{
	/// <summary>
	/// Dynamic library loading.
	/// </summary>
	public static class Dlfcn
	{
		static readonly object sync = new object();
		static readonly Dictionary<IntPtr, string> libraries = new Dictionary<IntPtr, string>();

		/// <summary>
		/// String constants of the frameworks whose values differ from their names.
		/// </summary>
		static readonly Dictionary<string, string> securityConstants = new Dictionary<string, string>(StringComparer.Ordinal)
		{
			{ "kSecClass", "class" },
			{ "kSecClassGenericPassword", "genp" },
			{ "kSecClassInternetPassword", "inet" },
			{ "kSecClassCertificate", "cert" },
			{ "kSecClassKey", "keys" },
			{ "kSecClassIdentity", "idnt" },
			{ "kSecAttrAccount", "acct" },
			{ "kSecAttrService", "svce" },
			{ "kSecAttrLabel", "labl" },
			{ "kSecValueData", "v_Data" },
			{ "kSecValueRef", "v_Ref" },
			{ "kSecReturnData", "r_Data" },
			{ "kSecReturnRef", "r_Ref" },
			{ "kSecMatchLimit", "m_Limit" },
			{ "kSecKeyAlgorithmRSAEncryptionRaw", "algid:encrypt:RSA:raw" },
			{ "kSecKeyAlgorithmRSAEncryptionPKCS1", "algid:encrypt:RSA:PKCS1" },
			{ "kSecKeyAlgorithmRSAEncryptionOAEPSHA1", "algid:encrypt:RSA:OAEP:SHA1" },
			{ "kSecKeyAlgorithmRSAEncryptionOAEPSHA224", "algid:encrypt:RSA:OAEP:SHA224" },
			{ "kSecKeyAlgorithmRSAEncryptionOAEPSHA256", "algid:encrypt:RSA:OAEP:SHA256" },
			{ "kSecKeyAlgorithmRSAEncryptionOAEPSHA384", "algid:encrypt:RSA:OAEP:SHA384" },
			{ "kSecKeyAlgorithmRSAEncryptionOAEPSHA512", "algid:encrypt:RSA:OAEP:SHA512" },
			{ "kSecKeyAlgorithmRSASignatureMessagePKCS1v15SHA256", "algid:sign:RSA:message-PKCS1v15:SHA256" },
			{ "kSecKeyAlgorithmRSASignatureDigestPKCS1v15SHA256", "algid:sign:RSA:digest-PKCS1v15:SHA256" },
		};

		/// <summary>
		/// Opens a library; nil when it can not be found.
		/// </summary>
		public static IntPtr dlopen(string path, int mode)
		{
			if (string.IsNullOrEmpty(path))
				return IntPtr.Zero;
			var framework = FrameworkName(path);
			if (framework == null && !File.Exists(path))
				return IntPtr.Zero;
			var handle = Runtime.NextHandle();
			lock (sync)
				libraries[handle] = framework ?? string.Empty;
			return handle;
		}

		/// <summary>
		/// Closes a library; 0 on success.
		/// </summary>
		public static int dlclose(IntPtr handle)
		{
			lock (sync)
				return libraries.Remove(handle) ? 0 : -1;
		}

		/// <summary>
		/// The NSString constant a library exports under a symbol; null when it exports none.
		/// </summary>
		public static NSString GetStringConstant(IntPtr handle, string symbol)
		{
			if (symbol == null)
				throw new ArgumentNullException("symbol");
			string framework;
			lock (sync)
			{
				if (!libraries.TryGetValue(handle, out framework))
					return null;
			}
			string value;
			if (framework == "Security" && securityConstants.TryGetValue(symbol, out value))
				return new NSString(value);
			// Foundation and AppKit string constants hold their own names (NSAppleScriptErrorMessage is
			// "NSAppleScriptErrorMessage"), NSPasteboardTypeString aside; the accessibility keys are their
			// names without the leading k (kAXTrustedCheckOptionPrompt is "AXTrustedCheckOptionPrompt").
			if ((framework == "Foundation" || framework == "AppKit" || framework == "Cocoa") && symbol.StartsWith("NS", StringComparison.Ordinal))
				return new NSString(symbol == "NSPasteboardTypeString" ? "public.utf8-plain-text" : symbol);
			if ((framework == "ApplicationServices" || framework == "HIServices") && symbol.StartsWith("kAX", StringComparison.Ordinal))
				return new NSString(symbol.Substring(1));
			return null;
		}

		/// <summary>
		/// The name of a framework this stand-in replaces ("Foundation" for
		/// /System/Library/Frameworks/Foundation.framework/Foundation); null for other paths.
		/// </summary>
		static string FrameworkName(string path)
		{
			var marker = ".framework";
			var end = path.LastIndexOf(marker, StringComparison.Ordinal);
			if (end < 0)
				return null;
			var start = path.LastIndexOf('/', end) + 1;
			var name = path.Substring(start, end - start);
			switch (name)
			{
				case "Foundation":
				case "AppKit":
				case "Cocoa":
				case "Security":
				case "ApplicationServices":
				case "HIServices":
					return name;
				default:
					return null;
			}
		}
	}
}
