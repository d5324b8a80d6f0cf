namespace Daldevel.Sparkle
{
	using System.Xml.Serialization;

	/// <summary>
	/// A version published in an appcast.
	/// </summary>
	public class AppcastItem
	{
		/// <summary>
		/// Gets or sets the download of the version, which carries its version number.
		/// </summary>
		[XmlElement("enclosure")]
		public AppcastEnclosure Detail { get; set; } = new AppcastEnclosure();
	}
}
