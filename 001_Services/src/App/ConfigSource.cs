using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;

namespace App
{
	/// <summary>
	/// Translates the keys of the user interface with the resource managers added to it, in the order they
	/// were added, for the culture of the user interface.
	/// </summary>
	public class ConfigSource
	{
		private readonly List<ResourceManager> resourceManagers = new List<ResourceManager>();

		/// <summary>
		/// Translator used by the application.
		/// </summary>
		public static ConfigSource Default { get; set; }

		/// <summary>
		/// The application runs on a development computer: missing keys are shown as such.
		/// </summary>
		public static bool IsDevelopmentComputer { get; set; }

		/// <summary>
		/// Adds a resource manager to look keys up in.
		/// </summary>
		public void AddResourceManager(ResourceManager resourceManager)
		{
			if (resourceManager == null)
			{
				return;
			}
			lock (resourceManagers)
			{
				if (!resourceManagers.Contains(resourceManager))
				{
					resourceManagers.Add(resourceManager);
				}
			}
		}

		/// <summary>
		/// Text of <paramref name="key"/> for the culture of the user interface.
		/// </summary>
		public string GetString(string key)
		{
			return Translate(key, CultureInfo.CurrentUICulture);
		}

		/// <summary>
		/// Text of <paramref name="key"/> for the culture of the user interface.
		/// </summary>
		public string Translate(string key)
		{
			return Translate(key, CultureInfo.CurrentUICulture);
		}

		/// <summary>
		/// Text of <paramref name="key"/> for <paramref name="culture"/>; null when no resource has it
		/// (the key between brackets on a development computer).
		/// </summary>
		public virtual string Translate(string key, CultureInfo culture)
		{
			if (string.IsNullOrEmpty(key))
			{
				return null;
			}

			ResourceManager[] managers;
			lock (resourceManagers)
			{
				managers = resourceManagers.ToArray();
			}

			foreach (var manager in managers)
			{
				try
				{
					var text = manager.GetString(key, culture);
					if (text != null)
					{
						return text;
					}
				}
				catch (MissingManifestResourceException)
				{
				}
			}

			return IsDevelopmentComputer ? "[" + key + "]" : null;
		}
	}
}
