using System;

namespace App
{
	/// <summary>
	/// Base of the small data objects the application keeps serialized (tokens, cached answers).
	/// </summary>
	[Serializable]
	public abstract class DataObjectBase
	{
	}
}
