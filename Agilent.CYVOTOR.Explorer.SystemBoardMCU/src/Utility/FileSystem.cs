using System;

namespace Agilent.IxbeTro.Utility
{
	/// <summary>
	/// Machine settings the driver reads.
	/// </summary>
	public static class FileSystem
	{
		/// <summary>
		/// Name of the serial port the system-board MCU sits on; set it to point at this
		/// machine's port.
		/// </summary>
		public static string SBMPort = "COM1";
	}
}
