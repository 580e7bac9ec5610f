/*
 * Dispatches on the first argument to one of five PartNNN.Run methods, passes the remaining
 * arguments and returns that method's exit code.
 */
using System;

namespace Examples
{
    /// <summary>
    /// One short example per library part, chosen by the first argument.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            string part = args.Length > 0 ? args[0] : "";
            // With one argument or none, the part gets an empty array.
            string[] rest = args.Length > 1 ? args[1..] : new string[0];
            switch (part)
            {
                case "001": return Part001.Run(rest);
                case "002": return Part002.Run(rest);
                case "003": return Part003.Run(rest);
                case "004": return Part004.Run(rest);
                case "005": return Part005.Run(rest);
                // A missing or unknown part prints usage and exits with 2.
                default:
                    Console.WriteLine("usage: Examples <part> [arguments]   (part: 001 002 003 004 005)");
                    return 2;
            }
        }
    }
}
