// Stand-in for macOS Foundation: names the Objective-C class a managed type is registered as.
using System;

namespace Foundation
{
	/// <summary>
	/// Registers a managed type as an Objective-C class.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class RegisterAttribute : Attribute
	{
		public RegisterAttribute()
		{
		}

		public RegisterAttribute(string name)
		{
			Name = name;
		}

		public RegisterAttribute(string name, bool isWrapper)
		{
			Name = name;
			IsWrapper = isWrapper;
		}

		/// <summary>
		/// The Objective-C class name.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// True when the type wraps an existing native class instead of defining one.
		/// </summary>
		public bool IsWrapper { get; set; }
	}
}
