using System;

namespace Keysight.Explorer.DigitalIF
{
    /// <summary>
    /// Delegate to define parameters given to a receiver event
    /// </summary>
    /// <param name="sender">The object that is sending the event</param>
    /// <param name="eventFlags">Receiver event flag</param>
    public delegate void ReceiverEventDelegate(object sender, ReceiverEventArgs eventFlags);

    /// <summary>
    /// Receiver Events
    /// </summary>
    [Flags] // this will be interpreted as a bitmask in the firmware
    public enum ReceiverEvents
    {
        /// <summary>
        /// No event  (defined here because the firmware does not have programmatic access to the enumeration).
        /// </summary>
        None = 0x00,
        /// <summary>
        /// The measurement has completed
        /// </summary>
        MeasDone = 0x01,
        /// <summary>
        /// The instrument has been triggered
        /// </summary>
        TriggeredOccurred = 0x02,
        /// <summary>
        /// Sample data is ready in capture memory, but the measurment is not done
        /// </summary>
        SamplesReady = 0x08, // spectrum may use, not sweep or zero

        /// <summary>
        /// Instrument in Idle State
        /// </summary>
        EnteredIdleState = 0x10,

        /// <summary>
        /// Instrument in Arming State
        /// </summary>
        EnteredArmingState = 0x20,

        /// <summary>
        /// Instrument in Trigger State
        /// </summary>
        EnteredTriggerState = 0x40,

        /// <summary>
        /// Instrument in Run State
        /// </summary>
        EnteredRunState = 0x80,

        /// <summary>
        /// ADC detected over-range on input signal
        /// </summary>
        AdcOverRange = 0x0400,           


        /// <summary>
        /// Any fifo is full. Possible causes:
        ///     Capture rate too fast, device OS too slow to store data
        ///     Host CPU too busy
        ///     SmaFileServer thread is too slow
        /// The detector overflow signal has it's own interrupt because the
        /// detector fifo is at the edge of the video and it is the only fifo 
        /// that can hardware controlled on a line by line basis.
        /// </summary>
        AnyFifoOverrun = 0x1F0000,

        /// <summary>
        /// The ADC data has been delayed appropriately because a new centerfrequency was selected
        /// </summary>
        AdcDataDelayReady = 0x200000,

        /// <summary>
        /// A new line (FFT) is ready for the display
        /// </summary>
        DetectorFrameReady = 0x0800,

        /// <summary>
        /// A new full image (density mode), with all lines, is ready for the display
        /// </summary>
        DensityFrameReady = 0x1000,

        /// <summary>
        /// Detector overflow is expected overflow condition signaled in detector status register
        /// </summary>
        DetectorOverflow = 0x2000,

        /// <summary>
        /// All possible events.
        /// </summary>
        All = -1, 



    }

}
