namespace Daldevel.Sparkle
{
	using System.Xml.Serialization;

	/// <summary>
	/// The channel of an appcast: the versions of the application the maker publishes, one item each.
	/// </summary>
	[XmlRoot("channel")]
	public class AppcastFeed
	{
		/// <summary>
		/// Gets or sets the namespaces written with an appcast (the Sparkle namespace).
		/// </summary>
		public static XmlSerializerNamespaces XmlSerializerNamespaces { get; set; }

		/// <summary>
		/// Gets or sets the published versions.
		/// </summary>
		[XmlElement("item")]
		public AppcastItem[] UpdatePosts { get; set; } = new AppcastItem[0];
	}
}
