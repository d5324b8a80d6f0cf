using System.Collections.Generic;

namespace App
{
	/// <summary>
	/// Remote commands run together: each item names its machine, its command and its value, and receives
	/// its result.
	/// </summary>
	public class RemoteCommandBatch
	{
		/// <summary>Initializes an empty batch.</summary>
		public RemoteCommandBatch()
		{
			Items = new List<Item>();
		}

		/// <summary>Gets the commands of the batch.</summary>
		public List<Item> Items { get; private set; }

		/// <summary>
		/// One command of a batch.
		/// </summary>
		public class Item
		{
			/// <summary>Gets or sets the machine.</summary>
			public ConnectionContext Target { get; set; }

			/// <summary>Gets or sets the command.</summary>
			public string SubVerb { get; set; }

			/// <summary>Gets or sets the value of the command.</summary>
			public object Value { get; set; }

			/// <summary>Gets or sets the result, once the batch ran.</summary>
			public RemoteCommandResult Result { get; set; }
		}
	}
}
