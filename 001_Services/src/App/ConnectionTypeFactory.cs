using System;
using System.Collections.Generic;
using System.Linq;

namespace App
{
	/// <summary>
	/// The handlers or descriptors of one family of entry types, found by their kind value and sub type. The
	/// list is read from the family's registry each time, so types added later (add-ons) are seen.
	/// </summary>
	public class ConnectionTypeFactory<TKey, THandler> where THandler : ApplicationGroup
	{
		private readonly Func<IEnumerable<THandler>> source;

		/// <summary>
		/// Initializes a factory reading the registry of <typeparamref name="THandler"/>.
		/// </summary>
		public ConnectionTypeFactory()
			: this(() => ConnectionTypeRegistry.GetHandlers<THandler>())
		{
		}

		/// <summary>
		/// Initializes a factory reading a given list.
		/// </summary>
		public ConnectionTypeFactory(Func<IEnumerable<THandler>> source)
		{
			this.source = source;
		}

		/// <summary>Gets the handlers of the family.</summary>
		public THandler[] Handlers
		{
			get { return (source() ?? Enumerable.Empty<THandler>()).ToArray(); }
		}

		/// <summary>Finds the handler of a kind value and sub type.</summary>
		public THandler FindHandler(TKey type, string subType)
		{
			return Handlers.FirstOrDefault(h => h.Serves(type, subType));
		}
	}
}
