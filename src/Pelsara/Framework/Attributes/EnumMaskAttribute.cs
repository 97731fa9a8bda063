/*
 * Inspector property attribute that exposes an enum type through an unchecked public field.
 */
namespace Pelsara.Framework.Attributes
{

	using System;
	using UnityEngine;

	public class EnumMaskAttribute : PropertyAttribute 
	{
		public Type enumType;

		public EnumMaskAttribute(Type enumType) 
		{
			this.enumType = enumType;
		}
	}
}
