namespace App
{
	/// <summary>
	/// A VPN type of the program, built in or brought by an add-on.
	/// </summary>
	public interface IAddOnConnection
	{
	}
}
