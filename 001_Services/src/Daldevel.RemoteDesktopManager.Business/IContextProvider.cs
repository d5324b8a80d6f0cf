namespace Daldevel.RemoteDesktopManager.Business
{
	using App;

	/// <summary>
	/// The countries the application knows, by ISO code and English name.
	/// </summary>
	public interface IContextProvider
	{
		/// <summary>Gets the countries.</summary>
		ItemList<CountryEntry> ContextHolder { get; }

		/// <summary>Gets the code of a country from its name.</summary>
		/// <param name="name">The name.</param>
		/// <returns>The code, or an empty text.</returns>
		string ResolveContext(string name);

		/// <summary>Gets the name of a country from its code.</summary>
		/// <param name="code">The code.</param>
		/// <returns>The name, or an empty text.</returns>
		string ResolveName(string code);
	}
}
