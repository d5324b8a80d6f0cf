// Stand-in for macOS Foundation: thrown by the base methods of model classes, which subclasses override.
using System;

namespace Foundation
{
	/// <summary>
	/// Thrown when an override calls the base method of a model (optional protocol) member.
	/// </summary>
	public class You_Should_Not_Call_base_In_This_Method : Exception
	{
		public You_Should_Not_Call_base_In_This_Method() : base("This method is an optional protocol member: override it without calling base.")
		{
		}
	}
}
