using System.Linq;

namespace App
{
	/// <summary>
	/// The handlers or descriptors of one family of entry types, keyed by their kind value and sub type. A
	/// family's provider implements it; <see cref="ConnectionTypeRegistry.Resolve{T}"/> hands it out.
	/// </summary>
	public interface ConnectionTypeFactory<TKey, THandler> where THandler : ApplicationGroup
	{
		/// <summary>Gets the handlers of the family.</summary>
		THandler[] Handlers { get; }
	}

	/// <summary>
	/// Lookups over a <see cref="ConnectionTypeFactory{TKey, THandler}"/>.
	/// </summary>
	public static class ConnectionTypeFactoryExtensions
	{
		/// <summary>Finds the handler of a kind value and sub type.</summary>
		public static THandler FindHandler<TKey, THandler>(this ConnectionTypeFactory<TKey, THandler> factory, TKey type, string subType) where THandler : ApplicationGroup
		{
			return (factory.Handlers ?? new THandler[0]).FirstOrDefault(h => h.Serves(type, subType));
		}
	}
}
