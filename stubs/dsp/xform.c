/* Stands in for the dsp library (dsp.dll): spectral transforms, windows, signal and filter
   generation and polynomials. The work is done in double by the helpers below; xform.inc holds
   the entry points, included once for double (dsp...) and once for float (dspf...). */
#include <stdlib.h>
#include <string.h>
#include <math.h>
#include <complex.h>
#undef complex		/* the vectors have a field of that name */
#include "dsp.h"

#ifndef M_PI
#define M_PI 3.14159265358979323846
#endif

typedef double _Complex xf_cplx;

/* ---- Fourier transforms on n interleaved complex points (sign -1 forward, +1 inverse, unscaled) */

static int xf_dft(double *x, int n, int sign)
{
	double *t = malloc(sizeof(double) * 2 * (n > 0 ? n : 1));
	int k, j;

	if (!t)
		return DSP_ERR_MEM;
	for (k = 0; k < n; k++) {
		double re = 0.0, im = 0.0;
		for (j = 0; j < n; j++) {
			double a = sign * 2.0 * M_PI * (double)(((long long)k * j) % n) / n;
			double c = cos(a), s = sin(a);
			re += x[2 * j] * c - x[2 * j + 1] * s;
			im += x[2 * j] * s + x[2 * j + 1] * c;
		}
		t[2 * k] = re;
		t[2 * k + 1] = im;
	}
	memcpy(x, t, sizeof(double) * 2 * n);
	free(t);
	return 0;
}

static void xf_bitrev(double *x, int n, int stride)
{
	int i, j = 0, k, m;

	for (i = 0; i < n - 1; i++) {
		if (i < j)
			for (k = 0; k < stride; k++) {
				double t = x[stride * i + k];
				x[stride * i + k] = x[stride * j + k];
				x[stride * j + k] = t;
			}
		for (m = n >> 1; m >= 1 && (j & m); m >>= 1)
			j ^= m;
		j |= m;
	}
}

/* radix-2 for powers of two, a plain DFT for any other length */
static int xf_fft(double *x, int n, int sign)
{
	int len, i, j;

	if (n & (n - 1))
		return xf_dft(x, n, sign);
	xf_bitrev(x, n, 2);
	for (len = 2; len <= n; len <<= 1) {
		double a = sign * 2.0 * M_PI / len;
		for (j = 0; j < len / 2; j++) {
			double wr = cos(a * j), wi = sin(a * j);
			for (i = j; i < n; i += len) {
				double *u = x + 2 * i, *v = x + 2 * (i + len / 2);
				double vr = v[0] * wr - v[1] * wi, vi = v[0] * wi + v[1] * wr;
				v[0] = u[0] - vr;
				v[1] = u[1] - vi;
				u[0] += vr;
				u[1] += vi;
			}
		}
	}
	return 0;
}

/* full n-point spectrum from its first m = n/2+1 bins (conjugate symmetry), n = 2(m-1)+odd */
static void xf_mirror(double *x, int n, int m)
{
	int k;

	for (k = m; k < n; k++) {
		x[2 * k] = x[2 * (n - k)];
		x[2 * k + 1] = -x[2 * (n - k) + 1];
	}
}

/* ---- Windows: a shape over x in [0, 1], centred on 0.5 */

typedef struct {
	int kind;		/* XF_COS, XF_GAUSS, ... below */
	double a, b;
	const double *c;	/* cosine-sum coefficients */
	int nc;
} xf_wnd;

enum { XF_COS, XF_GAUSS, XF_KAISER, XF_SINC, XF_TUKEY, XF_PCOS };

static const double xf_uniform[] = { 1.0 };
static const double xf_hann[] = { 0.5, 0.5 };
static const double xf_hamming[] = { 0.54, 0.46 };	/* for the FIR designs */
static const double xf_flattop[] = { 0.21557895, 0.41663158, 0.277263158, 0.083578947, 0.006947368 };

static double xf_i0(double x)
{
	double s = 1.0, t = 1.0;
	int k;

	for (k = 1; k < 200 && t > 1e-17 * s; k++) {
		t *= (x / (2.0 * k)) * (x / (2.0 * k));
		s += t;
	}
	return s;
}

