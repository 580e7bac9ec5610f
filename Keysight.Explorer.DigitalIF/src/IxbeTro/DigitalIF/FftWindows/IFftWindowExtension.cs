using System;
using System.Linq;

namespace Keysight.IxbeTro.DigitalIF.FftWindows
{
    /// <summary>
    /// Extension methods for FFT windows.
    /// </summary>
    public static class IFftWindowExtension
    {
        /// <summary>
        /// Compute the gain of the FFT window, where gain is:
        /// (sum of the window taps) / ADC full scale value / number of taps
        /// </summary>
        /// <param name="fftWindow"></param>
        /// <returns></returns>
        public static double ComputeGain(this IFftWindow fftWindow)
        {
            // Taps are scaled so that 65536 is the full-scale value, so a window whose taps all
            // equal 65536 has a gain of 1.0. An empty tap array gives 0/0, which is NaN.
            return fftWindow.Taps.Sum() / (Convert.ToDouble(65536) * fftWindow.Taps.Length);
        }

        /// <summary>
        /// Compute the normalized effective power of the window.
        /// </summary>
        /// <param name="fftWindow"></param>
        /// <returns></returns>
        public static double ComputeWindowArea(this IFftWindow fftWindow)
        {
            var sum = fftWindow.Taps.Select(x => (double) x*x).Sum();
            var sum2 = fftWindow.Taps.Select(x => Convert.ToDouble(x)).Sum();
            // The result is N·Σw²/(Σw)², the equivalent noise bandwidth in bins. A rectangular
            // window gives exactly 1.0, for example 4 taps of 1 give 4·4/16.
            return ((fftWindow.Taps.Length * sum) / (sum2 * sum2));
        }

        /// <summary>
        /// Get the window response in dB at a specified FFT bin offset. Note that the window is not normalized for its gain.
        /// </summary>
        /// <param name="fftWindow"></param>
        /// <param name="binOffset"></param>
        /// <returns></returns>
        public static double ComputeFreqResponse_dB(this IFftWindow fftWindow, double binOffset)
        {
            var ang = 2.0*Math.PI*binOffset/(fftWindow.Taps.Length);
            var xsum = 0.0;
            var ysum = 0.0;
            var sum2 = 0.0;
            for (var k = 0; k < fftWindow.Taps.Length; k++)
            {
                xsum += fftWindow.Taps[k]*Math.Cos(ang*k);
                ysum += fftWindow.Taps[k]*Math.Sin(ang*k);
                sum2 += fftWindow.Taps[k];
            }
            // Subtracting 20·log10(Σw) references the result to the response at DC, so a bin
            // offset of 0 always returns 0 dB.
            return 10.0*Math.Log10((xsum*xsum) + (ysum*ysum)) - 20.0*Math.Log10(sum2);
        }

        /// <summary>
        /// Get the window response in dB if the maximum power point in the middle of two FFT bins.
        /// </summary>
        /// <param name="fftWindow"></param>
        /// <returns></returns>
        public static double ComputeScallopingLoss_dB(this IFftWindow fftWindow)
        {
            // A tone halfway between two bins sits at an offset of 0.5, so this is the worst-case
            // dip between bin centers.
            return ComputeFreqResponse_dB(fftWindow, 0.5);
        }

        /// <summary>
        /// Compute the minimum detectable pulse width with an attenuation of the window taps.
        /// </summary>
        /// <param name="fftWindow"></param>
        /// <param name="numNewSamplesPerFft"></param>
        /// <param name="maxAttenuation_dB"></param>
        /// <returns></returns>
        public static double ComputeRtsaMinDetectablePulseWidth_samples(this IFftWindow fftWindow, int numNewSamplesPerFft, double maxAttenuation_dB)
        {
            var taps = fftWindow.Taps;
            var totalTapSum = taps.Sum(x => (long)x);
            var relativeAttenuation = Math.Pow(10.0, maxAttenuation_dB / 20.0);
            // A is the tap-sum threshold. maxAttenuation_dB is expected to be negative, so that A
            // is smaller than the full tap sum; for example, -6 dB makes A about half the sum.
            var A = (long)(totalTapSum * relativeAttenuation);

            var center = taps.Length / 2;
            var numNewSamplesPerFft_center = (numNewSamplesPerFft + 1) / 2;
            // The pulse is centered half an FFT hop past the window center. If the hop is longer
            // than the window, the index goes out of range.
            var offset = center + numNewSamplesPerFft_center;

            var tapSum = (long)taps[offset];
            if (tapSum >= A)
            {
                // If the single tap at the center point already reaches the threshold, the width
                // is a fraction of one sample.
                return ((double)A / tapSum);
            }

            var result = 1.0;
            var multipliers = new sbyte[] {-1, 1};
            for (var k = 1; k < taps.Length; k++)
            {
                var sum2 = 0L;
                foreach (var multiplier in multipliers)
                {
                    var newOffset = offset + k * multiplier;
                    if (newOffset >= 0 && newOffset < taps.Length)
                    {
                        sum2 += taps[newOffset];
                    }
                }
                tapSum = tapSum + sum2;
                // Each pass widens the pulse by one sample on each side, so the width grows by 2
                // per step.
                result += 2.0;

                if (tapSum >= A)
                {
                    var dTapSum = tapSum - A;
                    // The overshoot is interpolated back linearly within the last two added taps,
                    // which gives a fractional width.
                    result -= ((double)dTapSum / sum2) * 2; 
                    break;
                }
            }

            // If the threshold is never reached, the loop ends with a width of twice the window
            // length less 1.
            return result;
        }
    }
}
