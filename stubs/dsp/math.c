/* Stands in for the native dsp library (dsp.dll): element-wise math, vector editing, two-operand
   arithmetic and statistics. Each routine is written once in a math*.inc file, included below twice:
   for double (dsp..., dsp_struct) and for float (dspf..., dspf_struct). */
#define _DEFAULT_SOURCE
#include <stdlib.h>
#include <string.h>
#include <tgmath.h>
#undef complex /* the vector structures have a field of that name; the type is written _Complex */
#include "dsp.h"

#define PI 3.14159265358979323846
#define NPT(v) ((v)->complex ? 2 : 1) /* elements per point */

/* Element-wise operation codes, in groups: same shape; real data made complex first; complex data
   made real; real data only. */
enum {
    OP_ACOS, OP_ASIN, OP_ATAN, OP_COS, OP_SIN, OP_TAN, OP_COSH, OP_SINH, OP_TANH, OP_EXP, OP_EXP10,
    OP_LOG, OP_LOG10, OP_SQRT, OP_SQUARE, OP_RECIP, OP_NEG, OP_SINC, OP_SCALE, OP_OFFSET, OP_CONJ,
    OP_TIMESI, OP_RTOP, OP_PTOR, OP_RTOC, OP_CSCALE,
    OP_ABS, OP_MAGSQ, OP_PHASE, OP_REAL, OP_IMAG, OP_DB,
    OP_ERF, OP_ERFC, OP_GAMMA, OP_LGAMMA, OP_BESI0, OP_BESJ0, OP_BESJ1, OP_BESY0, OP_BESY1
};

/* Two-operand codes (the last one, OP_AVG, takes a weight) and statistics codes (from OP_MEDIAN on,
   real data only). */
enum { OP_ADD, OP_SUB, OP_MUL, OP_DIV, OP_MAX, OP_MIN, OP_CONJMUL, OP_AVG };
enum {
    OP_SUM, OP_MEAN, OP_RMS, OP_SMIN, OP_SMAX, OP_POPVAR, OP_POPSTD, OP_SAMPVAR, OP_SAMPSTD,
    OP_MAGSQSUM, OP_MEDIAN, OP_SKEW, OP_EXCESS, OP_GMEAN, OP_HMEAN, OP_LINREG, OP_LINREG2
};

/* Modified Bessel function of the first kind, order 0, from its power series. */
static double bessel_i0(double x)
{
    double s = 1, t = 1, q = x * x / 4;
    int k;

    for (k = 1; k < 1000 && t > s * 1e-17; k++) {
        t *= q / ((double)k * k);
        s += t;
    }
    return s;
}

static int cmp_double(const void *p, const void *q)
{
    double a = *(const double *)p, b = *(const double *)q;

    return (a > b) - (a < b);
}

#define ELEM(name, op) int FN(i_##name)(VEC *v) { return FN(_elem)(v, op, 0, 0); }
#define BIN(name, op) int FN(b_##name)(VEC *a, VEC *b, VEC *o) { return FN(_bin)(a, b, o, op, 0); }
#define STAT(name, op) int FN(s_##name)(VEC *s, VEC *o) { return FN(_stat)(s, o, op); }

#define TWIN "mathelem.inc"
#include "twin.h"
#define TWIN "mathedit.inc"
#include "twin.h"
#define TWIN "mathbin.inc"
#include "twin.h"
#define TWIN "mathstat.inc"
#include "twin.h"
