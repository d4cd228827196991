/*
 * An Exception subclass that adds nothing beyond a parameterless, empty constructor.
 */
using System;
namespace Zenrilin.Support.Excpetion
{
	public class RequestTimeOutException : Exception
	{
		public RequestTimeOutException() {}
	}
}
