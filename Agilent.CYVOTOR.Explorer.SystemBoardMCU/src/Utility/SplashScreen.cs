using System;

namespace Agilent.IxbeTro.Utility
{
	/// <summary>
	/// The screen shown during a firmware update. Here each change is written as one line to the
	/// console.
	/// </summary>
	public static class SplashScreen
	{
		private static string s_Description;
		private static string s_Url;
		private static string s_StatusMsg;
		private static int s_ProgressBarValue;

		public static string Description
		{
			get { return s_Description; }
			set { s_Description = value; Console.WriteLine("Splash description: {0}", value); }
		}

		public static string Url
		{
			get { return s_Url; }
			set { s_Url = value; Console.WriteLine("Splash url: {0}", value); }
		}

		public static string StatusMsg
		{
			get { return s_StatusMsg; }
			set { s_StatusMsg = value; Console.WriteLine("Splash status: {0}", value); }
		}

		public static int ProgressBarValue
		{
			get { return s_ProgressBarValue; }
			set { s_ProgressBarValue = value; Console.WriteLine("Splash progress: {0}%", value); }
		}

		public static void AppendLogWindow(string text)
		{
			Console.WriteLine("Splash log: {0}", text);
		}

		public static void ProgressBarAuto(int start, int step, int end)
		{
			Console.WriteLine("Splash progress auto: {0} step {1} to {2}", start, step, end);
		}
	}
}
