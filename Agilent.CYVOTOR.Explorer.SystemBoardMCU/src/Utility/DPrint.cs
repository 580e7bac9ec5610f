using System;

namespace Agilent.IxbeTro.Utility
{
	/// <summary>
	/// Debug text to the console. Callers put their own line ends in the format.
	/// </summary>
	public static class DPrint
	{
		public static void Print(int level, string format, params object[] args)
		{
			Console.Write(format, args);
		}
	}
}
