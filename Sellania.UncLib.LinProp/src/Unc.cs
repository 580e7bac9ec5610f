/*
 * Binds the generic uncertainty API to this library's list and number types, and estimates
 * sensitivities numerically. NumericalStep evaluates the function once at the input values and
 * once per input shifted by its step, all in one Parallel.For. It then turns the
 * forward-difference quotients into each output's dependencies through UncNumber.Init. Overloads
 * without steps use each input's standard uncertainty as its step; overloads taking a one-argument
 * delegate wrap it in NumericalFunctionHelper and pass null for the worker and event arguments.
 */
using Sellania.UncLib.LinProp.Misc;
using Sellania.UncLib.Core;
using Sellania.UncLib.LinProp;
using Sellania.UncLib.Core.Unc;
using System.Threading.Tasks;

namespace Sellania.UncLib.LinProp
{
    /// <summary>
    /// Provides methods for uncertainty handling
    /// </summary>
    public class Unc
        : Sellania.UncLib.Core.Unc.GenericUnc<UncList, UncNumber>
    {
    }

    /// <summary>
    /// Helper class for performing basic uncertainty calculations
    /// </summary>
    public static class UncNumerical
    {
        /// <summary>
        /// Resamples the values using a forward difference scheme
        /// </summary>
        public static UncNumber[] NumericalStep(NumericalFunctionDelegate f, UncNumber[] x)
        {
            NumericalFunctionHelper nf = new NumericalFunctionHelper(f);
            return NumericalStep(nf.Function, x, null, null);
        }

        /// <summary>
        /// Resamples the values using a forward difference scheme
        /// </summary>
        public static UncNumber[] NumericalStep(NumericalFunctionDelegate f, UncNumber[] x, double[] dx)
        {
            NumericalFunctionHelper nf = new NumericalFunctionHelper(f);
            return NumericalStep(nf.Function, x, dx, null, null);
        }

        /// <summary>
        /// Resamples the values using a forward difference scheme
        /// </summary>
        public static UncNumber[] NumericalStep(NumericalFunctionDelegate2 f, UncNumber[] x, BackgroundWorker worker, DoWorkEventArgs e)
        {
            int n = x.Length;

            double[] dx = new double[n];
            for (int i = 0; i < n; i++)
                dx[i] = x[i].StdUnc;

            return NumericalStep(f, x, dx, worker, e);
        }

        /// <summary>
        /// Resamples the values using a forward difference scheme
        /// </summary>
        public static UncNumber[] NumericalStep(NumericalFunctionDelegate2 f, UncNumber[] x, double[] dx, BackgroundWorker worker, DoWorkEventArgs e)
        {
            int nx = x.Length;

            double[] x_values = new double[nx];

            for (int i = 0; i < nx; i++)
                x_values[i] = x[i].Value;

            double[] y_values = null;
            double[][] y_values2 = new double[nx][];

            // Iterations 0 to nx−1 each shift one input, and iteration nx evaluates the unshifted
            // point. Each writes only its own slot, so no locking is needed, but f must tolerate
            // concurrent calls.
            Parallel.For(0, nx + 1, i1 =>
                {
                    if (i1 < nx)
                    {
                        if (dx[i1] != 0)
                        {
                            // A private copy per iteration keeps concurrent iterations from seeing
                            // one another's shift.
                            double[] x_values2 = new double[nx];
                            for (int i2 = 0; i2 < nx; i2++)
                                x_values2[i2] = x_values[i2];
                            x_values2[i1] += dx[i1];
                            y_values2[i1] = f(x_values2, worker, e);
                        }
                        else
                        {
                            // A zero step means the input is not shifted; the loop below puts the
                            // base result in this slot, which makes its difference zero.
                            y_values2[i1] = null;
                        }
                    }
                    else
                    {
                        y_values = f(x_values, worker, e);
                    }
                });

            for (int i1 = 0; i1 < nx; i1++)
            {
                if (y_values2[i1] == null) 
                    y_values2[i1] = y_values;
            }

            // The output count comes from the base evaluation, and each shifted result is read at
            // the same positions.
            int ny = y_values.Length;
            UncNumber[] y = new UncNumber[ny];

            for (int i = 0; i < ny; i++)
            {
                double[] dy = new double[nx];
                for (int j = 0; j < nx; j++)
                {
                    double dv = (y_values2[j][i] - y_values[i]);
                    
                    // Testing dv first keeps a zero step from producing 0/0. Example: f(x) = x², x
                    // = 2, step 0.1 gives (4.41 − 4)/0.1 = 4.1.
                    dy[j] = (dv == 0) ? (0) : (dv / dx[j]);
                }

                y[i] = new UncNumber();
                // Init receives the value, the inputs and one sensitivity per input, in input
                // order.
                y[i].Init(y_values[i], x, dy);
            }

            return y;
        }

    }
}
