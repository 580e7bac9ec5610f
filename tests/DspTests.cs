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
