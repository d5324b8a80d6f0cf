namespace Daldevel.LastPassManagement
{
	/// <summary>
	/// The kind of client LastPass sees.
	/// </summary>
	public enum Platform
	{
		/// <summary>A desktop client.</summary>
		Desktop,

		/// <summary>A mobile client.</summary>
		Mobile
	}
}