static double xf_sinc(double x)
{
	return x == 0.0 ? 1.0 : sin(M_PI * x) / (M_PI * x);
}

static double xf_shape(const xf_wnd *p, double x)
{
	double u = 2.0 * x - 1.0, s = 0.0;	/* u in [-1, 1] */
	int k;

	if (x < 0.0 || x > 1.0)
		return 0.0;
	switch (p->kind) {
	case XF_COS:
		for (k = 0; k < p->nc; k++)
			s += ((k & 1) ? -1.0 : 1.0) * p->c[k] * cos(2.0 * M_PI * k * x);
		return s;
	case XF_GAUSS:
		return exp(-0.5 * ((x - 0.5) / p->a) * ((x - 0.5) / p->a));
	case XF_KAISER:
		return xf_i0(p->a * sqrt(fmax(0.0, 1.0 - u * u))) / xf_i0(p->a);
	case XF_SINC:
		s = xf_sinc(p->a * u);
		return s < 0.0 ? -pow(-s, p->b) : pow(s, p->b);
	case XF_PCOS:
		return pow(sin(M_PI * x), p->a);
	default:		/* XF_TUKEY */
		if (x > 0.5)
			x = 1.0 - x;
		return x < p->a / 2.0 ? 0.5 * (1.0 - cos(2.0 * M_PI * x / p->a)) : 1.0;
	}
}

/* the fixed shapes WindowType names */
static int xf_wtype(xf_wnd *p, int wnd)
{
	memset(p, 0, sizeof(*p));
	p->kind = XF_COS;
	switch (wnd) {
	case DSP_WND_UNIFORM: p->c = xf_uniform; p->nc = 1; break;
	case DSP_WND_HANN: p->c = xf_hann; p->nc = 2; break;
	case DSP_WND_FLATTOP: p->c = xf_flattop; p->nc = 5; break;
	case DSP_WND_GAUSSIAN: p->kind = XF_GAUSS; p->a = 0.2; break;
	default: return DSP_ERR_ARG;
	}
	return 0;
}

/* n taps of the shape; the window spans len points (len <= 0: the whole vector) centred on the
   vector, periodic (centre n/2, the DFT-even form) or symmetric (centre (n-1)/2, for FIR taps) */
static double *xf_taps(const xf_wnd *p, int n, double len, int sym)
{
	double *w = malloc(sizeof(double) * (n > 0 ? n : 1));
	double c = sym ? (n - 1) / 2.0 : n / 2.0;
	int i;

	if (!w)
		return NULL;
	if (len <= 0.0)
		len = sym ? n - 1 : n;
	for (i = 0; i < n; i++) {
		double x = (i - c) / len + 0.5;
		w[i] = len <= 0.0 ? 1.0 : (!sym && x >= 1.0) ? 0.0 : xf_shape(p, x);
	}
	return w;
}

/* the factor a WindowCorrType applies to the taps */
static int xf_wscale(double *scale, const double *w, int n, int scale_type)
{
	double s1 = 0.0, s2 = 0.0;
	int i;

	for (i = 0; i < n; i++) {
		s1 += w[i];
		s2 += w[i] * w[i];
	}
	switch (scale_type) {
	case DSP_WCORR_NONE: *scale = 1.0; return 0;
	case DSP_WCORR_AMPLITUDE: *scale = n / s1; break;
	case DSP_WCORR_POWER: *scale = sqrt(n / s2); break;
	default: return DSP_ERR_ARG;
	}
	return isfinite(*scale) ? 0 : DSP_ERR_DOMAIN;
}

static int xf_static(double *val, int what, int wnd, int scale_type, int points, double len)
{
	xf_wnd p;
	double *w, s1 = 0.0, s2 = 0.0;
	int i, r;

	if (!val || points < 1)
		return DSP_ERR_SIZE;
	if ((r = xf_wtype(&p, wnd)) < 0)
		return r;
	if (!(w = xf_taps(&p, points, len, 0)))
		return DSP_ERR_MEM;
	for (i = 0; i < points; i++) {
		s1 += w[i];
		s2 += w[i] * w[i];
	}
	if (what < 0)
		r = xf_wscale(val, w, points, scale_type);
	else if (s1 == 0.0)
		r = DSP_ERR_DOMAIN;
	else if (what == DSP_WMETRIC_ENBW)
		*val = points * s2 / (s1 * s1);
	else if (what == DSP_WMETRIC_COHERENT_GAIN)
		*val = s1 / points;
	else if (what == DSP_WMETRIC_POWER_GAIN)
		*val = s2 / points;
	else
		r = DSP_ERR_ARG;
	free(w);
	return r;
}

