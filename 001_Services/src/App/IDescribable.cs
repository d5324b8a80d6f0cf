namespace App
{
	/// <summary>
	/// A service with a name to show and an image of its own.
	/// </summary>
	public interface IDescribable
	{
		/// <summary>Gets the name to show.</summary>
		string DisplayName { get; }

		/// <summary>Creates the service's image.</summary>
		ImageResource CreateService();
	}
}
