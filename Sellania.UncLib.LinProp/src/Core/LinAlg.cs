using System;
using System.Numerics;
using System.Threading.Tasks;

namespace Sellania.UncLib.Core
{
    /// <summary>
    /// Dense matrix operations on jagged arrays (rows first).
    /// </summary>
    public static class LinAlg
    {
        public static T[][] Transpose<T>(T[][] a)
        {
            int n = a.Length, m = (n > 0) ? a[0].Length : 0;
            T[][] t = new T[m][];
            for (int j = 0; j < m; j++)
            {
                t[j] = new T[n];
                for (int i = 0; i < n; i++)
                    t[j][i] = a[i][j];
            }
            return t;
        }

        /// <summary>
        /// Matrix product a x b.
        /// </summary>
        public static T[][] Dot<T>(T[][] a, T[][] b)
            where T : IAdditionOperators<T, T, T>, IMultiplyOperators<T, T, T>, IAdditiveIdentity<T, T>
        {
            T[][] c = new T[a.Length][];
            for (int i = 0; i < a.Length; i++)
                c[i] = DotRow(a[i], b);
            return c;
        }

        static T[] DotRow<T>(T[] row, T[][] b)
            where T : IAdditionOperators<T, T, T>, IMultiplyOperators<T, T, T>, IAdditiveIdentity<T, T>
        {
            int m = (b.Length > 0) ? b[0].Length : 0;
            T[] c = new T[m];
            for (int j = 0; j < m; j++)
            {
                T sum = T.AdditiveIdentity;
                for (int k = 0; k < row.Length; k++)
                    sum = sum + row[k] * b[k][j];
                c[j] = sum;
            }
            return c;
        }

        /// <summary>
        /// Inverse of a square matrix by Gauss-Jordan elimination with partial pivoting.
        /// </summary>
        public static T[][] Inv<T>(T[][] a)
            where T : IAdditionOperators<T, T, T>, ISubtractionOperators<T, T, T>, IMultiplyOperators<T, T, T>,
                IDivisionOperators<T, T, T>, IComparisonOperators<T, T, bool>, IAdditiveIdentity<T, T>, IMultiplicativeIdentity<T, T>
        {
            int n = a.Length;
            T zero = T.AdditiveIdentity;
            T[][] m = new T[n][];
            T[][] inv = new T[n][];
            for (int i = 0; i < n; i++)
            {
                m[i] = (T[])a[i].Clone();
                inv[i] = new T[n];
                for (int j = 0; j < n; j++)
                    inv[i][j] = (i == j) ? T.MultiplicativeIdentity : zero;
            }

            for (int c = 0; c < n; c++)
            {
                int p = c;
                for (int r = c + 1; r < n; r++)
                    if (Abs(m[r][c], zero) > Abs(m[p][c], zero))
                        p = r;
                if (m[p][c] == zero)
                    throw new ArithmeticException("Matrix is singular");
                T[] s = m[p]; m[p] = m[c]; m[c] = s;
                s = inv[p]; inv[p] = inv[c]; inv[c] = s;

                T d = m[c][c];
                for (int j = 0; j < n; j++)
                {
                    m[c][j] = m[c][j] / d;
                    inv[c][j] = inv[c][j] / d;
                }
                for (int r = 0; r < n; r++)
                {
                    if (r == c)
                        continue;
                    T f = m[r][c];
                    for (int j = 0; j < n; j++)
                    {
                        m[r][j] = m[r][j] - f * m[c][j];
                        inv[r][j] = inv[r][j] - f * inv[c][j];
                    }
                }
            }
            return inv;
        }

        static T Abs<T>(T x, T zero)
            where T : ISubtractionOperators<T, T, T>, IComparisonOperators<T, T, bool>
        {
            return (x < zero) ? zero - x : x;
        }

        /// <summary>
        /// Matrix product a x b, rows computed in parallel.
        /// </summary>
        public static Number[][] ParallelDot(Number[][] a, Number[][] b)
        {
            Number[][] c = new Number[a.Length][];
            Parallel.For(0, a.Length, i => { c[i] = DotRow(a[i], b); });
            return c;
        }

        /// <summary>
        /// m x m-transposed, rows computed in parallel.
        /// </summary>
        public static Number[][] ParallelDotMMt(Number[][] m)
        {
            return ParallelDot(m, Transpose(m));
        }
    }
}
