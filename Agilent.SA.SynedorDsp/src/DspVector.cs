/*
 * Wraps a managed float or double array, or a window into one, as a DSP vector and runs native
 * library routines on it. Operations that take several vectors first bring them to one precision
 * with the ArrayCheck helpers. Each operation then pins every operand and fills a native structure
 * with DspFromVector, calls the double or float entry point chosen from _type, and calls
 * DspToVector on each operand in the same order to unpin it and adopt any buffer the library
 * substituted. A static registry, filled by DspFromVector and emptied by DspToVector, lets the
 * native allocation callbacks tell a pinned vector's buffer from memory they handed out
 * themselves. Most operations turn a negative library status into an ArithmeticException once
 * every operand is released.
 */
namespace Agilent.SA.SynedorDsp
{
    using Agilent.Common.MemoryManager;
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;
    using System.Threading;

    // Define a data structure for manipulating vectors.  The crux of this
    // class are the Dsp_From_Vector/Dsp_To_Vector utility functions.  These
    // functions convert this class to and from a dsp_struct structure, which
    // is the format used by many DSP library functions.  When the dsp_struct
    // structure is created, an integer referencing this vector class is stashed
    // away so DSP library memory allocation callback functions can find this
    // vector class and use its preallocated memory (if it has any).  When the
    // operation completes, the dsp_struct structure is converted back into a
    // vector class with the results of the operation determining the data
    // format of the data.
    public class DspVector : IDisposable
    {
        // Delegates
        #region Delegates

        internal delegate int Binary_DblDelegate(ref dsp_struct source1_dsp, ref dsp_struct source2_dsp, ref dsp_struct this_dsp);

        /// <summary>
        /// The float twin of the binary delegate. Binary_Impl receives one delegate of each kind
        /// and calls only the one that matches this vector's _type, so both must name the same
        /// library operation. The argument order is the two sources first, then the destination,
        /// which is the order every dspb/dspfb import below uses.
        /// </summary>
        internal delegate int Binary_FltDelegate(ref dspf_struct source1_dsp, ref dspf_struct source2_dsp, ref dspf_struct this_dsp);

        /// <summary>
        /// Signature of the native allocation callback for double vectors. DspInit binds DspAlloc
        /// to it and hands the delegate to dsp_lib_alloc. The structure arrives by reference, so
        /// the callback writes the new buffer address straight back into the library's own
        /// structure rather than returning it.
        /// </summary>
        private delegate void DspAllocDelegate(ref dsp_struct dsp);

        /// <summary>
        /// Float counterpart of the allocation callback signature, bound to DspFAlloc and
        /// registered through dspf_lib_alloc. It differs from the double one only in the structure
        /// type, which decides the element size the callback multiplies by.
        /// </summary>
        private delegate void DspFAllocDelegate(ref dspf_struct dsp);

        /// <summary>
        /// Float release callback signature, bound to DspFFree. The callback gets nothing but the
        /// structure, so it must decide who owns the buffer from dsp.extra and dsp.data alone.
        /// </summary>
        private delegate void DspFFreeDelegate(ref dspf_struct dsp);

        /// <summary>
        /// Reallocation callback signature. Besides the structure, which already carries the new
        /// point count and complex flag, the library passes the old point count and the old complex
        /// flag, so the callback can work out how many elements of the old buffer still fit and
        /// copy them into the new block.
        /// </summary>
        private delegate void DspFReallocDelegate(ref dspf_struct dsp, int old_pts, int old_cplx);

        /// <summary>
        /// Double release callback signature, bound to DspFree and registered through dsp_lib_free.
        /// Like its float twin it receives only the structure.
        /// </summary>
        private delegate void DspFreeDelegate(ref dsp_struct dsp);

        /// <summary>
        /// Double reallocation callback signature, bound to DspRealloc. As in the float version,
        /// old_pts and old_cplx describe the buffer before the resize while the structure already
        /// holds the new shape.
        /// </summary>
        private delegate void DspReallocDelegate(ref dsp_struct dsp, int old_pts, int old_cplx);

        /// <summary>
        /// Signature shared by every double in-place routine that takes only the vector.
        /// Inplace_Impl accepts one of these together with its float twin, which is why in-place
        /// routines with extra parameters are wrapped by hand instead of going through it.
        /// </summary>
        internal delegate int Inplace_DblDelegate(ref dsp_struct dsp);

        /// <summary>
        /// Float in-place signature. The dspfi routines with no extra arguments convert to it
        /// through method group conversion when an Inplace method passes them.
        /// </summary>
        internal delegate int Inplace_FltDelegate(ref dspf_struct dsp);

        /// <summary>
        /// Statistics signature: the source structure comes first and the structure receiving the
        /// result second, which is the order Stat_Impl passes them to the library.
        /// </summary>
        internal delegate int Stat_DblDelegate(ref dsp_struct source_dsp, ref dsp_struct this_dsp);

        /// <summary>
        /// Float statistics signature, paired with Stat_DblDelegate in Stat_Impl.
        /// </summary>
        internal delegate int Stat_FltDelegate(ref dspf_struct source_dsp, ref dspf_struct this_dsp);

        /// <summary>
        /// Unary signature with the same source-then-output order as the statistics one. Unary_Impl
        /// uses it for operations that read one vector and write their result into another.
        /// </summary>
        internal delegate int Unary_DblDelegate(ref dsp_struct source_dsp, ref dsp_struct this_dsp);

        /// <summary>
        /// Float unary signature, paired with Unary_DblDelegate in Unary_Impl.
        /// </summary>
        internal delegate int Unary_FltDelegate(ref dspf_struct source_dsp, ref dspf_struct this_dsp);

        #endregion Delegates

        // Routines used by the dynamically loaded DSP code to allocate/deallocate
        // storage when vectors not allocated by this class do not have enough storage.
        // The code checks if the vector is a member of this class, and reuses
        // storage that this class allocated with its own storage if possible.
        #region Private Methods

        private static int AddDspVector(DspVector operand)
        {
            // The registry lock guards every read and write of s_myOperands, because the
            // allocation callbacks look vectors up from inside native calls.
            Monitor.Enter(s_myOperands);

            // The try/finally releases the registry lock even when DspInit fails inside the native
            // library or the list cannot grow, so later registrations from any thread are not
            // blocked by an exception here.
            try
            {
                // The first vector ever registered triggers library start-up and callback
                // registration. This happens under the registry lock, so it runs once even when
                // several threads register at the same time.
                if (s_myOperands.Count == 0)
                {
                    // RemoveDspVector only sets slots to null and never removes them, so once
                    // DspInit has returned and the first entry has been added, Count never drops
                    // back to 0 and this call is not made again. If DspInit throws, nothing is
                    // added and the next registration tries again.
                    DspInit();
                }

                // Slots are handed out 1-based, so a registry index is never 0. A zero dsp.extra
                // therefore always means "not one of our vectors" in the callbacks.
                for (int index = 1; index <= s_myOperands.Count; index++)
                {
                    // A slot set to null by RemoveDspVector is reused before the list grows, which
                    // keeps indices small while vectors are repeatedly pinned and released.
                    if (s_myOperands[index - 1] == null)
                    {
                        // Reusing a slot keeps the numbering stable for every other registered
                        // vector, whose index may already sit in the extra field of a structure
                        // that a native call is still using.
                        s_myOperands[index - 1] = operand;
                        // The 1-based index goes back to the caller, which stores it in dsp.extra.
                        // For example, with slots [A, null, C] the loop stops at index 2, stores
                        // the vector at list position 1 and returns 2.
                        return index;
                    }
                }

                // No free slot was found, so the new entry's index is the new Count. For example,
                // with 3 live entries the new vector gets index 4.
                s_myOperands.Add(operand);
                // The Add happens under the same lock as the free-slot search, so two threads
                // registering at once cannot both be handed the same new index.
                return s_myOperands.Count;
            }
            finally
            {
                // Exiting here pairs with the Enter at the top. The caller then makes its native
                // call with the lock released, so other threads can register or look up vectors
                // while a library routine runs.
                Monitor.Exit(s_myOperands);
            }
        }

        /// <summary>
        /// Unregisters a vector by its 1-based index. The list keeps its length, so a later
        /// AddDspVector can hand the same index to another vector; until then OperandFromInx
        /// returns null for this index.
        /// </summary>
        private static void RemoveDspVector(int inx)
        {
            Monitor.Enter(s_myOperands);

            try
            {
                // Indices outside 1..Count are ignored, so removing a stale or zero index does
                // nothing.
                if (inx >= 1 && inx <= s_myOperands.Count)
                {
                    // Nulling the slot instead of removing it keeps the positions, and therefore
                    // the indices, of all other entries unchanged while they may still be in use.
                    s_myOperands[inx - 1] = null;
                }
            }
            finally
            {
                Monitor.Exit(s_myOperands);
            }
        }

        /// <summary>
        /// Looks up the vector registered under a 1-based dsp.extra value. The allocation callbacks
        /// call it from inside a native operation, in the window after DspFromVector has registered
        /// the vector and before DspToVector removes it.
        /// </summary>
        internal static DspVector OperandFromInx(int inx)
        {
            Monitor.Enter(s_myOperands);

            try
            {
                // Returns null for a freed slot or an unknown index. Callers that read _dataPtr
                // from the result depend on the index still being registered.
                if (inx >= 1 && inx <= s_myOperands.Count)
                {
                    // The ArrayList stores plain objects, so the as-cast gives null for a freed
                    // slot instead of throwing.
                    return s_myOperands[inx - 1] as DspVector;
                }

                // Zero, negative and too-large indices all land here, and so do indices whose slot
                // was emptied.
                return null;
            }
            finally
            {
                Monitor.Exit(s_myOperands);
            }
        }

        #endregion Private Methods

        #region PInvoke Methods

        /// <summary>
        /// Library start-up entry point. Only DspInit calls it, and a negative result stops all
        /// callback registration.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dsp_lib_init();

        /// <summary>
        /// Registers the double allocation callback. DspInit passes IntPtr.Zero as the second
        /// argument to this and every other registration call.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dsp_lib_alloc(DspAllocDelegate d, IntPtr a);
        /// <summary>
        /// Registers the double release callback, second in DspInit's registration order after the
        /// allocation callback.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dsp_lib_free(DspFreeDelegate d, IntPtr a);
        /// <summary>
        /// Called only by ClearAllBuffers, together with its float twin; neither takes any
        /// argument.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dsp_free_internal();
        [DllImport("dsp.dll")]
        private static extern int dspf_free_internal();
        /// <summary>
        /// Registers DspRealloc, third in DspInit's registration order.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dsp_lib_realloc(DspReallocDelegate d, IntPtr a);
        /// <summary>
        /// Registers the float allocation callback, fourth in the registration order and the first
        /// of the float ones.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dspf_lib_alloc(DspFAllocDelegate d, IntPtr a);
        [DllImport("dsp.dll")]
        private static extern int dspf_lib_free(DspFFreeDelegate d, IntPtr a);
        /// <summary>
        /// Registers the float reallocation callback, the last one DspInit registers.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dspf_lib_realloc(DspFReallocDelegate d, IntPtr a);

        /// <summary>
        /// Reads the value behind AccelerateThreadBlockTime through a ref int; a negative return
        /// value means the read failed.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dsp_kmp_get_blocktime(ref int blocktime);

        /// <summary>
        /// Writes the value set through AccelerateThreadBlockTime. The setter throws on a negative
        /// status.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dsp_kmp_set_blocktime(int blocktime);

        /// <summary>
        /// Reads the thread count behind AccelerateMaximumThreads through a ref int.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dsp_omp_get_max_threads(ref int nthreads);

        [DllImport("dsp.dll")]
        private static extern int dsp_omp_set_num_threads(int nthreads);

        /// <summary>
        /// Reads the flag word that CanAccelerate, IsAccelerate and IsCache test. There is no float
        /// getter, so the double library's word stands for both precisions when the setters modify
        /// it.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dsp_dft_get_flags(ref int pflags);

        /// <summary>
        /// Writes the double library's flag word. The setters always follow it with
        /// dspf_dft_set_flags using the same value.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dsp_dft_set_flags(int pflags);

        /// <summary>
        /// Writes the float library's flag word, keeping it in step with the double one.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dspf_dft_set_flags(int pflags);

        // Binary Operations
        [DllImport("dsp.dll")]
        private static extern int dspb_add(ref dsp_struct source1, ref dsp_struct source2, ref dsp_struct this_dsp);

        /// <summary>
        /// Every operation comes as a dsp-prefixed double entry point and a dspf-prefixed float one
        /// with the same argument order. The wrappers pick between them by _type, so adding an
        /// operation needs both imports and a matching pair of arguments.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dspfb_add(ref dspf_struct source1, ref dspf_struct source2, ref dspf_struct this_dsp);

        /// <summary>
        /// The extra scale argument keeps this routine out of the Binary_DblDelegate shape, so
        /// Binary_AverageAdd calls it directly instead of going through Binary_Impl.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dspb_avg_add(ref dsp_struct source1, ref dsp_struct source2, ref dsp_struct this_dsp, double scale);

        /// <summary>
        /// Float version of the averaging add; Binary_AverageAdd clamps the double scale with
        /// FltVal before passing it here.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dspfb_avg_add(ref dspf_struct source1, ref dspf_struct source2, ref dspf_struct this_dsp, float scale);

        /// <summary>
        /// A plain three-structure binary routine, so Binary_ConjugateMultiply reaches it through
        /// Binary_Impl.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dspb_conj_mul(ref dsp_struct source1, ref dsp_struct source2, ref dsp_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfb_conj_mul(ref dspf_struct source1, ref dspf_struct source2, ref dspf_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dspb_div(ref dsp_struct source1, ref dsp_struct source2, ref dsp_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfb_div(ref dspf_struct source1, ref dspf_struct source2, ref dspf_struct this_dsp);

        /// <summary>
        /// Used by Binary_Interleave through Binary_Impl, with the same sources-then-destination
        /// order as the other binary routines.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dspb_inter(ref dsp_struct source1, ref dsp_struct source2, ref dsp_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfb_inter(ref dspf_struct source1, ref dspf_struct source2, ref dspf_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dspb_max(ref dsp_struct source1, ref dsp_struct source2, ref dsp_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfb_max(ref dspf_struct source1, ref dspf_struct source2, ref dspf_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dspb_min(ref dsp_struct source1, ref dsp_struct source2, ref dsp_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfb_min(ref dspf_struct source1, ref dspf_struct source2, ref dspf_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dspb_mul(ref dsp_struct source1, ref dsp_struct source2, ref dsp_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfb_mul(ref dspf_struct source1, ref dspf_struct source2, ref dspf_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dspb_pmul(ref dsp_struct source1, ref dsp_struct source2, ref dsp_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfb_pmul(ref dspf_struct source1, ref dspf_struct source2, ref dspf_struct this_dsp);

        /// <summary>
        /// Used by Binary_RealImagToComplex: the two sources come first and the destination last,
        /// as for every binary routine here.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dspb_ritoc(ref dsp_struct source1, ref dsp_struct source2, ref dsp_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfb_ritoc(ref dspf_struct source1, ref dspf_struct source2, ref dspf_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dspb_sub(ref dsp_struct source1, ref dsp_struct source2, ref dsp_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfb_sub(ref dspf_struct source1, ref dspf_struct source2, ref dspf_struct this_dsp);

        /// <summary>
        /// Used by Binary_DotProduct. Like the other binary routines it writes its result into the
        /// destination structure, which is this vector.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dspb_s_dot(ref dsp_struct source1, ref dsp_struct source2, ref dsp_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfb_s_dot(ref dspf_struct source1, ref dspf_struct source2, ref dspf_struct this_dsp);

        /// <summary>
        /// Spline end conditions arrive as ints, cast from CubicSplineType by Binary_CubicSpline2D,
        /// after the left and right end values.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dspb_cspline_2d(ref dsp_struct source1, ref dsp_struct source2, ref dsp_struct this_dsp, double left, double right, int ltype, int rtype);

        /// <summary>
        /// Float spline version; Binary_CubicSpline2D passes both end values through FltVal first.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dspfb_cspline_2d(ref dspf_struct source1, ref dspf_struct source2, ref dspf_struct this_dsp, float left, float right, int ltype, int rtype);

        // Create Operations
        [DllImport("dsp.dll")]
        private static extern int dspc_cexp(ref dsp_struct dsp, double frequency, double phase);

        /// <summary>
        /// Create routines take only the destination structure plus their shape parameters. The
        /// float ones take float parameters, so the callers clamp their double arguments with
        /// FltVal.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dspfc_cexp(ref dspf_struct dsp, float frequency, float phase);

        [DllImport("dsp.dll")]
        private static extern int dspc_cos(ref dsp_struct dsp, double frequency, double phase);

        [DllImport("dsp.dll")]
        private static extern int dspfc_cos(ref dspf_struct dsp, float frequency, float phase);

        /// <summary>
        /// The shape is an int cast from FirFilterType; f0 and extra are passed in double precision
        /// without conversion.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dspc_fir(ref dsp_struct dsp, int shape, double f0, double extra);

        [DllImport("dsp.dll")]
        private static extern int dspfc_fir(ref dspf_struct dsp, int shape, float f0, float extra);

        /// <summary>
        /// Shape-only filter creation, used by Create_Fir2 for both precisions.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dspc_fir2(ref dsp_struct dsp, int shape);

        [DllImport("dsp.dll")]
        private static extern int dspfc_fir2(ref dspf_struct dsp, int shape);

        [DllImport("dsp.dll")]
        private static extern int dspc_line(ref dsp_struct dsp, double slope, double intercept);

        [DllImport("dsp.dll")]
        private static extern int dspfc_line(ref dspf_struct dsp, float slope, float intercept);

        /// <summary>
        /// The type argument is an int cast from RandType by Create_Random.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dspc_rand(ref dsp_struct dsp, int type);

        [DllImport("dsp.dll")]
        private static extern int dspfc_rand(ref dspf_struct dsp, int type);

        /// <summary>
        /// Used by Create_Resample with a ResampleType cast to int.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dspc_rsmp(ref dsp_struct dsp, int type);

        [DllImport("dsp.dll")]
        private static extern int dspfc_rsmp(ref dspf_struct dsp, int type);

        /// <summary>
        /// Unlike the binary routines, these take the destination first and the source second, and
        /// Create_ResampleCosine passes them in that order.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dspc_rsmp_cos(ref dsp_struct dsp, ref dsp_struct source);

        [DllImport("dsp.dll")]
        private static extern int dspfc_rsmp_cos(ref dspf_struct dsp, ref dspf_struct source);

        /// <summary>
        /// Same destination-then-source order, used by Create_ResamplePowerCosine.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dspc_rsmp_pcos(ref dsp_struct dsp, ref dsp_struct source);

        [DllImport("dsp.dll")]
        private static extern int dspfc_rsmp_pcos(ref dspf_struct dsp, ref dspf_struct source);

        // Inplace Operations
        [DllImport("dsp.dll")]
        private static extern int dspi_fft(ref dsp_struct dsp, int dir);

        /// <summary>
        /// The complex FFT takes a direction int, while the real forward and inverse routines below
        /// take none, so Inplace_FFT chooses among the three from the complex flag and the
        /// direction.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dspfi_fft(ref dspf_struct dsp, int dir);

        /// <summary>
        /// Real forward transform, chosen by Inplace_FFT for real data going forward.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dspi_rfft(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_rfft(ref dspf_struct dsp);

        /// <summary>
        /// Real inverse transform, chosen by Inplace_FFT for real data in any direction other than
        /// forward.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dspi_irfft(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_irfft(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_abs(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_abs(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_acos(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_acos(ref dspf_struct dsp);

        /// <summary>
        /// Several in-place routines take extra arguments after the structure, which is why their
        /// wrappers cannot use Inplace_Impl and repeat the pin, call and release steps by hand.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dspi_addcos(ref dsp_struct dsp, int flags, double freq, double amp, double phase);

