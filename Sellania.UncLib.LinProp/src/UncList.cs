using System.Linq;
using Sellania.UncLib.LinProp.Misc;
using Sellania.UncLib.Core;
using Sellania.UncLib.Core.Unc;
using Sellania.UncLib.Core.Unc.Interface;
using Sellania.UncLib.Core.Ndims;
using System.Threading.Tasks;

namespace Sellania.UncLib.LinProp
{
    /// <summary>
    /// Implements a list of variables with associated uncertainty
    /// </summary>
    /// <remarks>
    /// Provides conversions from <see cref="UncNumber"/>, <see cref="Complex"/>
    /// and n-dimensional arrays to <see cref="UncList"/>
    /// </remarks>
    public class UncList: IUncList<UncNumber>
    {
        /// <summary>
        /// Internal data
        /// </summary>
        UncNumber[] _numbers;

        #region public operator overloads

        /// <summary>
        /// cast a single <see cref="UncNumber"/> to <see cref="UncList"/>
        /// </summary>
        public static implicit operator UncList(UncNumber a)
        {
            // The list holds this very number, so it shares the number's dependency array.
            return new UncList()
            {
                data = new UncNumber[] { a }
            };
        }

        /// <summary>
        /// cast a <see cref="Complex"/> with <see cref="UncNumber"/> to <see cref="UncList"/>
        /// </summary>
        public static implicit operator UncList(Complex<UncNumber> a)
        {
            // Real part goes before imaginary part, the same layout the complex array casts use.
            return new UncList() 
            {
                data = new UncNumber[] { a.real, a.imag }
            };
        }

        /// <summary>
        /// cast an array of <see cref="UncNumber"/> to <see cref="UncList"/>
        /// </summary>
        /// <remarks>
        /// no copy is create, so if the original array is change, then <see cref="UncList"/> is changed as well
        /// </remarks>
        public static implicit operator UncList(UncNumber[] a)
        {
            return new UncList()
            {
                data = a
            };
        }

        /// <summary>
        /// cast an array of <see cref="Complex"/> with <see cref="UncNumber"/> to <see cref="UncList"/>
        /// </summary>
        public static implicit operator UncList(Complex<UncNumber>[] a)
        {
            // Complex values are interleaved: element i fills positions 2i (real) and 2i+1
            // (imaginary). For example, 3 complex values give 6 entries.
            UncList x = new UncList();
            int l = a.Length;

            x.data = new UncNumber[2 * l];
            for (int i = 0; i < l; i++)
            {
                x.data[2 * i] = a[i].real;
                x.data[2 * i + 1] = a[i].imag;
            }

            return x;
        }

        /// <summary>
        /// cast a <see cref="RealNArray"/> to <see cref="UncList"/>
        /// </summary>
        public static implicit operator UncList(RealNArray<UncNumber> a)
        {
            // The list takes the array's data reference directly, so it follows later changes to
            // that array.
            return new UncList()
            {
                data = a.data
            };
        }

        /// <summary>
        /// cast a Complex<see cref="ComplexNArray"/> to <see cref="UncList"/>
        /// </summary>
        public static implicit operator UncList(ComplexNArray<UncNumber> a)
        {
            // Same interleaving as the complex array cast, walking the numel elements in linear
            // order.
            UncList x = new UncList();
            int l = a.numel;
            x.data = new UncNumber[2 * l];
            for (int i = 0; i < l; i++)
            {
                x.data[2 * i] = a[i].real;
                x.data[2 * i + 1] = a[i].imag;
            }

            return x;
        }
        #endregion

        #region properties

        /// <summary>
        /// Le tableau des données.
        /// contient les parties réelles
        /// puis les parties imaginaires
        /// </summary>
        /// <remarks>
        /// Try to access the row-pointer to avoide data copying
        /// if you get the value and change it afterwards, you wont change the original value
        /// </remarks>
        public UncNumber[] data { get { return _numbers; } set { _numbers = value; } }

        /// <summary>
        /// Compute the covariance matrix between all elements of this list
        /// </summary>
        /// <returns>The computed covariance matrix</returns>
        public Number[][] GetCovariance()
        {
            // A local reference means every parallel task reads the same array, even if data is
            // reassigned meanwhile.
            UncNumber[] _data = data;
            int n = _data.Length;
            Number[][] cv = new Number[n][];
            for (int i0 = 0; i0 < n; i0++)
            {
                cv[i0] = new Number[n];
            }

            // Row i1 writes its diagonal, the cells to its right and their mirrored cells below.
            // No two rows write the same cell, so the rows can run in parallel without locking.
            Parallel.For(0, n, i1 =>
                {
                    // The diagonal is the variance u², e.g. u = 0.3 gives 0.09.
                    cv[i1][i1] = _data[i1].StdUnc * _data[i1].StdUnc;
                    for (int i2 = i1 + 1; i2 < n; i2++)
                    {
                        // The two-row Jacobi has one column per input used by either element, so
                        // the covariance is the dot product of its rows. For example, rows [2, 1]
                        // and [3, 0] give 6.
                        UncList y = new UncNumber[] { _data[i1], _data[i2] };
                        Number[][] x = y.GetJacobi();

                        double sum = 0;
                        for (int i3 = 0; i3 < x[0].Length; i3++)
                            sum += x[0][i3].Value * x[1][i3].Value;

                        cv[i1][i2] = sum;
                        cv[i2][i1] = sum;
                    }
                });

            return cv;
        }

        /// <summary>
        /// Compute the values jacobi matrix of this list
        /// </summary>
        public Number[][] GetJacobi() { return DependsOn.BuildCommonJacobi(GetArrayOfDependencies()); }
        /// <summary>
        /// Compute the values jacobi matrix between this vector and `other`
        /// </summary>
        public Number[][] GetJacobi2(IUncList<UncNumber> other) { return DependsOn.ComputeJacobi2(GetArrayOfDependencies(), ((UncList)other).GetArrayOfDependencies()); }
        /// <summary>
        /// Compute the uncertainty contributions between this vector and `other`
        /// </summary>
        public Number[][] GetUncComponent(IUncList<UncNumber> other) { return DependsOn.ComputeUncComponent(GetArrayOfDependencies(), ((UncList)other).GetArrayOfDependencies()); }

        /// <summary>
        /// Inputs come back in ascending internal-id order, the same order as the Jacobi columns.
        /// </summary>
        Input[] GetInputs() { return DependsOn.CommonInputs(GetArrayOfDependencies()); }

        /// <summary>
        /// One dependency list per element, in element order; the rows of every Jacobi built here
        /// follow this order.
        /// </summary>
        DependsOn[][] GetArrayOfDependencies()
        {
            int n = data.Length;
            DependsOn[][] arr_of_d = new DependsOn[n][];

            for (int i = 0; i < n; i++)
            {
                arr_of_d[i] = data[i].Dependencies;
            }

            return arr_of_d;
        }

        #endregion

    }
}