int dsp_window_enbw(double *enbw, int wnd, int points)
{
	return xf_static(enbw, DSP_WMETRIC_ENBW, wnd, 0, points, 0.0);
}

int dsp_window2_enbw(double *enbw, int wnd, int points, double len)
{
	return xf_static(enbw, DSP_WMETRIC_ENBW, wnd, 0, points, len);
}

int dsp_window_metric(double *val, int metric, int wnd, int points, double len)
{
	return metric < 0 ? DSP_ERR_ARG : xf_static(val, metric, wnd, 0, points, len);
}

int dsp_window_scale(double *scale, int wnd, int scale_type, int points)
{
	return xf_static(scale, -1, wnd, scale_type, points, 0.0);
}

int dsp_window2_scale(double *scale, int wnd, int scale_type, int points, double len)
{
	return xf_static(scale, -1, wnd, scale_type, points, len);
}

/* ---- Generation */

/* uniform in [0, 1) (xorshift64*) */
static unsigned long long xf_seed = 88172645463325252ULL;

static double xf_urand(void)
{
	xf_seed ^= xf_seed >> 12;
	xf_seed ^= xf_seed << 25;
	xf_seed ^= xf_seed >> 27;
	return ((xf_seed * 2685821657736338717ULL) >> 11) * (1.0 / 9007199254740992.0);
}

static double xf_rand(int type)
{
	double u;

	if (type == DSP_RAND_UNIFORM)
		return xf_urand();
	do
		u = xf_urand();
	while (u == 0.0);
	return sqrt(-2.0 * log(u)) * cos(2.0 * M_PI * xf_urand());
}

/* Hamming-windowed FIR taps, fc and bw in cycles per sample: the low-pass prototype (unit gain at
   DC, cutoff fc or bw/2) shifted to a band at fc, or subtracted from a unit impulse; or a Hilbert
   transformer (shape < 0) */
static int xf_fir(double *h, int n, int shape, double fc, double bw)
{
	xf_wnd p = { XF_COS, 0.0, 0.0, xf_hamming, 2 };
	double *w, c = (n - 1) / 2.0, s = 0.0, f = shape >= DSP_FIR_BANDPASS ? bw / 2.0 : fc;
	int i;

	if (shape > DSP_FIR_BANDSTOP || shape < -1)
		return DSP_ERR_ARG;
	if (n < 1 || f <= 0.0 || fc >= 0.5 || (shape >= DSP_FIR_BANDPASS && (fc - f < 0.0 || fc + f > 0.5)))
		return DSP_ERR_DOMAIN;
	if (shape != DSP_FIR_LOWPASS && shape != DSP_FIR_BANDPASS && !(n & 1))
		return DSP_ERR_SIZE;
	if (!(w = xf_taps(&p, n, 0.0, 1)))
		return DSP_ERR_MEM;
	for (i = 0; i < n; i++) {
		int m = i - n / 2;
		h[i] = shape < 0 ? ((m & 1) ? 2.0 / (M_PI * m) : 0.0) * w[i] : 2.0 * f * xf_sinc(2.0 * f * (i - c)) * w[i];
		s += h[i];
	}
	for (i = 0; shape >= 0 && i < n; i++) {
		h[i] /= s;
		if (shape >= DSP_FIR_BANDPASS)
			h[i] *= 2.0 * cos(2.0 * M_PI * fc * (i - c));
		if (shape == DSP_FIR_HIGHPASS || shape == DSP_FIR_BANDSTOP)
			h[i] = (i == n / 2 ? 1.0 : 0.0) - h[i];
	}
	free(w);
	return 0;
}

