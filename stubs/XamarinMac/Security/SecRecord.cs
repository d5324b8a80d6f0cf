// Stand-in for macOS Security: a keychain record is a plain object holding the item attributes set on it.
using System;
using Foundation;

namespace Security
{
	/// <summary>
	/// The attributes of a keychain item, used to add, find and update items.
	/// </summary>
	public class SecRecord
	{
		public SecRecord(SecKind secKind)
		{
			Kind = secKind;
		}

		/// <summary>
		/// A record of an identity (certificate and private key), to add it to the keychain.
		/// </summary>
		public SecRecord(SecIdentity identity)
		{
			Kind = SecKind.Identity;
			Identity = identity;
		}

		/// <summary>
		/// The identity the record holds.
		/// </summary>
		internal SecIdentity Identity { get; private set; }

		/// <summary>
		/// The item class.
		/// </summary>
		internal SecKind Kind { get; private set; }

		/// <summary>
		/// The service the item belongs to.
		/// </summary>
		public string Service { get; set; }

		/// <summary>
		/// The account name.
		/// </summary>
		public string Account { get; set; }

		/// <summary>
		/// The label shown for the item.
		/// </summary>
		public string Label { get; set; }

		/// <summary>
		/// The label of the application that made the item.
		/// </summary>
		public string ApplicationLabel { get; set; }

		/// <summary>
		/// A comment.
		/// </summary>
		public string Comment { get; set; }

		/// <summary>
		/// The server of an internet password.
		/// </summary>
		public string Server { get; set; }

		/// <summary>
		/// The secret (the password bytes).
		/// </summary>
		public NSData ValueData { get; set; }

		internal SecRecord Clone()
		{
			return new SecRecord(Kind) { Identity = Identity, Service = Service, Account = Account, Label = Label, ApplicationLabel = ApplicationLabel, Comment = Comment, Server = Server, ValueData = ValueData == null ? null : NSData.FromArray(ValueData.ToArray()) };
		}
	}
}
