namespace App
{
	/// <summary>
	/// What the user chose before a batch action runs over the selected entries (each action may
	/// derive its own with its settings).
	/// </summary>
	public class BatchActionContext
	{
	}
}
