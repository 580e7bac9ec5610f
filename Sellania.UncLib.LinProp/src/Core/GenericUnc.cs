using MathNet.Numerics.Distributions;

namespace Sellania.UncLib.Core.Unc
{
    /// <summary>
    /// Uncertainty helpers common to every list and number type.
    /// </summary>
    public class GenericUnc<TList, TNumber>
    {
        /// <summary>
        /// Two-sided coverage factor k for probability p: the Student t quantile with 1/idof degrees
        /// of freedom, or the normal one when idof is 0 (1.95996 for p = 0.95).
        /// </summary>
        public static double CoverageFactor(double idof, int dims, double p)
        {
            double q = (1 + p) / 2;
            if (idof == 0)
                return Normal.InvCDF(0, 1, q);
            return StudentT.InvCDF(0, 1, 1 / idof, q);
        }
    }
}

namespace Sellania.UncLib.Core.Unc.Interface
{
    public interface IRealUncNumber<T>
    {
    }

    /// <summary>
    /// A list of uncertain numbers and the matrices between them.
    /// </summary>
    public interface IUncList<T>
    {
        T[] data { get; set; }
        Number[][] GetCovariance();
        Number[][] GetJacobi();
        Number[][] GetJacobi2(IUncList<T> other);
        Number[][] GetUncComponent(IUncList<T> other);
    }
}
