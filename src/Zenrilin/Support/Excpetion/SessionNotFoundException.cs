/*
 * Declares an Exception subtype with no fields, properties or constructor arguments.
 */
using System;

namespace Zenrilin.Support.Excpetion
{
	public class SessionNotFoundException : Exception
	{
		public SessionNotFoundException() {}
	}
}
