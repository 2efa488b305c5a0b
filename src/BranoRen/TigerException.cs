/*
 * Application-specific exception with the standard message and inner-exception constructors.
 */
using System;

namespace BranoRen
{
	public class TigerException : System.Exception
	{
		public TigerException()
		{
		}

		public TigerException(string message):base(message)
		{}

		public TigerException(string message, System.Exception innerException):base(message,innerException)
		{}
    }
}
