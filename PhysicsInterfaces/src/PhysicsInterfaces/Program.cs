/*
 * Console entry point that prints one greeting line and exits.
 */
using System;

namespace PhysicsInterfaces
{
    class Program
    {
        static void Main(string[] args)
        {
            Console.WriteLine("Welcome to C# on Windows Embedded Systems");
        }
    }
}
