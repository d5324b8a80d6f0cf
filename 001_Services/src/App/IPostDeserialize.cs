namespace App
{
	/// <summary>
	/// An object that completes itself after it was deserialized.
	/// </summary>
	public interface IPostDeserialize
	{
		/// <summary>
		/// Completes the object after deserialization.
		/// </summary>
		void PostDeserialize();
	}
}
