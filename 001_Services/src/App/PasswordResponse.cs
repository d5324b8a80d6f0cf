namespace App
{
	/// <summary>
	/// The Password Manager Pro answer giving the password of an account.
	/// </summary>
	public class PasswordResponse : PMProResponse<PasswordDetails>
	{
	}
}
