using System.Linq;

namespace Keysight.IxbeTro.DigitalIF.FftWindows
{
    /// <summary>
    /// Interface to get scalloping loss characteristics for an FFT window
    /// </summary>
    public interface IFftScallopingLoss
    {
        /// <summary>
        /// Estimate the scalloping loss in dB for the displayed peak, given the
        /// power levels for the peak bin and two bins on either side.  The fractionalBin is
        /// estimated as well, so that a peak frequency estimate can be made from the fractional FFT bin.
        /// </summary>
        /// <param name="left2BinsPower_dBm"></param>
        /// <param name="leftBinPower_dBm"></param>
        /// <param name="peakBinPower_dBm"></param>
        /// <param name="rightBinPower_dBm"></param>
        /// <param name="right2BinsPower_dBm"></param>
        /// <param name="fractionalBin"></param>
        /// <returns>Scalloping Loss in db</returns>
        double EstimateFftScallopingLoss_dB(double left2BinsPower_dBm,
            double leftBinPower_dBm, double peakBinPower_dBm, double rightBinPower_dBm, double right2BinsPower_dBm,
            out double fractionalBin);
    }
}
