using System;

namespace Keysight.IxbeTro.DigitalIF.FftWindows
{
    /// <summary>
    /// Builds the FFT windows the receiver loads: Gaussian windows whose 3 dB bandwidth is the
    /// requested resolution bandwidth in bins.
    /// </summary>
    public static class FftWindows
    {
        private const double FullScale = 65536.0;

        private class FftWindow : IFftWindow
        {
            public int[] Taps { get; private set; }
            public double Gain { get; private set; }
            public double WindowArea { get; private set; }

            public FftWindow(int[] taps)
            {
                Taps = taps;
                Gain = this.ComputeGain();
                WindowArea = this.ComputeWindowArea();
            }
        }

        /// <summary>
        /// Returns a window of fftLength taps (65536 is full scale) whose 3 dB bandwidth is
        /// rbw_bins; actualRbw_bins is the 3 dB bandwidth the rounded taps give.
        /// </summary>
        public static IFftWindow GetWindow(int fftLength, double rbw_bins, out double actualRbw_bins)
        {
            // A Gaussian of sigma_t samples has a Gaussian response of sigma_f = N / (2 pi sigma_t)
            // bins, whose power is halved sigma_f * sqrt(ln 2) either side of the peak.
            double sigmaF = rbw_bins / (2.0 * Math.Sqrt(Math.Log(2.0)));
            double sigmaT = fftLength / (2.0 * Math.PI * sigmaF);
            double center = (fftLength - 1) / 2.0;
            int[] taps = new int[fftLength];
            for (int n = 0; n < fftLength; n++)
            {
                double x = (n - center) / sigmaT;
                taps[n] = (int)Math.Round(FullScale * Math.Exp(-0.5 * x * x));
            }
            FftWindow window = new FftWindow(taps);
            actualRbw_bins = 2.0 * HalfPowerOffset(window, rbw_bins);
            return window;
        }

        /// <summary>
        /// Gain in dB of the window GetWindow gives for this bandwidth and FFT length.
        /// </summary>
        public static double CalcFftWindowGain_dB(double rbw_bins, int fftLength)
        {
            double actualRbw_bins;
            IFftWindow window = GetWindow(fftLength, rbw_bins, out actualRbw_bins);
            return 20.0 * Math.Log10(window.Gain);
        }

        // Bin offset where the response falls to half power, found by bisection over the main lobe.
        private static double HalfPowerOffset(IFftWindow window, double rbw_bins)
        {
            double halfPower_dB = -10.0 * Math.Log10(2.0);
            double low = 0.0, high = rbw_bins;
            while (high < window.Taps.Length / 2 && window.ComputeFreqResponse_dB(high) > halfPower_dB)
                high *= 2.0;
            for (int i = 0; i < 50; i++)
            {
                double mid = (low + high) / 2.0;
                if (window.ComputeFreqResponse_dB(mid) > halfPower_dB)
                    low = mid;
                else
                    high = mid;
            }
            return (low + high) / 2.0;
        }
    }
}
