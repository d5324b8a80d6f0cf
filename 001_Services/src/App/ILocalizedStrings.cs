using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// The labels of the program's folders and files, and the work on the files they name.
	/// </summary>
	public interface ILocalizedStrings
	{
		/// <summary>Gets the unknown label.</summary>
		string LabelUnknown { get; }

		/// <summary>Gets the server label.</summary>
		string LabelServer { get; }

		/// <summary>Gets the database label.</summary>
		string LabelDatabase { get; }

		/// <summary>Gets the user label.</summary>
		string LabelUser { get; }

		/// <summary>Gets the password label.</summary>
		string LabelPassword { get; }

		/// <summary>Gets the port label.</summary>
		string LabelPort { get; }

		/// <summary>Gets the file label.</summary>
		string LabelFile { get; }

		/// <summary>Gets the path label.</summary>
		string LabelPath { get; }

		/// <summary>Gets the provider label.</summary>
		string LabelProvider { get; }

		/// <summary>Gets the source label.</summary>
		string LabelSource { get; }

		/// <summary>Gets the timeout label.</summary>
		string LabelTimeout { get; }

		/// <summary>Gets the options label.</summary>
		string LabelOptions { get; }

		/// <summary>Gets the security label.</summary>
		string LabelSecurity { get; }

		/// <summary>Gets the description label.</summary>
		string LabelDescription { get; }

		/// <summary>Gets the default label.</summary>
		string LabelDefault { get; }

		/// <summary>Gets the parent folder of a path.</summary>
		string GetLabelForKey(string path);

		/// <summary>Gets the MD5 hash of a file.</summary>
		string GetLabelForName(string fileName);

		/// <summary>Gets the last segment of a path.</summary>
		string GetLabelForType(string path);

		/// <summary>Gets the full path of a value, or the value when it is no path.</summary>
		string GetLabelForPath(string value);

		/// <summary>Gets a path as written to the log.</summary>
		string GetLabelForFile(string fileName);

		/// <summary>Gets the entry file path of a data source.</summary>
		string GetLabelForSource(DataSourceBase dataSource);

		/// <summary>Gets the files of the offline folder.</summary>
		string[] GetAllLabels();

		/// <summary>Gets the offline folder of a data source.</summary>
		string GetSourceLabel(DataSourceBase dataSource);

		/// <summary>Makes a value fit for a file name.</summary>
		string GetOptionLabel(string value);

		/// <summary>Saves a text file.</summary>
		void SetLabel(string value, string content);
	}
}
