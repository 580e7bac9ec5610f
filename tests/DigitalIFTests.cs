using System;
using Keysight.IxbeTro.DigitalIF.FftWindows;
using Xunit;

namespace Tests
{
    public class DigitalIFTests
    {
        [Fact]
        public void FftWindow_GaussianFor4Bins_GivesItsFigures()
        {
            double actualRbw;
            IFftWindow window = FftWindows.GetWindow(1024, 4.0, out actualRbw);

            Assert.Equal(1024, window.Taps.Length);
            Assert.Equal(4.0, actualRbw, 2);
            Assert.Equal(window.ComputeGain(), window.Gain);
            Assert.Equal(window.ComputeWindowArea(), window.WindowArea);
            // A Gaussian of sigma 67.85 samples: gain sigma*sqrt(2 pi)/N, noise bandwidth N/(2 sigma sqrt(pi)).
            Assert.Equal(0.1661, window.Gain, 3);
            Assert.Equal(4.257, window.WindowArea, 2);
            Assert.Equal(0.0, window.ComputeFreqResponse_dB(0.0), 9);
            Assert.Equal(-10 * Math.Log10(2), window.ComputeFreqResponse_dB(actualRbw / 2), 6);
            Assert.True(window.ComputeFreqResponse_dB(3.0) < window.ComputeFreqResponse_dB(2.0));
            Assert.Equal(-0.188, window.ComputeScallopingLoss_dB(), 2);
            // Half the window's area lies within +-0.674 sigma, a pulse of about 91.5 samples.
            Assert.InRange(window.ComputeRtsaMinDetectablePulseWidth_samples(1, -6.0206), 89.0, 94.0);
            Assert.Equal(20 * Math.Log10(window.Gain), FftWindows.CalcFftWindowGain_dB(4.0, 1024), 9);
        }
    }
}
