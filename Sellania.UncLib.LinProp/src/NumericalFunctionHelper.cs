/*
 * Adapts a one-argument NumericalFunctionDelegate to the three-argument signature NumericalStep
 * expects, ignoring the worker and event arguments.
 */
namespace Sellania.UncLib.LinProp
{
    class NumericalFunctionHelper
    {
        NumericalFunctionDelegate f;

        public NumericalFunctionHelper(NumericalFunctionDelegate func) 
        {
            this.f = func;
        }

        public double[] Function(double[] x, BackgroundWorker worker, DoWorkEventArgs e)
        {
            return f(x);
        }
    }
}
