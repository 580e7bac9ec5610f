/*
 * Keeps a resampler's coefficient set in managed fields and calls native routines that fill it in
 * and report on it, in double or float precision chosen at construction. Every public call makes
 * the same round trip: it builds a fresh native struct, copies the fields into it with
 * DspFromCoef, calls the native routine, then copies the struct back with DspToCoef. The fields,
 * not any struct, therefore carry the state between calls. The point, delay and settle queries
 * read the ratio, pass count and vectors that Setup writes back, so Setup normally comes first. A
 * negative native return code becomes an ArithmeticException.
 */
using System;
using System.ComponentModel;

namespace Agilent.SA.SynedorDsp
{
    /// <summary>
    /// DspResampleState also uses this class: it copies these same fields into a native struct
    /// before allocating or resetting its state, and copies them back afterwards.
    /// </summary>
    public class DspResampleCoef
    {
        #region members

        /// <summary>
        /// After init this is only typeof(double) or typeof(float), and every method branches on it
        /// to pick the dsph_ struct and entry points (double branch) or the dspfh_ ones (float
        /// branch).
        /// </summary>
        internal Type _type;
        /// <summary>
        /// The vectors, flags and counts below mirror the native struct field for field, and both
        /// pairs of conversion methods copy each one in each direction, so a new field has to be
        /// added to all four methods.
        /// </summary>
        internal DspVector _dec;
        internal bool _dec_odd;
        internal DspVector _pre;
        internal bool _pre_odd;
        internal DspVector _rsmp;
        internal ResampleLookupType _rsmp_flags;
        /// <summary>
        /// Stored as double even in float mode: DspFromCoef narrows it with FltVal and DspToCoef
        /// widens the float back, so after any native call a float coef holds only float precision.
        /// </summary>
        internal double _ratio;
        internal int _npass;
        internal bool _rsmp_force;
        internal int _dec_settle_out;
        internal int _rsmp_settle_out;

        #endregion

        #region C# wrappers for the native functions

        /// <summary>
        /// Each native entry point comes as a pair, dsph_ for the double branch and dspfh_ for the
        /// float branch, with the same parameter shape; results come back through ref parameters,
        /// and every caller here treats a negative int return as failure.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("dsp.dll")]
        static private extern int dsph_rsmp_coef_init(ref dsph_rsmp_coef coef);

        [System.Runtime.InteropServices.DllImport("dsp.dll")]
        static private extern int dspfh_rsmp_coef_init(ref dspfh_rsmp_coef coef);

        [System.Runtime.InteropServices.DllImport("dsp.dll")]
        static private extern int dsph_rsmp_coef_alloc(ref dsph_rsmp_coef coef, int flags);

        [System.Runtime.InteropServices.DllImport("dsp.dll")]
        static private extern int dspfh_rsmp_coef_alloc(ref dspfh_rsmp_coef coef, int flags);

        [System.Runtime.InteropServices.DllImport("dsp.dll")]
        static private extern int dsph_rsmp_coef_setup(ref dsph_rsmp_coef coef, double ratio, int rsmp_force, int flags);

        [System.Runtime.InteropServices.DllImport("dsp.dll")]
        static private extern int dspfh_rsmp_coef_setup(ref dspfh_rsmp_coef coef, float ratio, int rsmp_force, int flags);

        [System.Runtime.InteropServices.DllImport("dsp.dll")]
        static private extern int dsph_rsmp_get_in_pts(ref int in_pts, ref dsph_rsmp_coef coef, int out_pts, int do_settle);

        [System.Runtime.InteropServices.DllImport("dsp.dll")]
        static private extern int dspfh_rsmp_get_in_pts(ref int in_pts, ref dspfh_rsmp_coef coef, int out_pts, int do_settle);

        [System.Runtime.InteropServices.DllImport("dsp.dll")]
        static private extern int dsph_rsmp_get_out_pts(ref int out_pts, ref dsph_rsmp_coef coef, int in_pts, int do_settle, int do_min);

