// Stand-in for macOS Foundation: an NSError is a plain object holding its domain, code and user info.
using System;

namespace Foundation
{
	/// <summary>
	/// An error: a domain, a code and details.
	/// </summary>
	public class NSError : NSObject
	{
		/// <summary>
		/// The user info key of the localized description.
		/// </summary>
		internal const string LocalizedDescriptionKey = "NSLocalizedDescription";

		public NSError(NSString domain, nint code, NSDictionary userInfo)
		{
			if (domain == null)
				throw new ArgumentNullException("domain");
			Domain = domain.ToString();
			Code = code;
			UserInfo = userInfo ?? new NSDictionary();
		}

		public NSError(IntPtr handle) : base(handle)
		{
			var peer = ObjCRuntime.Runtime.LookupPeer(handle) as NSError;
			Domain = peer != null ? peer.Domain : string.Empty;
			Code = peer != null ? peer.Code : 0;
			UserInfo = peer != null ? peer.UserInfo : new NSDictionary();
		}

		/// <summary>
		/// An error with a description.
		/// </summary>
		internal static NSError Create(string domain, long code, string description)
		{
			var userInfo = NSDictionary.FromObjectAndKey(new NSString(description), new NSString(LocalizedDescriptionKey));
			return new NSError(new NSString(domain), (nint)code, userInfo);
		}

		/// <summary>
		/// The error domain, e.g. NSCocoaErrorDomain.
		/// </summary>
		public string Domain { get; private set; }

		/// <summary>
		/// The error code within the domain.
		/// </summary>
		public nint Code { get; private set; }

		/// <summary>
		/// Details of the error.
		/// </summary>
		public NSDictionary UserInfo { get; private set; }

		/// <summary>
		/// The description from the user info, or a generic one naming the domain and code.
		/// </summary>
		public string LocalizedDescription
		{
			get
			{
				var description = UserInfo.ValueForKey(new NSString(LocalizedDescriptionKey));
				return description != null ? description.ToString() : string.Format("The operation couldn't be completed. ({0} error {1}.)", Domain, (long)Code);
			}
		}

		/// <summary>
		/// The reason of the failure from the user info; null when it gives none.
		/// </summary>
		public string LocalizedFailureReason
		{
			get
			{
				var reason = UserInfo.ValueForKey(new NSString("NSLocalizedFailureReason"));
				return reason != null ? reason.ToString() : null;
			}
		}

		/// <inheritdoc/>
		public override string Description
		{
			get { return string.Format("Error Domain={0} Code={1} \"{2}\"", Domain, (long)Code, LocalizedDescription); }
		}
	}
}
