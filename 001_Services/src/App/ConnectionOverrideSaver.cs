using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// The serialized form of a list of entry overrides.
	/// </summary>
	[Serializable]
	public class ConnectionOverrideSaver
	{
		/// <summary>Initializes an empty list (for the serializer).</summary>
		public ConnectionOverrideSaver()
		{
			Overrides = new BaseConnectionOverride[0];
		}

		/// <summary>
		/// Initializes the form of a list of overrides.
		/// </summary>
		public ConnectionOverrideSaver(List<BaseConnectionOverride> overrides)
		{
			Overrides = overrides == null ? new BaseConnectionOverride[0] : overrides.ToArray();
		}

		/// <summary>Gets or sets the overrides.</summary>
		public BaseConnectionOverride[] Overrides { get; set; }

		/// <summary>Adds the overrides to a list.</summary>
		public void GetOverrides(List<BaseConnectionOverride> target)
		{
			if (target == null || Overrides == null)
			{
				return;
			}
			foreach (BaseConnectionOverride item in Overrides)
			{
				if (item != null)
				{
					target.Add(item);
				}
			}
		}
	}
}
