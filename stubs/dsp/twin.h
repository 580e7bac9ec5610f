/* Stands in for the native dsp library (dsp.dll): includes the routine file named by TWIN twice,
   once for double (dsp..., dsp_struct) and once for float (dspf..., dspf_struct). */
#define REAL double
#define VEC dsp_struct
#define FN(x) dsp##x
#define GROW dsp_grow
#include TWIN
#undef REAL
#undef VEC
#undef FN
#undef GROW
#define REAL float
#define VEC dspf_struct
#define FN(x) dspf##x
#define GROW dspf_grow
#include TWIN
#undef REAL
#undef VEC
#undef FN
#undef GROW
#undef TWIN
