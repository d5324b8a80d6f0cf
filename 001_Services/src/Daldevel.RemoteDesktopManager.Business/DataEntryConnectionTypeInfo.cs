using System;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// A kind of an information entry with its data.
	/// </summary>
	[Serializable]
	public class DataEntryConnectionTypeInfo
	{
		/// <summary>
		/// Creates an empty kind (for the serializer).
		/// </summary>
		public DataEntryConnectionTypeInfo()
		{
		}

		/// <summary>
		/// Creates a kind.
		/// </summary>
		public DataEntryConnectionTypeInfo(DataEntryConnectionType dataEntryConnectionType, string subConnectionType)
		{
			this.DataEntryConnectionType = dataEntryConnectionType;
			this.SubConnectionType = subConnectionType;
		}

		/// <summary>
		/// Kind of information.
		/// </summary>
		public DataEntryConnectionType DataEntryConnectionType { get; set; }

		/// <summary>
		/// Add-on id of the kind.
		/// </summary>
		public string SubConnectionType { get; set; } = string.Empty;

		/// <summary>
		/// Data of the kind (XML).
		/// </summary>
		public string Data { get; set; }
	}
}
