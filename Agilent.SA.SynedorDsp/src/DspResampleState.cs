/*
 * Owns a native resampler state built from a DspResampleCoef and destroys it on Dispose or in the
 * finalizer. The constructor and Reset both copy the coef into a temporary native struct, call the
 * native routine with that struct and the held state, and copy the struct back into the coef, so
 * the coef can change as a side effect. The precision comes from the coef at construction and
 * decides which half of the StateType every call uses.
 */
using System;
using System.Runtime.InteropServices;

namespace Agilent.SA.SynedorDsp
{
    public class DspResampleState : IDisposable
    {

        #region members

        internal Type _type;
        /// <summary>
        /// Holds a double state (dbl) and a float state (flt); only the one matching _type is
        /// initialised, allocated, reset and destroyed.
        /// </summary>
        internal StateType _dsp;

        #endregion

        #region C# wrappers for the native functions

        [DllImport("dsp.dll")]
        static private extern int dsph_rsmp_state_alloc(ref dsph_rsmp_coef coef, ref dsph_rsmp_state state, int complex);

        [DllImport("dsp.dll")]
        static private extern int dspfh_rsmp_state_alloc(ref dspfh_rsmp_coef coef, ref dspfh_rsmp_state state, int complex);

        [DllImport("dsp.dll")]
        static private extern int dsph_rsmp_state_destroy(ref dsph_rsmp_state state);

        [DllImport("dsp.dll")]
        static private extern int dspfh_rsmp_state_destroy(ref dspfh_rsmp_state state);

        [DllImport("dsp.dll")]
        static private extern int dsph_rsmp_state_init(ref dsph_rsmp_state state);

        [DllImport("dsp.dll")]
        static private extern int dspfh_rsmp_state_init(ref dspfh_rsmp_state state);

        [DllImport("dsp.dll")]
        static private extern int dsph_rsmp_state_reset(ref dsph_rsmp_coef coef, ref dsph_rsmp_state state);

        [DllImport("dsp.dll")]
        static private extern int dspfh_rsmp_state_reset(ref dspfh_rsmp_coef coef, ref dspfh_rsmp_state state);

        #endregion

        public DspResampleState(DspResampleCoef coef, bool complex)
        {
            _dsp = new StateType();
            _type = coef._type;
            int ret = 0;

            if (_type == typeof(double))
            {
                dsph_rsmp_coef dsp = new dsph_rsmp_coef();
                coef.DspFromCoef(ref dsp);

                // Init then alloc on the held state; complex is passed as 1 or 0, and the coef
                // struct is a temporary that is copied back into coef afterwards.
                dsph_rsmp_state_init(ref _dsp.dbl);
                ret = dsph_rsmp_state_alloc(ref dsp, ref  _dsp.dbl, DspVector.IntVal(complex));

                coef.DspToCoef(ref dsp);
            }
            else if (_type == typeof(float))
            {
                dspfh_rsmp_coef dsp = new dspfh_rsmp_coef();
                coef.DspFromCoef(ref dsp);

                dspfh_rsmp_state_init(ref _dsp.flt);
                ret = dspfh_rsmp_state_alloc(ref dsp, ref  _dsp.flt, DspVector.IntVal(complex));

                coef.DspToCoef(ref dsp);
            }

            // A negative alloc result throws, after the coef has already been updated from the
            // struct.
            if ( ret < 0 )
            {
                throw new ArithmeticException();
            }
        }

        /// <summary>
        /// The struct is chosen by this state's _type, not the coef's, so the coef passed here
        /// should have the same precision as the one used at construction.
        /// </summary>
        public void Reset(DspResampleCoef coef)
        {
            int ret = 0;

            if (_type == typeof(double))
            {
                dsph_rsmp_coef dsp = new dsph_rsmp_coef();
                coef.DspFromCoef(ref dsp);

                ret = dsph_rsmp_state_reset(ref dsp, ref  _dsp.dbl);

                coef.DspToCoef(ref dsp);
            }
            else if (_type == typeof(float))
            {
                dspfh_rsmp_coef dsp = new dspfh_rsmp_coef();
                coef.DspFromCoef(ref dsp);

                ret = dspfh_rsmp_state_reset(ref dsp, ref  _dsp.flt);
                
                coef.DspToCoef(ref dsp);
            }

            if (ret < 0)
            {
                throw new ArithmeticException();
            }
        }
        #region IDisposable Members

        /// <summary>
        /// Calls Dispose(false) so the native state is destroyed even if Dispose was never called.
        /// </summary>
        ~DspResampleState()
        {
            Dispose(false);
        }

        /// <summary>
        /// The disposing flag is not consulted; both paths destroy the native state the same way.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_type == typeof(double))
            {
                dsph_rsmp_state_destroy(ref _dsp.dbl);
            }
            else if (_type == typeof(float))
            {
                dspfh_rsmp_state_destroy(ref _dsp.flt);
            }
        }

        #endregion
        /// <summary>
        /// SuppressFinalize after Dispose(true) stops the finalizer from destroying the same state
        /// a second time.
        /// </summary>
        public virtual void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
