// Stand-in for macOS ObjCRuntime: marks the constructor that maps to a class's designated initializer.
using System;

namespace ObjCRuntime
{
	/// <summary>
	/// Marks a constructor bound to the designated initializer of its Objective-C class.
	/// </summary>
	[AttributeUsage (AttributeTargets.Constructor | AttributeTargets.Method)]
	public sealed class DesignatedInitializerAttribute : Attribute
	{
	}
}
