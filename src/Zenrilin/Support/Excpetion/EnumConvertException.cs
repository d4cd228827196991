/*
 * Defines a bare Exception subclass whose only member is an empty constructor.
 */
using System;

namespace Zenrilin.Support.Excpetion
{
	public class EnumConvertException : Exception
	{
		public EnumConvertException() {}
	}
}
