// Stand-in for FullSerializer (FullSerializer.fsObjectAttribute): names the converter of a class.
using System;

namespace FullSerializer
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface)]
	public sealed class fsObjectAttribute : Attribute
	{
		public Type Converter;
	}
}