        [DllImport("dsp.dll")]
        private static extern int dspfi_addcos(ref dspf_struct dsp, int flags, float freq, float amp, float phase);

        [DllImport("dsp.dll")]
        private static extern int dspi_analytic(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_analytic(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_asin(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_asin(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_atan(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_atan(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_besi0(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_besi0(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_besj0(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_besj0(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_besj1(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_besj1(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_besy0(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_besy0(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_besy1(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_besy1(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_bitrev(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_bitrev(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_bitrev_scale(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_bitrev_scale(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_conj(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_conj(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_cos(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_cos(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_cosh(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_cosh(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_cscale(ref dsp_struct dsp, double rscale, double iscale);

        [DllImport("dsp.dll")]
        private static extern int dspfi_cscale(ref dspf_struct dsp, float rscale, float iscale);

        /// <summary>
        /// Used by Inplace_Decibels; the float version takes a float scale, clamped by the caller.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dspi_db(ref dsp_struct dsp, double scale);

        [DllImport("dsp.dll")]
        private static extern int dspfi_db(ref dspf_struct dsp, float scale);

        /// <summary>
        /// The flags int comes from DctType in Inplace_DCT.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dspi_dct(ref dsp_struct dsp, int flags);

        [DllImport("dsp.dll")]
        private static extern int dspfi_dct(ref dspf_struct dsp, int flags);

        /// <summary>
        /// The direction int comes from DirectionType in Inplace_DFT.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dspi_dft(ref dsp_struct dsp, int direction);

        [DllImport("dsp.dll")]
        private static extern int dspfi_dft(ref dspf_struct dsp, int direction);

        [DllImport("dsp.dll")]
        private static extern int dspi_differ(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_differ(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_edge(ref dsp_struct dsp, int flags, double level);

        [DllImport("dsp.dll")]
        private static extern int dspfi_edge(ref dspf_struct dsp, int flags, float level);

        [DllImport("dsp.dll")]
        private static extern int dspi_erf(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_erf(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_erfc(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_erfc(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_exp(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_exp(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_exp10(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_exp10(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_gamma(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_gamma(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_hilbert(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_hilbert(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_imag(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_imag(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_integ(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_integ(ref dspf_struct dsp);

        /// <summary>
        /// odd is a boolean sent as 0 or 1 through IntVal by Inplace_InverseRealDFT.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dspi_irdft(ref dsp_struct dsp, int odd);

        [DllImport("dsp.dll")]
        private static extern int dspfi_irdft(ref dspf_struct dsp, int odd);

        [DllImport("dsp.dll")]
        private static extern int dspi_lgamma(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_lgamma(ref dspf_struct dsp);

        /// <summary>
        /// Besides the status, the routine reports through limited how many values it clamped, and
        /// Inplace_Limit turns that count into a bool.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dspi_limit(ref dsp_struct dsp, int flags, double min, double max, ref int limited);

        [DllImport("dsp.dll")]
        private static extern int dspfi_limit(ref dspf_struct dsp, int flags, float min, float max, ref int limited);

        [DllImport("dsp.dll")]
        private static extern int dspi_log(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_log(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_log10(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_log10(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_mag(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_mag(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_magsq(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_magsq(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_neg(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_neg(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_offset(ref dsp_struct dsp, double offset);

        [DllImport("dsp.dll")]
        private static extern int dspfi_offset(ref dspf_struct dsp, double offset);

        /// <summary>
        /// odd is passed as 0 or 1 by Inplace_Reconstruct.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dspi_orecon(ref dsp_struct dsp, int odd);

        [DllImport("dsp.dll")]
        private static extern int dspfi_orecon(ref dspf_struct dsp, int odd);

        [DllImport("dsp.dll")]
        private static extern int dspi_pdiffer(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_pdiffer(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_phase(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_phase(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_proots(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_proots(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_ptor(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_ptor(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_pztoc(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_pztoc(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_rdft(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_rdft(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_real(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_real(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_recip(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_recip(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_rev(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_rev(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_rtoc(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_rtoc(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_rtop(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_rtop(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_scale(ref dsp_struct dsp, double scale);

        [DllImport("dsp.dll")]
        private static extern int dspfi_scale(ref dspf_struct dsp, float scale);

        /// <summary>
        /// The shift count goes through as a plain int from Inplace_Shift.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dspi_shift(ref dsp_struct dsp, int shift);

        [DllImport("dsp.dll")]
        private static extern int dspfi_shift(ref dspf_struct dsp, int shift);

        [DllImport("dsp.dll")]
        private static extern int dspi_shuffle(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_shuffle(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_sin(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_sin(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_sinc(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_sinc(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_sinh(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_sinh(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_sort(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_sort(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_sqrt(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_sqrt(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_square(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_square(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_swap_halves(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_swap_halves(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_swap_halves2(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_swap_halves2(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_tan(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_tan(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_tanh(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_tanh(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_timesi(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_timesi(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_unwrap(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_unwrap(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_unwrap_wnd(ref dsp_struct dsp, int wnd_len);

        [DllImport("dsp.dll")]
        private static extern int dspfi_unwrap_wnd(ref dspf_struct dsp, int wnd_len);

        /// <summary>
        /// Takes the target point count and a ZeroPadType cast to int.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dspi_unzpad(ref dsp_struct dsp, int new_points, int flags);

        [DllImport("dsp.dll")]
        private static extern int dspfi_unzpad(ref dspf_struct dsp, int new_points, int flags);

        /// <summary>
        /// The window and the scale type both arrive as ints cast from WindowType and
        /// WindowCorrType.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dspi_window(ref dsp_struct dsp, int window, int scale_type);

        [DllImport("dsp.dll")]
        private static extern int dspfi_window(ref dspf_struct dsp, int window, int scale_type);

        /// <summary>
        /// Adds a length argument to the plain window routine; the float path clamps it with
        /// FltVal.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dspi_window2(ref dsp_struct dsp, int window, int scale_type, double len);

        [DllImport("dsp.dll")]
        private static extern int dspfi_window2(ref dspf_struct dsp, int window, int scale_type, float len);

        /// <summary>
        /// Takes a second structure as the window source, so Inplace_WindowCosine pins and
        /// registers both vectors for it.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dspi_window_cos(ref dsp_struct dsp, ref dsp_struct source);

        [DllImport("dsp.dll")]
        private static extern int dspfi_window_cos(ref dspf_struct dsp, ref dspf_struct source);

        [DllImport("dsp.dll")]
        private static extern int dspi_window_fir(ref dsp_struct dsp, int window, double deltaf);

        [DllImport("dsp.dll")]
        private static extern int dspfi_window_fir(ref dspf_struct dsp, int window, float deltaf);

        [DllImport("dsp.dll")]
        private static extern int dspi_window_gauss(ref dsp_struct dsp, double stddev, int scale_type);

        [DllImport("dsp.dll")]
        private static extern int dspfi_window_gauss(ref dspf_struct dsp, float stddev, int scale_type);

        [DllImport("dsp.dll")]
        private static extern int dspi_window_kaiser(ref dsp_struct dsp, double a, int scale_type);

        [DllImport("dsp.dll")]
        private static extern int dspfi_window_kaiser(ref dspf_struct dsp, float a, int scale_type);

        [DllImport("dsp.dll")]
        private static extern int dspi_window_sinc(ref dsp_struct dsp, double limit, double p, int scale_type);

        [DllImport("dsp.dll")]
        private static extern int dspfi_window_sinc(ref dspf_struct dsp, float limit, float p, int scale_type);

        [DllImport("dsp.dll")]
        private static extern int dspi_window_tukey(ref dsp_struct dsp, double alpha, int scale_type);

        [DllImport("dsp.dll")]
        private static extern int dspfi_window_tukey(ref dspf_struct dsp, float alpha, int scale_type);

        /// <summary>
        /// The EntryPoint names the export explicitly; it is the same as the method name, so the
        /// binding matches the default one.
        /// </summary>
        [DllImport("dsp.dll", EntryPoint = "dspi_zero")]
        private static extern int dspi_zero(ref dsp_struct dsp);

        [DllImport("dsp.dll", EntryPoint = "dspfi_zero")]
        private static extern int dspfi_zero(ref dspf_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspi_zinter(ref dsp_struct dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfi_zinter(ref dspf_struct dsp);

        /// <summary>
        /// Used by Inplace_ZeroPad; new_points is passed on unchanged.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dspi_zpad(ref dsp_struct dsp, int new_points);

        [DllImport("dsp.dll")]
        private static extern int dspfi_zpad(ref dspf_struct dsp, int new_points);

        [DllImport("dsp.dll")]
        private static extern int dspi_zpad2(ref dsp_struct dsp, int new_points, int flags);

        [DllImport("dsp.dll")]
        private static extern int dspfi_zpad2(ref dspf_struct dsp, int new_points, int flags);

        // High-Level Operations
        [DllImport("dsp.dll")]
        private static extern int dsph_rsmp(ref dsp_struct dsp_in, ref dsp_struct dsp_out, ref dsp_struct tmp, ref dsph_rsmp_coef coef, ref dsph_rsmp_state state);

        /// <summary>
        /// Float version of the high-level resampler: input, output, temporary, coefficients, then
        /// the caller-held state, all passed by reference.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dspfh_rsmp(ref dspf_struct dsp_in, ref dspf_struct dsp_out, ref dspf_struct tmp, ref dspfh_rsmp_coef coef, ref dspfh_rsmp_state state);

        /// <summary>
        /// Averaging takes input, output and temporary structures, followed by type, count, total,
        /// weight and exp_count.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dsph_avg(ref dsp_struct dsp_in, ref dsp_struct dsp_out, ref dsp_struct tmp, int type, int count, int total, double weight, double exp_count);

        [DllImport("dsp.dll")]
        private static extern int dspfh_avg(ref dspf_struct dsp_in, ref dspf_struct dsp_out, ref dspf_struct tmp, int type, int count, int total, float weight, float exp_count);

        /// <summary>
        /// Correlation takes two inputs, the output and a temporary, then pts and zoom as ints.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dsph_corr(ref dsp_struct dsp_in1, ref dsp_struct dsp_in2, ref dsp_struct dsp_out, ref dsp_struct tmp, int pts, int zoom);

        [DllImport("dsp.dll")]
        private static extern int dspfh_corr(ref dspf_struct dsp_in1, ref dspf_struct dsp_in2, ref dspf_struct dsp_out, ref dspf_struct tmp, int pts, int zoom);

        /// <summary>
        /// High-level FFT: input, output, then length, ratio, window and control values.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dsph_fft(ref dsp_struct dsp_in, ref dsp_struct dsp_out, int fft_len, double fft_ratio, int wnd, int control);

        [DllImport("dsp.dll")]
        private static extern int dspfh_fft(ref dspf_struct dsp_in, ref dspf_struct dsp_out, int fft_len, float fft_ratio, int wnd, int control);

        // Misc Operations
        [DllImport("dsp.dll")]
        private static extern int dsp_append(ref dsp_struct this_dsp, ref dsp_struct source_dsp);

        /// <summary>
        /// The append routines take this vector first and the source second.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dspf_append(ref dspf_struct this_dsp, ref dspf_struct source_dsp);

        /// <summary>
        /// The comparison result comes back through res, separately from the status the function
        /// returns.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dsp_cmp(ref dsp_struct this_dsp, ref dsp_struct source_dsp, double delta, ref int res);

        [DllImport("dsp.dll")]
        private static extern int dspf_cmp(ref dspf_struct this_dsp, ref dspf_struct source_dsp, float delta, ref int res);

        /// <summary>
        /// Copy takes the destination first and the source second.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dsp_copy(ref dsp_struct this_dsp, ref dsp_struct source_dsp);

        [DllImport("dsp.dll")]
        private static extern int dspf_copy(ref dspf_struct this_dsp, ref dspf_struct source_dsp);

        /// <summary>
        /// Insertion takes the source first and the destination second, the reverse of copy and
        /// append.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dsp_insert_subvec(ref dsp_struct source_dsp, ref dsp_struct this_dsp, int start, int pts, int out_offset);

        [DllImport("dsp.dll")]
        private static extern int dspf_insert_subvec(ref dspf_struct source_dsp, ref dspf_struct this_dsp, int start, int pts, int out_offset);

        /// <summary>
        /// Interpolation takes four sources in the order 2, 3, 4, 1, then the destination and the
        /// flags; Misc_Interpolate passes them in exactly this order.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dsp_interp(ref dsp_struct source2_dsp, ref dsp_struct source3_dsp, ref dsp_struct source4_dsp, ref dsp_struct source1_dsp, ref dsp_struct this_dsp, int flags);

        [DllImport("dsp.dll")]
        private static extern int dspf_interp(ref dspf_struct source2_dsp, ref dspf_struct source3_dsp, ref dspf_struct source4_dsp, ref dspf_struct source1_dsp, ref dspf_struct this_dsp, int flags);

        /// <summary>
        /// There is a single version routine, with no float twin and no structure argument.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dsp_version();

        /// <summary>
        /// The window queries write their result through a ref double and return only a status.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dsp_window_enbw(ref double enbw, int wnd, int points);

        [DllImport("dsp.dll")]
        private static extern int dsp_window2_enbw(ref double enbw, int wnd, int points, double len);

        [DllImport("dsp.dll")]
        private static extern int dsp_window_metric(ref double val, int metric, int wnd, int points, double len);

        /// <summary>
        /// Scale queries take the window, the scale type and the point count, with the result
        /// written through the first argument.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dsp_window_scale(ref double scale, int wnd, int scale_type, int points);

        [DllImport("dsp.dll")]
        private static extern int dsp_window2_scale(ref double scale, int wnd, int scale_type, int points, double len);

        /// <summary>
        /// The dspu routines read the first structure and write the second.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dspu_magsq(ref dsp_struct source_dsp, ref dsp_struct out_dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfu_magsq(ref dspf_struct source_dsp, ref dspf_struct out_dsp);

        [DllImport("dsp.dll")]
        private static extern int dspu_mag(ref dsp_struct source_dsp, ref dsp_struct out_dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfu_mag(ref dspf_struct source_dsp, ref dspf_struct out_dsp);

        [DllImport("dsp.dll")]
        private static extern int dspu_sqrt(ref dsp_struct source_dsp, ref dsp_struct out_dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfu_sqrt(ref dspf_struct source_dsp, ref dspf_struct out_dsp);

        /// <summary>
        /// Sub-vector extraction takes a start and a point count after the two structures.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dspu_subvec(ref dsp_struct source_dsp, ref dsp_struct out_dsp, int start, int pts);

        [DllImport("dsp.dll")]
        private static extern int dspfu_subvec(ref dspf_struct source_dsp, ref dspf_struct out_dsp, int start, int pts);

        [DllImport("dsp.dll")]
        private static extern int dspu_zinter(ref dsp_struct source_dsp, ref dsp_struct out_dsp, double scale);

        [DllImport("dsp.dll")]
        private static extern int dspfu_zinter(ref dspf_struct source_dsp, ref dspf_struct out_dsp, float scale);

        /// <summary>
        /// The dspd filter routines take source, output, any parameters, and a state structure
        /// last, which holds history from one block to the next.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dspd_deci(ref dsp_struct source_dsp, ref dsp_struct this_dsp, int deci, ref dsp_struct state);

        [DllImport("dsp.dll")]
        private static extern int dspfd_deci(ref dspf_struct source_dsp, ref dspf_struct this_dsp, int deci, ref dspf_struct state);

        [DllImport("dsp.dll")]
        private static extern int dspd_fir(ref dsp_struct source_dsp, ref dsp_struct this_dsp, ref dsp_struct coef, ref dsp_struct state);

        [DllImport("dsp.dll")]
        private static extern int dspfd_fir(ref dspf_struct source_dsp, ref dspf_struct this_dsp, ref dspf_struct coef, ref dspf_struct state);

        [DllImport("dsp.dll")]
        private static extern int dspd_hwfilt(ref dsp_struct source_dsp, ref dsp_struct this_dsp, int type, ref dsp_struct state);

        [DllImport("dsp.dll")]
        private static extern int dspfd_hwfilt(ref dspf_struct source_dsp, ref dspf_struct this_dsp, int type, ref dspf_struct state);

        /// <summary>
        /// Resampling takes lookup flags, a coefficient structure, the ratio and the state, in that
        /// order after source and output.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dspd_rsmp(ref dsp_struct source_dsp, ref dsp_struct this_dsp, int flags, ref dsp_struct coef, double ratio, ref dsp_struct state);

        [DllImport("dsp.dll")]
        private static extern int dspfd_rsmp(ref dspf_struct source_dsp, ref dspf_struct this_dsp, int flags, ref dspf_struct coef, float ratio, ref dspf_struct state);

        [DllImport("dsp.dll")]
        private static extern int dspd_rsmp2(ref dsp_struct source_dsp, ref dsp_struct this_dsp, int flags, int type, double ratio, ref dsp_struct state);

        [DllImport("dsp.dll")]
        private static extern int dspfd_rsmp2(ref dspf_struct source_dsp, ref dspf_struct this_dsp, int flags, int type, float ratio, ref dspf_struct state);

        /// <summary>
        /// odd and anti are ints, supplied by IntVal in DigFilter_SymFir.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dspd_sfir(ref dsp_struct source_dsp, ref dsp_struct this_dsp, ref dsp_struct coef, int odd, int anti, ref dsp_struct state);

        [DllImport("dsp.dll")]
        private static extern int dspfd_sfir(ref dspf_struct source_dsp, ref dspf_struct this_dsp, ref dspf_struct coef, int odd, int anti, ref dspf_struct state);

        [DllImport("dsp.dll")]
        private static extern int dspd_sfir_deci(ref dsp_struct source_dsp, ref dsp_struct this_dsp, ref dsp_struct coef, int odd, int anti, int deci, ref dsp_struct state);

        [DllImport("dsp.dll")]
        private static extern int dspfd_sfir_deci(ref dspf_struct source_dsp, ref dspf_struct this_dsp, ref dspf_struct coef, int odd, int anti, int deci, ref dspf_struct state);

        /// <summary>
        /// The dsps statistics take the source first and write the result into the second
        /// structure.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dsps_excess(ref dsp_struct source_dsp, ref dsp_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfs_excess(ref dspf_struct source_dsp, ref dspf_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dsps_gmean(ref dsp_struct source_dsp, ref dsp_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfs_gmean(ref dspf_struct source_dsp, ref dspf_struct this_dsp);

        /// <summary>
        /// The histogram adds start, delta and a point count after the two structures.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dsps_hist(ref dsp_struct source_dsp, ref dsp_struct this_dsp, double start, double delta, int points);

        [DllImport("dsp.dll")]
        private static extern int dspfs_hist(ref dspf_struct source_dsp, ref dspf_struct this_dsp, float start, float delta, int points);

        [DllImport("dsp.dll")]
        private static extern int dsps_hmean(ref dsp_struct source_dsp, ref dsp_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfs_hmean(ref dspf_struct source_dsp, ref dspf_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dsps_lin_regres(ref dsp_struct source_dsp, ref dsp_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfs_lin_regres(ref dspf_struct source_dsp, ref dspf_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dsps_lin_regres2(ref dsp_struct source_dsp, ref dsp_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfs_lin_regres2(ref dspf_struct source_dsp, ref dspf_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dsps_magsq_sum(ref dsp_struct source_dsp, ref dsp_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfs_magsq_sum(ref dspf_struct source_dsp, ref dspf_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dsps_max(ref dsp_struct source_dsp, ref dsp_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfs_max(ref dspf_struct source_dsp, ref dspf_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dsps_mean(ref dsp_struct source_dsp, ref dsp_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfs_mean(ref dspf_struct source_dsp, ref dspf_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dsps_median(ref dsp_struct source_dsp, ref dsp_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfs_median(ref dspf_struct source_dsp, ref dspf_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dsps_min(ref dsp_struct source_dsp, ref dsp_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfs_min(ref dspf_struct source_dsp, ref dspf_struct this_dsp);

        /// <summary>
        /// The complex polynomial solver takes the real and imaginary parts of a starting guess.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dsps_pcsolve(ref dsp_struct source_dsp, ref dsp_struct this_dsp, double guess_re, double guess_im);

        [DllImport("dsp.dll")]
        private static extern int dspfs_pcsolve(ref dspf_struct source_dsp, ref dspf_struct this_dsp, float guess_re, float guess_im);

        /// <summary>
        /// Peak search takes a flags int and a location int after the structures.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dsps_peak(ref dsp_struct source_dsp, ref dsp_struct this_dsp, int flags, int loc);

        [DllImport("dsp.dll")]
        private static extern int dspfs_peak(ref dspf_struct source_dsp, ref dspf_struct this_dsp, int flags, int loc);

        /// <summary>
        /// Polynomial evaluation takes the point x at which to evaluate.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dsps_peval(ref dsp_struct source_dsp, ref dsp_struct this_dsp, double x);

        [DllImport("dsp.dll")]
        private static extern int dspfs_peval(ref dspf_struct source_dsp, ref dspf_struct this_dsp, float x);

        [DllImport("dsp.dll")]
        private static extern int dsps_pop_stddev(ref dsp_struct source_dsp, ref dsp_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfs_pop_stddev(ref dspf_struct source_dsp, ref dspf_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dsps_pop_var(ref dsp_struct source_dsp, ref dsp_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfs_pop_var(ref dspf_struct source_dsp, ref dspf_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dsps_proots(ref dsp_struct source_dsp, ref dsp_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfs_proots(ref dspf_struct source_dsp, ref dspf_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dsps_psolve(ref dsp_struct source_dsp, ref dsp_struct this_dsp, double guess);

        /// <summary>
        /// This float routine declares a double guess; Stat_PolySolve passes a FltVal result, which
        /// C# widens back to double for the call.
        /// </summary>
        [DllImport("dsp.dll")]
        private static extern int dspfs_psolve(ref dspf_struct source_dsp, ref dspf_struct this_dsp, double guess);

        [DllImport("dsp.dll")]
        private static extern int dsps_rms(ref dsp_struct source_dsp, ref dsp_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfs_rms(ref dspf_struct source_dsp, ref dspf_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dsps_samp_stddev(ref dsp_struct source_dsp, ref dsp_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfs_samp_stddev(ref dspf_struct source_dsp, ref dspf_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dsps_samp_var(ref dsp_struct source_dsp, ref dsp_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfs_samp_var(ref dspf_struct source_dsp, ref dspf_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dsps_skew(ref dsp_struct source_dsp, ref dsp_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfs_skew(ref dspf_struct source_dsp, ref dspf_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dsps_sum(ref dsp_struct source_dsp, ref dsp_struct this_dsp);

        [DllImport("dsp.dll")]
        private static extern int dspfs_sum(ref dspf_struct source_dsp, ref dspf_struct this_dsp);
        #endregion PInvoke Methods

        // Routines that are used during startup to call back with the two allocation
        // routines.
        #region Private Methods

        private static void DspFAlloc(ref dspf_struct dsp)
        {
            // This is called from within the DSP code
            int elementCount;

            // Is of this vector?
            if (dsp.extra != IntPtr.Zero)
            {
                // dsp.extra holds the 1-based registry index written by DspFromVector.
                DspVector v = OperandFromInx((int)dsp.extra);

                // The buffer is released only when it differs from the pinned managed buffer.
                // Passing a pinned array's address to FreeHGlobal would corrupt the process heap.
                if (dsp.alloc > 0 && v._dataPtr != dsp.data)
                {
                    // Not using internal data, so free it
                    Marshal.FreeHGlobal(dsp.data);
                }

                // Sizes are counted in elements: complex data stores interleaved re/im pairs. For
                // example, 100 complex points are 200 floats, which is 800 bytes.
                elementCount = dsp.points;

                // Only a complex value of exactly 1 doubles the element count; any other value
                // sizes the block as real data.
                if (dsp.complex == 1)
                {
                    elementCount *= 2;
                }

                // AllocHGlobal throws OutOfMemoryException on failure. That exception is raised
                // inside a native callback.
                dsp.data = Marshal.AllocHGlobal(elementCount * sizeof(float));
            }
            else
            {
                // Not one of our own vectors, so just free what was there previously
                if (dsp.alloc > 0)
                {
                    // For a structure not built by this class, any buffer with alloc > 0 is taken
                    // to be one this side handed out earlier.
                    Marshal.FreeHGlobal(dsp.data);
                }

                // Foreign structures are sized exactly as registered ones are: points, doubled for
                // complex, times four bytes.
                elementCount = dsp.points;

                if (dsp.complex == 1)
                {
                    elementCount *= 2;
                }

                // Only data is set here; points, complex and alloc stay as the library set them.
                dsp.data = Marshal.AllocHGlobal(elementCount * sizeof(float));
            }
        }

        /// <summary>
        /// Float reallocation callback. It allocates a block for the new size, copies as much of
        /// the old contents as fits, frees the old buffer unless it is the pinned array, and leaves
        /// the new block in dsp.data. For example, 100 old real points resized to 150 complex
        /// points give 300 new floats, and the first 100 floats, 400 bytes, are copied.
        /// </summary>
        private static void DspFRealloc(ref dspf_struct dsp, int old_pts, int old_cplx)
        {
            // This is called from within the DSP code
            int elementCount;

            // Is one of this vector?
            if (dsp.extra != IntPtr.Zero)
            {
                // Same lookup as DspFAlloc; the registry entry must still be live while the
                // library runs.
                DspVector v = OperandFromInx((int)dsp.extra);

                // Determine new size needed
                elementCount = dsp.points;

                // dsp.points and dsp.complex already describe the new size; the old size arrives
                // separately through old_pts and old_cplx.
                if (dsp.complex == 1)
                {
                    elementCount *= 2;
                }

                // Try to allocate something but may still fail
                IntPtr newData = IntPtr.Zero;

                // A zero-point result leaves data as IntPtr.Zero rather than allocating an empty
                // block.
                if (elementCount > 0)
                {
                    // The new block is allocated before the old one is freed, so the old pointer
                    // is still valid if allocation throws.
                    newData = Marshal.AllocHGlobal(elementCount * sizeof(float));
                }

                // Keep the old contents that fit in the new block, which exists when keep > 0
                int keep = Math.Min(old_pts * ((old_cplx == 1) ? 2 : 1), elementCount);

                // Both conditions are needed: a null old buffer has nothing to copy, and keep is 0
                // whenever either the old or the new size is 0.
                if (dsp.data != IntPtr.Zero && keep > 0)
                {
                    // MemoryCopy is given keep times four bytes as both the destination size and
                    // the amount, so exactly keep floats move.
                    unsafe { Buffer.MemoryCopy((void*)dsp.data, (void*)newData, keep * sizeof(float), keep * sizeof(float)); }
                }

                // Free allocated data
                if (dsp.data != IntPtr.Zero && v._dataPtr != dsp.data)
                {
                    // Not using internal data, so free it
                    Marshal.FreeHGlobal(dsp.data);
                }

                // The new block, holding the old contents, is handed back.
                dsp.data = newData;
            }
            else
            {
                // Determine new size needed
                elementCount = dsp.points;

                // Sizing in the foreign branch follows the same complex rule as the registered
                // branch.
                if (dsp.complex == 1)
                {
                    elementCount *= 2;
                }

                // Foreign buffers are grown in place with ReAllocHGlobal. This branch never sees
                // the pinned managed array, because such structures have extra == 0.
                if (dsp.data != IntPtr.Zero)
                {
                    // If these structures have data in common with a vector
                    // then re-calling ReAllocHGlobal will result in AutoApplication
                    // being terminated.
                    dsp.data = Marshal.ReAllocHGlobal(
                        dsp.data,
                        new IntPtr(elementCount * sizeof(float)));
                }
                else
                {
                    // With no previous buffer, a plain allocation is used instead of a
                    // reallocation.
                    dsp.data = Marshal.AllocHGlobal(elementCount * sizeof(float));
                }
            }
        }

        /// <summary>
        /// Float release callback. For a registered vector it frees dsp.data unless that is the
        /// pinned array; for any structure with a zero extra field it frees dsp.data
        /// unconditionally.
        /// </summary>
        private static void DspFFree(ref dspf_struct dsp)
        {
            // This is called from within the DSP code
            if (dsp.extra != IntPtr.Zero)
            {
                // The registry must still hold the vector here, because its pinned address decides
                // whether the buffer may be freed.
                DspVector operand = OperandFromInx((int)dsp.extra);

                // A pinned managed buffer is left alone. Only memory handed out by the allocation
                // callbacks is released.
                if (operand._dataPtr != dsp.data)
                {
                    // We didn't allocate user memory in DspFAlloc, so free it
                    Marshal.FreeHGlobal(dsp.data);
                }
            }
            else
            {
                // Not allocated by our Alloc function, so free it
                Marshal.FreeHGlobal(dsp.data);
            }
        }

        /// <summary>
        /// Double allocation callback with the same flow as DspFAlloc: release any buffer the
        /// library was using that is not the pinned array, then allocate points, doubled for
        /// complex, times eight bytes and store the block in dsp.data.
        /// </summary>
        private static void DspAlloc(ref dsp_struct dsp)
        {
            // This is called from within the DSP code
            int elementCount;

            // Is of this vector?
            if (dsp.extra != IntPtr.Zero)
            {
                // This is the double-precision twin of DspFAlloc. Sizes use sizeof(double), so 100
                // complex points take 1600 bytes.
                DspVector v = OperandFromInx((int)dsp.extra);

                // Free only library-owned memory, never the pinned array.
                if (dsp.alloc > 0 && v._dataPtr != dsp.data)
                {
                    // Not using internal data, so free it
                    Marshal.FreeHGlobal(dsp.data);
                }

                // This counts elements, not bytes; the multiplication by sizeof(double) happens in
                // the allocation call.
                elementCount = dsp.points;

                if (dsp.complex == 1)
                {
                    elementCount *= 2;
                }

                // The new block is what DspToVector later sees as a changed pointer, copies out
                // into managed memory and frees.
                dsp.data = Marshal.AllocHGlobal(elementCount * sizeof(double));
            }
            else
            {
                // Not one of our own vectors, so just free what was there previously
                if (dsp.alloc > 0)
                {
                    // For foreign structures with alloc > 0 the previous buffer is released before
                    // the new allocation replaces the pointer.
                    Marshal.FreeHGlobal(dsp.data);
                }

                elementCount = dsp.points;

                if (dsp.complex == 1)
                {
                    elementCount *= 2;
                }

                dsp.data = Marshal.AllocHGlobal(elementCount * sizeof(double));
            }
        }

        /// <summary>
        /// Double reallocation callback, the twin of DspFRealloc. For example, 64 old complex
        /// points (128 doubles) resized to 100 real points give elementCount 100 and keep =
        /// min(128, 100) = 100, so 800 bytes are copied.
        /// </summary>
        private static void DspRealloc(ref dsp_struct dsp, int old_pts, int old_cplx)
        {
            // This is called from within the DSP code
            int elementCount;

            // Is one of this vector?
            if (dsp.extra != IntPtr.Zero)
            {
                // The registry must still hold this vector so its pinned address can be compared
                // with dsp.data below.
                DspVector v = OperandFromInx((int)dsp.extra);

                // Determine new size needed
                elementCount = dsp.points;
                if (dsp.complex == 1)
                {
                    elementCount *= 2;
                }

                // Try to allocate something but may still fail
                IntPtr newData = IntPtr.Zero;
                // Same rule as DspFRealloc: zero points leaves data as IntPtr.Zero.
                if (elementCount > 0)
                {
                    newData = Marshal.AllocHGlobal(elementCount * sizeof(double));
                }

                // old_cplx is tested against exactly 1, as dsp.complex is elsewhere in these
                // callbacks.
                int keep = Math.Min(old_pts * ((old_cplx == 1) ? 2 : 1), elementCount);

                if (dsp.data != IntPtr.Zero && keep > 0)
                {
                    // keep doubles are copied, with the byte count serving as both the size limit
                    // and the amount.
                    unsafe { Buffer.MemoryCopy((void*)dsp.data, (void*)newData, keep * sizeof(double), keep * sizeof(double)); }
                }

                // Free allocated data
                if (dsp.data != IntPtr.Zero && v._dataPtr != dsp.data)
                {
                    // Not using internal data, so free it
                    Marshal.FreeHGlobal(dsp.data);
                }

                // The structure now owns the new block. DspToVector will see that the pointer
                // changed, copy the data out and free it.
                dsp.data = newData;
            }
            else
            {
                // Determine new size needed
                elementCount = dsp.points;
                if (dsp.complex == 1)
                {
                    elementCount *= 2;
                }

                // Existing foreign buffers are resized with ReAllocHGlobal, which keeps their
                // contents up to the smaller of the two sizes.
                if (dsp.data != IntPtr.Zero)
                {
                    // If these structures have data in common with a vector
                    // then re-calling ReAllocHGlobal will result in AutoApplication
                    // being terminated.
                    dsp.data = Marshal.ReAllocHGlobal(
                        dsp.data,
                        new IntPtr(elementCount * sizeof(double)));
                }
                else
                {
                    dsp.data = Marshal.AllocHGlobal(elementCount * sizeof(double));
                }
            }
        }

        /// <summary>
        /// Double release callback with the same ownership test as DspFFree: a registered vector's
        /// pinned array is never released.
        /// </summary>
        private static void DspFree(ref dsp_struct dsp)
        {
            // This is called from within the DSP code

            // Is of this vector?
            if (dsp.extra != IntPtr.Zero)
            {
                DspVector operand = OperandFromInx((int)dsp.extra);

                // As in DspFFree, the pinned managed buffer is never released.
                if (operand._dataPtr != dsp.data)
                {
                    // We didn't allocate user memory in DspAlloc, so free it
                    Marshal.FreeHGlobal(dsp.data);
                }
            }
            else
            {
                // Not allocated by our Alloc function, so free it
                Marshal.FreeHGlobal(dsp.data);
            }
        }

        /// <summary>
        /// Starts the library and registers the six memory callbacks in a fixed order: double
        /// alloc, free and realloc, then float alloc, free and realloc. AddDspVector calls it under
        /// the registry lock when the registry is still empty.
        /// </summary>
        private static void DspInit()
        {
            // If library start-up fails, no callbacks are registered and the library keeps its own
            // allocation behaviour.
            if (dsp_lib_init() < 0)
            {
                return;
            }

            // The delegates are held in static fields so the garbage collector cannot collect them
            // while native code still holds their function pointers.
            cbDspAlloc = new DspAllocDelegate(DspAlloc);
            // All six delegates are created before any registration, so every callback field is
            // set even if a registration call below fails.
            cbDspFree = new DspFreeDelegate(DspFree);
            cbDspRealloc = new DspReallocDelegate(DspRealloc);
            cbDspFAlloc = new DspFAllocDelegate(DspFAlloc);
            cbDspFFree = new DspFFreeDelegate(DspFFree);
            cbDspFRealloc = new DspFReallocDelegate(DspFRealloc);

            // Registration stops at the first failure, so a later callback may stay unregistered
            // while earlier ones are active.
            if (dsp_lib_alloc(cbDspAlloc, IntPtr.Zero) < 0)
            {
                return;
            }

            if (dsp_lib_free(cbDspFree, IntPtr.Zero) < 0)
            {
                return;
            }

            if (dsp_lib_realloc(cbDspRealloc, IntPtr.Zero) < 0)
            {
                return;
            }

            if (dspf_lib_alloc(cbDspFAlloc, IntPtr.Zero) < 0)
            {
                return;
            }

            if (dspf_lib_free(cbDspFFree, IntPtr.Zero) < 0)
            {
                return;
            }

            // The return value of the last registration is not checked.
            dspf_lib_realloc(cbDspFRealloc, IntPtr.Zero);
        }

        #endregion Private Methods

        // Internal Variables
        #region Members

        internal Array _data;
        /// <summary>
        /// This is the element type, typeof(float) or typeof(double). It chooses between the dspf_*
        /// and dsp_* entry points.
        /// </summary>
        internal Type _type;
        /// <summary>
        /// Decides whether elements are read as interleaved real/imaginary pairs; when true,
        /// MaxPoints is half of Count.
        /// </summary>
        internal bool _isComplex;
        /// <summary>
        /// The offset is the element index into _data where this vector starts; it is non-zero for
        /// array segments.
        /// </summary>
        internal int _offset;
        /// <summary>
        /// The length is the element count from _offset. For complex data it is twice the number of
        /// points available.
        /// </summary>
        internal int _length;
        /// <summary>
        /// The point count can be lower than MaxPoints. The Points getter clamps it when reading.
        /// </summary>
        internal int _points;
        /// <summary>
        /// The sample spacing is copied into dsp.delta for each call and read back from it
        /// afterwards.
        /// </summary>
        internal double _delta;
        /// <summary>
        /// Ids are taken from s_count at construction, so the first vector created gets 1.
        /// </summary>
        internal int _id;
        /// <summary>
        /// Set only by the segment constructors and SetData overloads, after init; DspToVector
        /// resizes it when the library substitutes a buffer.
        /// </summary>
        internal ArraySegmentEx<float> _segFloat;
        /// <summary>
        /// Double counterpart of _segFloat. Every code path that sets one segment field first
        /// clears both, so at most one is non-null.
        /// </summary>
        internal ArraySegmentEx<double> _segDouble;
        /// <summary>
        /// This is the address given to the library. It is compared with dsp.data afterwards to
        /// tell whether the library replaced the buffer.
        /// </summary>
        internal IntPtr _dataPtr;
        /// <summary>
        /// The handle is valid only between DspFromVector and DspToVector.
        /// </summary>
        internal GCHandle _handle;

        /// <summary>
        /// This registry maps dsp.extra indices (slot + 1) to vectors, so the static allocation
        /// callbacks can find the vector that owns a buffer.
        /// </summary>
        private static ArrayList s_myOperands = new ArrayList();
        /// <summary>
        /// This lock serialises read-modify-write of the shared DFT flag word.
        /// </summary>
        private static object s_flagLock = new object();
        /// <summary>
        /// The id counter, advanced with Interlocked.Increment so that vectors constructed on
        /// different threads still get distinct ids.
        /// </summary>
        private static int s_count = 0;
        /// <summary>
        /// The six callback fields stay null until DspInit runs and then hold the delegates for the
        /// life of the process.
        /// </summary>
        private static DspAllocDelegate cbDspAlloc = null;
        private static DspFreeDelegate cbDspFree = null;
        private static DspReallocDelegate cbDspRealloc = null;
        private static DspFAllocDelegate cbDspFAlloc = null;
        private static DspFFreeDelegate cbDspFFree = null;
        private static DspFReallocDelegate cbDspFRealloc = null;

        #endregion Members

        // Infrastructure
        #region Ctor Destructor

        ~DspVector()
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose all parameter to false is probaly very close.
            Dispose(false);
        }

        /// <summary>
        /// Managed state is reset only when called from Dispose. The finalizer path must not touch
        /// other managed objects.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // With disposing true, Clear drops the data reference and resets shape and delta; the
            // finalizer passes false and skips that step.
            if (disposing)
            {
                // Get rid of managed resources.
                Clear();
            }

            // Clean-up the memory used by the dsp.dll
            ClearBuffers();
        }

        /// <summary>
        /// Calling Dispose again repeats the same reset on an already empty vector.
        /// </summary>
        public virtual void Dispose()
        {
            // Take yourself off of the Finalization queue
            // to avoid finalization execution (GC).
            Dispose(true);
            // Dispose has already done the finalizer's work.
            GC.SuppressFinalize(this);
        }

        // Construction
        public DspVector()
        {
            // A parameterless vector has no data, is real and of type double, and has delta 1.0.
            init(true, null, false, 1.0);
        }

        public DspVector(Type type)
        {
            // init runs first with no data, which sets _type to double; the checks below then
            // replace it with the requested element type.
            init(true, null, false, 1.0);

            // Both array types and element types are accepted. Either way, _type ends up as the
            // element type.
            if (
                type != typeof(double[])
                && type != typeof(float[])
                && type != typeof(double)
                && type != typeof(float))
            {
                throw new System.ArgumentException("type must be double or float");
            }

            // float[] and float both select float; the remaining accepted types fall through to
            // double.
            if (type == typeof(float[]) || type == typeof(float))
            {
                _type = typeof(float);
            }
            else
            {
                _type = typeof(double);
            }
        }

        public DspVector(Array data)
        {
            // Points default to the whole array, which for real data is its full length.
            init(true, data, false, 1.0);
        }

        public DspVector(Array data, bool isComplex)
        {
            // For complex data the point count is half the array length, rounding down.
            init(true, data, isComplex, 1.0);
        }

        public DspVector(Array data, bool isComplex, int points)
        {
            // points is clamped to the range 0..capacity by init.
            init(true, data, isComplex, points, 1.0);
        }

        public DspVector(Array data, bool isComplex, int points, double delta)
        {
            // Same as the previous constructor, with an explicit delta instead of 1.0.
            init(true, data, isComplex, points, delta);
        }

        /// <summary>
        /// Passing typeof(float) creates a float[]. Passing an array type such as typeof(float[])
        /// would create a jagged array, and a negative points value makes Array.CreateInstance
        /// throw before init runs.
        /// </summary>
        public DspVector(Type type, bool isComplex, int points)
        {
            // The array holds interleaved pairs for complex data. For example, 512 complex points
            // need 1024 elements.
            int lCount = points * ((isComplex) ? 2 : 1);

            // Array.CreateInstance accepts any type here. The init call rejects arrays that are
            // not double[] or float[].
            init(true, Array.CreateInstance(type, lCount), isComplex, points, 1.0);
        }

        public DspVector(Type type, bool isComplex, int points, double delta)
        {
            int lCount = points * ((isComplex) ? 2 : 1);

            // Same allocation as the previous constructor, with an explicit delta.
            init(true, Array.CreateInstance(type, lCount), isComplex, points, delta);
        }

        public DspVector(ArraySegmentEx<float> data, bool isComplex, int points, double delta)
        {
            // The vector views the segment's backing array from InnerLowerBound. The segment is
            // kept so DspToVector can resize it in place.
            init(
                true,
                data.InnerArray(),
                data.InnerLowerBound,
                data.Length,
                isComplex,
                points,
                delta);
            // This is set after init because init clears both segment fields.
            _segFloat = data;
        }

        /// <summary>
        /// Same segment handling as the previous constructor, with delta 1.0.
        /// </summary>
        public DspVector(ArraySegmentEx<float> data, bool isComplex, int points)
        {
            init(
                true,
                data.InnerArray(),
                data.InnerLowerBound,
                data.Length,
                isComplex,
                points,
                1.0);
            _segFloat = data;
        }

        /// <summary>
        /// Points are inferred from the segment length by the init overload that takes no point
        /// count.
        /// </summary>
        public DspVector(ArraySegmentEx<float> data, bool isComplex)
        {
            init(
                true,
                data.InnerArray(),
                data.InnerLowerBound,
                data.Length,
                isComplex,
                1.0);
            _segFloat = data;
        }

        /// <summary>
        /// A segment given on its own is treated as real, so every element is a point.
        /// </summary>
        public DspVector(ArraySegmentEx<float> data)
        {
            init(
                true,
                data.InnerArray(),
                data.InnerLowerBound,
                data.Length,
                false,
                1.0);
            _segFloat = data;
        }

        /// <summary>
        /// The double-segment constructors mirror the float ones and set _segDouble instead.
        /// </summary>
        public DspVector(ArraySegmentEx<double> data, bool isComplex, int points, double delta)
        {
            init(
                true,
                data.InnerArray(),
                data.InnerLowerBound,
                data.Length,
                isComplex,
                points,
                delta);
            _segDouble = data;
        }

        public DspVector(ArraySegmentEx<double> data, bool isComplex, int points)
        {
            init(
                true,
                data.InnerArray(),
                data.InnerLowerBound,
                data.Length,
                isComplex,
                points,
                1.0);
            _segDouble = data;
        }

        public DspVector(ArraySegmentEx<double> data, bool isComplex)
        {
            init(
                true,
                data.InnerArray(),
                data.InnerLowerBound,
                data.Length,
                isComplex,
                1.0);
            _segDouble = data;
        }

        public DspVector(ArraySegmentEx<double> data)
        {
            init(
                true,
                data.InnerArray(),
                data.InnerLowerBound,
                data.Length,
                false,
                1.0);
            _segDouble = data;
        }

        #endregion Ctor Destructor

        #region Properties

        /// <summary>
        /// Data is unmanaged Array
        /// </summary>
        public Array Data
        {
            // Returns the backing array itself, which for a segment can include elements before
            // Offset and after Offset + Count.
            get
            {
                return _data;
            }
        }

        /// <summary>
        /// Data is ArraySegmentEx<float>, may return null if not ArraySegmentEx<float>
        /// </summary>
        public ArraySegmentEx<float> ArraySegmentFloat
        {
            get
            {
                return _segFloat;
            }
        }

        /// <summary>
        /// Data is ArraySegmentEx<double>, may return null if not ArraySegmentEx<double>
        /// </summary>
        public ArraySegmentEx<double> ArraySegmentDouble
        {
            get
            {
                return _segDouble;
            }
        }

        public bool IsArraySegment
        {
            get
            {
                // This is true when the data came from an ArraySegmentEx and has not since been
                // converted by ConvertTo.
                return _segFloat != null || _segDouble != null;
            }
        }

        /// <summary>
        /// Static and independent of any vector: it queries the double library's flag word directly
        /// on each read.
        /// </summary>
        public static bool CanAccelerate
        {
            get
            {
                // The capability bit reports whether acceleration is available; IsAccelerate
                // reports whether it is switched on.
                int pflags = 0;
                int apistatus = dsp_dft_get_flags(ref pflags);
                // A failed query reads as false rather than throwing.
                return apistatus == 0 && (pflags & 4096) != 0;
            }
        }

        public static bool IsAccelerate
        {
            get
            {
                int pflags = 0;
                int apistatus = dsp_dft_get_flags(ref pflags);
                // IsAccelerate tests a different bit of the same word, the one its own setter sets
                // and clears.
                return apistatus == 0 && (pflags & 8192) != 0;
            }
            set
            {
                // The get-modify-set sequence runs under s_flagLock so two setters cannot
                // overwrite each other's bit. The read-only getters do not take the lock.
                Monitor.Enter(s_flagLock);

                try
                {
                    int pflags = 0;
                    int apistatus = dsp_dft_get_flags(ref pflags);

                    // If the flags cannot be read, the setter does nothing and raises no error.
                    if (apistatus == 0)
                    {
                        if (value)
                        {
                            // Setting true ORs in the bit and leaves every other bit of the word
                            // as it was read.
                            pflags |= 8192;
                        }
                        else
                        {
                            // Clearing uses the complement mask, so only this one bit changes.
                            pflags &= ~8192;
                        }

                        // The same flag word is written to both the double and the float
                        // libraries, which keeps the two precisions in step.
                        dsp_dft_set_flags(pflags);
                        dspf_dft_set_flags(pflags);
                    }
                }
                finally
                {
                    Monitor.Exit(s_flagLock);
                }
            }
        }

        /// <summary>
        /// Works like IsAccelerate on a separate bit of the same flag word and takes the same lock
        /// in its setter.
        /// </summary>
        public static bool IsCache
        {
            get
            {
                int pflags = 0;
                int apistatus = dsp_dft_get_flags(ref pflags);
                return apistatus == 0 && (pflags & 16384) != 0;
            }
            set
            {
                Monitor.Enter(s_flagLock);

                try
                {
                    int pflags = 0;
                    int apistatus = dsp_dft_get_flags(ref pflags);

                    if (apistatus == 0)
                    {
                        if (value)
                        {
                            pflags |= 16384;
                        }
                        else
                        {
                            pflags &= ~16384;
                        }

                        // Both libraries receive the updated word, as in the IsAccelerate setter.
                        dsp_dft_set_flags(pflags);
                        dspf_dft_set_flags(pflags);
                    }
                }
                finally
                {
                    Monitor.Exit(s_flagLock);
                }
            }
        }

        public bool IsComplex
        {
            get
            {
                return _isComplex;
            }
            set
            {
                // Only the flag changes; the data is not converted, so the same elements are
                // simply read as pairs or as single values afterwards.
                _isComplex = value;
                // Switching to complex halves MaxPoints, so Points is clamped. For example, 1024
                // elements holding 1000 real points become 512 complex points.
                if (_points > MaxPoints)
                {
                    _points = MaxPoints;
                }
            }
        }

        /// <summary>
        /// Delta is stored as a double; float operations pass it narrowed to float and read the
        /// float result back.
        /// </summary>
        public double Delta
        {
            get
            {
                return _delta;
            }
            set
            {
                _delta = value;
            }
        }

        /// <summary>
        /// Setting Offset moves the start within _data without changing _length or _points, so
        /// Offset + Count must still fit inside the array before the next operation pins it.
        /// </summary>
        public int Offset
        {
            get
            {
                return _offset;
            }
            set
            {
                _offset = value;
            }
        }

        /// <summary>
        /// Count is the element length from Offset; setting it allocates a new array of _type and
        /// copies the valid points across. For example, 8 complex points with a new Count of 11
        /// give 5 whole pairs, so 10 elements are copied, Count becomes 11 and Points becomes 5.
        /// </summary>
        public int Count
        {
            get
            {
                return _length;
            }
            set
            {
                int newCount = value;

                // A negative count is treated as 0, which leaves _data null.
                if (newCount < 0)
                {
                    newCount = 0;
                }

                Array newData = null;

                if (newCount > 0)
                {
                    // The new array uses the current element type, so resizing never changes a
                    // vector's precision.
                    newData = Array.CreateInstance(_type, newCount);
                }

                // This is the number of whole points the new buffer can hold. For example, a new
                // count of 11 complex elements gives 5 pairs, and the odd element is unused.
                int copyPairCount = newCount / ((_isComplex) ? 2 : 1);
                // copyPairCount is in points, not elements; the copy length is converted back to
                // elements in the Array.Copy call.
                int copyCount = copyPairCount;

                // The copy is limited to the points currently valid, not to the old buffer length.
                if (copyCount > Points)
                {
                    // Points already clamps to MaxPoints of the old buffer, so the copy never
                    // reads past the old data.
                    copyCount = Points;
                }

                if (newData != null)
                {
                    if (_data != null)
                    {
                        if (copyCount > 0)
                        {
                            // Copying starts at _offset, so a segment view is flattened into a
                            // fresh array starting at 0.
                            Array.Copy(
                                _data,
                                _offset,
                                newData,
                                0,
                                copyCount * ((_isComplex) ? 2 : 1));
                        }
                    }
                }

                // The new array is never a segment, yet the _segFloat and _segDouble fields are
                // not changed here.
                _data = newData;
                // The copy started at the old offset, so the new array's view starts at 0.
                _offset = 0;
                // A Count of 0 leaves _data null and _length 0.
                _length = (_data != null) ? _data.Length : 0;
                // Points shrink to fit the new buffer but never grow.
                if (_points > copyPairCount)
                {
                    _points = copyPairCount;
                }
            }
        }

        /// <summary>
        /// MaxPoints is the capacity in points: all of Count for real data and half of it for
        /// complex data, rounding down.
        /// </summary>
        public int MaxPoints
        {
            get
            {
                // For example, a Count of 1025 with complex data gives 512.
                return _length / ((_isComplex) ? 2 : 1);
            }
            set
            {
                // The point count is converted to elements. For example, 256 complex points need a
                // Count of 512.
                Count = value * ((_isComplex) ? 2 : 1);
            }
        }

        /// <summary>
        /// Points
        /// </summary>
        public int Points
        {
            get
            {
                // _points can go stale when _length shrinks, so the getter clamps on every read.
                if (_points <= MaxPoints)
                {
                    return _points;
                }

                return MaxPoints;
            }
            set
            {
                int newPoints = value;
                // The point count is clamped to the range 0..MaxPoints; it is never stored above
                // capacity.
                if (newPoints < 0)
                {
                    newPoints = 0;
                }

                if (newPoints > MaxPoints)
                {
                    newPoints = MaxPoints;
                }

                _points = newPoints;
            }
        }

        /// <summary>
        /// These thread settings are library-wide values, not properties of any vector, which is
        /// why they are static.
        /// </summary>
        public static int AccelerateThreadBlockTime
        {
            get
            {
                int threadBlockTime = 0;
                // A negative library status is reported as ArithmeticException, as everywhere else
                // in this class.
                int apistatus = dsp_kmp_get_blocktime(ref threadBlockTime);
                if (apistatus < 0)
                {
                    throw new ArithmeticException();
                }

                return threadBlockTime;
            }
            set
            {
                int apistatus = dsp_kmp_set_blocktime(value);

                if (apistatus < 0)
                {
                    throw new ArithmeticException();
                }
            }
        }

        /// <summary>
        /// Same pattern as AccelerateThreadBlockTime: a negative status throws ArithmeticException,
        /// otherwise the value is returned or written unchanged.
        /// </summary>
        public static int AccelerateMaximumThreads
        {
            get
            {
                int nthreads = 0;
                int apistatus = dsp_omp_get_max_threads(ref nthreads);

                if (apistatus < 0)
                {
                    throw new ArithmeticException();
                }

                return nthreads;
            }
            set
            {
                int apistatus = dsp_omp_set_num_threads(value);

                if (apistatus < 0)
                {
                    throw new ArithmeticException();
                }
            }
        }

        #endregion Properties

        // Conversion between this class and the DSP library structures
        #region Dsp Conversion

        internal unsafe void DspFromVector(ref dspf_struct dsp)
        {
            IntPtr dataPtr = IntPtr.Zero;

            // Pin the managed data so the DSP library can work on it directly; a vector given twice
            // to one call (as destination and source) is pinned once
            if (!_handle.IsAllocated || _handle.Target != _data)
            {
                // A fresh pin is needed when no handle exists or when _data has changed since the
                // last pin, for example after ConvertTo or the Count setter replaced the array.
                _handle = GCHandle.Alloc(_data, GCHandleType.Pinned);
            }
            // The pinned address is taken once per call. _offset is added in float units, so an
            // offset of 10 moves the pointer 40 bytes.
            float* basePtr = (float*)_handle.AddrOfPinnedObject().ToPointer();
            // This assumes _data is float[]. Callers pick this overload from _type, so every
            // operand must already have float data; the ArrayCheck helpers convert operands to
            // double when the types do not match.
            dataPtr = new IntPtr(basePtr + _offset);

            // _dataPtr remembers the address handed to the library; it is the key both for the
            // callbacks' ownership test and for DspToVector's check that the buffer was
            // substituted.
            _dataPtr = dataPtr;
            dsp.data = dataPtr;
            // alloc is the element count from the offset (Count), not the point count. The library
            // treats this as the buffer size available in place.
            dsp.alloc = Count;
            // Points is the clamped value, so the library is never told of more points than the
            // buffer holds.
            dsp.points = Points;
            // The library gets 1 or 0; on the way back DspToVector accepts any non-zero value as
            // complex.
            dsp.complex = IsComplex ? 1 : 0;
            // Delta is narrowed to float for the float structure.
            dsp.delta = (float)Delta;
            // Registering the vector lets the allocation callbacks recognise this buffer. Every
            // call must be paired with DspToVector, which unregisters it and unpins the array.
            dsp.extra = new IntPtr(AddDspVector(this));
        }

        /// <summary>
        /// Reverses DspFromVector after a library call: it unregisters the structure's index, reads
        /// back shape and delta, adopts any buffer the library substituted, and unpins the array.
        /// </summary>
        internal void DspToVector(ref dspf_struct dsp)
        {
            // The vector is unregistered first, so no later callback can match it.
            RemoveDspVector((int)dsp.extra);

            // A vector given twice to one call was already taken back from its first structure
            if (!_handle.IsAllocated)
            {
                // Returning here skips the shape read-back as well, so the result from the first
                // structure released is the one this vector keeps.
                return;
            }

            // Shape and delta are always taken from the library's result, even when the buffer was
            // kept.
            _isComplex = dsp.complex != 0;
            // _points is taken as the library wrote it; the Points getter clamps it if it exceeds
            // the buffer.
            _points = dsp.points;
            _delta = dsp.delta;

            // The library replaced the buffer, so take over its contents
            if (_dataPtr != dsp.data)
            {
                // All four fields are reset first so that no stale offset or length survives from
                // the old array, whichever branch follows.
                _dataPtr = IntPtr.Zero;
                _data = null;
                _offset = 0;
                _length = 0;

                // A replaced buffer with alloc 0 leaves the vector with no data.
                if (dsp.alloc > 0)
                {
                    float[] newData = null;

                    if (_segFloat != null)
                    {
                        // For segments, the backing segment is resized so that callers holding the
                        // segment see the result.
                        _segFloat.Resize(dsp.alloc);
                        newData = _segFloat.InnerArray();
                        // After Resize the vector views the segment again: its start is the
                        // segment's lower bound and Count is the segment's new length.
                        _offset = _segFloat.InnerLowerBound;
                        _length = _segFloat.Length;
                    }
                    else
                    {
                        // Without a segment, a new array of exactly dsp.alloc floats is created,
                        // starting at index 0.
                        newData = new float[dsp.alloc];
                        _offset = 0;
                        _length = newData.Length;
                    }

                    // dsp.alloc elements are copied to where the vector starts, which is the full
                    // buffer size and not just the points in use.
                    Marshal.Copy(dsp.data, newData, _offset, dsp.alloc);
                    _data = newData;
                    // The native block came from AllocHGlobal in a callback, so FreeHGlobal is the
                    // matching release.
                    Marshal.FreeHGlobal(dsp.data);
                    // alloc is reset so the structure no longer claims the freed block.
                    dsp.alloc = 0;
                }
            }

            // The original array is unpinned even when it was replaced, because the handle still
            // refers to it.
            _handle.Free();
        }

        /// <summary>
        /// Double version of DspFromVector: it pins the array, points the structure at element
        /// _offset, fills alloc, points, complex and delta, and registers this vector in dsp.extra.
        /// </summary>
        internal unsafe void DspFromVector(ref dsp_struct dsp)
        {
            IntPtr dataPtr = IntPtr.Zero;

            // Pin the managed data so the DSP library can work on it directly; a vector given twice
            // to one call (as destination and source) is pinned once
            if (!_handle.IsAllocated || _handle.Target != _data)
            {
                // Same re-pin rule as the float version: pin again only when there is no handle or
                // the array has changed.
                _handle = GCHandle.Alloc(_data, GCHandleType.Pinned);
            }
            // This is the double twin of the float overload; _offset is added in 8-byte units.
            double* basePtr = (double*)_handle.AddrOfPinnedObject().ToPointer();
            dataPtr = new IntPtr(basePtr + _offset);

            _dataPtr = dataPtr;
            dsp.data = dataPtr;
            // alloc is Count, the element length from the offset, not the point count.
            dsp.alloc = Count;
            dsp.points = Points;
            dsp.complex = IsComplex ? 1 : 0;
            // delta is passed without conversion here; the float overload narrows it to float.
            dsp.delta = Delta;
            // The index is stored as a pointer-sized integer, which the callbacks cast back to int
            // for the registry lookup.
            dsp.extra = new IntPtr(AddDspVector(this));
        }

        /// <summary>
        /// Double version of DspToVector, with the same steps in the same order.
        /// </summary>
        internal void DspToVector(ref dsp_struct dsp)
        {
            RemoveDspVector((int)dsp.extra);

            // Same early return for a vector whose handle an earlier structure in the same call
            // has already freed.
            if (!_handle.IsAllocated)
            {
                return;
            }

            // Shape and delta are read back exactly as in the float version.
            _isComplex = dsp.complex != 0;
            _points = dsp.points;
            _delta = dsp.delta;

            // The library replaced the buffer, so take over its contents
            if (_dataPtr != dsp.data)
            {
                _dataPtr = IntPtr.Zero;
                _data = null;
                _offset = 0;
                _length = 0;

                // The block is copied out only when the structure still claims a size; alloc is
                // reset after the block is freed.
                if (dsp.alloc > 0)
                {
                    double[] newData = null;

                    if (_segDouble != null)
                    {
                        // The same takeover as the float version, resizing the double segment.
                        _segDouble.Resize(dsp.alloc);
                        newData = _segDouble.InnerArray();
                        _offset = _segDouble.InnerLowerBound;
                        _length = _segDouble.Length;
                    }
                    else
                    {
                        newData = new double[dsp.alloc];
                        _offset = 0;
                        _length = newData.Length;
                    }

                    // Copies dsp.alloc doubles into the new array, starting at _offset.
                    Marshal.Copy(dsp.data, newData, _offset, dsp.alloc);
                    _data = newData;
                    Marshal.FreeHGlobal(dsp.data);
                    dsp.alloc = 0;
                }
            }

            // Unpinning matches the GCHandle.Alloc in DspFromVector.
            _handle.Free();
        }

        #endregion Dsp Conversion

        // Initialization Routines
        #region Private Methods

        private void exit()
        {
            ClearBuffers();
        }

        /// <summary>
        /// Central initialiser that every constructor, SetData overload and Clear funnel into. It
        /// checks the array type, sets _type from it, records offset and length, clamps points to
        /// 0..capacity, and clears both segment fields, so callers that wrap a segment must set
        /// theirs afterwards.
        /// </summary>
        private void init(bool isConstruct, Array data, int offset, int length, bool isComplex, int points, double delta)
        {
            // Only double[] and float[] are accepted; null is allowed and yields an empty double
            // vector.
            if (data != null && data.GetType() != typeof(double[]) && data.GetType() != typeof(float[]))
            {
                throw new System.ArgumentException("Array must be double or float");
            }

            if (isConstruct)
            {
                // Ids are assigned only when the object is constructed. SetData and Clear keep the
                // existing id.
                _id = Interlocked.Increment(ref s_count);
            }

            // Any address from an earlier call is forgotten; DspFromVector sets it again before
            // the next operation.
            _dataPtr = IntPtr.Zero;

            _data = data;
            _segFloat = null;
            _segDouble = null;

            // The offset is stored as given; only the segment constructors and segment SetData
            // overloads pass a non-zero value.
            _offset = offset;
            // With no data the length is forced to 0, whatever length was passed.
            _length = (_data != null) ? length : 0;

            if (_data != null && _data.GetType() == typeof(float[]))
            {
                _type = typeof(float);
            }
            else
            {
                // A null array defaults to double.
                _type = typeof(double);
            }

            _isComplex = isComplex;

            if (points < 0)
            {
                // Negative points become 0 before the capacity check.
                points = 0;
            }

            if (data != null)
            {
                // Points are capped to what the array holds. For example, 100 complex elements
                // hold at most 50 points.
                if (points > _length / ((_isComplex) ? 2 : 1))
                {
                    points = _length / ((_isComplex) ? 2 : 1);
                }
            }
            else if (points > 0)
            {
                // With no data, any positive point count collapses to 0.
                points = 0;
            }

            _points = points;

            _delta = delta;
        }

        /// <summary>
        /// Whole-array overload: offset 0 and a length equal to the array's length, or 0 for null.
        /// </summary>
        private void init(bool isConstruct, Array data, bool isComplex, int points, double delta)
        {
            init(isConstruct, data, 0, (data != null) ? data.Length : 0, isComplex, points, delta);
        }

        /// <summary>
        /// Overload without a point count; the count is inferred from the length below.
        /// </summary>
        private void init(bool isConstruct, Array data, int offset, int length, bool isComplex, double delta)
        {
            // If this is a complex series, then the number of valid points if half of the length
            int lPoints = 0;

            if (data != null)
            {
                // This overload infers points from the length. For example, 9 complex elements
                // give 4 points, and the odd element is ignored.
                lPoints = length / ((isComplex) ? 2 : 1);
            }

            // The computed points go to the main overload, which clamps them again against the
            // same length.
            init(isConstruct, data, offset, length, isComplex, lPoints, delta);
        }

        /// <summary>
        /// Whole-array overload that also infers the point count.
        /// </summary>
        private void init(bool isConstruct, Array data, bool isComplex, double delta)
        {
            init(isConstruct, data, 0, (data != null) ? data.Length : 0, isComplex, delta);
        }

        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// Replaces the data with a new array of the other precision, converting element by element
        /// from Offset. The ArrayCheck helpers call this to promote operands whose types differ.
        /// </summary>
        public void ConvertTo(Type type)
        {
            // Array types map to their element types, as in the constructors
            if (type == typeof(float[])) type = typeof(float);
            if (type == typeof(double[])) type = typeof(double);
            // Return quickly, if same type
            if (_type == type)
            {
                // Returning here also means a float vector asked for float[] stays as it is.
                return;
            }
            // Type check
            if (
                type != typeof(double)
                && type != typeof(float)
                && type != typeof(double[])
                && type != typeof(float[]))
            {
                // The check comes after the array-to-element mapping and the same-type return, so
                // only float and double can pass; any other type throws, even for an empty vector.
                throw new System.ArgumentException("Array must be double or float");
            }
            // This vector may have no data
            if (_data != null)
            {
                // Every element from _offset is converted, not only the valid points.
                int n = _length;

                // The new array is only as long as Count, so elements before Offset in a segment's
                // backing array are not copied.
                Array dest = Array.CreateInstance(type, n);

                if (type == typeof(double) || type == typeof(double[]))
                {
                    // In this branch the old data is float, because _type differs from the double
                    // target.
                    float[] itmp = _data as float[];
                    double[] otmp = dest as double[];

                    for (int i = 0; i < n; i++)
                    {
                        // Reading starts at _offset because a segment view starts inside the
                        // backing array.
                        otmp[i] = Convert.ToDouble(itmp[_offset + i]);
                    }
                }
                else
                {
                    float[] otmp = dest as float[];
                    double[] itmp = _data as double[];

                    for (int i = 0; i < n; i++)
                    {
                        // Converting double to float can round values, and values beyond float
                        // range become infinity.
                        otmp[i] = Convert.ToSingle(itmp[_offset + i]);
                    }
                }

                // The result is a new standalone array, so the segment links are dropped.
                _segDouble = null;
                _segFloat = null;

                // After conversion the vector starts at 0 in its own array and covers the whole of
                // it.
                _data = dest;
                _offset = 0;
                _length = _data.Length;
            }

            // _type is updated even when there is no data, so later operations pick the matching
            // library precision.
            _type = type;
        }

        public void Clear()
        {
            // Clear keeps the id and resets the vector to an empty, real, double vector with delta
            // 0.
            init(false, null, false, 0.0);
        }

        public void ClearBuffers() { }

        private static void ClearAllBuffers()
        {
            dsp_free_internal();
            dspf_free_internal();
        }

        /// <summary>
        /// Reuses this object with a new double array; _id and _delta stay as they were.
        /// </summary>
        public void SetData(double[] data, bool isComplex, int points)
        {
            // SetData keeps the current delta and id and replaces everything else.
            init(false, data, isComplex, points, _delta);
        }

        /// <summary>
        /// The point count is inferred: the whole array for real data, half of it for complex.
        /// </summary>
        public void SetData(double[] data, bool isComplex)
        {
            init(false, data, isComplex, _delta);
        }

        /// <summary>
        /// An array given on its own is taken as real.
        /// </summary>
        public void SetData(double[] data)
        {
            init(false, data, false, _delta);
        }

        /// <summary>
        /// The float overloads behave like the double ones and leave _type as float.
        /// </summary>
        public void SetData(float[] data, bool isComplex, int points)
        {
            init(false, data, isComplex, points, _delta);
        }

        public void SetData(float[] data, bool isComplex)
        {
            init(false, data, isComplex, _delta);
        }

        public void SetData(float[] data)
        {
            init(false, data, false, _delta);
        }

        public void SetData(ArraySegmentEx<float> data, bool isComplex, int points)
        {
            init(false, data.InnerArray(), data.InnerLowerBound, data.Length, isComplex, points, _delta);
            // This is set after init, which clears both segment fields.
            _segFloat = data;
        }

        /// <summary>
        /// Points are inferred from the segment length, as in the matching constructor.
        /// </summary>
        public void SetData(ArraySegmentEx<float> data, bool isComplex)
        {
            init(false, data.InnerArray(), data.InnerLowerBound, data.Length, isComplex, _delta);
            _segFloat = data;
        }

        public void SetData(ArraySegmentEx<float> data)
        {
            init(false, data.InnerArray(), data.InnerLowerBound, data.Length, false, _delta);
            _segFloat = data;
        }

        /// <summary>
        /// The double segment overloads mirror the float ones and keep _segDouble.
        /// </summary>
        public void SetData(ArraySegmentEx<double> data, bool isComplex, int points)
        {
            init(false, data.InnerArray(), data.InnerLowerBound, data.Length, isComplex, points, _delta);
            _segDouble = data;
        }

        public void SetData(ArraySegmentEx<double> data, bool isComplex)
        {
            init(false, data.InnerArray(), data.InnerLowerBound, data.Length, isComplex, _delta);
            _segDouble = data;
        }

        public void SetData(ArraySegmentEx<double> data)
        {
            init(false, data.InnerArray(), data.InnerLowerBound, data.Length, false, _delta);
            _segDouble = data;
        }

        /// <summary>
        /// Checks four operands against this vector. If all five element types already match,
        /// nothing changes; otherwise each float vector among them is converted to double, so the
        /// operation runs in double and the caller's vectors stay double afterwards.
        /// </summary>
        private void ArrayCheck5(DspVector src1, DspVector src2, DspVector src3, DspVector src4)
        {
            // All operands must be non-null. A null operand raises ArgumentException rather than a
            // NullReferenceException.
            if (src1 == null || src2 == null || src3 == null || src4 == null)
            {
                throw new System.ArgumentException("argument is null");
            }

            // Operands of mixed precision are all promoted to double, which changes the caller's
            // vectors in place.
            if (_type == src1._type && _type == src2._type && _type == src3._type && _type == src4._type)
            {
                return;
            }
            else
            {
                // If not all operand  types are the same then convert all to double
                if (_type != typeof(double))
                {
                    // Conversion happens per vector, so only those not already double are copied.
                    ConvertTo(typeof(double));
                }

                if (src1._type != typeof(double))
                {
                    src1.ConvertTo(typeof(double));
                }

                if (src2._type != typeof(double))
                {
                    src2.ConvertTo(typeof(double));
                }

                if (src3._type != typeof(double))
                {
                    src3.ConvertTo(typeof(double));
                }

                if (src4._type != typeof(double))
                {
                    src4.ConvertTo(typeof(double));
                }
            }
        }

        /// <summary>
        /// Three-operand form of the same rule, used by correlation and by the filters that take
        /// coefficients and state.
        /// </summary>
        private void ArrayCheck4(DspVector src1, DspVector src2, DspVector src3)
        {
            if (src1 == null || src2 == null || src3 == null)
            {
                throw new System.ArgumentException("argument is null");
            }

            if (_type == src1._type && _type == src2._type && _type == src3._type)
            {
                return;
            }
            else
            {
                // If not all operand  types are the same then convert all to double
                if (_type != typeof(double))
                {
                    ConvertTo(typeof(double));
                }

                if (src1._type != typeof(double))
                {
                    src1.ConvertTo(typeof(double));
                }

                if (src2._type != typeof(double))
                {
                    src2.ConvertTo(typeof(double));
                }

                if (src3._type != typeof(double))
                {
                    src3.ConvertTo(typeof(double));
                }
            }
        }

        /// <summary>
        /// Two-operand form, used by the binary operations, averaging, resampling and the filters
        /// that take only a source and a state.
        /// </summary>
        private void ArrayCheck3(DspVector src1, DspVector src2)
        {
            if (src1 == null || src2 == null)
            {
                throw new System.ArgumentException("argument is null");
            }

            if (_type == src1._type && _type == src2._type)
            {
                return;
            }
            else
            {
                // If not all operand  types are the same then convert all to double
                if (_type != typeof(double))
                {
                    ConvertTo(typeof(double));
                }

                if (src1._type != typeof(double))
                {
                    src1.ConvertTo(typeof(double));
                }

                if (src2._type != typeof(double))
                {
                    src2.ConvertTo(typeof(double));
                }
            }
        }

        /// <summary>
        /// Single-operand form. For example, a float destination with a double source converts the
        /// destination to double; a double destination with a float source converts the source
        /// instead.
        /// </summary>
        private void ArrayCheck2(DspVector src)
        {
            if (src == null)
            {
                throw new System.ArgumentException("argument is null");
            }

            if (_type == src._type)
            {
                return;
            }
            else
            {
                // if not all operand  types are the same then convert all to double
                if (_type != typeof(double))
                {
                    ConvertTo(typeof(double));
                }

                if (src._type != typeof(double))
                {
                    src.ConvertTo(typeof(double));
                }
            }
        }

        #endregion Public Methods

        #region "Internal Type Conversion Utilities"

        /// <summary>
        /// Protected against overflows
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        // Support routines that convert floats, integers, and booleans to/from doubles.
        // Floats are needed when invoking float versions of library functions, DSP library
        // routines use integer boolean representations in places, so we need to convert
        // to/from the C#/VB.NET boolean representation.
        internal static float FltVal(double value)
        {
            // Clamps a double into float range before narrowing. For example, 1e40 becomes
            // float.MaxValue and -1e40 becomes float.MinValue, the most negative float; NaN fails
            // both comparisons and is narrowed as NaN.
            if (value > float.MaxValue)
                return float.MaxValue;
            else if (value < float.MinValue)
                return float.MinValue;
            else
                return (float)value;
        }

        internal static int IntVal(bool value)
        {
            // The library takes booleans as ints: 1 for true, 0 for false.
            return (value) ? 1 : 0;
        }

        /// <summary>
        /// Any non-zero int from the library reads as true, not just 1.
        /// </summary>
        internal static bool BoolVal(int value)
        {
            return value != 0;
        }

        #endregion "Internal Type Conversion Utilities"

        // Binary Operations
        #region Binary Operations

        private void Binary_Impl(Binary_DblDelegate dblDelegate, Binary_FltDelegate fltDelegate, DspVector source1, DspVector source2)
        {
            // ArrayCheck3 may convert this vector or either source to double, so _type is read
            // only after it returns.
            ArrayCheck3(source1, source2);

            // apistatus stays 0 if neither branch runs, so no exception follows in that case.
            int apistatus = 0;
            // The precision is chosen from this vector's _type. ArrayCheck3 has brought both
            // sources to the same element type, because DspFromVector reads _data as that type.
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                dsp_struct lsource1dsp;
                dsp_struct lsource2dsp;
                ldsp = new dsp_struct();
                // Every operand is pinned and registered before the call, so the callbacks can
                // recognise all of their buffers.
                DspFromVector(ref ldsp);
                lsource1dsp = new dsp_struct();
                // Sources are registered after the destination, so each structure gets its own
                // 1-based index in dsp.extra, even when the same vector is passed twice.
                source1.DspFromVector(ref lsource1dsp);
                lsource2dsp = new dsp_struct();
                source2.DspFromVector(ref lsource2dsp);

                // The library takes its arguments as sources first and destination last.
                apistatus = dblDelegate(ref lsource1dsp, ref lsource2dsp, ref ldsp);

                // Each operand is converted back, because the library may resize or replace any of
                // them.
                DspToVector(ref ldsp);
                // Sources are released in the order they were pinned. If a source is the same
                // object as the destination, its DspToVector returns early because the destination
                // has already freed the handle.
                source1.DspToVector(ref lsource1dsp);
                source2.DspToVector(ref lsource2dsp);
            }
            else if (this._type == typeof(float))
            {
                dspf_struct ldsp;
                dspf_struct lsource1dsp;
                dspf_struct lsource2dsp;
                ldsp = new dspf_struct();
                this.DspFromVector(ref ldsp);
                lsource1dsp = new dspf_struct();
                source1.DspFromVector(ref lsource1dsp);
                lsource2dsp = new dspf_struct();
                source2.DspFromVector(ref lsource2dsp);

                apistatus = fltDelegate(ref lsource1dsp, ref lsource2dsp, ref ldsp);

                this.DspToVector(ref ldsp);
                source1.DspToVector(ref lsource1dsp);
                source2.DspToVector(ref lsource2dsp);
            }

            // The status is checked only after every operand has been unpinned.
            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        public void Binary_Add(DspVector source1, DspVector source2)
        {
            // The method groups for the double and float routines convert to Binary_DblDelegate
            // and Binary_FltDelegate.
            Binary_Impl(dspb_add, dspfb_add, source1, source2);
        }

        public void Binary_ConjugateMultiply(DspVector source1, DspVector source2)
        {
            Binary_Impl(dspb_conj_mul, dspfb_conj_mul, source1, source2);
        }

        public void Binary_Divide(DspVector source1, DspVector source2)
        {
            Binary_Impl(dspb_div, dspfb_div, source1, source2);
        }

        public void Binary_Interleave(DspVector source1, DspVector source2)
        {
            Binary_Impl(dspb_inter, dspfb_inter, source1, source2);
        }

        public void Binary_Max(DspVector source1, DspVector source2)
        {
            Binary_Impl(dspb_max, dspfb_max, source1, source2);
        }

        public void Binary_Min(DspVector source1, DspVector source2)
        {
            Binary_Impl(dspb_min, dspfb_min, source1, source2);
        }

        public void Binary_Multiply(DspVector source1, DspVector source2)
        {
            Binary_Impl(dspb_mul, dspfb_mul, source1, source2);
        }

        public void Binary_PolyMultiply(DspVector source1, DspVector source2)
        {
            Binary_Impl(dspb_pmul, dspfb_pmul, source1, source2);
        }

        public void Binary_RealImagToComplex(DspVector source1, DspVector source2)
        {
            Binary_Impl(dspb_ritoc, dspfb_ritoc, source1, source2);
        }

        public void Binary_Subtract(DspVector source1, DspVector source2)
        {
            Binary_Impl(dspb_sub, dspfb_sub, source1, source2);
        }

        public void Binary_DotProduct(DspVector source1, DspVector source2)
        {
            Binary_Impl(dspb_s_dot, dspfb_s_dot, source1, source2);
        }

        /// <summary>
        /// Written out by hand because of the scale argument; the pin, call and release order is
        /// the same as in Binary_Impl.
        /// </summary>
        public void Binary_AverageAdd(DspVector source1, DspVector source2, double scale)
        {
            ArrayCheck3(source1, source2);

            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                dsp_struct lsource1dsp;
                dsp_struct lsource2dsp;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);
                lsource1dsp = new dsp_struct();
                source1.DspFromVector(ref lsource1dsp);
                lsource2dsp = new dsp_struct();
                source2.DspFromVector(ref lsource2dsp);

                // The argument order matches the other binary routines, with scale last.
                apistatus = dspb_avg_add(
                    ref lsource1dsp,
                    ref lsource2dsp,
                    ref ldsp,
                    scale);

                DspToVector(ref ldsp);
                source1.DspToVector(ref lsource1dsp);
                source2.DspToVector(ref lsource2dsp);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                dspf_struct lsource1dsp;
                dspf_struct lsource2dsp;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);
                lsource1dsp = new dspf_struct();
                source1.DspFromVector(ref lsource1dsp);
                lsource2dsp = new dspf_struct();
                source2.DspFromVector(ref lsource2dsp);

                // Clamp scale within floating point range
                apistatus = dspfb_avg_add(
                    ref lsource1dsp,
                    ref lsource2dsp,
                    ref ldsp,
                    FltVal(scale));

                DspToVector(ref ldsp);
                source1.DspToVector(ref lsource1dsp);
                source2.DspToVector(ref lsource2dsp);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        /// <summary>
        /// Same pattern again, with two end values and two end types after the three structures.
        /// </summary>
        public void Binary_CubicSpline2D(
            DspVector source1,
            DspVector source2,
            double left,
            double right,
            CubicSplineType ltype,
            CubicSplineType rtype)
        {
            ArrayCheck3(source1, source2);

            int apistatus = 0;
            if (this._type == typeof(double))
            {
                dsp_struct ldsp;
                dsp_struct lsource1dsp;
                dsp_struct lsource2dsp;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);
                lsource1dsp = new dsp_struct();
                source1.DspFromVector(ref lsource1dsp);
                lsource2dsp = new dsp_struct();
                source2.DspFromVector(ref lsource2dsp);

                // The spline end types are passed as plain ints.
                apistatus = dspb_cspline_2d(
                    ref lsource1dsp,
                    ref lsource2dsp,
                    ref ldsp,
                    left,
                    right,
                    (int)ltype,
                    (int)rtype);

                DspToVector(ref ldsp);
                source1.DspToVector(ref lsource1dsp);
                source2.DspToVector(ref lsource2dsp);
            }
            else if (this._type == typeof(float))
            {
                dspf_struct ldsp;
                dspf_struct lsource1dsp;
                dspf_struct lsource2dsp;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);
                lsource1dsp = new dspf_struct();
                source1.DspFromVector(ref lsource1dsp);
                lsource2dsp = new dspf_struct();
                source2.DspFromVector(ref lsource2dsp);

                // The float path clamps both end values; the end types pass as ints unchanged.
                apistatus = dspfb_cspline_2d(
                    ref lsource1dsp,
                    ref lsource2dsp,
                    ref ldsp,
                    FltVal(left),
                    FltVal(right),
                    (int)ltype,
                    (int)rtype);

                DspToVector(ref ldsp);
                source1.DspToVector(ref lsource1dsp);
                source2.DspToVector(ref lsource2dsp);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        #endregion Binary Operations

        // Create Operations
        #region Create Operations

        public void Create_ComplexExponential(double frequency, double phase)
        {
            // There are no other operands, so no type check is needed and only this vector is
            // pinned and registered.
            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);

                // The create operations size their output from this vector's current Points and
                // IsComplex. The library can grow the buffer through the callbacks.
                apistatus = dspc_cexp(ref ldsp, frequency, phase);

                DspToVector(ref ldsp);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);

                // frequency and phase are clamped into float range before the float call.
                apistatus = dspfc_cexp(ref ldsp, FltVal(frequency), FltVal(phase));

                DspToVector(ref ldsp);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        /// <summary>
        /// Same shape as Create_ComplexExponential, calling the cosine routines.
        /// </summary>
        public void Create_Cosine(double frequency, double phase)
        {
            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);

                apistatus = dspc_cos(ref ldsp, frequency, phase);

                DspToVector(ref ldsp);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);

                apistatus = dspfc_cos(ref ldsp, FltVal(frequency), FltVal(phase));

                DspToVector(ref ldsp);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        public void Create_Fir(FirFilterType shape, double f0, double extra)
        {
            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);

                apistatus = dspc_fir(ref ldsp, (int)shape, f0, extra);

                DspToVector(ref ldsp);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);

                // Clamp f0 and extra within the floating point range
                apistatus = dspfc_fir(ref ldsp, (int)shape, FltVal(f0), FltVal(extra));

                DspToVector(ref ldsp);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        /// <summary>
        /// The shape enum is passed as an int to both precisions.
        /// </summary>
        public void Create_Fir2(Fir2FilterType shape)
        {
            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);

                apistatus = dspc_fir2(ref ldsp, (int)shape);

                DspToVector(ref ldsp);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);

                apistatus = dspfc_fir2(ref ldsp, (int)shape);

                DspToVector(ref ldsp);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        public void Create_Line(double slope, double intercept)
        {
            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);

                apistatus = dspc_line(ref ldsp, slope, intercept);

                DspToVector(ref ldsp);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);

                // Clamp slope and intercept within the floating point range
                apistatus = dspfc_line(ref ldsp, FltVal(slope), FltVal(intercept));

                DspToVector(ref ldsp);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        /// <summary>
        /// The random type enum is cast to int for both precisions.
        /// </summary>
        public void Create_Random(RandType type)
        {
            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);

                apistatus = dspc_rand(ref ldsp, (int)type);

                DspToVector(ref ldsp);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);

                apistatus = dspfc_rand(ref ldsp, (int)type);

                DspToVector(ref ldsp);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        public void Create_Resample(ResampleType type)
        {
            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);

                apistatus = dspc_rsmp(ref ldsp, (int)type);

                DspToVector(ref ldsp);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);

                apistatus = dspfc_rsmp(ref ldsp, (int)type);

                DspToVector(ref ldsp);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        /// <summary>
        /// The source vector is type-matched and pinned too, since the create routine reads it as a
        /// second structure.
        /// </summary>
        public void Create_ResampleCosine(DspVector source)
        {
            ArrayCheck2(source);

            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                dsp_struct lsource;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);
                lsource = new dsp_struct();
                source.DspFromVector(ref lsource);

                // This vector goes first and the source second, matching the import.
                apistatus = dspc_rsmp_cos(ref ldsp, ref lsource);

                DspToVector(ref ldsp);
                source.DspToVector(ref lsource);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                dspf_struct lsource;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);
                lsource = new dspf_struct();
                source.DspFromVector(ref lsource);

                apistatus = dspfc_rsmp_cos(ref ldsp, ref lsource);

                DspToVector(ref ldsp);
                source.DspToVector(ref lsource);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        /// <summary>
        /// Same two-vector pattern as Create_ResampleCosine.
        /// </summary>
        public void Create_ResamplePowerCosine(DspVector source)
        {
            ArrayCheck2(source);

            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                dsp_struct lsource;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);
                lsource = new dsp_struct();
                source.DspFromVector(ref lsource);

                apistatus = dspc_rsmp_pcos(ref ldsp, ref lsource);

                DspToVector(ref ldsp);
                source.DspToVector(ref lsource);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                dspf_struct lsource;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);
                lsource = new dspf_struct();
                source.DspFromVector(ref lsource);

                apistatus = dspfc_rsmp_pcos(ref ldsp, ref lsource);

                DspToVector(ref ldsp);
                source.DspToVector(ref lsource);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        #endregion Create Operations

        // High-Level Operations
        #region High-Level Operations

        public void HighLevel_Average(DspVector source1, DspVector source2,
                AverageType type, int count, int total,
                double weight, double exp_count)
        {
            // All three vectors are brought to one precision before pinning, because the overloads
            // read _data by _type.
            ArrayCheck3(source1, source2);

            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                dsp_struct lsource1dsp;
                dsp_struct lsource2dsp;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);
                lsource1dsp = new dsp_struct();
                source1.DspFromVector(ref lsource1dsp);
                lsource2dsp = new dsp_struct();
                source2.DspFromVector(ref lsource2dsp);

                // The argument order is input, output, then temporary. source2 is the scratch
                // vector and this vector receives the result. The return status is not checked.
                dsph_avg(ref lsource1dsp, ref ldsp, ref lsource2dsp, (int)type, count, total, weight, exp_count);

                DspToVector(ref ldsp);
                source1.DspToVector(ref lsource1dsp);
                source2.DspToVector(ref lsource2dsp);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                dspf_struct lsource1dsp;
                dspf_struct lsource2dsp;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);
                lsource1dsp = new dspf_struct();
                source1.DspFromVector(ref lsource1dsp);
                lsource2dsp = new dspf_struct();
                source2.DspFromVector(ref lsource2dsp);

                dspfh_avg(
                    ref lsource1dsp,
                    ref ldsp,
                    ref lsource2dsp,
                    (int)type,
                    count,
                    total,
                    FltVal(weight),
                    FltVal(exp_count));

                DspToVector(ref ldsp);
                source1.DspToVector(ref lsource1dsp);
                source2.DspToVector(ref lsource2dsp);
            }
        }

        public void HighLevel_Correlate(DspVector source1, DspVector source2,
                DspVector source3, int pts,
                bool zoom)
        {
            // This promotes all four vectors to one precision before the call.
            ArrayCheck4(source1, source2, source3);

            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                dsp_struct lsource1dsp;
                dsp_struct lsource2dsp;
                dsp_struct ltempdsp;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);
                lsource1dsp = new dsp_struct();
                source1.DspFromVector(ref lsource1dsp);
                lsource2dsp = new dsp_struct();
                source2.DspFromVector(ref lsource2dsp);
                ltempdsp = new dsp_struct();
                // The third vector is the temporary; it is pinned last and released last.
                source3.DspFromVector(ref ltempdsp);

                // The temporary vector comes fourth. The zoom boolean is passed as 0 or 1.
                dsph_corr(ref lsource1dsp, ref lsource2dsp, ref ldsp, ref ltempdsp, pts, IntVal(zoom));

                DspToVector(ref ldsp);
                source1.DspToVector(ref lsource1dsp);
                source2.DspToVector(ref lsource2dsp);
                source3.DspToVector(ref ltempdsp);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                dspf_struct lsource1dsp;
                dspf_struct lsource2dsp;
                dspf_struct ltempdsp;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);
                lsource1dsp = new dspf_struct();
                source1.DspFromVector(ref lsource1dsp);
                lsource2dsp = new dspf_struct();
                source2.DspFromVector(ref lsource2dsp);
                ltempdsp = new dspf_struct();
                source3.DspFromVector(ref ltempdsp);

                dspfh_corr(ref lsource1dsp, ref lsource2dsp, ref ldsp, ref ltempdsp, pts, IntVal(zoom));

                DspToVector(ref ldsp);
                source1.DspToVector(ref lsource1dsp);
                source2.DspToVector(ref lsource2dsp);
                source3.DspToVector(ref ltempdsp);
            }
        }

        public void HighLevel_FFT(DspVector source, int fft_len,
                double fft_ratio,
                WindowType wnd,
                DftControlType control)
        {
            // Source and destination must share a precision before they are pinned.
            ArrayCheck2(source);

            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                dsp_struct lsourcedsp;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);
                lsourcedsp = new dsp_struct();
                source.DspFromVector(ref lsourcedsp);

                // The input comes first and the output second. The return status is not checked.
                dsph_fft(ref lsourcedsp, ref ldsp, fft_len, fft_ratio, (int)wnd, (int)control);

                DspToVector(ref ldsp);
                source.DspToVector(ref lsourcedsp);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                dspf_struct lsourcedsp;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);
                lsourcedsp = new dspf_struct();
                source.DspFromVector(ref lsourcedsp);

                dspfh_fft(ref lsourcedsp, ref ldsp, fft_len, FltVal(fft_ratio), (int)wnd, (int)control);

                DspToVector(ref ldsp);
                source.DspToVector(ref lsourcedsp);
            }
        }

        /// <summary>
        /// The two vectors are the input and the temporary, placed around this vector as output;
        /// the coefficients and state come from objects outside this class.
        /// </summary>
        public void HighLevel_Resample(DspVector source1, DspVector source2,
                DspResampleCoef coef, DspResampleState state)
        {
            ArrayCheck3(source1, source2);

            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                dsp_struct lsource1dsp;
                dsp_struct lsource2dsp;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);
                lsource1dsp = new dsp_struct();
                source1.DspFromVector(ref lsource1dsp);
                lsource2dsp = new dsp_struct();
                source2.DspFromVector(ref lsource2dsp);
                dsph_rsmp_coef lcoef;
                lcoef = new dsph_rsmp_coef();
                // The managed coefficient object is copied into a native structure and read back
                // after the call.
                coef.DspFromCoef(ref lcoef);

                // The state structure is passed directly by reference from the state object, so
                // the library updates it across calls.
                dsph_rsmp(ref lsource1dsp, ref ldsp, ref lsource2dsp, ref lcoef, ref state._dsp.dbl);

                // The coefficients are read back before the vectors, which mirrors the order in
                // which they were set up.
                coef.DspToCoef(ref lcoef);
                DspToVector(ref ldsp);
                source1.DspToVector(ref lsource1dsp);
                source2.DspToVector(ref lsource2dsp);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                dspf_struct lsource1dsp;
                dspf_struct lsource2dsp;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);
                lsource1dsp = new dspf_struct();
                source1.DspFromVector(ref lsource1dsp);
                lsource2dsp = new dspf_struct();
                source2.DspFromVector(ref lsource2dsp);
                dspfh_rsmp_coef lcoef;
                lcoef = new dspfh_rsmp_coef();
                coef.DspFromCoef(ref lcoef);

                // The float path passes the flt member of the same state field by reference.
                dspfh_rsmp(ref lsource1dsp, ref ldsp, ref lsource2dsp, ref lcoef, ref state._dsp.flt);

                coef.DspToCoef(ref lcoef);
                DspToVector(ref ldsp);
                source1.DspToVector(ref lsource1dsp);
                source2.DspToVector(ref lsource2dsp);
            }
        }

        #endregion High-Level Operations

        // Inplace Operations
        #region Inplace Operations

        private void Inplace_Impl(Inplace_DblDelegate dblDelegate, Inplace_FltDelegate fltDelegate)
        {
            // Only this vector is pinned, so no type check is needed.
            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);

                // The in-place operations read and write this vector only. Growth or a
                // complex/real change comes back through DspToVector.
                apistatus = dblDelegate(ref ldsp);

                // DspToVector runs before the status check, so the vector is unpinned and
                // unregistered even when the call failed.
                DspToVector(ref ldsp);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);

                apistatus = fltDelegate(ref ldsp);

                DspToVector(ref ldsp);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        /// <summary>
        /// Each parameterless in-place method passes its two routines to Inplace_Impl.
        /// </summary>
        public void Inplace_Abs()
        {
            Inplace_Impl(dspi_abs, dspfi_abs);
        }

        public void Inplace_ArcCosine()
        {
            Inplace_Impl(dspi_acos, dspfi_acos);
        }

        /// <summary>
        /// Written out by hand because of the extra arguments; flags come from AddCosType as an
        /// int.
        /// </summary>
        public void Inplace_AddCosine(AddCosType flags, double freq, double amp, double phase)
        {
            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);

                apistatus = dspi_addcos(ref ldsp, (int)flags, freq, amp, phase);

                DspToVector(ref ldsp);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);

                // All three numeric arguments are clamped into float range.
                apistatus = dspfi_addcos(ref ldsp, (int)flags, FltVal(freq), FltVal(amp), FltVal(phase));

                DspToVector(ref ldsp);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        public void Inplace_Analytic()
        {
            Inplace_Impl(dspi_analytic, dspfi_analytic);
        }

        public void Inplace_ArcSine()
        {
            Inplace_Impl(dspi_asin, dspfi_asin);
        }

        public void Inplace_ArcTangent()
        {
            Inplace_Impl(dspi_atan, dspfi_atan);
        }

        public void Inplace_BesselI0()
        {
            Inplace_Impl(dspi_besi0, dspfi_besi0);
        }

        public void Inplace_BesselJ0()
        {
            Inplace_Impl(dspi_besj0, dspfi_besj0);
        }

        public void Inplace_BesselJ1()
        {
            Inplace_Impl(dspi_besj1, dspfi_besj1);
        }

        public void Inplace_BesselY0()
        {
            Inplace_Impl(dspi_besy0, dspfi_besy0);
        }

        public void Inplace_BesselY1()
        {
            Inplace_Impl(dspi_besy1, dspfi_besy1);
        }

        public void Inplace_BitReverse()
        {
            Inplace_Impl(dspi_bitrev, dspfi_bitrev);
        }

        public void Inplace_BitReverseScale()
        {
            Inplace_Impl(dspi_bitrev_scale, dspfi_bitrev_scale);
        }

        public void Inplace_Conjugate()
        {
            Inplace_Impl(dspi_conj, dspfi_conj);
        }

        public void Inplace_Cosine()
        {
            Inplace_Impl(dspi_cos, dspfi_cos);
        }

        public void Inplace_HyperbolicCosine()
        {
            Inplace_Impl(dspi_cosh, dspfi_cosh);
        }

        public void Inplace_ComplexScale(double rscale, double iscale)
        {
            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);

                apistatus = dspi_cscale(ref ldsp, rscale, iscale);

                DspToVector(ref ldsp);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);

                apistatus = dspfi_cscale(ref ldsp, FltVal(rscale), FltVal(iscale));

                DspToVector(ref ldsp);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        /// <summary>
        /// scale is passed unchanged to the double routine and clamped for the float one.
        /// </summary>
        public void Inplace_Decibels(double scale)
        {
            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);

                apistatus = dspi_db(ref ldsp, scale);

                DspToVector(ref ldsp);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);

                apistatus = dspfi_db(ref ldsp, FltVal(scale));

                DspToVector(ref ldsp);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        public void Inplace_DCT(DctType flags)
        {
            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);

                apistatus = dspi_dct(ref ldsp, (int)flags);

                DspToVector(ref ldsp);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);

                apistatus = dspfi_dct(ref ldsp, (int)flags);

                DspToVector(ref ldsp);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        /// <summary>
        /// Inplace_DFT always calls the DFT routine, whatever the complex flag, unlike Inplace_FFT.
        /// </summary>
        public void Inplace_DFT(DirectionType direction)
        {
            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);

                apistatus = dspi_dft(ref ldsp, (int)direction);

                DspToVector(ref ldsp);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);

                apistatus = dspfi_dft(ref ldsp, (int)direction);

                DspToVector(ref ldsp);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        public void Inplace_Differentiate()
        {
            Inplace_Impl(dspi_differ, dspfi_differ);
        }

        public void Inplace_Edge(EdgeType flags, double level)
        {
            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);

                apistatus = dspi_edge(ref ldsp, (int)flags, level);

                DspToVector(ref ldsp);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);

                apistatus = dspfi_edge(ref ldsp, (int)flags, FltVal(level));

                DspToVector(ref ldsp);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        public void Inplace_ErrorFunction()
        {
            Inplace_Impl(dspi_erf, dspfi_erf);
        }

        public void Inplace_CompErrorFunction()
        {
            Inplace_Impl(dspi_erfc, dspfi_erfc);
        }

        public void Inplace_Exp()
        {
            Inplace_Impl(dspi_exp, dspfi_exp);
        }

        public void Inplace_Exp10()
        {
            Inplace_Impl(dspi_exp10, dspfi_exp10);
        }

        /// <summary>
        /// The routine is chosen from IsComplex as read before the call, so a complex flag the
        /// library returns does not affect the choice.
        /// </summary>
        public void Inplace_FFT(DirectionType direction)
        {
            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);

                // Complex data uses the complex FFT in either direction. Real data uses the real
                // forward or real inverse routine.
                if (IsComplex)
                {
                    apistatus = dspi_fft(ref ldsp, (int)direction);
                }
                else if (direction == DirectionType.Forward)
                {
                    apistatus = dspi_rfft(ref ldsp);
                }
                else
                {
                    apistatus = dspi_irfft(ref ldsp);
                }

                DspToVector(ref ldsp);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);

                if (IsComplex)
                {
                    apistatus = dspfi_fft(ref ldsp, (int)direction);
                }
                else if (direction == DirectionType.Forward)
                {
                    apistatus = dspfi_rfft(ref ldsp);
                }
                else
                {
                    apistatus = dspfi_irfft(ref ldsp);
                }

                DspToVector(ref ldsp);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        public void Inplace_Gamma()
        {
            Inplace_Impl(dspi_gamma, dspfi_gamma);
        }

        public void Inplace_Hilbert()
        {
            Inplace_Impl(dspi_hilbert, dspfi_hilbert);
        }

        public void Inplace_Imaginary()
        {
            Inplace_Impl(dspi_imag, dspfi_imag);
        }

        public void Inplace_Integrate()
        {
            Inplace_Impl(dspi_integ, dspfi_integ);
        }

        public void Inplace_InverseRealDFT(bool odd)
        {
            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);

                apistatus = dspi_irdft(ref ldsp, IntVal(odd));

                DspToVector(ref ldsp);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);

                apistatus = dspfi_irdft(ref ldsp, IntVal(odd));

                DspToVector(ref ldsp);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        public void Inplace_LogGamma()
        {
            Inplace_Impl(dspi_lgamma, dspfi_lgamma);
        }

        /// <summary>
        /// Returns a bool instead of nothing; min and max are clamped into float range on the float
        /// path.
        /// </summary>
        public bool Inplace_Limit(double min, double max)
        {
            // limited starts at 0, so the result reads false if the routine never writes it.
            int limited = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);

                // Flags are fixed at 0. The library's return status is ignored; only the limited
                // count is used.
                dspi_limit(ref ldsp, 0, min, max, ref limited);

                DspToVector(ref ldsp);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);

                dspfi_limit(ref ldsp, 0, FltVal(min), FltVal(max), ref limited);

                DspToVector(ref ldsp);
            }

            // Returns true when at least one value was clamped.
            return !(limited == 0);
        }

        public void Inplace_Log()
        {
            Inplace_Impl(dspi_log, dspfi_log);
        }

        public void Inplace_Log10()
        {
            Inplace_Impl(dspi_log10, dspfi_log10);
        }

        public void Inplace_Magnitude()
        {
            Inplace_Impl(dspi_mag, dspfi_mag);
        }

        public void Inplace_MagnitudeSquared()
        {
            Inplace_Impl(dspi_magsq, dspfi_magsq);
        }

        public void Inplace_Negate()
        {
            Inplace_Impl(dspi_neg, dspfi_neg);
        }

        public void Inplace_Offset(double offset)
        {
            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);

                apistatus = dspi_offset(ref ldsp, offset);

                DspToVector(ref ldsp);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);

                // The offset is passed as a double even to the float routine, which matches its
                // declared signature.
                apistatus = dspfi_offset(ref ldsp, offset);

                DspToVector(ref ldsp);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        /// <summary>
        /// odd is converted to 0 or 1 for both precisions.
        /// </summary>
        public void Inplace_Reconstruct(bool odd)
        {
            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);

                apistatus = dspi_orecon(ref ldsp, IntVal(odd));

                DspToVector(ref ldsp);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);

                apistatus = dspfi_orecon(ref ldsp, IntVal(odd));

                DspToVector(ref ldsp);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        public void Inplace_PolyDifferentiate()
        {
            Inplace_Impl(dspi_pdiffer, dspfi_pdiffer);
        }

        public void Inplace_Phase()
        {
            Inplace_Impl(dspi_phase, dspfi_phase);
        }

        public void Inplace_PolyRoots()
        {
            Inplace_Impl(dspi_proots, dspfi_proots);
        }

        public void Inplace_PolarToRect()
        {
            Inplace_Impl(dspi_ptor, dspfi_ptor);
        }

        public void Inplace_PolyZerosToCoefs()
        {
            Inplace_Impl(dspi_pztoc, dspfi_pztoc);
        }

        public void Inplace_RealDFT()
        {
            Inplace_Impl(dspi_rdft, dspfi_rdft);
        }

        public void Inplace_Real()
        {
            Inplace_Impl(dspi_real, dspfi_real);
        }

        public void Inplace_Reciprocal()
        {
            Inplace_Impl(dspi_recip, dspfi_recip);
        }

        public void Inplace_Reverse()
        {
            Inplace_Impl(dspi_rev, dspfi_rev);
        }

        public void Inplace_RealToComplex()
        {
            Inplace_Impl(dspi_rtoc, dspfi_rtoc);
        }

        public void Inplace_RectToPolar()
        {
            Inplace_Impl(dspi_rtop, dspfi_rtop);
        }

        public void Inplace_Scale(double scale)
        {
            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);

                apistatus = dspi_scale(ref ldsp, scale);

                DspToVector(ref ldsp);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);

                apistatus = dspfi_scale(ref ldsp, FltVal(scale));

                DspToVector(ref ldsp);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        public void Inplace_Shift(int shift)
        {
            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);

                // The shift count is passed unchanged, and its sign is handled by the library.
                apistatus = dspi_shift(ref ldsp, shift);

                DspToVector(ref ldsp);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);

                apistatus = dspfi_shift(ref ldsp, shift);

                DspToVector(ref ldsp);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        public void Inplace_Shuffle()
        {
            Inplace_Impl(dspi_shuffle, dspfi_shuffle);
        }

        public void Inplace_Sine()
        {
            Inplace_Impl(dspi_sin, dspfi_sin);
        }

        public void Inplace_Sinc()
        {
            Inplace_Impl(dspi_sinc, dspfi_sinc);
        }

        public void Inplace_HyperbolicSine()
        {
            Inplace_Impl(dspi_sinh, dspfi_sinh);
        }

        public void Inplace_Sort()
        {
            Inplace_Impl(dspi_sort, dspfi_sort);
        }

        public void Inplace_SquareRoot()
        {
            Inplace_Impl(dspi_sqrt, dspfi_sqrt);
        }

        public void Inplace_Square()
        {
            Inplace_Impl(dspi_square, dspfi_square);
        }

        public void Inplace_SwapHalves()
        {
            Inplace_Impl(dspi_swap_halves, dspfi_swap_halves);
        }

        public void Inplace_SwapHalves2()
        {
            Inplace_Impl(dspi_swap_halves2, dspfi_swap_halves2);
        }

        public void Inplace_Tangent()
        {
            Inplace_Impl(dspi_tan, dspfi_tan);
        }

        public void Inplace_HyperbolicTangent()
        {
            Inplace_Impl(dspi_tanh, dspfi_tanh);
        }

        public void Inplace_TimesI()
        {
            Inplace_Impl(dspi_timesi, dspfi_timesi);
        }

        public void Inplace_Unwrap()
        {
            Inplace_Impl(dspi_unwrap, dspfi_unwrap);
        }

        /// <summary>
        /// wnd_len is passed without change to both precisions.
        /// </summary>
        public void Inplace_UnwrapWindow(int wnd_len)
        {
            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);

                apistatus = dspi_unwrap_wnd(ref ldsp, wnd_len);

                DspToVector(ref ldsp);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);

                apistatus = dspfi_unwrap_wnd(ref ldsp, wnd_len);

                DspToVector(ref ldsp);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        /// <summary>
        /// new_points and the ZeroPadType flags go through unchanged.
        /// </summary>
        public void Inplace_UnZeroPad(int new_points, ZeroPadType flags)
        {
            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);

                apistatus = dspi_unzpad(ref ldsp, new_points, (int)flags);

                DspToVector(ref ldsp);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);

                apistatus = dspfi_unzpad(ref ldsp, new_points, (int)flags);

                DspToVector(ref ldsp);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        public void Inplace_Window(WindowType window, WindowCorrType scale_type)
        {
            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);

                apistatus = dspi_window(ref ldsp, (int)window, (int)scale_type);

                DspToVector(ref ldsp);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);

                apistatus = dspfi_window(ref ldsp, (int)window, (int)scale_type);

                DspToVector(ref ldsp);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        /// <summary>
        /// Adds the len argument to what Inplace_Window passes; it is clamped with FltVal for
        /// float.
        /// </summary>
        public void Inplace_Window2(WindowType window, WindowCorrType scale_type, double len)
        {
            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);

                apistatus = dspi_window2(ref ldsp, (int)window, (int)scale_type, len);

                DspToVector(ref ldsp);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);

                apistatus = dspfi_window2(ref ldsp, (int)window, (int)scale_type, FltVal(len));

                DspToVector(ref ldsp);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        /// <summary>
        /// The source is type-matched first because both structures are pinned and handed to the
        /// library.
        /// </summary>
        public void Inplace_WindowCosine(DspVector source)
        {
            ArrayCheck2(source);

            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                dsp_struct lsource;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);
                lsource = new dsp_struct();
                source.DspFromVector(ref lsource);

                apistatus = dspi_window_cos(ref ldsp, ref lsource);

                DspToVector(ref ldsp);
                source.DspToVector(ref lsource);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                dspf_struct lsource;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);
                lsource = new dspf_struct();
                source.DspFromVector(ref lsource);

                apistatus = dspfi_window_cos(ref ldsp, ref lsource);

                DspToVector(ref ldsp);
                source.DspToVector(ref lsource);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        public void Inplace_WindowFir(WindowType window, double deltaf)
        {
            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);

                apistatus = dspi_window_fir(ref ldsp, (int)window, deltaf);

                DspToVector(ref ldsp);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);

                apistatus = dspfi_window_fir(ref ldsp, (int)window, FltVal(deltaf));

                DspToVector(ref ldsp);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        /// <summary>
        /// stddev is clamped for the float routine; the scale type is cast to int for both.
        /// </summary>
        public void Inplace_WindowGauss(double stddev, WindowCorrType scale_type)
        {
            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);

                apistatus = dspi_window_gauss(ref ldsp, stddev, (int)scale_type);

                DspToVector(ref ldsp);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);

                apistatus = dspfi_window_gauss(ref ldsp, FltVal(stddev), (int)scale_type);

                DspToVector(ref ldsp);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        public void Inplace_WindowKaiser(double a, WindowCorrType scale_type)
        {
            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);

                apistatus = dspi_window_kaiser(ref ldsp, a, (int)scale_type);

                DspToVector(ref ldsp);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);

                apistatus = dspfi_window_kaiser(ref ldsp, FltVal(a), (int)scale_type);

                DspToVector(ref ldsp);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        /// <summary>
        /// limit and p are both clamped into float range on the float path.
        /// </summary>
        public void Inplace_WindowSinc(double limit, double p, WindowCorrType scale_type)
        {
            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);

                apistatus = dspi_window_sinc(ref ldsp, limit, p, (int)scale_type);

                DspToVector(ref ldsp);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);

                apistatus = dspfi_window_sinc(ref ldsp, FltVal(limit), FltVal(p), (int)scale_type);

                DspToVector(ref ldsp);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        public void Inplace_WindowTukey(double alpha, WindowCorrType scale_type)
        {
            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);

                apistatus = dspi_window_tukey(ref ldsp, alpha, (int)scale_type);

                DspToVector(ref ldsp);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);

                apistatus = dspfi_window_tukey(ref ldsp, FltVal(alpha), (int)scale_type);

                DspToVector(ref ldsp);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        public void Inplace_Zero()
        {
            Inplace_Impl(dspi_zero, dspfi_zero);
        }

        public void Inplace_ZeroInterleave()
        {
            Inplace_Impl(dspi_zinter, dspfi_zinter);
        }

        /// <summary>
        /// new_points goes to the library unchanged; any substituted buffer is picked up by
        /// DspToVector.
        /// </summary>
        public void Inplace_ZeroPad(int new_points)
        {
            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);

                apistatus = dspi_zpad(ref ldsp, new_points);

                DspToVector(ref ldsp);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);

                apistatus = dspfi_zpad(ref ldsp, new_points);

                DspToVector(ref ldsp);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        public void Inplace_ZeroPad2(int new_points, ZeroPadType flags)
        {
            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);

                apistatus = dspi_zpad2(ref ldsp, new_points, (int)flags);

                DspToVector(ref ldsp);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);

                apistatus = dspfi_zpad2(ref ldsp, new_points, (int)flags);

                DspToVector(ref ldsp);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        #endregion Inplace Operations

        // Misc Operations
        #region Misc Operations

        public void Misc_Append(DspVector source)
        {
            ArrayCheck2(source);

            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                dsp_struct lsource;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);
                lsource = new dsp_struct();
                source.DspFromVector(ref lsource);

                // The source is converted back as well, in case the library changed its structure.
                apistatus = dsp_append(ref ldsp, ref lsource);

                DspToVector(ref ldsp);
                source.DspToVector(ref lsource);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                dspf_struct lsource;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);
                lsource = new dspf_struct();
                source.DspFromVector(ref lsource);

                apistatus = dspf_append(ref ldsp, ref lsource);

                DspToVector(ref ldsp);
                source.DspToVector(ref lsource);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        /// <summary>
        /// Returns the library's comparison result; a failure status throws only after both vectors
        /// are released.
        /// </summary>
        public int Misc_Compare(DspVector source, double delta)
        {
            ArrayCheck2(source);

            int result = 0;
            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                dsp_struct lsource;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);
                lsource = new dsp_struct();
                source.DspFromVector(ref lsource);

                // res carries the comparison result, and the return value carries only the status.
                apistatus = dsp_cmp(ref ldsp, ref lsource, delta, ref result);

                DspToVector(ref ldsp);
                source.DspToVector(ref lsource);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                dspf_struct lsource;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);
                lsource = new dspf_struct();
                source.DspFromVector(ref lsource);

                apistatus = dspf_cmp(ref ldsp, ref lsource, FltVal(delta), ref result);

                DspToVector(ref ldsp);
                source.DspToVector(ref lsource);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }

            // result keeps its initial 0 if neither branch ran.
            return result;
        }

        public void Misc_Copy(DspVector source)
        {
            ArrayCheck2(source);

            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                dsp_struct lsource;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);
                lsource = new dsp_struct();
                source.DspFromVector(ref lsource);

                // This vector is the destination and goes first.
                apistatus = dsp_copy(ref ldsp, ref lsource);

                DspToVector(ref ldsp);
                source.DspToVector(ref lsource);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                dspf_struct lsource;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);
                lsource = new dspf_struct();
                source.DspFromVector(ref lsource);

                apistatus = dspf_copy(ref ldsp, ref lsource);

                DspToVector(ref ldsp);
                source.DspToVector(ref lsource);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        public void Misc_InsertSubVector(DspVector source, int start, int pts, int out_offset)
        {
            ArrayCheck2(source);

            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                dsp_struct lsource;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);
                lsource = new dsp_struct();
                source.DspFromVector(ref lsource);

                // The library takes the source first and this vector second.
                apistatus = dsp_insert_subvec(ref lsource, ref ldsp, start, pts, out_offset);

                DspToVector(ref ldsp);
                source.DspToVector(ref lsource);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                dspf_struct lsource;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);
                lsource = new dspf_struct();
                source.DspFromVector(ref lsource);

                apistatus = dspf_insert_subvec(ref lsource, ref ldsp, start, pts, out_offset);

                DspToVector(ref ldsp);
                source.DspToVector(ref lsource);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        public void Misc_Interpolate(DspVector source1, DspVector source2,
                DspVector source3, DspVector source4,
                InterpType flags)
        {
            // All four sources and this vector are type-matched together, promoting all of them to
            // double if any differs.
            ArrayCheck5(source1, source2, source3, source4);

            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                dsp_struct lsource1dsp;
                dsp_struct lsource2dsp;
                dsp_struct lsource3dsp;
                dsp_struct lsource4dsp;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);
                lsource1dsp = new dsp_struct();
                source1.DspFromVector(ref lsource1dsp);
                lsource2dsp = new dsp_struct();
                source2.DspFromVector(ref lsource2dsp);
                lsource3dsp = new dsp_struct();
                source3.DspFromVector(ref lsource3dsp);
                lsource4dsp = new dsp_struct();
                source4.DspFromVector(ref lsource4dsp);

                // The library takes sources 2, 3 and 4 first, then source 1, then this vector.
                apistatus = dsp_interp(ref lsource2dsp, ref lsource3dsp, ref lsource4dsp, ref lsource1dsp, ref ldsp, (int)flags);

                // Release order matches the pin order: this vector, then sources 1 to 4.
                DspToVector(ref ldsp);
                source1.DspToVector(ref lsource1dsp);
                source2.DspToVector(ref lsource2dsp);
                source3.DspToVector(ref lsource3dsp);
                source4.DspToVector(ref lsource4dsp);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                dspf_struct lsource1dsp;
                dspf_struct lsource2dsp;
                dspf_struct lsource3dsp;
                dspf_struct lsource4dsp;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);
                lsource1dsp = new dspf_struct();
                source1.DspFromVector(ref lsource1dsp);
                lsource2dsp = new dspf_struct();
                source2.DspFromVector(ref lsource2dsp);
                lsource3dsp = new dspf_struct();
                source3.DspFromVector(ref lsource3dsp);
                lsource4dsp = new dspf_struct();
                source4.DspFromVector(ref lsource4dsp);

                apistatus = dspf_interp(ref lsource2dsp, ref lsource3dsp, ref lsource4dsp, ref lsource1dsp, ref ldsp, (int)flags);

                DspToVector(ref ldsp);
                source1.DspToVector(ref lsource1dsp);
                source2.DspToVector(ref lsource2dsp);
                source3.DspToVector(ref lsource3dsp);
                source4.DspToVector(ref lsource4dsp);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        /// <summary>
        /// An instance method, though it reads no vector state.
        /// </summary>
        public int Misc_Version()
        {
            // Returns the library's version number as reported at run time.
            return dsp_version();
        }

        /// <summary>
        /// The window enum is cast to int; a negative status throws ArithmeticException, otherwise
        /// the value written through the ref argument is returned.
        /// </summary>
        public static double Misc_WindowEnbw(WindowType wnd, int points)
        {
            double enbw = 0.0;

            // The window statics need no vector or pinning; they only query the library.
            if (dsp_window_enbw(ref enbw, (int)wnd, points) < 0)
            {
                throw new ArithmeticException();
            }

            return enbw;
        }

        /// <summary>
        /// Same as Misc_WindowEnbw with the extra len argument.
        /// </summary>
        public static double Misc_Window2Enbw(WindowType wnd, int points, double len)
        {
            double enbw = 0.0;

            if (dsp_window2_enbw(ref enbw, (int)wnd, points, len) < 0)
            {
                throw new ArithmeticException();
            }

            return enbw;
        }

        /// <summary>
        /// Both the metric and the window enums are cast to int.
        /// </summary>
        public static double Misc_WindowMetric(WindowMetricType metric, WindowType wnd, int points, double len)
        {
            double val = 0.0;

            if (dsp_window_metric(ref val, (int)metric, (int)wnd, points, len) < 0)
            {
                throw new ArithmeticException();
            }

            return val;
        }

        public static double Misc_WindowScale(WindowType wnd, WindowCorrType scale_type, int points)
        {
            double scale = 0.0;

            if (dsp_window_scale(ref scale, (int)wnd, (int)scale_type, points) < 0)
            {
                throw new ArithmeticException();
            }

            return scale;
        }

        public static double Misc_Window2Scale(WindowType wnd, WindowCorrType scale_type, int points, double len)
        {
            double scale = 0.0;

            if (dsp_window2_scale(ref scale, (int)wnd, (int)scale_type, points, len) < 0)
            {
                throw new ArithmeticException();
            }

            return scale;
        }

        #endregion Misc Operations

        // Statistical Operations
        #region Statistical Operations

        private void Stat_Impl(DspVector source, Stat_DblDelegate dblDelegate, Stat_FltDelegate fltDelegate)
        {
            // The source is promoted along with this vector when their types differ.
            ArrayCheck2(source);

            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                dsp_struct lsource;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);
                lsource = new dsp_struct();
                source.DspFromVector(ref lsource);

                // The library takes the source first and the result second. The result is written
                // into this vector.
                apistatus = dblDelegate(ref lsource, ref ldsp);

                DspToVector(ref ldsp);
                source.DspToVector(ref lsource);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                dspf_struct lsource;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);
                lsource = new dspf_struct();
                source.DspFromVector(ref lsource);

                apistatus = fltDelegate(ref lsource, ref ldsp);

                DspToVector(ref ldsp);
                source.DspToVector(ref lsource);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        /// <summary>
        /// The statistics methods without extra arguments pass their two routines to Stat_Impl.
        /// </summary>
        public void Stat_Excess(DspVector source)
        {
            Stat_Impl(source, dsps_excess, dspfs_excess);
        }

        public void Stat_GeometricMean(DspVector source)
        {
            Stat_Impl(source, dsps_gmean, dspfs_gmean);
        }

        /// <summary>
        /// Written out by hand because of start, delta and points; start and delta are clamped for
        /// float.
        /// </summary>
        public void Stat_Histogram(DspVector source, double start, double delta, int points)
        {
            ArrayCheck2(source);

            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                dsp_struct lsource;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);
                lsource = new dsp_struct();
                source.DspFromVector(ref lsource);

                apistatus = dsps_hist(ref lsource, ref ldsp, start, delta, points);

                DspToVector(ref ldsp);
                source.DspToVector(ref lsource);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                dspf_struct lsource;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);
                lsource = new dspf_struct();
                source.DspFromVector(ref lsource);

                apistatus = dspfs_hist(ref lsource, ref ldsp, FltVal(start), FltVal(delta), points);

                DspToVector(ref ldsp);
                source.DspToVector(ref lsource);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        public void Stat_HarmonicMean(DspVector source)
        {
            Stat_Impl(source, dsps_hmean, dspfs_hmean);
        }

        public void Stat_LinearRegression(DspVector source)
        {
            Stat_Impl(source, dsps_lin_regres, dspfs_lin_regres);
        }

        public void Stat_LinearRegression2(DspVector source)
        {
            Stat_Impl(source, dsps_lin_regres2, dspfs_lin_regres2);
        }

        public void Stat_MagSquareSum(DspVector source)
        {
            Stat_Impl(source, dsps_magsq_sum, dspfs_magsq_sum);
        }

        public void Stat_Max(DspVector source)
        {
            Stat_Impl(source, dsps_max, dspfs_max);
        }

        public void Stat_Median(DspVector source)
        {
            Stat_Impl(source, dsps_median, dspfs_median);
        }

        public void Stat_Mean(DspVector source)
        {
            Stat_Impl(source, dsps_mean, dspfs_mean);
        }

        public void Stat_Min(DspVector source)
        {
            Stat_Impl(source, dsps_min, dspfs_min);
        }

        public void Stat_PolyComplexSolve(DspVector source, double guess_re, double guess_im)
        {
            ArrayCheck2(source);

            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                dsp_struct lsource;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);
                lsource = new dsp_struct();
                source.DspFromVector(ref lsource);

                apistatus = dsps_pcsolve(ref lsource, ref ldsp, guess_re, guess_im);

                DspToVector(ref ldsp);
                source.DspToVector(ref lsource);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                dspf_struct lsource;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);
                lsource = new dspf_struct();
                source.DspFromVector(ref lsource);

                apistatus = dspfs_pcsolve(ref lsource, ref ldsp, FltVal(guess_re), FltVal(guess_im));

                DspToVector(ref ldsp);
                source.DspToVector(ref lsource);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        /// <summary>
        /// The flags enum and loc go to the library unchanged in both precisions.
        /// </summary>
        public void Stat_Peak(DspVector source, PeakType flags, int loc)
        {
            ArrayCheck2(source);

            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                dsp_struct lsource;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);
                lsource = new dsp_struct();
                source.DspFromVector(ref lsource);

                apistatus = dsps_peak(ref lsource, ref ldsp, (int)flags, loc);

                DspToVector(ref ldsp);
                source.DspToVector(ref lsource);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                dspf_struct lsource;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);
                lsource = new dspf_struct();
                source.DspFromVector(ref lsource);

                apistatus = dspfs_peak(ref lsource, ref ldsp, (int)flags, loc);

                DspToVector(ref ldsp);
                source.DspToVector(ref lsource);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        public void Stat_PolyEvaluate(DspVector source, double x)
        {
            ArrayCheck2(source);

            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                dsp_struct lsource;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);
                lsource = new dsp_struct();
                source.DspFromVector(ref lsource);

                apistatus = dsps_peval(ref lsource, ref ldsp, x);

                DspToVector(ref ldsp);
                source.DspToVector(ref lsource);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                dspf_struct lsource;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);
                lsource = new dspf_struct();
                source.DspFromVector(ref lsource);

                apistatus = dspfs_peval(ref lsource, ref ldsp, FltVal(x));

                DspToVector(ref ldsp);
                source.DspToVector(ref lsource);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        public void Stat_PopStdDev(DspVector source)
        {
            Stat_Impl(source, dsps_pop_stddev, dspfs_pop_stddev);
        }

        public void Stat_PopVariance(DspVector source)
        {
            Stat_Impl(source, dsps_pop_var, dspfs_pop_var);
        }

        public void Stat_PolyRoots(DspVector source)
        {
            Stat_Impl(source, dsps_proots, dspfs_proots);
        }

        public void Stat_PolySolve(DspVector source, double guess)
        {
            ArrayCheck2(source);

            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                dsp_struct lsource;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);
                lsource = new dsp_struct();
                source.DspFromVector(ref lsource);

                apistatus = dsps_psolve(ref lsource, ref ldsp, guess);

                DspToVector(ref ldsp);
                source.DspToVector(ref lsource);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                dspf_struct lsource;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);
                lsource = new dspf_struct();
                source.DspFromVector(ref lsource);

                apistatus = dspfs_psolve(ref lsource, ref ldsp, FltVal(guess));

                DspToVector(ref ldsp);
                source.DspToVector(ref lsource);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        public void Stat_RMS(DspVector source)
        {
            Stat_Impl(source, dsps_rms, dspfs_rms);
        }

        public void Stat_SampleStdDev(DspVector source)
        {
            Stat_Impl(source, dsps_samp_stddev, dspfs_samp_stddev);
        }

        public void Stat_SampleVariance(DspVector source)
        {
            Stat_Impl(source, dsps_samp_var, dspfs_samp_var);
        }

        public void Stat_Skew(DspVector source)
        {
            Stat_Impl(source, dsps_skew, dspfs_skew);
        }

        public void Stat_Sum(DspVector source)
        {
            Stat_Impl(source, dsps_sum, dspfs_sum);
        }

        #endregion Statistical Operations

        // Unary Operations
        #region Unary Operations

        private void Unary_Impl(DspVector source, Unary_DblDelegate dblDelegate, Unary_FltDelegate fltDelegate)
        {
            // Same pin, call and release flow as Stat_Impl, with the unary signatures.
            ArrayCheck2(source);

            int apistatus = 0;

            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                dsp_struct lsource;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);
                lsource = new dsp_struct();
                source.DspFromVector(ref lsource);

                // Both vectors are converted back after the call, with this vector first.
                apistatus = dblDelegate(ref lsource, ref ldsp);

                DspToVector(ref ldsp);
                source.DspToVector(ref lsource);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                dspf_struct lsource;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);
                lsource = new dspf_struct();
                source.DspFromVector(ref lsource);

                apistatus = fltDelegate(ref lsource, ref ldsp);

                DspToVector(ref ldsp);
                source.DspToVector(ref lsource);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        public void Unary_MagSquare(DspVector source)
        {
            Unary_Impl(source, dspu_magsq, dspfu_magsq);
        }

        public void Unary_ManSquare(DspVector source)
        {
            // This calls the same routine as Unary_MagSquare.
            Unary_Impl(source, dspu_magsq, dspfu_magsq);
        }

        public void Unary_Mag(DspVector source)
        {
            Unary_Impl(source, dspu_mag, dspfu_mag);
        }

        public void Unary_SquareRoot(DspVector source)
        {
            Unary_Impl(source, dspu_sqrt, dspfu_sqrt);
        }

        public void Unary_SubVector(DspVector source, int start, int pts)
        {
            ArrayCheck2(source);

            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                dsp_struct lsource;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);
                lsource = new dsp_struct();
                source.DspFromVector(ref lsource);

                // start and pts are passed to the library without checks here.
                apistatus = dspu_subvec(ref lsource, ref ldsp, start, pts);

                DspToVector(ref ldsp);
                source.DspToVector(ref lsource);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                dspf_struct lsource;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);
                lsource = new dspf_struct();
                source.DspFromVector(ref lsource);

                apistatus = dspfu_subvec(ref lsource, ref ldsp, start, pts);

                DspToVector(ref ldsp);
                source.DspToVector(ref lsource);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        /// <summary>
        /// scale is clamped into float range on the float path.
        /// </summary>
        public void Unary_ZeroInterleave(DspVector source, double scale)
        {
            ArrayCheck2(source);

            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                dsp_struct lsource;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);
                lsource = new dsp_struct();
                source.DspFromVector(ref lsource);

                apistatus = dspu_zinter(ref lsource, ref ldsp, scale);

                DspToVector(ref ldsp);
                source.DspToVector(ref lsource);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                dspf_struct lsource;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);
                lsource = new dspf_struct();
                source.DspFromVector(ref lsource);

                apistatus = dspfu_zinter(ref lsource, ref ldsp, FltVal(scale));

                DspToVector(ref ldsp);
                source.DspToVector(ref lsource);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        // Digital Filter Operations
        public void DigFilter_Decimate(
                DspVector source,
                int deci,
                DspVector state)
        {
            // The state vector is type-matched along with the source, so its stored history is
            // converted to double too when the types differ.
            ArrayCheck3(source, state);

            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                dsp_struct lsource;
                dsp_struct lstate;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);
                lsource = new dsp_struct();
                source.DspFromVector(ref lsource);
                lstate = new dsp_struct();
                state.DspFromVector(ref lstate);

                // The state vector carries filter history between calls, so its converted-back
                // buffer must be kept for the next block.
                apistatus = dspd_deci(ref lsource, ref ldsp, deci, ref lstate);

                DspToVector(ref ldsp);
                source.DspToVector(ref lsource);
                // State is converted back as well, so history the library grew or replaced is
                // kept.
                state.DspToVector(ref lstate);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                dspf_struct lsource;
                dspf_struct lstate;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);
                lsource = new dspf_struct();
                source.DspFromVector(ref lsource);
                lstate = new dspf_struct();
                state.DspFromVector(ref lstate);

                apistatus = dspfd_deci(ref lsource, ref ldsp, deci, ref lstate);

                DspToVector(ref ldsp);
                source.DspToVector(ref lsource);
                state.DspToVector(ref lstate);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        /// <summary>
        /// Coefficients and state are separate operands, so ArrayCheck4 matches four vectors.
        /// </summary>
        public void DigFilter_Fir(
                DspVector source,
                DspVector coef,
                DspVector state)
        {
            ArrayCheck4(source, coef, state);

            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                dsp_struct lsource;
                dsp_struct lcoef;
                dsp_struct lstate;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);
                lsource = new dsp_struct();
                source.DspFromVector(ref lsource);
                lcoef = new dsp_struct();
                coef.DspFromVector(ref lcoef);
                lstate = new dsp_struct();
                state.DspFromVector(ref lstate);

                // The coefficient vector is pinned for the call so the library can read it.
                apistatus = dspd_fir(ref lsource, ref ldsp, ref lcoef, ref lstate);

                DspToVector(ref ldsp);
                source.DspToVector(ref lsource);
                coef.DspToVector(ref lcoef);
                state.DspToVector(ref lstate);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                dspf_struct lsource;
                dspf_struct lcoef;
                dspf_struct lstate;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);
                lsource = new dspf_struct();
                source.DspFromVector(ref lsource);
                lcoef = new dspf_struct();
                coef.DspFromVector(ref lcoef);
                lstate = new dspf_struct();
                state.DspFromVector(ref lstate);

                apistatus = dspfd_fir(ref lsource, ref ldsp, ref lcoef, ref lstate);

                DspToVector(ref ldsp);
                source.DspToVector(ref lsource);
                coef.DspToVector(ref lcoef);
                state.DspToVector(ref lstate);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        /// <summary>
        /// The filter type enum is passed as an int, between the output and the state.
        /// </summary>
        public void DigFilter_HwFilter(
                DspVector source,
                HwFilterType type,
                DspVector state)
        {
            ArrayCheck3(source, state);

            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                dsp_struct lsource;
                dsp_struct lstate;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);
                lsource = new dsp_struct();
                source.DspFromVector(ref lsource);
                lstate = new dsp_struct();
                state.DspFromVector(ref lstate);

                apistatus = dspd_hwfilt(ref lsource, ref ldsp, (int)type, ref lstate);

                DspToVector(ref ldsp);
                source.DspToVector(ref lsource);
                state.DspToVector(ref lstate);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                dspf_struct lsource;
                dspf_struct lstate;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);
                lsource = new dspf_struct();
                source.DspFromVector(ref lsource);
                lstate = new dspf_struct();
                state.DspFromVector(ref lstate);

                apistatus = dspfd_hwfilt(ref lsource, ref ldsp, (int)type, ref lstate);

                DspToVector(ref ldsp);
                source.DspToVector(ref lsource);
                state.DspToVector(ref lstate);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        /// <summary>
        /// The coefficient vector sits between the flags and the ratio in the library call.
        /// </summary>
        public void DigFilter_Resample(
                DspVector source,
                ResampleLookupType flags,
                DspVector coef,
                double ratio,
                DspVector state)
        {
            ArrayCheck4(source, coef, state);

            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                dsp_struct lsource;
                dsp_struct lcoef;
                dsp_struct lstate;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);
                lsource = new dsp_struct();
                source.DspFromVector(ref lsource);
                lcoef = new dsp_struct();
                coef.DspFromVector(ref lcoef);
                lstate = new dsp_struct();
                state.DspFromVector(ref lstate);

                // The lookup flags come before the coefficients, and the ratio comes after them.
                apistatus = dspd_rsmp(ref lsource, ref ldsp, (int)flags, ref lcoef, ratio, ref lstate);

                DspToVector(ref ldsp);
                source.DspToVector(ref lsource);
                coef.DspToVector(ref lcoef);
                state.DspToVector(ref lstate);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                dspf_struct lsource;
                dspf_struct lcoef;
                dspf_struct lstate;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);
                lsource = new dspf_struct();
                source.DspFromVector(ref lsource);
                lcoef = new dspf_struct();
                coef.DspFromVector(ref lcoef);
                lstate = new dspf_struct();
                state.DspFromVector(ref lstate);

                apistatus = dspfd_rsmp(ref lsource, ref ldsp, (int)flags, ref lcoef, FltVal(ratio), ref lstate);

                DspToVector(ref ldsp);
                source.DspToVector(ref lsource);
                coef.DspToVector(ref lcoef);
                state.DspToVector(ref lstate);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        /// <summary>
        /// Unlike DigFilter_Resample, this takes a ResampleType instead of a coefficient vector, so
        /// only three vectors are matched and pinned.
        /// </summary>
        public void DigFilter_Resample2(
                DspVector source,
                ResampleLookupType flags,
                ResampleType type,
                double ratio,
                DspVector state)
        {
            ArrayCheck3(source, state);

            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                dsp_struct lsource;
                dsp_struct lstate;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);
                lsource = new dsp_struct();
                source.DspFromVector(ref lsource);
                lstate = new dsp_struct();
                state.DspFromVector(ref lstate);

                apistatus = dspd_rsmp2(ref lsource, ref ldsp, (int)flags, (int)type, ratio, ref lstate);

                DspToVector(ref ldsp);
                source.DspToVector(ref lsource);
                state.DspToVector(ref lstate);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                dspf_struct lsource;
                dspf_struct lstate;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);
                lsource = new dspf_struct();
                source.DspFromVector(ref lsource);
                lstate = new dspf_struct();
                state.DspFromVector(ref lstate);

                // The ratio is clamped to float range before the float call.
                apistatus = dspfd_rsmp2(ref lsource, ref ldsp, (int)flags, (int)type, FltVal(ratio), ref lstate);

                DspToVector(ref ldsp);
                source.DspToVector(ref lsource);
                state.DspToVector(ref lstate);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        public void DigFilter_SymFir(
                DspVector source,
                DspVector coef,
                bool odd,
                bool anti,
                DspVector state)
        {
            ArrayCheck4(source, coef, state);

            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                dsp_struct lsource;
                dsp_struct lcoef;
                dsp_struct lstate;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);
                lsource = new dsp_struct();
                source.DspFromVector(ref lsource);
                lcoef = new dsp_struct();
                coef.DspFromVector(ref lcoef);
                lstate = new dsp_struct();
                state.DspFromVector(ref lstate);

                // The odd and anti booleans are passed as 0 or 1.
                apistatus = dspd_sfir(ref lsource, ref ldsp, ref lcoef, IntVal(odd), IntVal(anti), ref lstate);

                DspToVector(ref ldsp);
                source.DspToVector(ref lsource);
                coef.DspToVector(ref lcoef);
                state.DspToVector(ref lstate);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                dspf_struct lsource;
                dspf_struct lcoef;
                dspf_struct lstate;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);
                lsource = new dspf_struct();
                source.DspFromVector(ref lsource);
                lcoef = new dspf_struct();
                coef.DspFromVector(ref lcoef);
                lstate = new dspf_struct();
                state.DspFromVector(ref lstate);

                apistatus = dspfd_sfir(ref lsource, ref ldsp, ref lcoef, IntVal(odd), IntVal(anti), ref lstate);

                DspToVector(ref ldsp);
                source.DspToVector(ref lsource);
                coef.DspToVector(ref lcoef);
                state.DspToVector(ref lstate);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        /// <summary>
        /// Combines the symmetric filter with decimation; the vectors are handled exactly as in
        /// DigFilter_SymFir.
        /// </summary>
        public void DigFilter_SymFirDecimate(
                DspVector source,
                DspVector coef,
                bool odd,
                bool anti,
                int deci,
                DspVector state)
        {
            ArrayCheck4(source, coef, state);

            int apistatus = 0;
            if (_type == typeof(double))
            {
                dsp_struct ldsp;
                dsp_struct lsource;
                dsp_struct lcoef;
                dsp_struct lstate;
                ldsp = new dsp_struct();
                DspFromVector(ref ldsp);
                lsource = new dsp_struct();
                source.DspFromVector(ref lsource);
                lcoef = new dsp_struct();
                coef.DspFromVector(ref lcoef);
                lstate = new dsp_struct();
                state.DspFromVector(ref lstate);

                // The decimation factor comes just before the state argument.
                apistatus = dspd_sfir_deci(ref lsource, ref ldsp, ref lcoef, IntVal(odd), IntVal(anti), deci, ref lstate);

                DspToVector(ref ldsp);
                source.DspToVector(ref lsource);
                coef.DspToVector(ref lcoef);
                state.DspToVector(ref lstate);
            }
            else if (_type == typeof(float))
            {
                dspf_struct ldsp;
                dspf_struct lsource;
                dspf_struct lcoef;
                dspf_struct lstate;
                ldsp = new dspf_struct();
                DspFromVector(ref ldsp);
                lsource = new dspf_struct();
                source.DspFromVector(ref lsource);
                lcoef = new dspf_struct();
                coef.DspFromVector(ref lcoef);
                lstate = new dspf_struct();
                state.DspFromVector(ref lstate);

                apistatus = dspfd_sfir_deci(ref lsource, ref ldsp, ref lcoef, IntVal(odd), IntVal(anti), deci, ref lstate);

                DspToVector(ref ldsp);
                source.DspToVector(ref lsource);
                coef.DspToVector(ref lcoef);
                state.DspToVector(ref lstate);
            }

            if (apistatus < 0)
            {
                throw new ArithmeticException();
            }
        }

        #endregion Unary Operations
    }
}
