// Stand-in for the native MMTabBarView framework on macOS: the tab styles (MMMetalTabStyle,
// MMCardTabStyle, ...) as named objects.
using System;
using System.Collections.Generic;

namespace ObjCRuntime
{
	/// <summary>
	/// A native MMTabBarView style; its class is MM&lt;Name&gt;TabStyle.
	/// </summary>
	internal class MMTabStyleNative : NativeObject
	{
		/// <summary>
		/// The left margin of the tab bar when the style does not set one.
		/// </summary>
		public const float DefaultLeftMargin = 6f;

		static readonly HashSet<string> styleNames = new HashSet<string>(StringComparer.Ordinal)
		{
			"Metal", "Aqua", "Unified", "Adium", "LiveChat", "Card", "Safari", "Yosemite", "Sierra", "Mojave",
		};

		static readonly Dictionary<string, float> leftMargins = new Dictionary<string, float>
		{
			{ "Card", 5f },
			{ "Safari", 0f },
		};

		/// <summary>
		/// The style name, e.g. "Metal".
		/// </summary>
		public string Name
		{
			get { return Class.Name.Substring(2, Class.Name.Length - 2 - "TabStyle".Length); }
		}

		public float LeftMargin
		{
			get
			{
				float margin;
				return leftMargins.TryGetValue(Name, out margin) ? margin : DefaultLeftMargin;
			}
		}

		/// <summary>
		/// A new style of the given name; an unknown name gives the Metal style.
		/// </summary>
		public static MMTabStyleNative Named(string name)
		{
			if (name == null || !styleNames.Contains(name))
				name = "Metal";
			return (MMTabStyleNative)New("MM" + name + "TabStyle");
		}
	}
}
