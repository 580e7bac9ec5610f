/* Stands in for the native dsp library (dsp.dll) that DspVector, DspResampleCoef and DspResampleState
   call: the shared declarations of the replacement built from the stubs/dsp C files into libdsp.dll.so. */
#ifndef DSP_H
#define DSP_H

#include <stddef.h>

/* Every entry point returns int: 0 (or a count) on success, one of these below 0 on error. */
#define DSP_ERR_ARG    -1   /* bad argument (code, flag, count) */
#define DSP_ERR_SIZE   -2   /* vector sizes or shapes do not fit */
#define DSP_ERR_DOMAIN -3   /* value outside the function's domain */
#define DSP_ERR_MEM    -4   /* no memory */

/* A vector. alloc is the element count available at data; complex is 0 or 1 and complex data is
   interleaved re,im; extra is the caller's 1-based index of its own vector (0: a structure it did not
   build). Same layout as dsp_struct / dspf_struct in DspStructs.cs. */
typedef struct {
    double *data;
    int alloc;
    int points;
    int complex;
    double delta;
    void *extra;
} dsp_struct;

typedef struct {
    float *data;
    int alloc;
    int points;
    int complex;
    float delta;
    void *extra;
} dspf_struct;

/* Resampler coefficient set (same field order as DspStructs.cs). */
typedef struct {
    dsp_struct dec;
    int dec_odd;
    dsp_struct pre;
    int pre_odd;
    dsp_struct rsmp;
    int rsmp_flags;
    double ratio;
    int npass;
    int rsmp_force;
    int dec_settle_out;
    int rsmp_settle_out;
} dsph_rsmp_coef;

typedef struct {
    dspf_struct dec;
    int dec_odd;
    dspf_struct pre;
    int pre_odd;
    dspf_struct rsmp;
    int rsmp_flags;
    float ratio;
    int npass;
    int rsmp_force;
    int dec_settle_out;
    int rsmp_settle_out;
} dspfh_rsmp_coef;

/* Resampler state: the caller sees one pointer, owned by the library. */
typedef struct {
    void *priv;
} dsph_rsmp_state;

typedef struct {
    void *priv;
} dspfh_rsmp_state;

/* The caller's allocation callbacks (dsp_lib_alloc etc.). */
typedef void (*dsp_alloc_cb)(dsp_struct *v);
typedef void (*dsp_free_cb)(dsp_struct *v);
typedef void (*dsp_realloc_cb)(dsp_struct *v, int old_pts, int old_cplx);
typedef void (*dspf_alloc_cb)(dspf_struct *v);
typedef void (*dspf_free_cb)(dspf_struct *v);
typedef void (*dspf_realloc_cb)(dspf_struct *v, int old_pts, int old_cplx);

/* Give v the shape (points, complex). When the elements needed (points, twice that if complex) exceed
   v->alloc, the registered alloc callback gives a new block (the old one may be freed by it) and the
   first min(old, new) elements of the old content are kept. Returns 0 or a DSP_ERR_ code. */
int dsp_grow(dsp_struct *v, int points, int complex);
int dspf_grow(dspf_struct *v, int points, int complex);

/* DFT flag word (dsp_dft_get_flags / dsp_dft_set_flags). */
#define DSP_FLAG_CAN_ACCEL 4096    /* capability, read only: never set, the replacement is not accelerated */
#define DSP_FLAG_ACCEL     8192
#define DSP_FLAG_CACHE     16384

#define DSP_VERSION 100

/* The enum codes, same values as DspEnums.cs. */
#define DSP_DIR_FORWARD 0           /* DirectionType */
#define DSP_DIR_INVERSE 1

#define DSP_WND_UNIFORM 0           /* WindowType */
#define DSP_WND_HANN 1
#define DSP_WND_FLATTOP 2
#define DSP_WND_GAUSSIAN 3

#define DSP_WCORR_NONE 0            /* WindowCorrType: peak 1 / mean 1 / mean square 1 */
#define DSP_WCORR_AMPLITUDE 1
#define DSP_WCORR_POWER 2

#define DSP_WMETRIC_COHERENT_GAIN 0 /* WindowMetricType: mean / mean square / ENBW in bins */
#define DSP_WMETRIC_POWER_GAIN 1
#define DSP_WMETRIC_ENBW 2

#define DSP_FIR_LOWPASS 0           /* FirFilterType: f0 cutoff; band shapes: f0 centre, extra width */
#define DSP_FIR_HIGHPASS 1
#define DSP_FIR_BANDPASS 2
#define DSP_FIR_BANDSTOP 3

#define DSP_FIR2_HALFBAND 0         /* Fir2FilterType */
#define DSP_FIR2_HILBERT 1

#define DSP_RSMP_LINEAR 0           /* ResampleType and ResamplingType (resampling kernels) */
#define DSP_RSMP_CUBIC 1
#define DSP_RSMP_SINC 2

#define DSP_RSMP_TABLE_NEAREST 0    /* ResampleLookupType */
#define DSP_RSMP_TABLE_LINEAR 1

#define DSP_ZPAD_END 0              /* ZeroPadType */
#define DSP_ZPAD_CENTER 1

#define DSP_SPLINE_NATURAL 0        /* CubicSplineType: end value is the 2nd / 1st derivative */
#define DSP_SPLINE_CLAMPED 1

#define DSP_RAND_UNIFORM 0          /* RandType: [0,1) / mean 0 deviation 1 */
#define DSP_RAND_GAUSSIAN 1

#define DSP_PEAK_HIGHEST 0          /* PeakType: highest / nearest local maximum right, left of loc */
#define DSP_PEAK_NEXT_RIGHT 1
#define DSP_PEAK_NEXT_LEFT 2

#define DSP_INTERP_LINEAR 0         /* InterpType */
#define DSP_INTERP_CSPLINE 1

#define DSP_HWFILT_HALFBAND 0       /* HwFilterType: decimate by 2 via half-band / 3-stage CIC */
#define DSP_HWFILT_CIC 1

#define DSP_EDGE_RISING 0           /* EdgeType */
#define DSP_EDGE_FALLING 1
#define DSP_EDGE_BOTH 2

#define DSP_DFTCTL_COMPLEX 0        /* DftControlType */
#define DSP_DFTCTL_MAGNITUDE 1
#define DSP_DFTCTL_POWER 2

#define DSP_DCT_FORWARD 0           /* DctType: DCT-II / its inverse */
#define DSP_DCT_INVERSE 1

#define DSP_AVG_LINEAR 0            /* AverageType */
#define DSP_AVG_EXPONENTIAL 1
#define DSP_AVG_MAXHOLD 2
#define DSP_AVG_MINHOLD 3

#define DSP_ADDCOS_COSINE 0         /* AddCosType: cosine / complex exponential */
#define DSP_ADDCOS_EXPONENTIAL 1

#endif
