// Stand-in for FullSerializer: the attribute that keeps a field or property out of serialization.
using System;

namespace FullSerializer
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class fsIgnoreAttribute : Attribute
	{
	}
}
