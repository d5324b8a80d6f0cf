using System;

namespace App
{
	/// <summary>
	/// A remote command the server offers.
	/// </summary>
	[Serializable]
	public class RemoteCommandDefinition
	{
		/// <summary>Gets or sets the identifier of the command.</summary>
		public Guid ID { get; set; }

		/// <summary>Gets or sets the name of the command.</summary>
		public string Name { get; set; }

		/// <summary>Gets or sets the description of the command.</summary>
		public string Description { get; set; }

		/// <summary>Gets or sets the command line run.</summary>
		public string Command { get; set; }
	}
}
