using Daldevel.RemoteDesktopManager;

/// <summary>
/// A provider of second factors.
/// </summary>
public sealed class TwoFactorOption
{
	/// <summary>
	/// Initializes a new instance of the <see cref="TwoFactorOption"/> class.
	/// </summary>
	/// <param name="type">The kind of second factor.</param>
	/// <param name="name">The name of the provider.</param>
	/// <param name="isValidatedLocally">Whether the codes are checked by the application itself.</param>
	public TwoFactorOption(TwoFactorAuthenticationType type, string name, bool isValidatedLocally)
	{
		this.Type = type;
		this.Name = name;
		this.IsValidatedLocally = isValidatedLocally;
	}

	/// <summary>Gets the kind of second factor.</summary>
	public TwoFactorAuthenticationType Type { get; private set; }

	/// <summary>Gets the name of the provider.</summary>
	public string Name { get; private set; }

	/// <summary>Gets a value indicating whether the codes are checked by the application itself (time-based codes).</summary>
	public bool IsValidatedLocally { get; private set; }
}
