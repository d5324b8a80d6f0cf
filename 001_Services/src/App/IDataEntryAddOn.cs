namespace App
{
	/// <summary>
	/// An add-on that brings a data entry type.
	/// </summary>
	public interface IDataEntryAddOn : IAddOn
	{
	}
}
