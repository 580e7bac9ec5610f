namespace Agilent.SA.SynedorDsp
{
    using System;
    using System.Runtime.InteropServices;

    // The structures passed to the native dsp library; stubs/dsp/dsp.h declares the same layouts.

    // A vector: alloc is the element count available at data, complex is 0 or 1 (complex data is
    // interleaved re/im), extra is DspVector's 1-based registry index (0 for a foreign structure).
    [StructLayout(LayoutKind.Sequential)]
    internal struct dsp_struct
    {
        public IntPtr data;
        public int alloc;
        public int points;
        public int complex;
        public double delta;
        public IntPtr extra;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct dspf_struct
    {
        public IntPtr data;
        public int alloc;
        public int points;
        public int complex;
        public float delta;
        public IntPtr extra;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct dsph_rsmp_coef
    {
        public dsp_struct dec;
        public int dec_odd;
        public dsp_struct pre;
        public int pre_odd;
        public dsp_struct rsmp;
        public int rsmp_flags;
        public double ratio;
        public int npass;
        public int rsmp_force;
        public int dec_settle_out;
        public int rsmp_settle_out;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct dspfh_rsmp_coef
    {
        public dspf_struct dec;
        public int dec_odd;
        public dspf_struct pre;
        public int pre_odd;
        public dspf_struct rsmp;
        public int rsmp_flags;
        public float ratio;
        public int npass;
        public int rsmp_force;
        public int dec_settle_out;
        public int rsmp_settle_out;
    }

    // Resampling filter state: opaque here, a pointer owned by the native library.
    [StructLayout(LayoutKind.Sequential)]
    internal struct dsph_rsmp_state
    {
        public IntPtr priv;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct dspfh_rsmp_state
    {
        public IntPtr priv;
    }

    internal struct StateType
    {
        public dsph_rsmp_state dbl;
        public dspfh_rsmp_state flt;
    }
}
