/* Stands in for the native dsp library (dsp.dll): streaming filters (dspd_), the resampling engine
   (dsph_rsmp_*), averaging (dsph_avg) and correlation (dsph_corr). The routines are written once in
   filt.inc and included here for double and float; the kernels below are shared by both. */
#include <math.h>
#include <stdlib.h>
#include <string.h>
#include "dsp.h"

#define FILT_PI 3.14159265358979323846
#define HB_TAPS 31      /* half-band decimation filter length (odd) */

/* Interpolation kernel of a ResampleType as a table of *tp entries spaced *td input samples and
   centred on 0; NULL for an unknown type. */
static double *rs_kernel(int type, int *tp, double *td)
{
    int w, l, i;
    double *t;

    if (type == DSP_RSMP_LINEAR) { w = 1; l = 1; }
    else if (type == DSP_RSMP_CUBIC) { w = 2; l = 32; }
    else if (type == DSP_RSMP_SINC) { w = 8; l = 64; }
    else return NULL;
    *tp = 2 * w * l + 1;
    *td = 1.0 / l;
    t = malloc(sizeof(double) * *tp);
    for (i = 0; t && i < *tp; i++) {
        double x = (double)(i - w * l) / l, a = fabs(x);
        if (type == DSP_RSMP_LINEAR)
            t[i] = 1 - a;
        else if (type == DSP_RSMP_CUBIC)    /* Catmull-Rom */
            t[i] = a < 1 ? (1.5 * a - 2.5) * a * a + 1 : a < 2 ? ((-0.5 * a + 2.5) * a - 4) * a + 2 : 0;
        else                                /* Blackman-windowed sinc */
            t[i] = (a < 1e-12 ? 1 : sin(FILT_PI * x) / (FILT_PI * x))
                * (0.42 + 0.5 * cos(FILT_PI * x / w) + 0.08 * cos(2 * FILT_PI * x / w));
    }
    return t;
}

/* Taps of the decimating filters of HwFilterType (and the engine's half-band): unit DC gain. */
static int hw_taps(int type, double *h)
{
    int i, n = type == DSP_HWFILT_HALFBAND ? HB_TAPS : 4;
    double s = 0;

    if (type == DSP_HWFILT_CIC) {   /* 3-stage CIC, decimation 2, differential delay 1: (1 + z^-1)^3 */
        h[0] = h[3] = 1;
        h[1] = h[2] = 3;
    }
    else if (type == DSP_HWFILT_HALFBAND) {
        for (i = 0; i < n; i++) {
            double x = i - (n - 1) / 2.0;
            h[i] = (x == 0 ? 0.5 : sin(FILT_PI * x / 2) / (FILT_PI * x))
                * (0.42 - 0.5 * cos(2 * FILT_PI * i / (n - 1)) + 0.08 * cos(4 * FILT_PI * i / (n - 1)));
        }
    }
    else
        return DSP_ERR_ARG;
    for (i = 0; i < n; i++) s += h[i];
    for (i = 0; i < n; i++) h[i] /= s;
    return n;
}

#define TWIN "filt.inc"
#include "twin.h"
