using System;
using System.Collections.Generic;
using System.Linq;

namespace App
{
	/// <summary>
	/// The <see cref="ConnectionTypeFactory{TKey, THandler}"/> of a family of entry types with no provider of
	/// its own: the list is read from the family's registry each time, so types added later (add-ons) are seen.
	/// </summary>
	public class RegistryConnectionTypeFactory<TKey, THandler> : ConnectionTypeFactory<TKey, THandler>, IConnectionTypeSync where THandler : ApplicationGroup
	{
		private readonly Func<IEnumerable<THandler>> source;

		/// <summary>
		/// Initializes a factory reading the registry of <typeparamref name="THandler"/>.
		/// </summary>
		public RegistryConnectionTypeFactory()
			: this(() => ConnectionTypeRegistry.GetHandlers<THandler>())
		{
		}

		/// <summary>
		/// Initializes a factory reading a given list.
		/// </summary>
		public RegistryConnectionTypeFactory(Func<IEnumerable<THandler>> source)
		{
			this.source = source;
		}

		/// <summary>Gets the handlers of the family.</summary>
		public THandler[] Handlers
		{
			get { return (source() ?? Enumerable.Empty<THandler>()).ToArray(); }
		}

		/// <summary>Gets the handlers of the family, as entry-type handlers.</summary>
		ApplicationGroup[] IConnectionTypeSync.ToolConnections
		{
			get { return Handlers; }
		}
	}
}