        [System.Runtime.InteropServices.DllImport("dsp.dll")]
        static private extern int dspfh_rsmp_get_out_pts(ref int out_pts, ref dspfh_rsmp_coef coef, int in_pts, int do_settle, int do_min);

        [System.Runtime.InteropServices.DllImport("dsp.dll")]
        static private extern int dsph_rsmp_get_delay_pts(ref double delay, ref dsph_rsmp_coef coef, int isOut);

        [System.Runtime.InteropServices.DllImport("dsp.dll")]
        static private extern int dspfh_rsmp_get_delay_pts(ref float delay, ref dspfh_rsmp_coef coef, int isOut);

        [System.Runtime.InteropServices.DllImport("dsp.dll")]
        static private extern int dsph_rsmp_get_settle_pts(ref double settle, ref dsph_rsmp_coef coef, int isOut);

        [System.Runtime.InteropServices.DllImport("dsp.dll")]
        static private extern int dspfh_rsmp_get_settle_pts(ref float settle, ref dspfh_rsmp_coef coef, int isOut);

        #endregion

        #region OBSOLETE

        /// <summary>
        /// Returns the flag as copied back from the native struct after the last call; init sets it
        /// to false.
        /// </summary>
        public bool IsResampleForce
        {
            get { return _rsmp_force; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [Obsolete("Please do not use this property")]
        public double ResampleRatio
        {
            get { return _ratio; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [Obsolete("Please do not use this property")]
        public int DecimatePasses
        {
            get { return _npass; }
        }

        /// <summary>
        /// Raw integer copy of the struct field; GetSettlePoints asks the native routine instead
        /// and returns a double.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [Obsolete("Please use GetSettlePoints instead")]
        public int ResampleSettleOut
        {
            get { return _rsmp_settle_out; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [Obsolete("Please use GetSettlePoints instead")]
        public int DecimateSettleOut
        {
            get { return _dec_settle_out; }
        }
        #endregion

        /// <summary>
        /// The three constructors differ only in their defaults: with no argument the precision is
        /// double, and the lookup flag defaults to TableLinear.
        /// </summary>
        public DspResampleCoef(Type type, ResampleLookupType rsmp_flags)
        {
            init(type, rsmp_flags);
        }

        public DspResampleCoef(Type type)
        {
            init(type, ResampleLookupType.TableLinear);
        }

        public DspResampleCoef()
        {
            init(typeof(double), ResampleLookupType.TableLinear);
        }

        /// <summary>
        /// Accepts double or float, or an array of either, and keeps only the element type:
        /// typeof(float[]) becomes typeof(float) and typeof(double[]) becomes typeof(double). Any
        /// other type, such as int, throws ArgumentException.
        /// </summary>
        private void init(Type type, ResampleLookupType rsmp_flags)
        {
            if (type != typeof(double[]) && type != typeof(float[]) && type != typeof(double) && type != typeof(float))
            {
                throw new ArgumentException("type must be double or float");
            }

            if (type == typeof(float[]) || type == typeof(float))
            {
                _type = typeof(float);
            }
            else
                _type = typeof(double);

            // The three vectors start empty in the chosen precision and every number starts at
            // zero, so a query made before Setup hands the native code a zeroed coefficient set.
            _dec = new DspVector(_type);
            _dec_odd = false;
            _pre = new DspVector(_type);
            _pre_odd = false;
            _rsmp = new DspVector(_type);
            _rsmp_flags = rsmp_flags;
            _ratio = 0;
            _npass = 0;
            _rsmp_force = false;
            _dec_settle_out = 0;
            _rsmp_settle_out = 0;
        }

        #region struct conversion
        /// <summary>
        /// The native init runs first, so any struct field not copied below keeps what init gave
        /// it; then every managed field overwrites its counterpart, with bools turned into ints by
        /// IntVal.
        /// </summary>
        internal void DspFromCoef(ref dspfh_rsmp_coef dsp)
        {
            dspfh_rsmp_coef_init(ref dsp);
            _dec.DspFromVector(ref dsp.dec);
            dsp.dec_odd = DspVector.IntVal(_dec_odd);
            _pre.DspFromVector(ref dsp.pre);
            dsp.pre_odd = DspVector.IntVal(_pre_odd);
            _rsmp.DspFromVector(ref dsp.rsmp);
            dsp.rsmp_flags = (int)_rsmp_flags;
            // Narrows the double ratio to float for the float struct.
            dsp.ratio = DspVector.FltVal(_ratio);
            dsp.npass = _npass;
            dsp.rsmp_force = DspVector.IntVal(_rsmp_force);
            dsp.dec_settle_out = _dec_settle_out;
            dsp.rsmp_settle_out = _rsmp_settle_out;
        }

        /// <summary>
        /// Reverse of DspFromCoef: reads every field back, including the vectors through
        /// DspToVector, so whatever the native call changed in the struct becomes the managed
        /// state.
        /// </summary>
        internal void DspToCoef(ref dspfh_rsmp_coef dsp)
        {
            _dec.DspToVector(ref dsp.dec);
            _dec_odd = DspVector.BoolVal(dsp.dec_odd);
            _pre.DspToVector(ref dsp.pre);
            _pre_odd = DspVector.BoolVal(dsp.pre_odd);
            _rsmp.DspToVector(ref dsp.rsmp);
            _rsmp_flags = (ResampleLookupType)dsp.rsmp_flags;
            // The float ratio widens implicitly to double here.
            _ratio = dsp.ratio;
            _npass = dsp.npass;
            _rsmp_force = DspVector.BoolVal(dsp.rsmp_force);
            _dec_settle_out = dsp.dec_settle_out;
            _rsmp_settle_out = dsp.rsmp_settle_out;
        }

        /// <summary>
        /// Double counterpart of the float conversion above; here the ratio is copied without
        /// narrowing.
        /// </summary>
        internal void DspFromCoef(ref dsph_rsmp_coef dsp)
        {
            dsph_rsmp_coef_init(ref dsp);
            _dec.DspFromVector(ref dsp.dec);
            dsp.dec_odd = DspVector.IntVal(_dec_odd);
            _pre.DspFromVector(ref dsp.pre);
            dsp.pre_odd = DspVector.IntVal(_pre_odd);
            _rsmp.DspFromVector(ref dsp.rsmp);
            dsp.rsmp_flags = (int)_rsmp_flags;
            dsp.ratio = _ratio;
            dsp.npass = _npass;
            dsp.rsmp_force = DspVector.IntVal(_rsmp_force);
            dsp.dec_settle_out = _dec_settle_out;
            dsp.rsmp_settle_out = _rsmp_settle_out;
        }

        internal void DspToCoef(ref dsph_rsmp_coef dsp)
        {
            _dec.DspToVector(ref dsp.dec);
            _dec_odd = DspVector.BoolVal(dsp.dec_odd);
            _pre.DspToVector(ref dsp.pre);
            _pre_odd = DspVector.BoolVal(dsp.pre_odd);
            _rsmp.DspToVector(ref dsp.rsmp);
            _rsmp_flags = (ResampleLookupType)dsp.rsmp_flags;
            _ratio = dsp.ratio;
            _npass = dsp.npass;
            _rsmp_force = DspVector.BoolVal(dsp.rsmp_force);
            _dec_settle_out = dsp.dec_settle_out;
            _rsmp_settle_out = dsp.rsmp_settle_out;
        }

        #endregion

        /// <summary>
        /// Calls the native alloc and then the native setup on the same temporary struct, passing
        /// the same flags to both; the results then land in the fields through DspToCoef.
        /// </summary>
        public void Setup(double ratio, bool rsmp_force, ResamplingType flags)
        {
            int ret = 0;
            int ret2;

            if (_type == typeof(double))
            {
                dsph_rsmp_coef dsp = new dsph_rsmp_coef();

                // convert members to a "C" struct.
                DspFromCoef(ref dsp);

                // call native function to allocate underlying buffers
                ret = dsph_rsmp_coef_alloc(ref dsp, (int)flags);

                // call native function. Cast is required since flags value must be passed by value.
                ret2 = dsph_rsmp_coef_setup(ref dsp, ratio, DspVector.IntVal(rsmp_force), (int)flags);
                // Setup runs even when alloc reported an error. The alloc code is kept when it is
                // non-zero, otherwise the setup code is used: alloc 0 with setup -1 gives -1 and
                // throws, and alloc -2 with setup 0 gives -2 and throws.
                if (ret == 0) ret = ret2;

                // push changes from the struct back to the members
                DspToCoef(ref dsp);
            }
            else if (_type == typeof(float))
            {
                dspfh_rsmp_coef dsp = new dspfh_rsmp_coef();

                // convert members to a "C" struct.
                DspFromCoef(ref dsp);

                // call native function to allocate underlying buffers
                ret = dspfh_rsmp_coef_alloc(ref dsp, (int)flags);

                // call native function. Cast is required since flags value must be passed by value.
                ret2 = dspfh_rsmp_coef_setup(ref dsp, DspVector.FltVal(ratio), DspVector.IntVal(rsmp_force), (int)flags);
                // Same combining rule as in the double branch.
                if (ret == 0) ret = ret2;

                // push changes from the struct back to the members
                DspToCoef(ref dsp);
            }

            // Only negative codes throw. The struct has already been copied back, so the fields
            // hold whatever the native calls left, even when the exception is raised.
            if (ret < 0)
            {
                throw new ArithmeticException();
            }
        }

        /// <summary>
        /// Returns the delay the native routine writes, as a double; isOut is passed as 1 or 0, and
        /// in float mode the float result is widened to double.
        /// </summary>
        public double GetDelayPoints(bool isOut)
        {
            if (_type == typeof(double))
            {
                double delay = 0;
                dsph_rsmp_coef dsp = new dsph_rsmp_coef();

                // convert members to a "C" struct.
                DspFromCoef(ref dsp);

                // call native function
                int ret = dsph_rsmp_get_delay_pts(ref delay, ref dsp, DspVector.IntVal(isOut));

                // push changes from the struct back to the members
                DspToCoef(ref dsp);

                // The copy-back happens before this check, so the fields are updated even on
                // failure.
                if (ret < 0)
                {
                    throw new ArithmeticException();
                }

                return delay;
            }
            else if (_type == typeof(float))
            {
                float delay = 0;
                dspfh_rsmp_coef dsp = new dspfh_rsmp_coef();

                // convert members to a "C" struct.
                DspFromCoef(ref dsp);

                // call native function
                int ret = dspfh_rsmp_get_delay_pts(ref delay, ref dsp, DspVector.IntVal(isOut));

                // push changes from the struct back to the members
                DspToCoef(ref dsp);

                if (ret < 0)
                {
                    throw new ArithmeticException();
                }

                return delay;
            }

            // Reached only when _type is neither double nor float.
            throw new ArgumentException("DspResampleCoef must be double or float");
        }

        /// <summary>
        /// Returns the in_pts value the native routine writes for the given out_pts, with do_settle
        /// passed as 1 or 0. in_pts starts at 0, so 0 is returned if the routine succeeds without
        /// writing it.
        /// </summary>
        public int GetInputPoints(int out_pts, bool do_settle)
        {
            int in_pts = 0;
            int ret;

            if (_type == typeof(double))
            {
                dsph_rsmp_coef dsp = new dsph_rsmp_coef();

                // convert members to a "C" struct.
                DspFromCoef(ref dsp);

                // call native function
                ret = dsph_rsmp_get_in_pts(ref in_pts, ref dsp, out_pts, DspVector.IntVal(do_settle));

                // push changes from the struct back to the members
                DspToCoef(ref dsp);
            }
            else if (_type == typeof(float))
            {
                dspfh_rsmp_coef dsp = new dspfh_rsmp_coef();

                // convert members to a "C" struct.
                DspFromCoef(ref dsp);

                // call native function
                ret = dspfh_rsmp_get_in_pts(ref in_pts, ref dsp, out_pts, DspVector.IntVal(do_settle));

                // push changes from the struct back to the members
                DspToCoef(ref dsp);
            }
            else
            {
                throw new ArgumentException("DspResampleCoef must be double or float");
            }

            // Like the other queries, this throws only after the fields have been refreshed from
            // the struct.
            if (ret < 0)
            {
                throw new ArithmeticException();
            }

            return in_pts;
        }

 
        /// <summary>
        /// Mirror of GetInputPoints: it passes in_pts and gets out_pts back, with do_settle and
        /// do_min each passed as 1 or 0.
        /// </summary>
        public int GetOutputPoints(int in_pts, bool do_settle, bool do_min)
        {
            int out_pts = 0;
            int ret;

            if (_type == typeof(double))
            {
                dsph_rsmp_coef dsp = new dsph_rsmp_coef();

                // convert members to a "C" struct.
                DspFromCoef(ref dsp);

                // call native function
                ret = dsph_rsmp_get_out_pts(ref out_pts, ref dsp, in_pts, DspVector.IntVal(do_settle), DspVector.IntVal(do_min));

                // push changes from the struct back to the members
                DspToCoef(ref dsp);
            }
            else if (_type == typeof(float))
            {
                dspfh_rsmp_coef dsp = new dspfh_rsmp_coef();

                // convert members to a "C" struct.
                DspFromCoef(ref dsp);

                // call native function
                ret = dspfh_rsmp_get_out_pts(ref out_pts, ref dsp, in_pts, DspVector.IntVal(do_settle), DspVector.IntVal(do_min));

                // push changes from the struct back to the members
                DspToCoef(ref dsp);
            }
            else
            {
                throw new ArgumentException("DspResampleCoef must be double or float");
            }

            if (ret < 0)
            {
                throw new ArithmeticException();
            }

            return out_pts;
        }

        /// <summary>
        /// Same round trip as GetDelayPoints, but for the settle value. The result is a double (a
        /// widened float in float mode), unlike the integer ResampleSettleOut and DecimateSettleOut
        /// properties.
        /// </summary>
        public double GetSettlePoints(bool isOut)
        {
            if (_type == typeof(double))
            {
                double settle = 0;
                dsph_rsmp_coef dsp = new dsph_rsmp_coef();

                // convert members to a "C" struct.
                DspFromCoef(ref dsp);

                // call native function
                int ret = dsph_rsmp_get_settle_pts(ref settle, ref dsp, DspVector.IntVal(isOut));

                // push changes from the struct back to the members
                DspToCoef(ref dsp);

                if (ret < 0)
                {
                    throw new ArithmeticException();
                }

                return settle;
            }
            else if (_type == typeof(float))
            {
                float settle = 0;
                dspfh_rsmp_coef dsp = new dspfh_rsmp_coef();

                // convert members to a "C" struct.
                DspFromCoef(ref dsp);

                // call native function
                int ret = dspfh_rsmp_get_settle_pts(ref settle, ref dsp, DspVector.IntVal(isOut));

                // push changes from the struct back to the members
                DspToCoef(ref dsp);

                if (ret < 0)
                {
                    throw new ArithmeticException();
                }

                return settle;
            }

            throw new ArgumentException("DspResampleCoef must be double or float");
        }
    }
}
