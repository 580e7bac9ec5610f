/*
 * Propagates linear sensitivities: each computed value carries an array of DependsOn entries, each
 * pairing an input's compact integer id with a Jacobi coefficient. Inputs are registered in a
 * process-wide table, guarded by one lock, that maps each InputId to the next integer in
 * registration order. The merge code relies on every array being sorted by ascending InternalId
 * with no duplicates, and its output keeps that order. The ChainRule overloads scale and merge
 * these sparse arrays for one, two or many operands, zero entries below a relative tolerance, and
 * drop them when Global.RemoveZeroElementsFromJacobi is set. The other methods expand several
 * arrays onto the union of their ids as dense matrices, and from these derive sensitivities
 * between two lists and uncertainty components.
 */
using System;
using System.Collections.Generic;
using Sellania.UncLib.Core;
using Sellania.UncLib.Core.Unc;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace Sellania.UncLib.LinProp.Misc
{
    /// <summary>
    /// One entry of a sparse Jacobi row, pairing an input with a coefficient; an array of these
    /// describes one value's dependence on all inputs.
    /// </summary>
    [Serializable()]
    [XmlType(TypeName = "DependsOn")]
    public struct DependsOn
    {
        /// <summary>
        /// Relative tolerance: an entry with |Jacobi| ≤ |value|·TINY is set to zero. For value 2.0
        /// the cutoff is about 2e-15; for value 0 the cutoff is 0, so only exact zeros are caught.
        /// </summary>
        const double TINY = 9.99999999999999E-16;

        /// <summary>
        /// Key into LookUpTableInputs; ascending order of this id is the order that every merge
        /// below expects.
        /// </summary>
        internal int InternalId { get; set; }

        public Input Input
        {
            get
            {
                Input x;
                // The read takes the lock because the setter can add entries to the same
                // dictionaries from another thread.
                lock (InputLock)
                {
                    x = LookUpTableInputs[InternalId];
                }
                
                return x;
            }
            set
            {
                // GetInternalId reads and writes both dictionaries and the counter, so the whole
                // registration runs under the lock.
                lock (InputLock)
                {
                    InternalId = GetInternalId(value);
                }
            }
        }

        /// <summary>
        /// Returns the id already held for input.Id, or assigns the next counter value and stores
        /// the Input. Registering an equal Id again returns the first id and keeps the first stored
        /// Input, including its Description. The caller must hold InputLock.
        /// </summary>
        private static int GetInternalId(Input input)
        {
            int id;

            if (!(LookUpTableIds.TryGetValue(input.Id, out id)))
            {
                id = _idcounter;
                LookUpTableInputs.Add(_idcounter, input);
                LookUpTableIds.Add(input.Id, id);
                _idcounter++;
            }

            return id;
        }

        public double Jacobi { get; set; }

        /// <summary>
        /// Chain rule for a unary operation whose result is value with derivative diff: every
        /// coefficient is multiplied by diff. Example: {0: 0.5, 2: 1.0} with diff 3 gives {0: 1.5,
        /// 2: 3.0}; the id order is unchanged.
        /// </summary>
        internal static DependsOn[] ChainRule(double value, DependsOn[] sys, double diff)
        {
            Global.IncChainRuleCounter();

            // A zero derivative removes every dependency at once; with removal off, the loop keeps
            // every id with a zero coefficient.
            if ((diff == 0) && (Global.RemoveZeroElementsFromJacobi))
                return new DependsOn[0];

            int n = sys.Length;
            DependsOn[] new_sys = new DependsOn[n];
            int n0 = 0;
            double eps = Math.Abs(value * TINY);
            for (int i = 0; i < n; i++)
            {
                new_sys[i] = new DependsOn()
                {
                    InternalId = sys[i].InternalId,
                    Jacobi = sys[i].Jacobi * diff
                };

                if (Math.Abs(new_sys[i].Jacobi) <= eps)
                {
                    new_sys[i].Jacobi = 0;
                    n0++;
                }
            }

            // n0 counts the entries set to exactly 0, which is exactly what RemoveZeroElements
            // drops.
            if ((n0 > 0) && (Global.RemoveZeroElementsFromJacobi)) 
                return RemoveZeroElements(new_sys, n0);

            return new_sys;
        }

        /// <summary>
        /// Chain rule for a binary operation: the two id-sorted arrays are merged as in merge sort
        /// into an array sized to their union. A shared id gets d1·diff1 + d2·diff2; any other id
        /// is scaled by its own side's derivative. Example: {1: a} and {1: b, 4: c} give {1:
        /// a·diff1 + b·diff2, 4: c·diff2}.
        /// </summary>
        internal static DependsOn[] ChainRule(double value, DependsOn[] sys1, double diff1, DependsOn[] sys2, double diff2)
        {
            Global.IncChainRuleCounter();

            int n0 = 0;
            double eps = Math.Abs(value * TINY);

            int n = GetNumberOfCommonInputs(sys1, sys2);
            DependsOn[] new_sys = new DependsOn[n];

            int ix1 = 0, ix2 = 0;
            int n1 = sys1.Length, n2 = sys2.Length;
            // Each pass emits exactly one union id, so i never exceeds n and the final else always
            // has an entry of sys2 left.
            for (int i = 0; i < n; i++)
            {
                DependsOn d1, d2;
                // Emitting the smaller id first keeps the result in ascending order.
                if ((ix1 < n1) && (ix2 < n2))
                {
                    d1 = sys1[ix1];
                    int id1 = d1.InternalId;
                    d2 = sys2[ix2];
                    int id2 = d2.InternalId;

                    if (id1 == id2)
                    {
                        new_sys[i] = new DependsOn()
                        {
                            InternalId = id1,
                            Jacobi = d1.Jacobi * diff1 + d2.Jacobi * diff2
                        };
                        ix1++; ix2++;
                    }
                    else if (id1 < id2)
                    {
                        new_sys[i] = new DependsOn()
                        {
                            InternalId = id1,
                            Jacobi = d1.Jacobi * diff1
                        };
                        ix1++;
                    }
                    else
                    {
                        new_sys[i] = new DependsOn()
                        {
                            InternalId = id2,
                            Jacobi = d2.Jacobi * diff2
                        };
                        ix2++;
                    }
                }
                else if (ix1 < n1)
                {
                    d1 = sys1[ix1];
                    int id1 = d1.InternalId;
                    new_sys[i] = new DependsOn()
                    {
                        InternalId = id1,
                        Jacobi = d1.Jacobi * diff1
                    };
                    ix1++;
                }
                else
                {
                    d2 = sys2[ix2];
                    int id2 = d2.InternalId;
                    new_sys[i] = new DependsOn()
                    {
                        InternalId = id2,
                        Jacobi = d2.Jacobi * diff2
                    };
                    ix2++;
                }

                // A shared id can cancel to exactly zero here, for example x − x, and is then
                // counted for removal.
                if (Math.Abs(new_sys[i].Jacobi) <= eps)
                {
                    new_sys[i].Jacobi = 0;
                    n0++;
                }
            }

            if ((n0 > 0) && (Global.RemoveZeroElementsFromJacobi))
                return RemoveZeroElements(new_sys, n0);

            return new_sys;
        }

        /// <summary>
        /// Chain rule for an n-ary operation: the result is Σ sys_diff[i]·sys[i], accumulated over
        /// the union of all ids. sys_diff needs one entry per array in sys.
        /// </summary>
        internal static DependsOn[] ChainRule(double value, DependsOn[][] sys, double[] sys_diff)
        {

            int[] commonId = BuildCommonInputIds(sys);
            // n0 here is the number of operands; n02 below counts the zeroed entries.
            int n0 = sys.Length;

            int n = commonId.Length;
            DependsOn[] sys_ret = new DependsOn[n];

            for (int j = 0; j < n; j++)
            {
                sys_ret[j] = new DependsOn()
                {
                    InternalId = commonId[j],
                    Jacobi = 0
                };
            }

            for (int i = 0; i < n0; i++)
            {
                int ix = 0;
                // commonId is a sorted superset of each sys[i], so walking it with the pointer ix
                // matches every entry of sys[i] exactly once, in a single pass.
                for (int j = 0; j < n; j++)
                {
                    if ((ix < sys[i].Length) && (sys[i][ix].InternalId == commonId[j]))
                    {
                        sys_ret[j].Jacobi += sys[i][ix].Jacobi * sys_diff[i];
                        ix++;
                    }
                }
            }

            int n02 = 0;
            double eps = Math.Abs(value * TINY);
            for (int j = 0; j < n; j++)
            {
                if (Math.Abs(sys_ret[j].Jacobi) <= eps)
                {
                    sys_ret[j].Jacobi = 0;
                    n02++;
                }
            }

            if ((n02 > 0) && (Global.RemoveZeroElementsFromJacobi))
                return RemoveZeroElements(sys_ret, n02);

            return sys_ret;
        }

        /// <summary>
        /// n0 must equal the number of entries whose Jacobi is exactly 0. If it is larger, the copy
        /// writes past d0; if it is smaller, trailing slots keep default entries.
        /// </summary>
        static DependsOn[] RemoveZeroElements(DependsOn[] d, int n0)
        {
            int n = d.Length;
            DependsOn[] d0 = new DependsOn[n - n0];

            int j = 0;
            for (int i = 0; i < n; i++)
            {
                if (d[i].Jacobi != 0)
                    d0[j++] = d[i];
            }

            return d0;
        }

        /// <summary>
        /// Size of the union of two id-sorted arrays. i counts consumed elements; a match consumes
        /// two (hence the extra i++) but is counted once, so cnt = n1 + n2 − matches. Example: ids
        /// {1,3} and {3,5} give 3.
        /// </summary>
        static int GetNumberOfCommonInputs(DependsOn[] sys1, DependsOn[] sys2)
        {
            int ix1 = 0, ix2 = 0;
            int n1 = sys1.Length, n2 = sys2.Length;

            int cnt = 0;

            // Once one side is exhausted, each remaining pass counts one leftover element of the
            // other side.
            for (int i = 0; i < n1 + n2; i++)
            {
                cnt++;
                if ((ix1 < n1) && (ix2 < n2))
                {
                    int id1 = sys1[ix1].InternalId;
                    int id2 = sys2[ix2].InternalId;

                    if (id1 == id2)
                    {
                        ix1++;
                        ix2++;
                        i++;
                    }
                    else if (id1 < id2)
                    {
                        ix1++;
                    }
                    else
                    {
                        ix2++;
                    }
                }
            }

            return cnt;
        }

        /// <summary>
        /// Same count as the overload above, with the left side given as bare ids;
        /// GetCommonInputIds uses it to size its result.
        /// </summary>
        static int GetNumberOfCommonInputs(int[] ids1, DependsOn[] sys2)
        {
            int ix1 = 0, ix2 = 0;
            int n1 = ids1.Length, n2 = sys2.Length;

            int cnt = 0;

            for (int i = 0; i < n1 + n2; i++)
            {
                cnt++;
                if ((ix1 < n1) && (ix2 < n2))
                {
                    int id1 = ids1[ix1];
                    int id2 = sys2[ix2].InternalId;

                    if (id1 == id2)
                    {
                        ix1++;
                        ix2++;
                        i++;
                    }
                    else if (id1 < id2)
                    {
                        ix1++;
                    }
                    else
                    {
                        ix2++;
                    }
                }
            }

            return cnt;
        }

        /// <summary>
        /// Merges an id list and one dependency array into their sorted union, using the same
        /// branch structure as the two-operand ChainRule.
        /// </summary>
        static int[] GetCommonInputIds(int[] ids1, DependsOn[] sys2)
        {
            int l = GetNumberOfCommonInputs(ids1, sys2);
            int[] list = new int[l];

            int ix1 = 0, ix2 = 0;
            int n1 = ids1.Length, n2 = sys2.Length;

            for (int i = 0; i < l; i++)
            {
                if ((ix1 < n1) && (ix2 < n2))
                {
                    if (ids1[ix1] == sys2[ix2].InternalId)
                    {
                        list[i] = ids1[ix1];
                        ix1++;
                        ix2++;
                    }
                    else if (ids1[ix1] < sys2[ix2].InternalId)
                    {
                        list[i] = ids1[ix1];
                        ix1++;
                    }
                    else
                    {
                        list[i] = sys2[ix2].InternalId;
                        ix2++;
                    }
                }
                else if (ix1 < n1)
                {
                    list[i] = ids1[ix1];
                    ix1++;
                }
                else
                {
                    list[i] = sys2[ix2].InternalId;
                    ix2++;
                }
            }

            return list;
        }

        /// <summary>
        /// Folds the union over all arrays, starting from an empty list; no arrays gives an empty
        /// result.
        /// </summary>
        internal static int[] BuildCommonInputIds(DependsOn[][] array_of_dependencies)
        {
            int[] sys_ids = new int[0];

            int n = array_of_dependencies.Length;
            for (int i = 0; i < n; i++)
            {
                sys_ids = GetCommonInputIds(sys_ids, array_of_dependencies[i]);
            }

            return sys_ids;
        }

        /// <summary>
        /// Dense form: one row per dependency array and one column per union id, with 0 where a row
        /// lacks that id. Example: {1: a} and {4: b} give columns [1, 4] and rows [a, 0] and [0,
        /// b].
        /// </summary>
        internal static Number[][] BuildCommonJacobi(DependsOn[][] array_of_dependencies)
        {
            int[] sys_ids = BuildCommonInputIds(array_of_dependencies);

            int n0 = array_of_dependencies.Length;
            int n = sys_ids.Length;

            Number[][] mat = new Number[n0][];

            for (int i = 0; i < n0; i++)
            {
                mat[i] = new Number[n];
                int jj = 0;
                for (int j = 0; j < n; j++)
                {
                    // jj walks the row's own sorted entries alongside the columns; once it runs
                    // past the end, the rest of the row is 0.
                    if (jj < array_of_dependencies[i].Length)
                    {
                        if (array_of_dependencies[i][jj].InternalId == sys_ids[j])
                        {
                            mat[i][j] = array_of_dependencies[i][jj].Jacobi;
                            jj++;
                        }
                        else
                        {
                            mat[i][j] = 0.0;
                        }
                    }
                    else
                    {
                        mat[i][j] = 0.0;
                    }
                }
            }

            return mat;
        }

        /// <summary>
        /// zx holds the first list's rows and yx the second list's, both over the same column set;
        /// yx_is_eye records whether yx is exactly the identity matrix.
        /// </summary>
        struct CommonJacobi2
        {
            public Number[][] zx;
            public Number[][] yx;
            public bool yx_is_eye;
        }

        /// <summary>
        /// Concatenating both lists before expansion gives zx and yx identical columns: the union
        /// of every input that either list depends on.
        /// </summary>
        static CommonJacobi2 BuildCommonJacobi2(DependsOn[][] array_of_dependencies_zx, DependsOn[][] array_of_dependencies_yx)
        {
            int n1 = array_of_dependencies_zx.Length; 
            int n2 = array_of_dependencies_yx.Length; 
            DependsOn[][] array_of_dependencies_zy = new DependsOn[n1 + n2][];
            array_of_dependencies_zx.CopyTo(array_of_dependencies_zy, 0);
            array_of_dependencies_yx.CopyTo (array_of_dependencies_zy, n1);

            Number[][] mat = BuildCommonJacobi(array_of_dependencies_zy);

            // ny is the shared column count; it is 0 when both lists are empty.
            int ny = 0;
            if (mat.Length > 0) 
                ny = mat[0].Length;

            CommonJacobi2 cj2 = new CommonJacobi2();

            cj2.zx = new Number[n1][];
            cj2.yx = new Number[n2][];
            // An identity needs as many yx rows as columns, so a non-square yx starts false and
            // stays false.
            cj2.yx_is_eye = (n2 == ny);

            for (int i = 0; i < n1; i++)
            {
                cj2.zx[i] = new Number[ny];
                for (int j = 0; j < ny; j++)
                {
                    cj2.zx[i][j] = mat[i][j];
                }
            }

            for (int i = 0; i < n2; i++)
            {
                cj2.yx[i] = new Number[ny];
                for (int j = 0; j < ny; j++)
                {
                    cj2.yx[i][j] = mat[i + n1][j];

                    // Exact comparisons: a coefficient that differs from 1 or 0 by rounding clears
                    // the flag.
                    if (i == j) cj2.yx_is_eye &= (cj2.yx[i][j].Value == 1);
                    else cj2.yx_is_eye &= (cj2.yx[i][j].Value == 0);
                }
            }

            return cj2;
        }

        /// <summary>
        /// Sensitivities of z to y: the least-squares J with J·yx = zx, computed as
        /// zx·yxᵀ·(yx·yxᵀ)⁻¹. An identity yx returns zx unchanged. Rows of yx that are orthonormal
        /// skip the inverse.
        /// </summary>
        internal static Number[][] ComputeJacobi2(DependsOn[][] array_of_dependencies_zx, DependsOn[][] array_of_dependencies_yx)
        {
            CommonJacobi2 cj2 = BuildCommonJacobi2(array_of_dependencies_zx, array_of_dependencies_yx);

            Number[][] ret;

            if (cj2.yx_is_eye)
            {
                ret = cj2.zx;
            }
            else
            {

                // gr stands in for yx·yxᵀ, the product that ComputeUncComponent writes out with
                // Dot and Transpose.
                Number[][] gr = LinAlg.ParallelDotMMt(cj2.yx);

                // Only the diagonal and the lower triangle are tested, with exact equality; a
                // passing gr is the identity, and its inverse would change nothing.
                bool yx_is_orthogonal = true;
                for (int i = 0; i < gr.Length; i++)
                {
                    yx_is_orthogonal &= (gr[i][i].Value == 1);
                    // The break leaves only the j loop; on the next outer pass the &= keeps the
                    // flag false and the break ends the outer loop.
                    if (!yx_is_orthogonal) 
                        break;

                    for (int j = 0; j < i; j++)
                    {
                        yx_is_orthogonal &= (gr[i][j].Value == 0);
                        if (!yx_is_orthogonal) 
                            break;
                    }
                }

                if (yx_is_orthogonal)
                {
                    ret = LinAlg.ParallelDot(cj2.zx, LinAlg.Transpose<Number>(cj2.yx));
                }
                else
                {

                    // This needs gr to be invertible, that is, the rows of yx linearly independent
                    // over the common inputs.
                    ret = LinAlg.ParallelDot(
                        LinAlg.ParallelDot(cj2.zx, LinAlg.Transpose<Number>(cj2.yx)),
                        LinAlg.Inv<Number>(gr));

                }
            }
            return ret;
        }

        /// <summary>
        /// Uncertainty contribution of each y_j to each z_i: the sensitivity zy[i][j], found as in
        /// ComputeJacobi2 but with no orthonormal shortcut, times the root sum of squares of y_j's
        /// Jacobi row.
        /// </summary>
        internal static Number[][] ComputeUncComponent(DependsOn[][] array_of_dependencies_zx, DependsOn[][] array_of_dependencies_yx)
        {

            CommonJacobi2 cj2 = BuildCommonJacobi2(array_of_dependencies_zx, array_of_dependencies_yx);

            Number[][] zy;
            if (cj2.yx_is_eye)
            {
                zy = cj2.zx;
            }
            else
            {
                zy = LinAlg.Dot<Number>(
                    LinAlg.Dot<Number>(cj2.zx, LinAlg.Transpose<Number>(cj2.yx)),
                    LinAlg.Inv<Number>(
                        LinAlg.Dot<Number>(cj2.yx, LinAlg.Transpose<Number>(cj2.yx))));
            }

            // Only the diagonal of yy is used. Example: a row of y_j equal to [0.3, 0.4] gives
            // √0.25 = 0.5, so a sensitivity of 2 yields 1.0.
            Number[][] yy = LinAlg.Dot<Number>(cj2.yx, LinAlg.Transpose<Number>(cj2.yx));

            int n1 = zy.Length, n2 = 0;
            if (n1 > 0) n2 = zy[0].Length;

            Number[][] ret = new Number[n1][];

            for (int i = 0; i < n1; i++)
            {
                ret[i] = new Number[n2];
                for (int j = 0; j < n2; j++)
                {
                    ret[i][j] = zy[i][j].Multiply(yy[j][j].Sqrt());
                }
            }

            return ret;
        }

        /// <summary>
        /// Inputs for the union ids in ascending id order, which is the column order of
        /// BuildCommonJacobi for the same arrays.
        /// </summary>
        internal static Input[] CommonInputs(DependsOn[][] array_of_dependencies)
        {
            int[] ids = BuildCommonInputIds(array_of_dependencies);
            int n = ids.Length;

            Input[] ret = new Input[n];
            lock (InputLock)
            {
                for (int i = 0; i < n; i++)
                {
                    ret[i] = LookUpTableInputs[ids[i]];
                }
            }

            return ret;
        }

        /// <summary>
        /// Registration tables in both directions. Only GetInternalId adds entries, and nothing in
        /// this struct removes them. _idcounter is the next free id, and InputLock guards all
        /// three.
        /// </summary>
        static Dictionary<int, Input> LookUpTableInputs = new Dictionary<int,Input>();
        static Dictionary<InputId, int> LookUpTableIds = new Dictionary<InputId,int>();
        static int _idcounter = 0;
        static object InputLock = new object();
    }

    [Serializable()]
    [XmlType(TypeName = "Input")]
    public struct Input
    {
        public InputId Id { get; set; }
        public string Description { get; set; }
        public double IDof { get; set; }
    }

    /// <summary>
    /// Caches the moments E[Zᵏ] of a standard normal variable Z in normal_dist, indexed by order k.
    /// </summary>
    class UncLookUp
    {
        /*
         * normal_dist holds the moments of a standard normal distribution:
         * 0 for odd orders and the products 1*3*5*...*(n-1) for even orders n
         */ 
        static int _n = 0;
        public static void Compute(int n)
        {
            // The table is rebuilt only when a higher order is requested. Example: Compute(4)
            // gives _n = 5 and [1, 0, 1, 0, 3]; a later Compute(2) reuses it.
            if (n + 1 > _n)
            {
                _n = n + 1;
                normal_dist = new double[_n];
                
                for (int i = 0; i < _n; i++)
                {
                    if (i == 0)
                    {
                        normal_dist[i] = 1;
                    }
                    else
                    {
                        if (i % 2 == 0)
                        {
                            // Even orders follow m_i = m_{i−2}·(i−1): m_2 = 1·1, m_4 = 1·3, m_6 =
                            // 3·5 = 15.
                            normal_dist[i] = normal_dist[i - 2] * (i - 1);
                        }
                        else
                        {
                            normal_dist[i] = 0;
                        }
                    }
                }
            } 
        }

        /// <summary>
        /// Static initializers run in textual order, and _n is 0 when this one runs, so the table
        /// starts empty until Compute is called.
        /// </summary>
        public static double[] normal_dist = new double[_n];

        public UncLookUp() {}
        static UncLookUp i = new UncLookUp();
    }
}
