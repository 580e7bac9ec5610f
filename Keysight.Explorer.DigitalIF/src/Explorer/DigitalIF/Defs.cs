/*
 * Declares the hardware port contract, the enums for trace, capture, trigger and detector
 * settings, and the receiver register address map. A capture memory reader is one user of these
 * parts together: it reads the block-size registers through a port, waits on port events, then
 * copies bytes from the pointer the port returns. Addresses from RxAddr are passed as the uint
 * address arguments of the IPort read and write methods.
 */
using System;
using System.Threading;
using System.IO;

namespace Keysight.Explorer.DigitalIF
{
    #region PortInterface

    /// <summary>
    /// Register access, event handling and capture memory access for one receiver, implemented by
    /// the concrete port classes.
    /// </summary>
    public interface IPort
    {
        Mutex Mutex { get; }

        void Connect(string server);
        void Disconnect();

        void Read(uint address, int length, int[] data);
        void Read(uint address, int length, int[] data, int offset);
        /// <summary>
        /// Returns one 32-bit register. For example, BlockSize 1024 times BlocksPerCapture 4 gives
        /// 4096 samples, and at 8 bytes per sample a capture reader expects 32768 bytes in all.
        /// </summary>
        int ReadRegister(uint address);

        void Write(uint address, int length, int[] data);
        void Write(uint address, int length, int[] data, int offset);
        /// <summary>
        /// The capture reader writes 1 to SamplesReadyThreshold here so that a SamplesReady event
        /// follows once even one more sample lands.
        /// </summary>
        void WriteRegister(uint address, int data);

        void Wait(int microseconds);

        HwEventSubscription GetHwEventSubscription(int eventMask, OpenNETCF.Threading.EventWaitHandle clientEventToSet);
        void EventSubscribe(PortEventDelegate handler, int mask, bool clear, object subscriberInfo);
        void EventUnsubscribe(PortEventDelegate handler, object subscriberInfo);

        /// <summary>
        /// The mask selects which event bits end the wait. The int result is cast to ReceiverEvents
        /// by callers. abortEvent may be passed as null, as the capture reader does.
        /// </summary>
        int WaitForEvent(int eventMask, int msTimeout, WaitHandle abortEvent);
        /// <summary>
        /// Callers clear SamplesReady before setting a new threshold and waiting, so an event left
        /// over from earlier data cannot end the next wait at once.
        /// </summary>
        void ClearEvents(int eventMask);

        /// <summary>
        /// Base of capture memory. Readers add their byte position as an Int64 offset and copy from
        /// that address with Marshal.Copy, so the count they copy must not pass the bytes the
        /// hardware has reported ready.
        /// </summary>
        IntPtr GetCaptureMemoryPointer();

        Stream CaptureMemoryStream { get; }
        Stream SimulatedIQStream { get; }
        Stream SimulatedADCStream { get; }
        Stream SimulatedRTSAStream { get; }
    }
    #endregion

    #region defs matching the hw interface specs

    public enum TraceStateTypes { ClearWrite, MaxHold, MinHold, RmsAverage };
    public enum CaptureDataTypes { ComplexIq, ComplexIqFloat, RawAdc, DensityFftMagnitude, DetectorData };
    public enum TriggerSources { FreeRun, External, Software, Video, Periodic };
    public enum TriggerSlopes { Positive, Negative };
    public enum DetectorTypes { Off, PositivePeak, NegativePeak, Sample, Normal, RmsAverage };
    public enum ExternalTriggerSelections { External, RfBurstOrSourceSync };

