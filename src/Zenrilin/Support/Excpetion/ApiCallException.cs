/*
 * Declares an Exception subtype carrying no data; its constructor takes no arguments.
 */
using System;

namespace Zenrilin.Support.Excpetion
{
	public class ApiCallException : Exception
	{
		public ApiCallException() {}
	}
}
