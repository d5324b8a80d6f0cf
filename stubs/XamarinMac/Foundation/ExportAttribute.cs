// Stand-in for macOS Foundation: names the Objective-C selector a managed member answers.
using System;

namespace Foundation
{
	/// <summary>
	/// Exposes a method, property accessor or constructor to Objective-C under a selector.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property)]
	public class ExportAttribute : Attribute
	{
		public ExportAttribute()
		{
		}

		public ExportAttribute(string selector)
		{
			Selector = selector;
		}

		/// <summary>
		/// The selector name.
		/// </summary>
		public string Selector { get; set; }
	}
}