    /// <summary>
    /// Register offsets are 4 bytes apart and word aligned; some steps, such as 0x5C, have no name
    /// here.
    /// </summary>
    public static class RxAddr
    {
        // Receiver Address Space
        public const uint Command = 0x04;
        public const uint PageMap = 0x08;
        public const uint CaptureMem = 0x0C;
        public const uint Event = 0x10;
        public const uint EventClear = 0x14;
        public const uint InterruptMask = 0x18;
        public const uint MeasControl = 0x20;
        public const uint BlockSize = 0x24;
        public const uint BlocksPerCapture = 0x28;
        public const uint TrigDelay = 0x2C;
        public const uint TrigAddrOffset = 0x30;
        public const uint Mux = 0x34;
        public const uint SimIData = 0x38;
        public const uint SimQData = 0x3C;
        public const uint SimDataStrobe = 0x40;
        public const uint Trigger = 0x44;
        public const uint AutoTriggerTime = 0x48;
        public const uint TrigGlitchMaskHigh = 0x4C;
        public const uint TrigGlitchMaskLow = 0x50;
        /// <summary>
        /// The capture reader adds this count to its own running total and multiplies by 8 to get
        /// the bytes ready from the start of memory.
        /// </summary>
        public const uint SamplesReadyCount = 0x54;
        /// <summary>
        /// Sets how many samples must be ready before the SamplesReady event is raised.
        /// </summary>
        public const uint SamplesReadyThreshold = 0x58;
        public const uint RampRate = 0x60;
        public const uint AdcTransform = 0x64;
        public const uint SimAdcData = 0x68;
        public const uint Decimator = 0x6C;
        public const uint CoarseTimeStep = 0x70;
        public const uint FineTimeStep = 0x74;
        public const uint FineTimeModulus = 0x78;
        public const uint AdcDataDelayTaps = 0x7C;
        public const uint VideoTrigLevel = 0x80;
        public const uint TrigHoldOff = 0x84;
        public const uint SignalGeneratorConfig = 0x88;
        public const uint SignalGeneratorFrequency = 0x8C;
        public const uint SignalGeneratorAmplitude = 0x90;
        public const uint AdcClkTrigDelays = 0x94;
        public const uint RtsaDspControl = 0x98;
        public const uint RtsaPlotterControl = 0x9C;
        public const uint RtsaFftsPerFrame = 0xA0;
        public const uint RtsaCaptureMemPhysAddStart = 0xA4;
        public const uint RtsaRowStepSize = 0xA8;
        public const uint RtsaSimulationFifoCount = 0xAC;
        public const uint RtsaLoggerOffset = 0xB0;
        public const uint ProgrammableFilterControlAddr = 0xB4;
        public const uint ProgrammableFilterLoadCoefficientAddr = 0xB8;
        public const uint ProgrammableFilterDebugFlagsAddr = 0xBC;
        public const uint RtsaLoggerScale = 0xC0;
        public const uint RtsaVideoMemBuffer0 = 0xC4;
        public const uint RtsaVideoMemBuffer1 = 0xC8;
        public const uint RtsaVideoMemBuffer2 = 0xCC;
        public const uint RtsaLastVideoMemBufferWritten = 0xD0;
        public const uint DetectorStatus = 0xD4;
        public const uint TriggerStatus = 0xD8;
        public const uint PeriodicTrigCoarseTimeStep = 0xDC;
        public const uint PeriodicTrigCoarseModulus = 0xE0;
        public const uint PeriodicTrigFineTimeStep = 0xE4;
        public const uint PeriodicTrigFineModulus = 0xE8;
        public const uint PeriodicTrigCoarseTimeBump = 0xEC;
        public const uint PeriodicTrigFineTimeBump = 0xF0;
        public const uint ScaleFactorI = 0xF4;
        public const uint ScaleFactorQ = 0xF8;
        public const uint PreFftTrigDelay = 0xFC;
        public const uint DetectorOffset = 0x100;
        public const uint CaptureMemorySize = 0x104;
        public const uint PageSizeMinus14 = 0x108;
        public const uint FftSizeLog2 = 0x10C;
        public const uint TraceConfig = 0x110;
        public const uint TraceAverageCount = 0x114;

        // the other spaces
        public const uint ColorMapRamAddr = 0x1000;
        public const uint FftWindowRamAddr = 0x2000;
        public const uint ScatterGatherRamAddr = 0x3000;
        public const uint DetectorRamAddr = 0x8000;
        /// <summary>
        /// Version and HardwareId sit at the top of the 16-bit address range.
        /// </summary>
        public const uint Version = 0xFFF0;
        public const uint HardwareId = 0xFFF4;

        // these following addresses are not actually implemented in the firmware. Instead, ARM registers
        // in an AXI lite interface respond to them.
        public const uint SerialPortReset = 0x10040;
        public const uint SerialPortControl = 0x10060;
        public const uint SerialPortTransmit = 0x10068;
        public const uint SerialPortSlaveSelect = 0x10070;

    };
    #endregion
}
