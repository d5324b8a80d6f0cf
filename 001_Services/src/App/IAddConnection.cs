namespace App
{
	/// <summary>
	/// The security defaults chosen when a database data source is created.
	/// </summary>
	public interface IAddConnection
	{
		/// <summary>Gets whether local password templates are allowed.</summary>
		bool AllowLocalPasswordTemplates { get; }

		/// <summary>Gets whether local templates are allowed.</summary>
		bool AllowLocalTemplates { get; }

		/// <summary>Gets whether sub entries are allowed.</summary>
		bool AllowSubConnection { get; }

		/// <summary>Gets whether virtual folders are allowed.</summary>
		bool AllowVirtualGroups { get; }

		/// <summary>Gets whether passwords are checked against known breaches by default.</summary>
		bool EnablePwnedCheckByDefault { get; }

		/// <summary>Gets whether entries are locked down by default.</summary>
		bool IsLockedDownByDefault { get; }

		/// <summary>Gets whether the legacy security is used.</summary>
		bool UseLegacySecurity { get; }
	}
}
