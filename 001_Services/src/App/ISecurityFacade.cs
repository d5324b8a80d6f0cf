using App;

/// <summary>
/// Security services (validation e-mails, two-factor requests), as offered to the add-ons and used to override
/// the security of a data source.
/// </summary>
public interface ISecurityFacade
{
	/// <summary>Gets the title of the facade.</summary>
	string Title { get; }

	/// <summary>Sends a validation code by e-mail to check the mail settings.</summary>
	bool ValidateCredentials(string host, int port, bool useSsl, string userName, string password, string sender, string recipient, string message);

	/// <summary>Creates the request of a second factor.</summary>
	TwoFactorResult CreateTwoFactorRequest(string sessionId, string deviceId, string machineName, Daldevel.RemoteDesktopManager.Business.TwoFactorInfo info);

	/// <summary>Sends a validation code by e-mail, in the user's language.</summary>
	bool ValidateCredentialsWithPolicy(string host, int port, bool useSsl, string userName, string password, string sender, string recipient, string message, bool useDefaultCredentials);
}
