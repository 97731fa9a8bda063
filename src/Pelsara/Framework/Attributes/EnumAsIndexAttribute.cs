/*
 * Inspector property attribute that stores an enum type and rejects any other type when it is
 * constructed.
 */
using System;
using UnityEngine;

namespace Pelsara.Framework.Attributes
{

	public class EnumAsIndexAttribute : PropertyAttribute
	{
		private Type enumType;

		public EnumAsIndexAttribute(Type enumType)
		{
			// Any type that is not an enum throws here.
			if (!enumType.IsEnum)
				throw new Exception("Expected an enum type instead of " + enumType.Name);
			this.enumType = enumType;
		}

		public Type EnumType
		{
			get {return this.enumType; }
		}

	}
}
