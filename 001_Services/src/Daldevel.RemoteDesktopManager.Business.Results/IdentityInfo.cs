namespace Daldevel.RemoteDesktopManager.Business.Results
{
	using System;
	using System.Globalization;

	/// <summary>
	/// Formats texts that carry an identifier (such as the head of a report).
	/// </summary>
	public static class IdentityInfo
	{
		/// <summary>
		/// Puts an identifier in a template, where "{0}" stands.
		/// </summary>
		/// <param name="template">The template.</param>
		/// <param name="id">The identifier.</param>
		/// <returns>The text.</returns>
		public static string FormatWithId(string template, Guid id)
		{
			if (string.IsNullOrEmpty(template))
			{
				return string.Empty;
			}

			return string.Format(CultureInfo.InvariantCulture, template, id.ToString());
		}
	}
}
