/*
 * Parses up to four numbers over the defaults, builds two UncNumber inputs with separate ids from
 * InputId.NewInputId, multiplies them, and reads the value, standard uncertainty, 95 % coverage
 * interval and flat budget from the product.
 */
using System;
using System.Globalization;
using Sellania.UncLib.LinProp;

namespace Examples
{
    /// <summary>
    /// Uncertainty propagation: the product of two uncertain inputs, its 95 % interval and its budget.
    /// Arguments: a u(a) b u(b), default 2 0.1 3 0.2.
    /// </summary>
    static class Part004
    {
        public static int Run(string[] args)
        {
            double[] v = { 2, 0.1, 3, 0.2 };
            // Arguments replace the defaults in order and any past the fourth are ignored: "5"
            // alone gives a = 5 with u(a) 0.1, b 3 and u(b) 0.2; a malformed number throws
            // FormatException.
            for (int i = 0; i < args.Length && i < v.Length; i++)
                v[i] = double.Parse(args[i], CultureInfo.InvariantCulture);

            UncNumber a = new UncNumber(v[0], v[1], 0, Sellania.UncLib.Core.Unc.InputId.NewInputId(), "a");
            UncNumber b = new UncNumber(v[2], v[3], 0, Sellania.UncLib.Core.Unc.InputId.NewInputId(), "b");
            UncNumber y = a * b;

            // The two-element result is printed as [lower, upper] below.
            double[] ci = y.GetCoverageInterval(0.95);
            Console.WriteLine("a*b = {0} +- {1}", y.Value, y.StdUnc);
            Console.WriteLine("95 % interval: [{0}, {1}]", ci[0], ci[1]);
            Console.WriteLine("budget:");
            foreach (FlatUncBudgetItem item in UncBudget.ComputeFlatUncBudget(y))
                Console.WriteLine("  {0}", item);
            return 0;
        }
    }
}
