namespace Daldevel.RemoteDesktopManager.Business.Logic
{
	using System.Globalization;
	using App;

	/// <summary>
	/// The cultures and translated texts of the application.
	/// </summary>
	public interface ICultureProvider
	{
		/// <summary>Gets the culture the user asked for.</summary>
		CultureInfo CurrentCulture { get; }

		/// <summary>Gets the culture the application started with.</summary>
		CultureInfo FallbackCulture { get; }

		/// <summary>Gets the translator of the resource keys.</summary>
		ConfigSource ConfigSource { get; }

		/// <summary>Gets the culture for a language name.</summary>
		/// <param name="name">The language name (<c>fr-CA</c> ...).</param>
		/// <returns>The culture.</returns>
		CultureInfo GetCulture(string name);

		/// <summary>Gets the translated text of an enum value.</summary>
		/// <typeparam name="T">The enum type.</typeparam>
		/// <param name="value">The value.</param>
		/// <returns>The text.</returns>
		string GetResourceName<T>(T value);

		/// <summary>Gets the text of a yes/no value.</summary>
		/// <param name="value">The value.</param>
		/// <returns>The text.</returns>
		string GetFormatName(bool value);
	}
}
