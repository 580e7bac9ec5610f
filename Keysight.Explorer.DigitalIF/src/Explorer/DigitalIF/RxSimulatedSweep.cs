using System.Linq;

namespace Keysight.Explorer.DigitalIF
{
    /// <summary>
    /// Supported simulated stream types
    /// </summary>
    public enum SimulatedStreamType
    {
        /// <summary>
        /// Use IQ simulated samples
        /// </summary>
        Iq = 1,
        /// <summary>
        /// Use ADC simulated samples
        /// </summary>
        Adc = 2,
        /// <summary>
        /// Use RTSA simulate FIFO samples
        /// </summary>
        Rtsa = 3
    }

    /// <summary>
    /// Data input sources that can be controlled thru data stream switches
    /// </summary>
    public enum InputDataSources
    {
        /// <summary>
        /// Not defined
        /// </summary>
        NoData = 0,
        /// <summary>
        /// Used the simulated IQ sample generator function
        /// </summary>
        SimulatedIqData = 1,
        /// <summary>
        /// Use ADC samples from the HW
        /// </summary>
        AdcData = 2,
        /// <summary>
        /// Use the simulated ADC sample generator function
        /// </summary>
        SimulatedAdcData = 3,
        /// <summary>
        /// Use the RTSA simulated readback FIFO
        /// </summary>
        RtsaPlotterPathData = 4,
        /// <summary>
        /// Use the simulated ramp generator
        /// </summary>
        SimulatedRampInput = 5,
        /// <summary>
        /// I/O Server based simulated IQ samples
        /// </summary>
        SimulatedIqDataServer = 14,
        /// <summary>
        /// I/O Server based simulated ADC samples
        /// </summary>
        SimulatedAdcDataServer = 15, 
    }


    /// <summary>
    /// Hardware type
    /// </summary>
    public enum HardwareTypes
    {
        /// <summary>
        /// ZC702 device
        /// </summary>
        ZC702 = 0,
        /// <summary>
        /// ZedBoard device
        /// </summary>
        ZSOM = 1,
        /// <summary>
        /// Unknown device type
        /// </summary>
        Unknown = 2
    }
}