/* a resampling kernel k(t) (t in input samples); the table of n points spans [-W, W] */
static double xf_kernel(int type, const xf_wnd *p, double t, double *width)
{
	double a = fabs(t);

	switch (type) {
	case DSP_RSMP_LINEAR:
		*width = 1.0;
		return a < 1.0 ? 1.0 - a : 0.0;
	case DSP_RSMP_CUBIC:	/* Catmull-Rom */
		*width = 2.0;
		return a < 1.0 ? 1.5 * a * a * a - 2.5 * a * a + 1.0 :
			a < 2.0 ? -0.5 * a * a * a + 2.5 * a * a - 4.0 * a + 2.0 : 0.0;
	case DSP_RSMP_SINC:	/* Blackman-windowed sinc over 8 input samples each side */
		*width = 8.0;
		return a < 8.0 ? xf_sinc(t) * (0.42 + 0.5 * cos(M_PI * t / 8.0) + 0.08 * cos(M_PI * t / 4.0)) : 0.0;
	default:		/* sinc in a window given by the caller over [-W, W] */
		return xf_sinc(t) * xf_shape(p, t / (2.0 * *width) + 0.5);
	}
}

/* ---- Polynomials (coefficients in ascending powers: c[0] + c[1] x + ...) */

/* value and derivative by Horner */
static xf_cplx xf_peval(const xf_cplx *c, int n, xf_cplx x, xf_cplx *d)
{
	xf_cplx v = 0.0, dv = 0.0;
	int k;

	for (k = n - 1; k >= 0; k--) {
		dv = dv * x + v;
		v = v * x + c[k];
	}
	if (d)
		*d = dv;
	return v;
}

static int xf_newton(const xf_cplx *c, int n, xf_cplx *z)
{
	int it;

	for (it = 0; it < 200; it++) {
		xf_cplx d, v = xf_peval(c, n, *z, &d), dz;
		if (v == 0.0)
			return 0;
		if (d == 0.0)
			return DSP_ERR_DOMAIN;
		dz = v / d;
		*z -= dz;
		if (cabs(dz) <= 1e-15 * cabs(*z) || cabs(dz) < 1e-300)
			return 0;
	}
	return DSP_ERR_DOMAIN;
}

/* degree of the polynomial (highest non-zero coefficient), -1 if all zero */
static int xf_degree(const xf_cplx *c, int n)
{
	while (n > 0 && c[n - 1] == 0.0)
		n--;
	return n - 1;
}

/* all roots (Durand-Kerner, polished by Newton), sorted; r holds deg roots */
static int xf_roots(const xf_cplx *c, int n, xf_cplx *r)
{
	int deg = xf_degree(c, n), i, j, it;
	double rad = 0.0;

	if (deg < 1)
		return DSP_ERR_DOMAIN;
	for (i = 0; i < deg; i++)
		rad = fmax(rad, cabs(c[i] / c[deg]));
	rad = 1.0 + rad;
	for (i = 0; i < deg; i++)
		r[i] = rad * cexp(I * (2.0 * M_PI * i / deg + 0.4));
	for (it = 0; it < 1000; it++) {
		double moved = 0.0;
		for (i = 0; i < deg; i++) {
			xf_cplx q = c[deg], dz;
			for (j = 0; j < deg; j++)
				if (j != i)
					q *= r[i] - r[j];
			if (q == 0.0)
				q = 1e-300;
			dz = xf_peval(c, deg + 1, r[i], NULL) / q;
			r[i] -= dz;
			moved = fmax(moved, cabs(dz) / fmax(1.0, cabs(r[i])));
		}
		if (moved < 1e-14)
			break;
	}
	for (i = 0; i < deg; i++) {
		xf_cplx z = r[i];
		if (xf_newton(c, deg + 1, &z) == 0 && cabs(z - r[i]) < 1e-6 * fmax(1.0, cabs(z)))
			r[i] = z;
	}
	for (i = 1; i < deg; i++)	/* ascending real parts, then imaginary */
		for (j = i; j > 0 && (creal(r[j]) < creal(r[j - 1]) ||
				(creal(r[j]) == creal(r[j - 1]) && cimag(r[j]) < cimag(r[j - 1]))); j--) {
			xf_cplx t = r[j];
			r[j] = r[j - 1];
			r[j - 1] = t;
		}
	return deg;
}

#define TWIN "xform.inc"
#include "twin.h"
