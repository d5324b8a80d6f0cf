// Stand-in for macOS Security: the keychain keeps its items in an in-memory store for the life of the process.
using System;
using System.Collections.Generic;
using Foundation;

namespace Security
{
	/// <summary>
	/// Access to the user's keychain.
	/// </summary>
	public static class SecKeyChain
	{
		static readonly object sync = new object();
		static readonly List<SecRecord> items = new List<SecRecord>();

		/// <summary>
		/// Adds a generic password; <see cref="SecStatusCode.DuplicateItem"/> when the service already has one for
		/// the account.
		/// </summary>
		public static SecStatusCode AddGenericPassword(string serviceName, string accountName, byte[] password)
		{
			if (serviceName == null || accountName == null || password == null)
				return SecStatusCode.Param;
			var record = new SecRecord(SecKind.GenericPassword) { Service = serviceName, Account = accountName, ValueData = NSData.FromArray(password) };
			lock (sync)
			{
				if (items.Exists(item => Matches(item, record)))
					return SecStatusCode.DuplicateItem;
				items.Add(record);
				return SecStatusCode.Success;
			}
		}

		/// <summary>
		/// Finds the generic password of an account of a service; <see cref="SecStatusCode.ItemNotFound"/> when
		/// there is none.
		/// </summary>
		public static SecStatusCode FindGenericPassword(string serviceName, string accountName, out byte[] password)
		{
			password = null;
			if (serviceName == null || accountName == null)
				return SecStatusCode.Param;
			var query = new SecRecord(SecKind.GenericPassword) { Service = serviceName, Account = accountName };
			lock (sync)
			{
				var found = items.Find(item => Matches(item, query));
				if (found == null)
					return SecStatusCode.ItemNotFound;
				password = found.ValueData == null ? new byte[0] : found.ValueData.ToArray();
				return SecStatusCode.Success;
			}
		}

		/// <summary>
		/// Sets the attributes given in <paramref name="newAttributes"/> on every item matching the query;
		/// <see cref="SecStatusCode.ItemNotFound"/> when none matches.
		/// </summary>
		public static SecStatusCode Update(SecRecord query, SecRecord newAttributes)
		{
			if (query == null || newAttributes == null)
				return SecStatusCode.Param;
			lock (sync)
			{
				var matches = items.FindAll(item => Matches(item, query));
				if (matches.Count == 0)
					return SecStatusCode.ItemNotFound;
				foreach (var item in matches)
				{
					var updated = item.Clone();
					if (newAttributes.Service != null)
						updated.Service = newAttributes.Service;
					if (newAttributes.Account != null)
						updated.Account = newAttributes.Account;
					if (newAttributes.Label != null)
						updated.Label = newAttributes.Label;
					if (newAttributes.Comment != null)
						updated.Comment = newAttributes.Comment;
					if (newAttributes.ValueData != null)
						updated.ValueData = NSData.FromArray(newAttributes.ValueData.ToArray());
					if (updated.Service != item.Service || updated.Account != item.Account)
					{
						var clash = items.Exists(other => other != item && other.Kind == updated.Kind && other.Service == updated.Service && other.Account == updated.Account);
						if (clash)
							return SecStatusCode.DuplicateItem;
					}
					items[items.IndexOf(item)] = updated;
				}
				return SecStatusCode.Success;
			}
		}

		/// <summary>
		/// Adds an item (an identity); <see cref="SecStatusCode.DuplicateItem"/> when the keychain already holds it.
		/// </summary>
		public static SecStatusCode Add(SecRecord record)
		{
			if (record == null)
				return SecStatusCode.Param;
			lock (sync)
			{
				if (record.Identity != null && items.Exists(item => item.Identity != null && item.Identity.Certificate.ToX509Certificate2().Thumbprint == record.Identity.Certificate.ToX509Certificate2().Thumbprint))
					return SecStatusCode.DuplicateItem;
				items.Add(record.Clone());
				return SecStatusCode.Success;
			}
		}

		/// <summary>
		/// The items (identities) of the kind of the query, at most <paramref name="max"/>;
		/// <see cref="SecStatusCode.ItemNotFound"/> when there is none.
		/// </summary>
		public static object[] QueryAsConcreteType(SecRecord query, int max, out SecStatusCode result)
		{
			lock (sync)
			{
				var found = items.FindAll(item => Matches(item, query)).ConvertAll(item => item.Identity != null ? (object)item.Identity : item.ValueData);
				if (found.Count > max)
					found.RemoveRange(max, found.Count - max);
				result = found.Count == 0 ? SecStatusCode.ItemNotFound : SecStatusCode.Success;
				return found.Count == 0 ? null : found.ToArray();
			}
		}

		/// <summary>
		/// The first item matching the query, with its attributes and secret; null with
		/// <see cref="SecStatusCode.ItemNotFound"/> when there is none.
		/// </summary>
		public static SecRecord QueryAsRecord(SecRecord query, out SecStatusCode result)
		{
			var found = QueryAsRecord(query, 1, out result);
			return found == null ? null : found[0];
		}

		/// <summary>
		/// The items matching the query, at most <paramref name="max"/>; null with
		/// <see cref="SecStatusCode.ItemNotFound"/> when there is none.
		/// </summary>
		public static SecRecord[] QueryAsRecord(SecRecord query, int max, out SecStatusCode result)
		{
			lock (sync)
			{
				var found = items.FindAll(item => Matches(item, query)).ConvertAll(item => item.Clone());
				if (found.Count > max)
					found.RemoveRange(max, found.Count - max);
				result = found.Count == 0 ? SecStatusCode.ItemNotFound : SecStatusCode.Success;
				return found.Count == 0 ? null : found.ToArray();
			}
		}

		/// <summary>
		/// Removes the items matching the query; <see cref="SecStatusCode.ItemNotFound"/> when none matches.
		/// </summary>
		public static SecStatusCode Remove(SecRecord query)
		{
			if (query == null)
				return SecStatusCode.Param;
			lock (sync)
				return items.RemoveAll(item => Matches(item, query)) == 0 ? SecStatusCode.ItemNotFound : SecStatusCode.Success;
		}

		/// <summary>
		/// An item matches a query when it has every attribute the query sets.
		/// </summary>
		static bool Matches(SecRecord item, SecRecord query)
		{
			return item.Kind == query.Kind
				&& (query.Service == null || item.Service == query.Service)
				&& (query.Account == null || item.Account == query.Account)
				&& (query.Label == null || item.Label == query.Label)
				&& (query.Server == null || item.Server == query.Server)
				&& (query.ApplicationLabel == null || item.ApplicationLabel == query.ApplicationLabel);
		}
	}
}
