// Stand-in for macOS Foundation: the marker passed to NSObject constructors that only allocate.
namespace Foundation
{
	/// <summary>
	/// Selects the NSObject constructor that allocates without initializing.
	/// </summary>
	public sealed class NSObjectFlag
	{
		/// <summary>
		/// The only value.
		/// </summary>
		public static readonly NSObjectFlag Empty = null;

		NSObjectFlag()
		{
		}
	}
}
