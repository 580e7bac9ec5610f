/*
 * xUnit tests of the DspVector library, in groups for storage and conversion, streaming filters
 * with carried state, element-wise math and statistics, and transforms, windows, generation and
 * polynomials. Results are read back as doubles from Data starting at Offset, interleaved real and
 * imaginary for complex vectors, and compared within a tolerance. Many tests run once with double
 * and once with float vectors. Streaming filters run once whole and once in two blocks through a
 * shared state vector, and both runs must agree. DspTests.Released is shared by the other classes
 * to show that a call leaves its argument vector collectable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Agilent.Common.MemoryManager;
using Agilent.SA.SynedorDsp;
using Xunit;

namespace Tests
{
    public class DspTests
    {
        // True when the vector made and given to use is free for the collector after the call, that
        // is neither left pinned nor left registered.
        internal static bool Released(Func<DspVector> make, Action<DspVector> use)
        {
            // The vector is created and used inside Use, so only the weak reference leaves it. The
            // second Collect reclaims what became unreachable once pending finalizers ran.
            WeakReference used = Use(make, use);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            return !used.IsAlive;
        }

        /// <summary>
        /// Kept out of line so that no local of the caller's frame can hold the vector alive and
        /// make the weak reference look alive.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static WeakReference Use(Func<DspVector> make, Action<DspVector> use)
        {
            DspVector v = make();
            use(v);
            return new WeakReference(v);
        }

        [Fact]
        public void Vector_HoldsArraysAndSegments_ConvertsKeepingValues_AndClears()
        {
            // The arguments are data, complex, points and delta. Points is 3 of a 4-element array,
            // while MaxPoints and Count follow the array length.
            var real = new DspVector(new float[] { 1f, 2f, 3f, 4f }, false, 3, 0.5);
            Assert.Equal((3, 4, 4, 0.5), (real.Points, real.MaxPoints, real.Count, real.Delta));

            // The segment covers elements 1 to 4, {1.5, 2, 3, 4}. As complex data that is 2 points
            // at Offset 1, and Data is the segment's own inner array.
            var seg = new ArraySegmentEx<double>(new double[] { 9, 1.5, 2, 3, 4, 9 }, 1, 4);
            var cplx = new DspVector(seg, true);
            Assert.True(cplx.IsArraySegment);
            Assert.Same(seg.InnerArray(), cplx.Data);
            Assert.Equal((2, 2, 1), (cplx.Points, cplx.MaxPoints, cplx.Offset));

            // Converting produces a new float array of just the segment's four values, so the
            // vector is no longer a segment and the offset is gone.
            cplx.ConvertTo(typeof(float));
            Assert.Equal(new float[] { 1.5f, 2, 3, 4 }, (float[])cplx.Data);
            Assert.Equal((2, true, false), (cplx.Points, cplx.IsComplex, cplx.IsArraySegment));
            cplx.ConvertTo(typeof(double));
            Assert.Equal(new double[] { 1.5, 2, 3, 4 }, (double[])cplx.Data);

            // Six doubles as 2 complex points: MaxPoints becomes 3 and Count 6, and the Delta of
            // 0.5 is kept.
            real.SetData(new double[] { 1, 2, 3, 4, 5, 6 }, true, 2);
            Assert.Equal((2, 3, 6, 0.5), (real.Points, real.MaxPoints, real.Count, real.Delta));
            // Count is in array elements and a complex point takes two of them, so Count 2 leaves
            // one point.
            real.Count = 2;
            Assert.Equal((1, 1), (real.Points, real.MaxPoints));

            real.Clear();
            Assert.Null(real.Data);
            Assert.Equal((0, 0, 0.0, false), (real.Points, real.Count, real.Delta, real.IsComplex));
        }

        [Fact]
        public void ConvertTo_ArrayType_ActsAsItsElementType()
        {
            // Converting to double[] behaves the same as converting to double.
            var v = new DspVector(new float[] { 1.5f, 2f });
            v.ConvertTo(typeof(double[]));
            Assert.Equal(new double[] { 1.5, 2 }, (double[])v.Data);

            // An empty vector converted to float[] takes the element type, so setting Count
            // allocates a float array.
            var empty = new DspVector(typeof(double));
            empty.ConvertTo(typeof(float[]));
            empty.Count = 3;
            Assert.IsType<float[]>(empty.Data);
        }

        [Fact]
        public void Settings_RoundTripThroughTheLibrary()
        {
            // The two flags are static and shared by all tests, so they are saved here and
            // restored in finally.
            bool accelerate = DspVector.IsAccelerate, cache = DspVector.IsCache;
            try
            {
                DspVector.IsAccelerate = true;
                DspVector.IsCache = false;
                Assert.Equal((true, false), (DspVector.IsAccelerate, DspVector.IsCache));
                DspVector.IsAccelerate = false;
                DspVector.IsCache = true;
                Assert.Equal((false, true), (DspVector.IsAccelerate, DspVector.IsCache));
            }
            finally
            {
                DspVector.IsAccelerate = accelerate;
                DspVector.IsCache = cache;
            }

            // Block time and thread count are read back as they were set.
            DspVector.AccelerateThreadBlockTime = 50;
            DspVector.AccelerateMaximumThreads = 3;
            Assert.Equal((50, 3), (DspVector.AccelerateThreadBlockTime, DspVector.AccelerateMaximumThreads));
        }

        [Fact]
        public void Settings_RejectedByTheLibrary_ThrowArithmeticException()
        {
            // A thread count of 0 and a negative block time both throw.
            Assert.Throws<ArithmeticException>(() => DspVector.AccelerateMaximumThreads = 0);
            Assert.Throws<ArithmeticException>(() => DspVector.AccelerateThreadBlockTime = -1);
        }
    }

    // Streaming filters, the resampling engine, averaging and correlation.
    public class DspFilterTests
    {
        /// <summary>
        /// Reads Points values, twice as many for complex vectors, from Offset on, as doubles
        /// whatever the element type.
        /// </summary>
        static double[] Vals(DspVector v)
        {
            int n = v.Points * (v.IsComplex ? 2 : 1);
            double[] r = new double[n];
            for (int i = 0; i < n; i++) r[i] = Convert.ToDouble(v.Data.GetValue(v.Offset + i));
            return r;
        }

        static DspVector Vec(Type t, params double[] x)
        {
            return t == typeof(float) ? new DspVector(Array.ConvertAll(x, d => (float)d)) : new DspVector(x);
        }

        static DspVector New(Type t) { return new DspVector(t); }

        /// <summary>
        /// Copies count elements starting at from into a new array.
        /// </summary>
        static double[] Slice(double[] x, int from, int count)
        {
            double[] r = new double[count];
            Array.Copy(x, from, r, 0, count);
            return r;
        }

        static void Near(double[] want, double[] got, double tol)
        {
            Assert.Equal(want.Length, got.Length);
            for (int i = 0; i < want.Length; i++) Assert.True(Math.Abs(want[i] - got[i]) <= tol, $"[{i}] {want[i]} != {got[i]}");
        }

        // Runs f over x whole, then in two blocks through one state; both must agree.
        static double[] Blocks(double[] x, int split, Action<DspVector, DspVector, DspVector> f)
        {
            // st carries the filter history from the first block into the second; the whole run
            // gets a fresh empty state of its own.
            DspVector whole = New(typeof(double)), a = New(typeof(double)), b = New(typeof(double)), st = New(typeof(double));
            f(new DspVector(x), whole, New(typeof(double)));
            f(new DspVector(Slice(x, 0, split)), a, st);
            f(new DspVector(Slice(x, split, x.Length - split)), b, st);
            // The two block outputs joined must equal the whole run within 1e-12; the whole run is
            // returned for further checks.
            Near(Vals(whole), Vals(a).Concat(Vals(b)).ToArray(), 1e-12);
            return Vals(whole);
        }

        [Fact]
        public void StreamingFilters_SmoothDecimateAndResampleAcrossBlocks()
        {
            double[] step = Enumerable.Range(0, 40).Select(i => i < 10 ? 0.0 : 1.0).ToArray();
            // A four-tap average of a step at index 10: output 10 is (1 + 0 + 0 + 0)/4 = 0.25,
            // rising to 1 at output 13.
            double[] avg = Blocks(step, 25, (s, o, st) => o.DigFilter_Fir(s, new DspVector(new double[] { 0.25, 0.25, 0.25, 0.25 }), st));
            Near(new double[] { 0, 0.25, 0.5, 0.75, 1, 1 }, Slice(avg, 9, 6), 1e-12);
            // Neither the source nor the coefficient vector may stay pinned or held after the
            // filter call.
            Assert.True(DspTests.Released(() => new DspVector(step), s => New(typeof(double)).DigFilter_Fir(s, new DspVector(new double[] { 1 }), New(typeof(double)))));
            Assert.True(DspTests.Released(() => new DspVector(new double[] { 1 }), c => New(typeof(double)).DigFilter_Fir(new DspVector(step), c, New(typeof(double)))));

            // Decimating by 3 keeps samples 0, 3, 6 and so on exactly, giving 14 outputs from 40
            // inputs.
            double[] dec = Blocks(avg, 25, (s, o, st) => o.DigFilter_Decimate(s, 3, st));
            Near(Enumerable.Range(0, 14).Select(i => avg[3 * i]).ToArray(), dec, 0);

            // Symmetric halves against the full taps: odd [1 2 3 2 1] decimated by 2, even anti [1 2 -2 -1].
            double[] ramp = Enumerable.Range(0, 30).Select(i => Math.Sin(i * 0.7) + i).ToArray();
            // Runs a plain FIR of h over the whole ramp as the reference for the symmetric forms.
            Func<double[], double[]> fir = h => { DspVector o = New(typeof(double)); o.DigFilter_Fir(new DspVector(ramp), new DspVector(h), New(typeof(double))); return Vals(o); };
            double[] odd = fir(new double[] { 1, 2, 3, 2, 1 });
            // With decimation by 2 the output must be every second sample of the full filter, 15
            // from 30.
            Near(Enumerable.Range(0, 15).Select(i => odd[2 * i]).ToArray(),
                Blocks(ramp, 13, (s, o, st) => o.DigFilter_SymFirDecimate(s, new DspVector(new double[] { 1, 2, 3 }), true, false, 2, st)), 1e-9);
            Near(fir(new double[] { 1, 2, -2, -1 }),
                Blocks(ramp, 13, (s, o, st) => o.DigFilter_SymFir(s, new DspVector(new double[] { 1, 2 }), false, true, st)), 1e-9);

            // Both hardware filters halve the rate, pass DC and stop the alternating signal at Nyquist.
            foreach (HwFilterType t in new[] { HwFilterType.HalfBand, HwFilterType.Cic })
            {
                // The DC input and the alternating input both go through the same hardware filter
                // type, split at 21.
                double[] dc = Blocks(Enumerable.Repeat(1.0, 64).ToArray(), 21, (s, o, st) => o.DigFilter_HwFilter(s, t, st));
                double[] ny = Blocks(Enumerable.Range(0, 64).Select(i => i % 2 == 0 ? 1.0 : -1.0).ToArray(), 21, (s, o, st) => o.DigFilter_HwFilter(s, t, st));
                // 64 inputs give 32 outputs. Samples 20 to 31 come after the settling, where DC
                // must be 1 and Nyquist must be within 1e-3 of 0.
                Assert.Equal(32, dc.Length);
                Near(Enumerable.Repeat(1.0, 12).ToArray(), Slice(dc, 20, 12), 1e-9);
                Near(new double[12], Slice(ny, 20, 12), 1e-3);
            }

            // A linear-interpolation table [0 1 0] (one input sample apart) doubles the rate of a ramp,
            // one input sample late; the sinc kernel halves a slow cosine, eight input samples late.
            double[] up = Blocks(Enumerable.Range(0, 10).Select(i => (double)i).ToArray(), 7,
                (s, o, st) => o.DigFilter_Resample(s, ResampleLookupType.TableLinear, new DspVector(new double[] { 0, 1, 0 }), 2.0, st));
            // Output j is j/2 - 1, clamped at 0; for example, j = 5 gives 1.5.
            Near(Enumerable.Range(0, 20).Select(j => Math.Max(0, j / 2.0 - 1)).ToArray(), up, 1e-12);
            double w = 2 * Math.PI / 50;
            double[] down = Blocks(Enumerable.Range(0, 200).Select(i => Math.Cos(w * i)).ToArray(), 77,
                (s, o, st) => o.DigFilter_Resample2(s, ResampleLookupType.TableLinear, ResampleType.Sinc, 0.5, st));
            // A factor of 0.5 gives 100 outputs from 200 inputs.
            Assert.Equal(100, down.Length);
            // The first 8 outputs are skipped while the kernel settles. Output j matches the
            // cosine at input 2j - 8.
            Near(Enumerable.Range(8, 92).Select(j => Math.Cos(w * (2 * j - 8))).ToArray(), Slice(down, 8, 92), 1e-3);

            // Arguments no filter can run with are refused.
            DspVector one = new DspVector(new double[] { 1, 2, 3 });
            // Decimating by 0, using empty coefficients and resampling by a factor of 0 each
            // throw.
            Assert.Throws<ArithmeticException>(() => New(typeof(double)).DigFilter_Decimate(one, 0, New(typeof(double))));
            Assert.Throws<ArithmeticException>(() => New(typeof(double)).DigFilter_Fir(one, New(typeof(double)), New(typeof(double))));
            Assert.Throws<ArithmeticException>(() => New(typeof(double)).DigFilter_Resample2(one, ResampleLookupType.TableLinear, ResampleType.Sinc, 0, New(typeof(double))));
        }

        [Theory]
        [InlineData(typeof(double))]
        [InlineData(typeof(float))]
        public void ResampleEngine_HalvesACosineWithConsistentCounts(Type type)
        {
            // A state over coefficients that were never set up, and a setup with factor 0, both
            // throw.
            Assert.Throws<ArithmeticException>(() => new DspResampleState(new DspResampleCoef(type), false));
            Assert.Throws<ArithmeticException>(() => new DspResampleCoef(type).Setup(0, false, ResamplingType.Sinc));
            DspResampleCoef coef = new DspResampleCoef(type);
            coef.Setup(0.5, true, ResamplingType.Sinc);
            // 400 inputs give 200 outputs at 0.5, and 200 outputs need 399 inputs, consistent with
            // outputs at inputs 0, 2, …, 398.
            Assert.Equal(200, coef.GetOutputPoints(400, false, false));
            Assert.Equal(399, coef.GetInputPoints(200, false));
            // The delay counted in output points is half the delay in input points, and settling
            // takes twice the output delay.
            double delayIn = coef.GetDelayPoints(false), delayOut = coef.GetDelayPoints(true), settle = coef.GetSettlePoints(true);
            Assert.Equal(delayIn * 0.5, delayOut, 5);
            Assert.Equal(2 * delayOut, settle, 5);
            // Asking for settled output drops ceil(settle) outputs, and the input needed grows by
            // twice that many.
            Assert.Equal(200 - (int)Math.Ceiling(settle), coef.GetOutputPoints(400, true, false));
            Assert.Equal(coef.GetInputPoints(200, false) + (int)Math.Ceiling(settle) * 2, coef.GetInputPoints(200, true));

            double w = 2 * Math.PI / 80;
            double[] x = Enumerable.Range(0, 400).Select(i => Math.Cos(w * i)).ToArray();
            DspResampleState state = new DspResampleState(coef, false);
            // Every call shares coef and state, so consecutive calls continue one stream.
            Func<int, int, double[]> run = (from, n) => { DspVector o = New(type); o.HighLevel_Resample(Vec(type, Slice(x, from, n)), New(type), coef, state); return Vals(o); };
            // 150 inputs and then 250 through the same state must give the 200 outputs of the
            // whole signal.
            double[] y = run(0, 150).Concat(run(150, 250)).ToArray();
            Assert.Equal(200, y.Length);
            int s0 = (int)Math.Ceiling(settle);
            // Beyond the settling, output j must equal the cosine at input 2j - delayIn.
            Near(Enumerable.Range(s0, 200 - s0).Select(j => Math.Cos(w * (2 * j - delayIn))).ToArray(), Slice(y, s0, 200 - s0), 1e-4);

            // Reset forgets the history: the whole signal again gives the same output.
            state.Reset(coef);
            // After Reset, the whole 400 inputs in one call must repeat the block-wise output.
            Near(y, run(0, 400), 1e-5);
            // A second Dispose must not throw.
            state.Dispose();
            state.Dispose();
        }

        [Fact]
        public void AverageAndCorrelate_EachTypeAndDelay()
        {
            // real holds compare values, not magnitudes: -3 is the least of 1, -3 and 2
            double[][] traces = { new double[] { 1, 4, -2 }, new double[] { -3, 0, -4 }, new double[] { 2, 2, 0 } };
            // For the first element, the exponential average with weight 0.5 goes 1, then (1 +
            // -3)/2 = -1, then (-1 + 2)/2 = 0.5.
            var want = new Dictionary<AverageType, double[]>
            {
                [AverageType.Linear] = new double[] { 0, 2, -2 },
                [AverageType.Exponential] = new double[] { 0.5, 2, -1.5 },
                [AverageType.MaxHold] = new double[] { 2, 4, 0 },
                [AverageType.MinHold] = new double[] { -3, 0, -4 },
            };
            foreach (var kv in want)
            {
                DspVector avg = New(typeof(double));
                // The trace number k + 1, the count of 3 and the weight of 0.5 are passed on every
                // call into the same avg vector.
                for (int k = 0; k < traces.Length; k++)
                    avg.HighLevel_Average(new DspVector(traces[k]), New(typeof(double)), kv.Key, k + 1, 3, 0.5, 0);
                Near(kv.Value, Vals(avg), 1e-12);
            }

            // A copy delayed by 5 peaks at lag 5; with zoom lag 0 sits at index pts/2 and a lead shows too.
            double[] sig = Enumerable.Range(0, 64).Select(i => Math.Sin(i * i * 0.37)).ToArray();
            // Five zeros followed by sig, cut back to 64 points.
            double[] late = new double[5].Concat(sig).Take(64).ToArray();
            // Correlates into 32 lags and returns the index of the largest value.
            Func<double[], double[], bool, int> peak = (a, b, zoom) =>
            {
                DspVector r = New(typeof(double));
                r.HighLevel_Correlate(new DspVector(a), new DspVector(b), New(typeof(double)), 32, zoom);
                double[] v = Vals(r);
                Assert.Equal(32, v.Length);
                return Array.IndexOf(v, v.Max());
            };
            Assert.Equal(5, peak(sig, late, false));
            // With zoom, lag 0 sits at 32/2 = 16, so lag 5 shows at 21. Swapping the inputs turns
            // it into a lead at 16 - 5 = 11.
            Assert.Equal(21, peak(sig, late, true));
            Assert.Equal(11, peak(late, sig, true));
        }
    }

    // The native replacement's element-wise math, vector editing, two-operand arithmetic and
    // statistics, through DspVector; each twice where only the precision differs.
    public class DspMathTests
    {
        /// <summary>
        /// Clones the double array so that an in-place operation cannot change the caller's values.
        /// </summary>
        static DspVector Vec(Type t, bool complex, params double[] x)
        {
            return t == typeof(float)
                ? new DspVector(Array.ConvertAll(x, e => (float)e), complex)
                : new DspVector((double[])x.Clone(), complex);
        }

        static void Check(DspVector v, bool complex, params double[] expected)
        {
            // A complex vector has half as many points as values; each value is then compared to 4
            // decimal places.
            Assert.Equal((complex, expected.Length / (complex ? 2 : 1)), (v.IsComplex, v.Points));
            for (int i = 0; i < expected.Length; i++)
            {
                Assert.Equal(expected[i], Convert.ToDouble(v.Data.GetValue(v.Offset + i)), 4);
            }
        }

        [Theory]
        [InlineData(typeof(double))]
        [InlineData(typeof(float))]
        public void ElementWise_ComputesInPlace_ChangingShapeWhereTheResultDoes(Type t)
        {
            var v = Vec(t, false, 4, 9, 16);
            v.Inplace_SquareRoot();
            Check(v, false, 2, 3, 4);

            v = Vec(t, true, 3, 4, 6, 8);
            // The magnitudes of (3, 4) and (6, 8) are 5 and 10, and the vector becomes real.
            v.Inplace_Magnitude();
            Check(v, false, 5, 10);
            // Multiplying by i makes the vector complex again: 5 becomes (0, 5).
            v.Inplace_TimesI();
            Check(v, true, 0, 5, 0, 10);

            v = Vec(t, false, 1, 10, 100);
            // 10*log10 of each value: 1, 10 and 100 give 0, 10 and 20.
            v.Inplace_Decibels(10);
            Check(v, false, 0, 10, 20);

            v = Vec(t, false, -2, 0.5, 3);
            // Limit returns true when it clipped something, so the second call on the clipped data
            // returns false.
            Assert.True(v.Inplace_Limit(-1, 1));
            Check(v, false, -1, 0.5, 1);
            Assert.False(v.Inplace_Limit(-1, 1));

            v = Vec(t, false, 1, 2, 3, 4, 5);
            v.Delta = 0.5;
            // Trapezoid sums with delta 0.5: 0, (1 + 2)/2 * 0.5 = 0.75, then 0.75 + 1.25 = 2, and
            // so on up to 6.
            v.Inplace_Integrate();
            Check(v, false, 0, 0.75, 2, 3.75, 6);
            // Inner points use central differences, e.g. (2 - 0)/(2 * 0.5) = 2. The ends use
            // three-point one-sided forms, e.g. (-3*0 + 4*0.75 - 2)/1 = 1.
            v.Inplace_Differentiate();
            Check(v, false, 1, 2, 3, 4, 5);

            v = Vec(t, false, 1, -1);
            // The log of -1 and the gamma of a complex vector both throw.
            Assert.Throws<ArithmeticException>(() => v.Inplace_Log());
            Assert.Throws<ArithmeticException>(() => Vec(t, true, 1, 0).Inplace_Gamma());
        }

        [Fact]
        public void Editing_ReordersPadsCopiesAndInserts()
        {
            var v = Vec(typeof(double), false, 1, 2, 3);
            v.Inplace_ZeroPad(5);
            Check(v, false, 1, 2, 3, 0, 0);
            v = Vec(typeof(double), true, 1, 2, 3, 4, 5, 6);
            // Centre padding of 3 complex points to 5 keeps the first two points, puts 2 zero
            // points in the middle and keeps the last point at the end.
            v.Inplace_ZeroPad2(5, ZeroPadType.Center);
            Check(v, true, 1, 2, 3, 4, 0, 0, 0, 0, 5, 6);
            // Removing the centre padding down to 3 points restores the original values.
            v.Inplace_UnZeroPad(3, ZeroPadType.Center);
            Check(v, true, 1, 2, 3, 4, 5, 6);
            // Padding to fewer points than the vector holds throws.
            Assert.Throws<ArithmeticException>(() => v.Inplace_ZeroPad(2));

            v = Vec(typeof(double), false, 3, 1, 4, 2, 5);
            v.Inplace_Sort();
            Check(v, false, 1, 2, 3, 4, 5);
            v.Inplace_Reverse();
            Check(v, false, 5, 4, 3, 2, 1);
            // With 5 elements, the last 2 move to the front.
            v.Inplace_SwapHalves();
            Check(v, false, 2, 1, 5, 4, 3);
            // SwapHalves2 moves the first 2 to the end and so undoes SwapHalves.
            v.Inplace_SwapHalves2();
            Check(v, false, 5, 4, 3, 2, 1);
            // A shift of -2 moves everything two places to the front and fills the end with zeros.
            v.Inplace_Shift(-2);
            Check(v, false, 3, 2, 1, 0, 0);

            v = Vec(typeof(double), false, 1, 2);
            v.Misc_Append(Vec(typeof(double), false, 3));
            Check(v, false, 1, 2, 3);
            // Takes 2 elements from source index 1, which are 8 and 9, and places them at index 4,
            // zero-filling index 3.
            v.Misc_InsertSubVector(Vec(typeof(double), false, 7, 8, 9), 1, 2, 4);
            Check(v, false, 1, 2, 3, 0, 8, 9);
            // Appending a complex vector to a real one throws.
            Assert.Throws<ArithmeticException>(() => v.Misc_Append(Vec(typeof(double), true, 1, 1)));

            var sub = new DspVector();
            // Three elements starting at index 1 of {1, 2, 3, 0, 8, 9}.
            sub.Unary_SubVector(v, 1, 3);
            Check(sub, false, 2, 3, 0);
            var copy = new DspVector();
            copy.Misc_Copy(Vec(typeof(double), true, 1, 2));
            Check(copy, true, 1, 2);

            // Values within 0.1 compare equal and give 0; a larger element gives -1 and a shorter
            // operand gives 1.
            Assert.Equal(0, sub.Misc_Compare(Vec(typeof(double), false, 2, 3.05, 0), 0.1));
            Assert.Equal(-1, sub.Misc_Compare(Vec(typeof(double), false, 2, 4, 0), 0.1));
            Assert.Equal(1, sub.Misc_Compare(Vec(typeof(double), false, 2, 3), 0.1));

            var y = new DspVector();
            // Linear interpolation: 1.5 falls halfway between 1 and 8, giving 4.5, and -1 extends
            // the first segment to -1. The empty vector fills the second-derivative slot.
            y.Misc_Interpolate(Vec(typeof(double), false, 1.5, -1), Vec(typeof(double), false, 0, 1, 2, 3),
                Vec(typeof(double), false, 0, 1, 8, 27), new DspVector(), InterpType.Linear);
            Check(y, false, 4.5, -1);
        }

        [Theory]
        [InlineData(typeof(double))]
        [InlineData(typeof(float))]
        public void TwoOperands_RealAndComplex(Type t)
        {
            var r = new DspVector(t);
            r.Binary_Add(Vec(t, false, 1, 2), Vec(t, false, 3, 5));
            Check(r, false, 4, 7);
            r.Binary_Subtract(Vec(t, false, 1, 2), Vec(t, false, 3, 5));
            Check(r, false, -2, -3);
            // A real vector times a complex one scales each point: 1*(3, 5) and 2*(1, 1).
            r.Binary_Multiply(Vec(t, false, 1, 2), Vec(t, true, 3, 5, 1, 1));
            Check(r, true, 3, 5, 2, 2);
            // (1 + 2i)(3 + 4i) = 3 + 4i + 6i - 8 = -5 + 10i; the division below undoes it.
            r.Binary_Multiply(Vec(t, true, 1, 2), Vec(t, true, 3, 4));
            Check(r, true, -5, 10);
            r.Binary_Divide(Vec(t, true, -5, 10), Vec(t, true, 3, 4));
            Check(r, true, 1, 2);
            // 1*4 + 2*5 + 3*6 = 32, as a one-point vector.
            r.Binary_DotProduct(Vec(t, false, 1, 2, 3), Vec(t, false, 4, 5, 6));
            Check(r, false, 32);
            // a + 0.25*(b - a): 2 + 0.25*2 = 2.5 and 4 + 0.25*4 = 5.
            r.Binary_AverageAdd(Vec(t, false, 2, 4), Vec(t, false, 4, 8), 0.25);
            Check(r, false, 2.5, 5);
            // The real and imaginary vectors are interleaved into complex points (1, 3) and (2,
            // 4).
            r.Binary_RealImagToComplex(Vec(t, false, 1, 2), Vec(t, false, 3, 4));
            Check(r, true, 1, 3, 2, 4);
            r.Unary_Mag(Vec(t, true, 3, 4));
            Check(r, false, 5);
            var acc = Vec(t, false, 1, 2);
            // The destination may also be an operand; acc then becomes its own sum, and below it
            // is squared in the same way.
            acc.Binary_Add(acc, Vec(t, false, 3, 5));
            Check(acc, false, 4, 7);
            r.Binary_Multiply(acc, acc);
            Check(r, false, 16, 49);
            // Operands of different lengths, and division by zero, both throw.
            Assert.Throws<ArithmeticException>(() => r.Binary_Add(Vec(t, false, 1, 2), Vec(t, false, 1)));
            Assert.Throws<ArithmeticException>(() => r.Binary_Divide(Vec(t, false, 1), Vec(t, false, 0)));

            // y = x^3 with its end slopes: the spline is the cubic itself, y'' = 6x.
            var x = Vec(t, false, 0, 1, 2, 3);
            var y = Vec(t, false, 0, 1, 8, 27);
            var y2 = new DspVector(t);
            y2.Binary_CubicSpline2D(x, y, 0, 27, CubicSplineType.Clamped, CubicSplineType.Clamped);
            // With both end slopes clamped to the true 0 and 27, the second derivatives are
            // exactly 6x.
            Check(y2, false, 0, 6, 12, 18);
            r.Misc_Interpolate(Vec(t, false, 1.5, 4), x, y, y2, InterpType.CubicSpline);
            // Cubic-spline interpolation reproduces x^3: 1.5^3 = 3.375, and 4 outside the table
            // follows the cubic to 64.
            Check(r, false, 3.375, 64);
            y2.Binary_CubicSpline2D(x, y, 0, 0, CubicSplineType.Natural, CubicSplineType.Natural);
            // Natural ends force 0. With unit spacing, 4M1 + M2 = 6(8 - 2 + 0) = 36 and M1 + 4M2 =
            // 6(27 - 16 + 1) = 72, giving 4.8 and 16.8.
            Check(y2, false, 0, 4.8, 16.8, 0);
        }

        [Theory]
        [InlineData(typeof(double))]
        [InlineData(typeof(float))]
        public void Statistics_OfASourceIntoThisVector(Type t)
        {
            var s = Vec(t, false, 2, 4, 4, 4, 5, 5, 7, 9);
            var r = new DspVector(t);
            // The deviations from the mean of 5 are -3, -1, -1, -1, 0, 0, 2, 4, so sum^3/8 = 42/8
            // = 5.25 and 5.25/2^3 = 0.65625. Likewise 356/8/2^4 - 3 = -0.21875.
            var cases = new (Action, double)[]
            {
                (() => r.Stat_Sum(s), 40), (() => r.Stat_Mean(s), 5), (() => r.Stat_RMS(s), Math.Sqrt(29)),
                (() => r.Stat_Min(s), 2), (() => r.Stat_Max(s), 9), (() => r.Stat_Median(s), 4.5),
                (() => r.Stat_PopVariance(s), 4), (() => r.Stat_PopStdDev(s), 2),
                (() => r.Stat_SampleVariance(s), 32.0 / 7), (() => r.Stat_SampleStdDev(s), Math.Sqrt(32.0 / 7)),
                (() => r.Stat_Skew(s), 0.65625), (() => r.Stat_Excess(s), -0.21875),
            };
            foreach (var (stat, expected) in cases)
            {
                stat();
                Check(r, false, expected);
            }

            // A result vector of the other precision still receives the mean.
            var other = new DspVector(t == typeof(float) ? typeof(double) : typeof(float));
            other.Stat_Mean(s);
            Check(other, false, 5);

            // The complex mean of (1, 2) and (3, 6) is (2, 4).
            r.Stat_Mean(Vec(t, true, 1, 2, 3, 6));
            Check(r, true, 2, 4);

            var line = Vec(t, false, 1, 2.5, 4, 5.5);
            line.Delta = 0.5;
            // With delta 0.5 the x values are 0, 0.5, 1 and 1.5, so y = 3x + 1; the result holds
            // the slope and then the intercept.
            r.Stat_LinearRegression(line);
            Check(r, false, 3, 1);

            // Bins of width 2 starting at 0: [0, 2) holds 0, 1 and 1; [2, 4) holds 3 and 2; 5 and
            // 7 get one bin each, and -1 and 8 fall outside. Delta becomes the bin width.
            r.Stat_Histogram(Vec(t, false, 0, 3, 1, 5, 2, 7, 1, -1, 8), 0, 2, 4);
            Check(r, false, 3, 2, 1, 1);
            Assert.Equal(2, r.Delta);

            var peaks = Vec(t, false, 0, 3, 1, 5, 2, 7, 1);
            // Each result holds the value and then the index. The highest peak is 7 at index 5;
            // the next peak right of index 1 is 5 at 3, and the next peak left of 3 is 3 at 1.
            r.Stat_Peak(peaks, PeakType.Highest, 0);
            Check(r, false, 7, 5);
            r.Stat_Peak(peaks, PeakType.NextRight, 1);
            Check(r, false, 5, 3);
            r.Stat_Peak(peaks, PeakType.NextLeft, 3);
            Check(r, false, 3, 1);

            Assert.True(DspTests.Released(() => Vec(t, false, 1, 2), x => r.Stat_Mean(x)));
            Assert.True(DspTests.Released(() => Vec(t, false, 1, 2), x => r.Stat_Histogram(x, 0, 2, 4)));
            // An empty source throws, and so does the sample variance of one point, whose divisor
            // n - 1 is 0.
            Assert.Throws<ArithmeticException>(() => r.Stat_Mean(new DspVector(t)));
            Assert.Throws<ArithmeticException>(() => r.Stat_SampleVariance(Vec(t, false, 1)));
        }
    }

    public class DspTransformTests
    {
        private static DspVector Vec(Type type, bool isComplex, params double[] values)
        {
            // Built as doubles and then converted, so both precisions start from the same values.
            var v = new DspVector((double[])values.Clone(), isComplex);
            v.ConvertTo(type);
            return v;
        }

        private static double[] Values(DspVector v)
        {
            var r = new double[v.Points * (v.IsComplex ? 2 : 1)];
            for (int i = 0; i < r.Length; i++)
            {
                r[i] = Convert.ToDouble(v.Data.GetValue(v.Offset + i));
            }

            return r;
        }

        private static void Near(double[] expected, DspVector v, double tol = 1e-4)
        {
            double[] actual = Values(v);
            Assert.Equal(expected.Length, actual.Length);
            for (int i = 0; i < expected.Length; i++)
            {
                Assert.True(Math.Abs(expected[i] - actual[i]) <= tol, $"[{i}] {expected[i]} != {actual[i]}");
            }
        }

        /// <summary>
        /// Builds n real values, or n interleaved complex points with an imaginary part of 0 when
        /// im is not given.
        /// </summary>
        private static double[] Make(int n, Func<int, double> f, bool isComplex = false, Func<int, double> im = null)
        {
            var r = new double[n * (isComplex ? 2 : 1)];
            for (int i = 0; i < n; i++)
            {
                r[isComplex ? 2 * i : i] = f(i);
                if (isComplex && im != null)
                {
                    r[2 * i + 1] = im(i);
                }
            }

            return r;
        }

        [Theory]
        [InlineData(typeof(double))]
        [InlineData(typeof(float))]
        public void SpectralTransforms_FindTheToneAndGoBack(Type type)
        {
            Func<int, double> cos = i => Math.Cos(2 * Math.PI * 3 * i / 16), sin = i => Math.Sin(2 * Math.PI * 3 * i / 16);
            double[] tone = Make(16, cos, true);
            var fft = Vec(type, true, tone);
            fft.Inplace_FFT(DirectionType.Forward);
            // A cosine at bin 3 of 16 splits into 16/2 = 8 at bins 3 and 13.
            Near(Make(16, i => i == 3 || i == 13 ? 8 : 0, true), fft);
            // The transformed vector's Delta becomes 1/16, the bin spacing of 16 points.
            Assert.Equal(1.0 / 16, fft.Delta, 6);
            double[] data = Make(16, i => i * i % 5, true, i => i % 3);
            DspVector dft = Vec(type, true, data), radix2 = Vec(type, true, data);
            dft.Inplace_DFT(DirectionType.Forward);
            radix2.Inplace_FFT(DirectionType.Forward);
            // The direct DFT and the radix-2 FFT must agree within 1e-3.
            Near(Values(radix2), dft, 1e-3);
            dft.Inplace_DFT(DirectionType.Inverse);
            Near(data, dft);
            fft.Inplace_FFT(DirectionType.Inverse);
            Near(tone, fft);

            var real = Vec(type, false, Make(16, cos));
            real.Inplace_FFT(DirectionType.Forward);
            // A real vector keeps 16 values in its packed spectrum, and the 8 of bin 3 lands at
            // index 5.
            Near(Make(16, i => i == 5 ? 8 : 0), real);
            real.Inplace_FFT(DirectionType.Inverse);
            Near(Make(16, cos), real);
            var half = Vec(type, false, Make(7, i => i));
            half.Inplace_RealDFT();
            // A 7-point real DFT is rebuilt into the full 7-point complex spectrum, so the inverse
            // FFT returns the ramp with zero imaginary parts.
            half.Inplace_Reconstruct(true);
            Assert.Equal((7, true), (half.Points, half.IsComplex));
            half.Inplace_FFT(DirectionType.Inverse);
            Near(Make(7, i => i, true), half, 1e-4);
            var inverse = Vec(type, false, Make(7, i => i));
            inverse.Inplace_RealDFT();
            // The inverse real DFT returns the 7 real inputs directly.
            inverse.Inplace_InverseRealDFT(true);
            Near(Make(7, i => i), inverse);
            var bitrev = Vec(type, false, Make(8, i => i));
            // Reorders into bit-reversed order and divides by 8: position 3 (011) takes element 6
            // (110), giving 6/8 = 0.75.
            bitrev.Inplace_BitReverseScale();
            Near(new double[] { 0, 0.5, 0.25, 0.75, 0.125, 0.625, 0.375, 0.875 }, bitrev);

            var dct = Vec(type, false, 1, 1, 1, 1);
            // Four ones give 4/sqrt(4) = 2 in the first term and 0 elsewhere; the inverse returns
            // the ones.
            dct.Inplace_DCT(DctType.Forward);
            Near(new double[] { 2, 0, 0, 0 }, dct);
            dct.Inplace_DCT(DctType.Inverse);
            Near(new double[] { 1, 1, 1, 1 }, dct);

            var hilbert = Vec(type, false, Make(16, cos));
            // The Hilbert transform turns the cosine into a sine, and the analytic signal is cos +
            // i*sin.
            hilbert.Inplace_Hilbert();
            Near(Make(16, sin), hilbert);
            var analytic = Vec(type, false, Make(16, cos));
            analytic.Inplace_Analytic();
            Near(Make(16, cos, true, sin), analytic);

            var spectrum = new DspVector(type);
            // 32 points of an amplitude-2 tone at bin 4 come back as 32 real magnitudes.
            spectrum.HighLevel_FFT(Vec(type, false, Make(32, i => 2 * Math.Cos(2 * Math.PI * 4 * i / 32))), 64, 0.5, WindowType.Uniform, DftControlType.Magnitude);
            Assert.Equal((32, false), (spectrum.Points, spectrum.IsComplex));
            // The peak lies at index 8 with the value 1.0.
            Assert.Equal((8, 1.0), (Array.IndexOf(Values(spectrum), Values(spectrum).Max()), Math.Round(Values(spectrum).Max(), 4)));
            Assert.Throws<ArithmeticException>(() => Vec(type, true, 1, 0, 2, 0).Inplace_DCT(DctType.Forward));
        }

        [Fact]
        public void Windows_ShapeTheVectorAndScaleAsTheirCorrectionSays()
        {
            // The periodic Hann window of 8 points, as Inplace_Window and the cosine, Tukey and
            // FIR forms must reproduce it.
            Func<int, double> hann = i => 0.5 - 0.5 * Math.Cos(2 * Math.PI * i / 8);
            var w = Vec(typeof(double), false, Make(8, i => 1));
            w.Inplace_Window(WindowType.Hann, WindowCorrType.None);
            Near(Make(8, hann), w);
            // The equivalent noise bandwidth in bins is 1 for Uniform and 1.5 for Hann.
            Assert.Equal((1.0, 1.5), (DspVector.Misc_WindowEnbw(WindowType.Uniform, 64), Math.Round(DspVector.Misc_WindowEnbw(WindowType.Hann, 64), 9)));
            Assert.Equal(0.5, DspVector.Misc_WindowMetric(WindowMetricType.CoherentGain, WindowType.Hann, 8, 8), 9);
            // The amplitude correction is 1 divided by Hann's coherent gain of 0.5.
            Assert.Equal(2.0, DspVector.Misc_WindowScale(WindowType.Hann, WindowCorrType.Amplitude, 8), 9);
            // Consistent with a 4-point Hann inside 8 points: the gain is 0.5 * 4/8 = 0.25, so the
            // scale is 4.
            Assert.Equal(4.0, DspVector.Misc_Window2Scale(WindowType.Hann, WindowCorrType.Amplitude, 8, 4), 9);

            var amp = Vec(typeof(float), false, Make(8, i => 1));
            amp.Inplace_Window(WindowType.FlatTop, WindowCorrType.Amplitude);
            // Amplitude correction brings the mean of the windowed ones back to 1.
            Assert.Equal(1.0, Values(amp).Average(), 5);
            var pow = Vec(typeof(double), true, Make(8, i => 1, true, i => 1));
            pow.Inplace_Window(WindowType.Gaussian, WindowCorrType.Power);
            // Power correction keeps the mean power of (1 + i), |1 + i|^2 = 2, over the 8 points.
            Assert.Equal(2.0, Values(pow).Select(x => x * x).Sum() / 8, 9);

            var part = Vec(typeof(double), false, Make(8, i => 1));
            // A 4-point Uniform window inside 8 points leaves ones in the middle 4 and zeros
            // around them.
            part.Inplace_Window2(WindowType.Uniform, WindowCorrType.None, 4);
            Near(new double[] { 0, 0, 1, 1, 1, 1, 0, 0 }, part);
            var cosine = Vec(typeof(double), false, Make(8, i => 1));
            // Cosine terms 0.5 and 0.5 give Hann again.
            cosine.Inplace_WindowCosine(Vec(typeof(double), false, 0.5, 0.5));
            Near(Make(8, hann), cosine);
            var tukey = Vec(typeof(double), false, Make(8, i => 1));
            // A Tukey taper fraction of 1 is all taper, which is Hann.
            tukey.Inplace_WindowTukey(1, WindowCorrType.None);
            Near(Make(8, hann), tukey);
            var fir = Vec(typeof(double), false, Make(9, i => 1));
            // The 9-point FIR form is symmetric with a denominator of 8, so both end taps are 0.
            fir.Inplace_WindowFir(WindowType.Hann, 0);
            Near(Make(9, i => 0.5 - 0.5 * Math.Cos(2 * Math.PI * i / 8)), fir);
            var gauss = Vec(typeof(double), false, Make(8, i => 1));
            // The centre at index 4 is 1, and index 6, two samples away, is exp(-0.5).
            gauss.Inplace_WindowGauss(2, WindowCorrType.None);
            Assert.Equal((1.0, Math.Round(Math.Exp(-0.5), 12)), (Values(gauss)[4], Math.Round(Values(gauss)[6], 12)));
            var kaiser = Vec(typeof(double), false, Make(8, i => 1));
            // Beta 0 leaves the ones unchanged. Beta 3 below keeps the centre at 1 and drives the
            // first sample under 1e-3.
            kaiser.Inplace_WindowKaiser(0, WindowCorrType.None);
            Near(Make(8, i => 1), kaiser);
            kaiser.Inplace_WindowKaiser(3, WindowCorrType.None);
            Assert.True(Values(kaiser)[4] == 1 && Values(kaiser)[0] < 1e-3);
            var sinc = Vec(typeof(double), false, Make(8, i => 1));
            sinc.Inplace_WindowSinc(1, 1, WindowCorrType.None);
            // A sinc centred at index 4 that reaches zero at index 0: sin(-pi)/(-pi) = 0.
            Near(Make(8, i => i == 4 ? 1 : Math.Sin(Math.PI * (i - 4) / 4) / (Math.PI * (i - 4) / 4)), sinc);

            // A Tukey fraction of 2 and an ENBW for 0 points both throw.
            Assert.Throws<ArithmeticException>(() => tukey.Inplace_WindowTukey(2, WindowCorrType.None));
            Assert.Throws<ArithmeticException>(() => DspVector.Misc_WindowEnbw(WindowType.Hann, 0));
        }

        [Fact]
        public void Generation_MakesSignalsFiltersAndKernels()
        {
            var cos = new DspVector(typeof(double), false, 8, 0.5);
            // With a delta of 0.5 and frequency 0.25, each step advances 2*pi*0.25*0.5 = pi/4.
            cos.Create_Cosine(0.25, 0);
            Near(Make(8, i => Math.Cos(Math.PI * i / 4)), cos);
            var cexp = new DspVector(typeof(float), false, 8);
            // Phase pi/2 turns cos(pi*i/4) + i*sin(pi*i/4) into -sin + i*cos.
            cexp.Create_ComplexExponential(0.125, Math.PI / 2);
            Near(Make(8, i => -Math.Sin(Math.PI * i / 4), true, i => Math.Cos(Math.PI * i / 4)), cexp);
            var line = new DspVector(typeof(double), false, 4);
            // Slope 2 with offset 1 gives 1, 3, 5, 7.
            line.Create_Line(2, 1);
            Near(new double[] { 1, 3, 5, 7 }, line);
            var rand = new DspVector(typeof(double), false, 20000);
            // Uniform values in [0, 1): with 20000 draws the mean is near 0.5 and the variance
            // near 1/12.
            rand.Create_Random(RandType.Uniform);
            double[] r = Values(rand);
            double mean = r.Average();
            Assert.True(r.Min() >= 0 && r.Max() < 1 && Math.Abs(mean - 0.5) < 0.01);
            Assert.Equal(1.0 / 12, r.Select(x => (x - mean) * (x - mean)).Average(), 2);

            var lowPass = new DspVector(typeof(double), false, 31);
            lowPass.Create_Fir(FirFilterType.LowPass, 0.1, 0);
            double[] h = Values(lowPass);
            // The low-pass passes DC with gain 1 and its taps are symmetric, so h[0] = h[30].
            Assert.Equal((1.0, Math.Round(h[0], 12)), (Math.Round(h.Sum(), 9), Math.Round(h[30], 12)));
            var highPass = new DspVector(typeof(double), false, 31);
            highPass.Create_Fir(FirFilterType.HighPass, 0.1, 0);
            // The high-pass taps sum to 0, so DC is removed.
            Assert.Equal(0.0, Values(highPass).Sum(), 9);
            var halfBand = new DspVector(typeof(double), false, 15);
            halfBand.Create_Fir2(Fir2FilterType.HalfBand);
            h = Values(halfBand);
            // 15 taps with the centre at 7; taps 5 and 9, two away from the centre, are 0, as
            // every second tap of a half-band filter is.
            Assert.Equal((1.0, 0.0, 0.0), (Math.Round(h.Sum(), 9), Math.Round(h[5], 12), Math.Round(h[9], 12)));
            // A cutoff of 0.6 is above 0.5 of the sample rate and throws.
            Assert.Throws<ArithmeticException>(() => highPass.Create_Fir(FirFilterType.LowPass, 0.6, 0));

            var linear = new DspVector(typeof(double), false, 5);
            // A 5-point triangle that peaks at the centre, with Delta 0.5.
            linear.Create_Resample(ResampleType.Linear);
            Near(new double[] { 0, 0.5, 1, 0.5, 0 }, linear);
            Assert.Equal(0.5, linear.Delta);
            var windowed = new DspVector(typeof(double), false, 9);
            windowed.Create_ResampleCosine(Vec(typeof(double), false, 2, 0.5, 0.5));
            Near(new double[] { 0, -0.0311, 0, 0.5434, 1, 0.5434, 0, -0.0311, 0 }, windowed);
            // The coefficient vector is not kept by the kernel it created.
            Assert.True(DspTests.Released(() => Vec(typeof(double), false, 2, 0.5, 0.5), c => windowed.Create_ResampleCosine(c)));
            var power = new DspVector(typeof(double), false, 9);
            // The power-cosine coefficients give the same kernel as the cosine coefficients above.
            power.Create_ResamplePowerCosine(Vec(typeof(double), false, 2, 2));
            Near(Values(windowed), power);
        }

        [Fact]
        public void Polynomials_EvaluateSolveAndFactor()
        {
            // Ascending coefficients of (x - 1)(x - 2)(x - 3) = -6 + 11x - 6x^2 + x^3.
            double[] cubic = { -6, 11, -6, 1 };
            var value = new DspVector(typeof(double));
            // At x = 4: 3 * 2 * 1 = 6.
            value.Stat_PolyEvaluate(Vec(typeof(double), false, cubic), 4);
            Near(new double[] { 6 }, value);
            var slope = Vec(typeof(double), false, cubic);
            // The derivative is 11 - 12x + 3x^2.
            slope.Inplace_PolyDifferentiate();
            Near(new double[] { 11, -12, 3 }, slope);
            var product = new DspVector(typeof(float));
            // (x - 1)(x^2 - 5x + 6) rebuilds the cubic, here in float.
            product.Binary_PolyMultiply(Vec(typeof(float), false, -1, 1), Vec(typeof(float), false, 6, -5, 1));
            Near(cubic, product);

            var root = new DspVector(typeof(double));
            // Starting from 0.8, the solver converges to the nearest root, 1.
            root.Stat_PolySolve(Vec(typeof(double), false, cubic), 0.8);
            Near(new double[] { 1 }, root, 1e-9);
            var roots = new DspVector(typeof(double));
            // All three roots as complex points (1, 0), (2, 0) and (3, 0).
            roots.Stat_PolyRoots(Vec(typeof(double), false, cubic));
            Near(new double[] { 1, 0, 2, 0, 3, 0 }, roots, 1e-9);
            var inplace = Vec(typeof(float), false, cubic);
            inplace.Inplace_PolyRoots();
            Near(Values(roots), inplace);
            // Rebuilding from the roots gives the cubic's coefficients as complex values with zero
            // imaginary parts.
            inplace.Inplace_PolyZerosToCoefs();
            Near(new double[] { -6, 0, 11, 0, -6, 0, 1, 0 }, inplace);

            var complexRoot = new DspVector(typeof(double));
            // 1 + x^2 solved from the start point 0.3 + 0.8i converges to i.
            complexRoot.Stat_PolyComplexSolve(Vec(typeof(double), false, 1, 0, 1), 0.3, 0.8);
            Near(new double[] { 0, 1 }, complexRoot, 1e-9);
            // A constant polynomial has no root to solve for and throws.
            Assert.Throws<ArithmeticException>(() => root.Stat_PolySolve(Vec(typeof(double), false, 5), 1));
        }
    }
}
