using System;
using Agilent.SA.SynedorDsp;

namespace Examples
{
    /// <summary>
    /// Part 003: DSP vectors over the native dsp library.
    /// </summary>
    static class Part003
    {
        public static int Run(string[] args)
        {
            var v = new DspVector(new float[] { 1f, 2f, 3f, 4f }, true);
            v.ConvertTo(typeof(double));
            Console.WriteLine("dsp library version {0}, can accelerate: {1}", v.Misc_Version(), DspVector.CanAccelerate);
            Console.WriteLine("{0} complex points: {1}", v.Points, string.Join(" ", (double[])v.Data));
            return 0;
        }
    }
}
