using System;
using System.Linq;
using Agilent.Common.MemoryManager;
using Agilent.SA.SynedorDsp;
using Xunit;

namespace Tests
{
    public class DspTests
    {
        [Fact]
        public void Vector_HoldsArraysAndSegments_ConvertsKeepingValues_AndClears()
        {
            var real = new DspVector(new float[] { 1f, 2f, 3f, 4f }, false, 3, 0.5);
            Assert.Equal((3, 4, 4, 0.5), (real.Points, real.MaxPoints, real.Count, real.Delta));

            var seg = new ArraySegmentEx<double>(new double[] { 9, 1.5, 2, 3, 4, 9 }, 1, 4);
            var cplx = new DspVector(seg, true);
            Assert.True(cplx.IsArraySegment);
            Assert.Same(seg.InnerArray(), cplx.Data);
            Assert.Equal((2, 2, 1), (cplx.Points, cplx.MaxPoints, cplx.Offset));

            cplx.ConvertTo(typeof(float));
            Assert.Equal(new float[] { 1.5f, 2, 3, 4 }, (float[])cplx.Data);
            Assert.Equal((2, true, false), (cplx.Points, cplx.IsComplex, cplx.IsArraySegment));
            cplx.ConvertTo(typeof(double));
            Assert.Equal(new double[] { 1.5, 2, 3, 4 }, (double[])cplx.Data);

            real.SetData(new double[] { 1, 2, 3, 4, 5, 6 }, true, 2);
            Assert.Equal((2, 3, 6, 0.5), (real.Points, real.MaxPoints, real.Count, real.Delta));
            real.Count = 2;
            Assert.Equal((1, 1), (real.Points, real.MaxPoints));

            real.Clear();
            Assert.Null(real.Data);
            Assert.Equal((0, 0, 0.0, false), (real.Points, real.Count, real.Delta, real.IsComplex));
        }

        [Fact]
        public void ConvertTo_ArrayType_ActsAsItsElementType()
        {
            var v = new DspVector(new float[] { 1.5f, 2f });
            v.ConvertTo(typeof(double[]));
            Assert.Equal(new double[] { 1.5, 2 }, (double[])v.Data);

            var empty = new DspVector(typeof(double));
            empty.ConvertTo(typeof(float[]));
            empty.Count = 3;
            Assert.IsType<float[]>(empty.Data);
        }

        [Fact]
        public void Settings_RoundTripThroughTheLibrary()
        {
            bool accelerate = DspVector.IsAccelerate, cache = DspVector.IsCache;
            try
            {
                DspVector.IsAccelerate = true;
                DspVector.IsCache = false;
                Assert.Equal((true, false), (DspVector.IsAccelerate, DspVector.IsCache));
                DspVector.IsAccelerate = false;
                DspVector.IsCache = true;
                Assert.Equal((false, true), (DspVector.IsAccelerate, DspVector.IsCache));
                Assert.False(DspVector.CanAccelerate);
            }
            finally
            {
                DspVector.IsAccelerate = accelerate;
                DspVector.IsCache = cache;
            }

            DspVector.AccelerateThreadBlockTime = 50;
            DspVector.AccelerateMaximumThreads = 3;
            Assert.Equal((50, 3), (DspVector.AccelerateThreadBlockTime, DspVector.AccelerateMaximumThreads));
            Assert.Equal(100, new DspVector().Misc_Version());
        }

        [Fact]
        public void Settings_RejectedByTheLibrary_ThrowArithmeticException()
        {
            Assert.Throws<ArithmeticException>(() => DspVector.AccelerateMaximumThreads = 0);
            Assert.Throws<ArithmeticException>(() => DspVector.AccelerateThreadBlockTime = -1);
        }
    }

