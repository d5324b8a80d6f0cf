namespace Daldevel.Sparkle
{
	using System;
	using System.Xml.Serialization;

	/// <summary>
	/// The download of a version in an appcast, which carries its version number (<c>sparkle:version</c>).
	/// </summary>
	public class AppcastEnclosure
	{
		/// <summary>
		/// The namespace of Sparkle's attributes.
		/// </summary>
		public const string SparkleNamespace = "http://www.andymatuschak.org/xml-namespaces/sparkle";

		/// <summary>
		/// Gets or sets the version number as written in the appcast.
		/// </summary>
		[XmlAttribute("version", Namespace = SparkleNamespace)]
		public string VersionString { get; set; }

		/// <summary>
		/// Gets the version number (0.0 when the appcast gives none or an unreadable one).
		/// </summary>
		[XmlIgnore]
		public Version Version
		{
			get
			{
				Version version;
				return Version.TryParse(this.VersionString, out version) ? version : new Version(0, 0);
			}
		}
	}
}
