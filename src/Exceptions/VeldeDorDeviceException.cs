/*
 * Exception type that carries only a message text, nothing more.
 */
using System;

namespace Device.VeldeDor.Exceptions
{
	public class VeldeDorDeviceException : Exception
	{
		public VeldeDorDeviceException(string text) : base(text)
		{
		}
	}
}
