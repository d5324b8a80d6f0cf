using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.Utils;

namespace App
{
	/// <summary>
	/// An outside application the program starts (a client program of an entry type): where it is
	/// usually installed, the files that show it is there, and where its path is set.
	/// </summary>
	public sealed class ApplicationDefinition
	{
		/// <summary>
		/// Describes an application.
		/// </summary>
		/// <param name="optionPropertyName">Option property that holds its path; empty when the path is kept in the custom installation paths.</param>
		/// <param name="defaultPath">Where it is usually installed.</param>
		/// <param name="connectionType">The entry type it opens.</param>
		/// <param name="name">Its name.</param>
		/// <param name="checkFileName">A file that shows it is installed.</param>
		/// <param name="executableName">Its executable or service name.</param>
		/// <param name="label">Label of its path setting.</param>
		/// <param name="description">Its description.</param>
		/// <param name="identifier">Its bundle or package identifier.</param>
		/// <param name="imageSmall">Its small icon.</param>
		/// <param name="imageLarge">Its large icon.</param>
		/// <param name="isDefault">Whether it is the default application of its entry type.</param>
		/// <param name="requiresArguments">Whether it needs arguments.</param>
		/// <param name="isHidden">Whether it is hidden from the settings.</param>
		/// <param name="otherDefaultPaths">Other usual installation folders.</param>
		public ApplicationDefinition(string optionPropertyName, string defaultPath, ConnectionType connectionType, string name, string checkFileName,
			string executableName, string label, string description, string identifier, ImageResource imageSmall, ImageResource imageLarge,
			bool isDefault, bool requiresArguments, bool isHidden, string[] otherDefaultPaths)
		{
			OptionPropertyName = string.IsNullOrEmpty(optionPropertyName) ? null : optionPropertyName;
			Name = name;
			ConnectionType = connectionType;
			ExecutableName = executableName;
			Label = label;
			Description = description;
			Identifier = identifier;
			ImageSmall = imageSmall;
			ImageLarge = imageLarge;
			IsDefault = isDefault;
			RequiresArguments = requiresArguments;
			IsHidden = isHidden;

			List<string> paths = new List<string>();
			if (!string.IsNullOrEmpty(defaultPath))
				paths.Add(defaultPath);
			if (otherDefaultPaths != null)
				paths.AddRange(otherDefaultPaths.Where(p => !string.IsNullOrEmpty(p)));
			DefaultPaths = paths.ToArray();
			CheckFileNames = string.IsNullOrEmpty(checkFileName) ? new string[0] : new[] { checkFileName };
		}

		/// <summary>Its name.</summary>
		public string Name { get; }

		/// <summary>Option property that holds its path, or null when kept in the custom installation paths.</summary>
		public string OptionPropertyName { get; }

		/// <summary>Where it is usually installed.</summary>
		public string[] DefaultPaths { get; }

		/// <summary>Files that show it is installed.</summary>
		public string[] CheckFileNames { get; }

		/// <summary>
		/// The installation paths set by the user (in the option property or the custom installation
		/// paths); one empty path when none is set.
		/// </summary>
		public string[] InstallationPaths
		{
			get
			{
				string value = null;
				if (OptionPropertyName != null)
					value = ReflectionUtils.GetPropertyValue(OptionManager.CurrentOption, OptionPropertyName) as string;
				else
				{
					CustomInstallationPath custom = OptionManager.CurrentOption.CustomInstallationPathArray.FirstOrDefault(p => p.Name == Name);
					if (custom != null)
						value = custom.Path;
				}
				if (string.IsNullOrEmpty(value))
					return new[] { string.Empty };
				return value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Trim()).ToArray();
			}
		}

		internal ConnectionType ConnectionType { get; }

		internal string ExecutableName { get; }

		internal string Label { get; }

		internal string Description { get; }

		internal string Identifier { get; }

		internal ImageResource ImageSmall { get; }

		internal ImageResource ImageLarge { get; }

		internal bool IsDefault { get; }

		internal bool RequiresArguments { get; }

		internal bool IsHidden { get; }
	}
}
