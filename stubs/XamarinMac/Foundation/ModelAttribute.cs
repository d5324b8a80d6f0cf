// Stand-in for macOS Foundation: marks a type as the model of an Objective-C protocol (a delegate base).
using System;

namespace Foundation
{
	/// <summary>
	/// Marks a class as a model whose methods subclasses override.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ModelAttribute : Attribute
	{
	}
}
