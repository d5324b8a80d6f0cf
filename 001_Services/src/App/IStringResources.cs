namespace App
{
	/// <summary>
	/// The cloud-drive application key and secret, and its path form.
	/// </summary>
	public interface IStringResources
	{
		/// <summary>Gets the application key.</summary>
		string PrimaryLabel { get; }

		/// <summary>Gets the application secret.</summary>
		string SecondaryLabel { get; }

		/// <summary>Gives a path in the drive's form.</summary>
		string Translate(string value);
	}
}
