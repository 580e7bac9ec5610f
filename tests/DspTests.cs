using System;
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
}

namespace Tests
{
    // The native replacement's element-wise math, vector editing, two-operand arithmetic and
    // statistics, through DspVector; each twice where only the precision differs.
    public class DspMathTests
    {
        static DspVector Vec(Type t, bool complex, params double[] x)
        {
            return t == typeof(float)
                ? new DspVector(Array.ConvertAll(x, e => (float)e), complex)
                : new DspVector((double[])x.Clone(), complex);
        }

        static void Check(DspVector v, bool complex, params double[] expected)
        {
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
            v.Inplace_Magnitude();
            Check(v, false, 5, 10);
            v.Inplace_TimesI();
            Check(v, true, 0, 5, 0, 10);

            v = Vec(t, false, 1, 10, 100);
            v.Inplace_Decibels(10);
            Check(v, false, 0, 10, 20);

            v = Vec(t, false, -2, 0.5, 3);
            Assert.True(v.Inplace_Limit(-1, 1));
            Check(v, false, -1, 0.5, 1);
            Assert.False(v.Inplace_Limit(-1, 1));

            v = Vec(t, false, 1, 2, 3, 4, 5);
            v.Delta = 0.5;
            v.Inplace_Integrate();
            Check(v, false, 0, 0.75, 2, 3.75, 6);
            v.Inplace_Differentiate();
            Check(v, false, 1, 2, 3, 4, 5);

            v = Vec(t, false, 1, -1);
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
            v.Inplace_ZeroPad2(5, ZeroPadType.Center);
            Check(v, true, 1, 2, 3, 4, 0, 0, 0, 0, 5, 6);
            v.Inplace_UnZeroPad(3, ZeroPadType.Center);
            Check(v, true, 1, 2, 3, 4, 5, 6);
            Assert.Throws<ArithmeticException>(() => v.Inplace_ZeroPad(2));

            v = Vec(typeof(double), false, 3, 1, 4, 2, 5);
            v.Inplace_Sort();
            Check(v, false, 1, 2, 3, 4, 5);
            v.Inplace_Reverse();
            Check(v, false, 5, 4, 3, 2, 1);
            v.Inplace_SwapHalves();
            Check(v, false, 2, 1, 5, 4, 3);
            v.Inplace_SwapHalves2();
            Check(v, false, 5, 4, 3, 2, 1);
            v.Inplace_Shift(-2);
            Check(v, false, 3, 2, 1, 0, 0);

            v = Vec(typeof(double), false, 1, 2);
            v.Misc_Append(Vec(typeof(double), false, 3));
            Check(v, false, 1, 2, 3);
            v.Misc_InsertSubVector(Vec(typeof(double), false, 7, 8, 9), 1, 2, 4);
            Check(v, false, 1, 2, 3, 0, 8, 9);
            Assert.Throws<ArithmeticException>(() => v.Misc_Append(Vec(typeof(double), true, 1, 1)));

            var sub = new DspVector();
            sub.Unary_SubVector(v, 1, 3);
            Check(sub, false, 2, 3, 0);
            var copy = new DspVector();
            copy.Misc_Copy(Vec(typeof(double), true, 1, 2));
            Check(copy, true, 1, 2);

            Assert.Equal(0, sub.Misc_Compare(Vec(typeof(double), false, 2, 3.05, 0), 0.1));
            Assert.Equal(-1, sub.Misc_Compare(Vec(typeof(double), false, 2, 4, 0), 0.1));
            Assert.Equal(1, sub.Misc_Compare(Vec(typeof(double), false, 2, 3), 0.1));

            var y = new DspVector();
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
            r.Binary_Multiply(Vec(t, false, 1, 2), Vec(t, true, 3, 5, 1, 1));
            Check(r, true, 3, 5, 2, 2);
            r.Binary_Multiply(Vec(t, true, 1, 2), Vec(t, true, 3, 4));
            Check(r, true, -5, 10);
            r.Binary_Divide(Vec(t, true, -5, 10), Vec(t, true, 3, 4));
            Check(r, true, 1, 2);
            r.Binary_DotProduct(Vec(t, false, 1, 2, 3), Vec(t, false, 4, 5, 6));
            Check(r, false, 32);
            r.Binary_AverageAdd(Vec(t, false, 2, 4), Vec(t, false, 4, 8), 0.25);
            Check(r, false, 2.5, 5);
            r.Binary_RealImagToComplex(Vec(t, false, 1, 2), Vec(t, false, 3, 4));
            Check(r, true, 1, 3, 2, 4);
            r.Unary_Mag(Vec(t, true, 3, 4));
            Check(r, false, 5);
            Assert.Throws<ArithmeticException>(() => r.Binary_Add(Vec(t, false, 1, 2), Vec(t, false, 1)));
            Assert.Throws<ArithmeticException>(() => r.Binary_Divide(Vec(t, false, 1), Vec(t, false, 0)));

            // y = x^3 with its end slopes: the spline is the cubic itself, y'' = 6x.
            var x = Vec(t, false, 0, 1, 2, 3);
            var y = Vec(t, false, 0, 1, 8, 27);
            var y2 = new DspVector(t);
            y2.Binary_CubicSpline2D(x, y, 0, 27, CubicSplineType.Clamped, CubicSplineType.Clamped);
            Check(y2, false, 0, 6, 12, 18);
            r.Misc_Interpolate(Vec(t, false, 1.5, 4), x, y, y2, InterpType.CubicSpline);
            Check(r, false, 3.375, 64);
            y2.Binary_CubicSpline2D(x, y, 0, 0, CubicSplineType.Natural, CubicSplineType.Natural);
            Check(y2, false, 0, 4.8, 16.8, 0);
        }

        [Theory]
        [InlineData(typeof(double))]
        [InlineData(typeof(float))]
        public void Statistics_OfASourceIntoThisVector(Type t)
        {
            var s = Vec(t, false, 2, 4, 4, 4, 5, 5, 7, 9);
            var r = new DspVector(t);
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

            r.Stat_Mean(Vec(t, true, 1, 2, 3, 6));
            Check(r, true, 2, 4);

            var line = Vec(t, false, 1, 2.5, 4, 5.5);
            line.Delta = 0.5;
            r.Stat_LinearRegression(line);
            Check(r, false, 3, 1);

            r.Stat_Histogram(Vec(t, false, 0, 3, 1, 5, 2, 7, 1, -1, 8), 0, 2, 4);
            Check(r, false, 3, 2, 1, 1);
            Assert.Equal(2, r.Delta);

            var peaks = Vec(t, false, 0, 3, 1, 5, 2, 7, 1);
            r.Stat_Peak(peaks, PeakType.Highest, 0);
            Check(r, false, 7, 5);
            r.Stat_Peak(peaks, PeakType.NextRight, 1);
            Check(r, false, 5, 3);
            r.Stat_Peak(peaks, PeakType.NextLeft, 3);
            Check(r, false, 3, 1);

            Assert.Throws<ArithmeticException>(() => r.Stat_Mean(new DspVector(t)));
            Assert.Throws<ArithmeticException>(() => r.Stat_SampleVariance(Vec(t, false, 1)));
        }
    }
}
