namespace App
{
	/// <summary>
	/// Which entry kinds and features this build allows.
	/// </summary>
	public interface IConnectionValidator
	{
		/// <summary>Checks that entries of a kind may be added.</summary>
		bool IsAllowed(ApplicationGroup group);

		/// <summary>Checks that a feature is on.</summary>
		bool IsSupported(string feature);

		/// <summary>Checks that entries of a kind may be added or edited.</summary>
		bool IsPermitted(ApplicationGroup group);
	}
}
