using System;
using System.Globalization;
using System.Linq;
using Agilent.SA.SynedorDsp;

namespace Examples
{
    /// <summary>
    /// Part 003: DSP vectors over the native dsp library. Makes a vector from the arguments (default
    /// 1 2 3 4) and prints its mean, RMS and its sum with itself reversed.
    /// </summary>
    static class Part003
    {
        public static int Run(string[] args)
        {
            double[] x = args.Length > 0
                ? args.Select(a => double.Parse(a, CultureInfo.InvariantCulture)).ToArray()
                : new double[] { 1, 2, 3, 4 };
            var v = new DspVector(x);
            var r = new DspVector();

            r.Stat_Mean(v);
            Console.WriteLine("mean {0}", ((double[])r.Data)[0]);
            r.Stat_RMS(v);
            Console.WriteLine("rms {0}", ((double[])r.Data)[0]);

            var reversed = new DspVector();
            reversed.Misc_Copy(v);
            reversed.Inplace_Reverse();
            r.Binary_Add(v, reversed);
            Console.WriteLine("x + reversed x: {0}", string.Join(" ", ((double[])r.Data).Take(r.Points)));
            return 0;
        }
    }
}