    public class DspTransformTests
    {
        private static DspVector Vec(Type type, bool isComplex, params double[] values)
        {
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
            Near(Make(16, i => i == 3 || i == 13 ? 8 : 0, true), fft);
            Assert.Equal(1.0 / 16, fft.Delta, 6);
            double[] data = Make(16, i => i * i % 5, true, i => i % 3);
            DspVector dft = Vec(type, true, data), radix2 = Vec(type, true, data);
            dft.Inplace_DFT(DirectionType.Forward);
            radix2.Inplace_FFT(DirectionType.Forward);
            Near(Values(radix2), dft, 1e-3);
            dft.Inplace_DFT(DirectionType.Inverse);
            Near(data, dft);
            fft.Inplace_FFT(DirectionType.Inverse);
            Near(tone, fft);

            var real = Vec(type, false, Make(16, cos));
            real.Inplace_FFT(DirectionType.Forward);
            Near(Make(16, i => i == 5 ? 8 : 0), real);
            real.Inplace_FFT(DirectionType.Inverse);
            Near(Make(16, cos), real);
            var half = Vec(type, false, Make(7, i => i));
            half.Inplace_RealDFT();
            half.Inplace_Reconstruct(true);
            Assert.Equal((7, true), (half.Points, half.IsComplex));
            half.Inplace_FFT(DirectionType.Inverse);
            Near(Make(7, i => i, true), half, 1e-4);
            var inverse = Vec(type, false, Make(7, i => i));
            inverse.Inplace_RealDFT();
            inverse.Inplace_InverseRealDFT(true);
            Near(Make(7, i => i), inverse);
            var bitrev = Vec(type, false, Make(8, i => i));
            bitrev.Inplace_BitReverseScale();
            Near(new double[] { 0, 0.5, 0.25, 0.75, 0.125, 0.625, 0.375, 0.875 }, bitrev);

            var dct = Vec(type, false, 1, 1, 1, 1);
            dct.Inplace_DCT(DctType.Forward);
            Near(new double[] { 2, 0, 0, 0 }, dct);
            dct.Inplace_DCT(DctType.Inverse);
            Near(new double[] { 1, 1, 1, 1 }, dct);

            var hilbert = Vec(type, false, Make(16, cos));
            hilbert.Inplace_Hilbert();
            Near(Make(16, sin), hilbert);
            var analytic = Vec(type, false, Make(16, cos));
            analytic.Inplace_Analytic();
            Near(Make(16, cos, true, sin), analytic);

            var spectrum = new DspVector(type);
            spectrum.HighLevel_FFT(Vec(type, false, Make(32, i => 2 * Math.Cos(2 * Math.PI * 4 * i / 32))), 64, 0.5, WindowType.Uniform, DftControlType.Magnitude);
            Assert.Equal((32, false), (spectrum.Points, spectrum.IsComplex));
            Assert.Equal((8, 1.0), (Array.IndexOf(Values(spectrum), Values(spectrum).Max()), Math.Round(Values(spectrum).Max(), 4)));
            Assert.Throws<ArithmeticException>(() => Vec(type, true, 1, 0, 2, 0).Inplace_DCT(DctType.Forward));
        }

        [Fact]
        public void Windows_ShapeTheVectorAndScaleAsTheirCorrectionSays()
        {
            Func<int, double> hann = i => 0.5 - 0.5 * Math.Cos(2 * Math.PI * i / 8);
            var w = Vec(typeof(double), false, Make(8, i => 1));
            w.Inplace_Window(WindowType.Hann, WindowCorrType.None);
            Near(Make(8, hann), w);
            Assert.Equal((1.0, 1.5), (DspVector.Misc_WindowEnbw(WindowType.Uniform, 64), Math.Round(DspVector.Misc_WindowEnbw(WindowType.Hann, 64), 9)));
            Assert.Equal(0.5, DspVector.Misc_WindowMetric(WindowMetricType.CoherentGain, WindowType.Hann, 8, 8), 9);
            Assert.Equal(2.0, DspVector.Misc_WindowScale(WindowType.Hann, WindowCorrType.Amplitude, 8), 9);
            Assert.Equal(4.0, DspVector.Misc_Window2Scale(WindowType.Hann, WindowCorrType.Amplitude, 8, 4), 9);

            var amp = Vec(typeof(float), false, Make(8, i => 1));
            amp.Inplace_Window(WindowType.FlatTop, WindowCorrType.Amplitude);
            Assert.Equal(1.0, Values(amp).Average(), 5);
            var pow = Vec(typeof(double), true, Make(8, i => 1, true, i => 1));
            pow.Inplace_Window(WindowType.Gaussian, WindowCorrType.Power);
            Assert.Equal(2.0, Values(pow).Select(x => x * x).Sum() / 8, 9);

            var part = Vec(typeof(double), false, Make(8, i => 1));
            part.Inplace_Window2(WindowType.Uniform, WindowCorrType.None, 4);
            Near(new double[] { 0, 0, 1, 1, 1, 1, 0, 0 }, part);
            var cosine = Vec(typeof(double), false, Make(8, i => 1));
            cosine.Inplace_WindowCosine(Vec(typeof(double), false, 0.5, 0.5));
            Near(Make(8, hann), cosine);
            var tukey = Vec(typeof(double), false, Make(8, i => 1));
            tukey.Inplace_WindowTukey(1, WindowCorrType.None);
            Near(Make(8, hann), tukey);
            var fir = Vec(typeof(double), false, Make(9, i => 1));
            fir.Inplace_WindowFir(WindowType.Hann, 0);
            Near(Make(9, i => 0.5 - 0.5 * Math.Cos(2 * Math.PI * i / 8)), fir);
            var gauss = Vec(typeof(double), false, Make(8, i => 1));
            gauss.Inplace_WindowGauss(2, WindowCorrType.None);
            Assert.Equal((1.0, Math.Round(Math.Exp(-0.5), 12)), (Values(gauss)[4], Math.Round(Values(gauss)[6], 12)));
            var kaiser = Vec(typeof(double), false, Make(8, i => 1));
            kaiser.Inplace_WindowKaiser(0, WindowCorrType.None);
            Near(Make(8, i => 1), kaiser);
            kaiser.Inplace_WindowKaiser(3, WindowCorrType.None);
            Assert.True(Values(kaiser)[4] == 1 && Values(kaiser)[0] < 1e-3);
            var sinc = Vec(typeof(double), false, Make(8, i => 1));
            sinc.Inplace_WindowSinc(1, 1, WindowCorrType.None);
            Near(Make(8, i => i == 4 ? 1 : Math.Sin(Math.PI * (i - 4) / 4) / (Math.PI * (i - 4) / 4)), sinc);

            Assert.Throws<ArithmeticException>(() => tukey.Inplace_WindowTukey(2, WindowCorrType.None));
            Assert.Throws<ArithmeticException>(() => DspVector.Misc_WindowEnbw(WindowType.Hann, 0));
        }

