/* Stands in for the native dsp library (dsp.dll): library start-up, the caller's allocation callbacks,
   the stored settings (DFT flags, thread block time, thread count), the version, and the dsp_grow
   helpers every operation uses to give a result vector room. */
#include <stdlib.h>
#include <string.h>
#include "dsp.h"

static dsp_alloc_cb s_alloc;
static dsp_free_cb s_free;
static dsp_realloc_cb s_realloc;
static dspf_alloc_cb s_falloc;
static dspf_free_cb s_ffree;
static dspf_realloc_cb s_frealloc;

static int s_flags;
static int s_fflags;
static int s_blocktime = 200;
static int s_threads = 1;

int dsp_lib_init(void)
{
    return 0;
}

int dsp_lib_alloc(dsp_alloc_cb cb, void *a) { (void)a; s_alloc = cb; return 0; }
int dsp_lib_free(dsp_free_cb cb, void *a) { (void)a; s_free = cb; return 0; }
int dsp_lib_realloc(dsp_realloc_cb cb, void *a) { (void)a; s_realloc = cb; return 0; }
int dspf_lib_alloc(dspf_alloc_cb cb, void *a) { (void)a; s_falloc = cb; return 0; }
int dspf_lib_free(dspf_free_cb cb, void *a) { (void)a; s_ffree = cb; return 0; }
int dspf_lib_realloc(dspf_realloc_cb cb, void *a) { (void)a; s_frealloc = cb; return 0; }

/* The library keeps no internal buffers between calls, so there is nothing to release. */
int dsp_free_internal(void) { return 0; }
int dspf_free_internal(void) { return 0; }

int dsp_dft_get_flags(int *pflags)
{
    if (!pflags)
        return DSP_ERR_ARG;
    *pflags = s_flags;
    return 0;
}

int dsp_dft_set_flags(int flags)
{
    s_flags = flags & ~DSP_FLAG_CAN_ACCEL;
    return 0;
}

int dspf_dft_set_flags(int flags)
{
    s_fflags = flags & ~DSP_FLAG_CAN_ACCEL;
    return 0;
}

int dsp_kmp_get_blocktime(int *blocktime)
{
    if (!blocktime)
        return DSP_ERR_ARG;
    *blocktime = s_blocktime;
    return 0;
}

int dsp_kmp_set_blocktime(int blocktime)
{
    if (blocktime < 0)
        return DSP_ERR_ARG;
    s_blocktime = blocktime;
    return 0;
}

int dsp_omp_get_max_threads(int *nthreads)
{
    if (!nthreads)
        return DSP_ERR_ARG;
    *nthreads = s_threads;
    return 0;
}

int dsp_omp_set_num_threads(int nthreads)
{
    if (nthreads < 1)
        return DSP_ERR_ARG;
    s_threads = nthreads;
    return 0;
}

int dsp_version(void)
{
    return DSP_VERSION;
}

/* The body of dsp_grow / dspf_grow: VEC is the structure, REAL the element, ALLOC the callback. */
#define GROW_BODY(VEC, REAL, ALLOC)                                                   \
    size_t need, keep;                                                                \
    REAL *saved = NULL;                                                               \
    if (!v || points < 0)                                                             \
        return DSP_ERR_ARG;                                                           \
    complex = complex ? 1 : 0;                                                        \
    need = (size_t)points * (complex ? 2 : 1);                                        \
    if (need <= (size_t)(v->alloc > 0 ? v->alloc : 0)) {                              \
        v->points = points;                                                           \
        v->complex = complex;                                                         \
        return 0;                                                                     \
    }                                                                                 \
    keep = v->data && v->alloc > 0 && v->points > 0                                   \
        ? (size_t)v->points * (v->complex ? 2 : 1) : 0;                               \
    if (keep > (size_t)v->alloc)                                                      \
        keep = (size_t)v->alloc;                                                      \
    if (keep > 0) {                                                                   \
        saved = malloc(keep * sizeof(REAL));                                          \
        if (!saved)                                                                   \
            return DSP_ERR_MEM;                                                       \
        memcpy(saved, v->data, keep * sizeof(REAL));                                  \
    }                                                                                 \
    v->points = points;                                                               \
    v->complex = complex;                                                             \
    if (ALLOC)                                                                        \
        ALLOC(v);                                                                     \
    else                                                                              \
        v->data = malloc(need * sizeof(REAL));                                        \
    if (!v->data) {                                                                   \
        v->alloc = 0;                                                                 \
        free(saved);                                                                  \
        return DSP_ERR_MEM;                                                           \
    }                                                                                 \
    v->alloc = (int)need;                                                             \
    if (keep > 0)                                                                     \
        memcpy(v->data, saved, keep * sizeof(REAL));                                  \
    free(saved);                                                                      \
    return 0;

int dsp_grow(dsp_struct *v, int points, int complex)
{
    GROW_BODY(dsp_struct, double, s_alloc)
}

int dspf_grow(dspf_struct *v, int points, int complex)
{
    GROW_BODY(dspf_struct, float, s_falloc)
}
