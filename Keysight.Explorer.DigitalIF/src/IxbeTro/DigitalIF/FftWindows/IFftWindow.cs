namespace Keysight.IxbeTro.DigitalIF.FftWindows
{
    // -------------------------------
    // Standard Window Interface
    //     Used to manage window taps and gain
    // -------------------------------

    /// <summary>
    /// Basic functions that implement an FFT window
    /// </summary>
    public interface IFftWindow
    {
        /// <summary>
        /// Return the Taps for this window. Number of taps must match FFT size.
        /// </summary>
        int[] Taps { get; }
        /// <summary>
        /// Return the gain for this window
        /// </summary>
        double Gain { get; }
        /// <summary>
        /// Return the window area. Used for noise corrections
        /// </summary>
        double WindowArea { get; }
    }
}
