namespace App
{
	/// <summary>
	/// The Password Manager Pro answer giving the details of an account.
	/// </summary>
	public class SecretDetailsResponse : PMProResponse<SecretDetails>
	{
	}
}