        [Fact]
        public void Generation_MakesSignalsFiltersAndKernels()
        {
            var cos = new DspVector(typeof(double), false, 8, 0.5);
            cos.Create_Cosine(0.25, 0);
            Near(Make(8, i => Math.Cos(Math.PI * i / 4)), cos);
            var cexp = new DspVector(typeof(float), false, 8);
            cexp.Create_ComplexExponential(0.125, Math.PI / 2);
            Near(Make(8, i => -Math.Sin(Math.PI * i / 4), true, i => Math.Cos(Math.PI * i / 4)), cexp);
            var line = new DspVector(typeof(double), false, 4);
            line.Create_Line(2, 1);
            Near(new double[] { 1, 3, 5, 7 }, line);
            var rand = new DspVector(typeof(double), false, 20000);
            rand.Create_Random(RandType.Uniform);
            double[] r = Values(rand);
            double mean = r.Average();
            Assert.True(r.Min() >= 0 && r.Max() < 1 && Math.Abs(mean - 0.5) < 0.01);
            Assert.Equal(1.0 / 12, r.Select(x => (x - mean) * (x - mean)).Average(), 2);

            var lowPass = new DspVector(typeof(double), false, 31);
            lowPass.Create_Fir(FirFilterType.LowPass, 0.1, 0);
            double[] h = Values(lowPass);
            Assert.Equal((1.0, Math.Round(h[0], 12)), (Math.Round(h.Sum(), 9), Math.Round(h[30], 12)));
            var highPass = new DspVector(typeof(double), false, 31);
            highPass.Create_Fir(FirFilterType.HighPass, 0.1, 0);
            Assert.Equal(0.0, Values(highPass).Sum(), 9);
            var halfBand = new DspVector(typeof(double), false, 15);
            halfBand.Create_Fir2(Fir2FilterType.HalfBand);
            h = Values(halfBand);
            Assert.Equal((1.0, 0.0, 0.0), (Math.Round(h.Sum(), 9), Math.Round(h[5], 12), Math.Round(h[9], 12)));
            Assert.Throws<ArithmeticException>(() => highPass.Create_Fir(FirFilterType.LowPass, 0.6, 0));

            var linear = new DspVector(typeof(double), false, 5);
            linear.Create_Resample(ResampleType.Linear);
            Near(new double[] { 0, 0.5, 1, 0.5, 0 }, linear);
            Assert.Equal(0.5, linear.Delta);
            var windowed = new DspVector(typeof(double), false, 9);
            windowed.Create_ResampleCosine(Vec(typeof(double), false, 2, 0.5, 0.5));
            Near(new double[] { 0, -0.0311, 0, 0.5434, 1, 0.5434, 0, -0.0311, 0 }, windowed);
            var power = new DspVector(typeof(double), false, 9);
            power.Create_ResamplePowerCosine(Vec(typeof(double), false, 2, 2));
            Near(Values(windowed), power);
        }

        [Fact]
        public void Polynomials_EvaluateSolveAndFactor()
        {
            double[] cubic = { -6, 11, -6, 1 };
            var value = new DspVector(typeof(double));
            value.Stat_PolyEvaluate(Vec(typeof(double), false, cubic), 4);
            Near(new double[] { 6 }, value);
            var slope = Vec(typeof(double), false, cubic);
            slope.Inplace_PolyDifferentiate();
            Near(new double[] { 11, -12, 3 }, slope);
            var product = new DspVector(typeof(float));
            product.Binary_PolyMultiply(Vec(typeof(float), false, -1, 1), Vec(typeof(float), false, 6, -5, 1));
            Near(cubic, product);

            var root = new DspVector(typeof(double));
            root.Stat_PolySolve(Vec(typeof(double), false, cubic), 0.8);
            Near(new double[] { 1 }, root, 1e-9);
            var roots = new DspVector(typeof(double));
            roots.Stat_PolyRoots(Vec(typeof(double), false, cubic));
            Near(new double[] { 1, 0, 2, 0, 3, 0 }, roots, 1e-9);
            var inplace = Vec(typeof(float), false, cubic);
            inplace.Inplace_PolyRoots();
            Near(Values(roots), inplace);
            inplace.Inplace_PolyZerosToCoefs();
            Near(new double[] { -6, 0, 11, 0, -6, 0, 1, 0 }, inplace);

            var complexRoot = new DspVector(typeof(double));
            complexRoot.Stat_PolyComplexSolve(Vec(typeof(double), false, 1, 0, 1), 0.3, 0.8);
            Near(new double[] { 0, 1 }, complexRoot, 1e-9);
            Assert.Throws<ArithmeticException>(() => root.Stat_PolySolve(Vec(typeof(double), false, 5), 1));
        }
    }
}
