namespace Daldevel.RemoteDesktopManager.Business.Info
{
	using System;
	using System.Xml.Serialization;

	/// <summary>
	/// Security keys of a user, stored serialized in the user's record.
	/// </summary>
	[Serializable]
	public class SecurityKeyInfo
	{
		/// <summary>Gets or sets the identifier of the user.</summary>
		public string UserInfoID { get; set; }

		/// <summary>Gets or sets the two-factor settings.</summary>
		public TwoFactorInfo TwoFactorInfo { get; set; }

		/// <summary>
		/// Serializes the keys to XML.
		/// </summary>
		/// <returns>The XML.</returns>
		public string ToXml()
		{
			var serializer = new XmlSerializer(typeof(SecurityKeyInfo));
			using (var writer = new System.IO.StringWriter(System.Globalization.CultureInfo.InvariantCulture))
			{
				serializer.Serialize(writer, this);
				return writer.ToString();
			}
		}
	}
}
