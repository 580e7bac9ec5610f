/*
 * Models the receive-side FPGA as a set of typed register objects that all talk through one IPort.
 * Each nested class wraps one register word, or a block of four words for MeasRegisters, and names
 * its bit fields through a shift and a mask passed to GetField and SetField. RxFpga builds one
 * instance per register in its constructor. Callers set fields on those public members, then Apply
 * pushes the writable settings out in a fixed order, and UpdateFromHardware pulls values back. The
 * hardware id, read on the first Apply or in Initialize, decides whether the three SPI registers
 * take part in Apply. ApplyColorMap and ApplyFftWindow skip the register objects and write lookup
 * tables word by word straight to the port.
 */
using System;

namespace Keysight.Explorer.DigitalIF
{

/// <summary>
/// Holds the port and every register object. The public fields are assigned once in the
/// constructor, and the capability flags are filled in later by SetCapability.
/// </summary>
public class RxFpga
{
    /// <summary>
    /// Each bit is a command to the FPGA. Writes go straight through this register, and Apply never
    /// replays them.
    /// </summary>
    public class CommandRegister : Register
    {
        /// <summary>
        /// Nine single-bit commands in bits 0 to 8 that can be combined with OR. For example, Start
        /// | SoftwareTrigger is 0x1 | 0x4 = 0x5, and RestartTraces alone is 0x100.
        /// </summary>
        [Flags]
        public enum Bits
        {
            Start = 1 << 0,
            MeasTrigArm = 1 << 1,
            SoftwareTrigger = 1 << 2,
            ForceIdle = 1 << 3,
            Reset = 1 << 4,
            FrameReadyStrobe = 1 << 5,
            ResendDensityBitmapStrobe = 1 << 6,
            PeriodicTrigTimeBumpStrobe = 1 << 7,
            RestartTraces = 1 << 8,
        }

        /// <summary>
        /// Internal, so only code in this assembly, such as the RxFpga constructor, can create
        /// command registers.
        /// </summary>
        internal CommandRegister(IPort ioPort, uint address)
            : base(ioPort, address)
        {
        }
    }

    /// <summary>
    /// One layout serves the interrupt mask, the clear register and the event status. Each bit is a
    /// single-bit flag at the shift named in the constants below.
    /// </summary>
    public class EventRegister : Register
    {
        /// <summary>
        /// Each member is built from the private shift constants below, so moving a bit means
        /// editing one shift and both the enum and the property follow. Bits 2, 8, 9, 14, 15 and 31
        /// have no flag.
        /// </summary>
        [Flags]
        public enum Bits
        {
            /// <summary>
            /// Bit 0, value 0x1.
            /// </summary>
            MeasDone = (1 << MeasDoneShift),
            /// <summary>
            /// Written as a literal, but it equals 1 &lt;&lt; TriggerOccurredShift.
            /// </summary>
            TriggerOccurred = 2,
            /// <summary>
            /// Shift 3 gives 0x8. Bit 2 is skipped, so SamplesReady is not 0x4.
            /// </summary>
            SamplesReady = (1 << SamplesReadyShift),
            /// <summary>
            /// The four state-entry flags take bits 4 to 7, values 0x10, 0x20, 0x40 and 0x80.
            /// </summary>
            EnteredIdleState = (1 << EnteredIdleStateShift),
            EnteredArmingState = (1 << EnteredArmingStateShift),
            EnteredTriggerState = (1 << EnteredTriggerStateShift),
            EnteredRunState = (1 << EnteredRunStateShift),
            /// <summary>
            /// Bit 10 (0x400). Bits 8 and 9 carry no event.
            /// </summary>
            AdcOverRange = (1 << AdcOverRangeShift),
            DetectorFrameReady = (1 << DetectorFrameReadyShift),
            DensityFrameReady = (1 << DensityFrameReadyShift),
            DetectorOverflow = (1 << DetectorOverflowShift),
            /// <summary>
            /// FifoOverrun n sits at bit 16 + n, so FifoOverrun0 is 0x10000 and FifoOverrun4 is
            /// 0x100000.
            /// </summary>
            FifoOverrun0 = (1 << FifoOverrun0Shift),
            FifoOverrun1 = (1 << FifoOverrun1Shift),
            FifoOverrun2 = (1 << FifoOverrun2Shift),
            FifoOverrun3 = (1 << FifoOverrun3Shift),
            FifoOverrun4 = (1 << FifoOverrun4Shift),
            /// <summary>
            /// This is the union of the five overrun bits, bits 16 to 20, which is 0x1F0000. Test
            /// it with a nonzero AND, not by equality.
            /// </summary>
            AnyFifoOverrun = ((1 << FifoOverrun0Shift) | (1 << FifoOverrun1Shift) | (1 << FifoOverrun2Shift) | (1 << FifoOverrun3Shift) | (1 << FifoOverrun4Shift)),
            /// <summary>
            /// Bit 21 (0x200000), directly above the overrun group, so it is not part of
            /// AnyFifoOverrun.
            /// </summary>
            AdcDataDelayReady = (1 << AdcDataDelayReadyShift),
            SimulationFifoOverflow = (1 << SimulationFifoOverflowShift),
            RtsaOutputFifoOverflow = (1 << RtsaOutputFifoOverflowShift),
            /// <summary>
            /// The seven FFT flags fill bits 24 to 30, from 0x1000000 up to 0x40000000.
            /// </summary>
            FftFrameStarted = (1 << FftFrameStartedShift),
            FftTlastUnexpected = (1 << FftTlastUnexpectedShift),
            FftTlastMissing = (1 << FftTlastMissingShift),
            FftStatusChannelHalt = (1 << FftStatusChannelHaltShift),
            FftDataInChannelHalt = (1 << FftDataInChannelHaltShift),
            FftDataOutChannelHalt = (1 << FftDataOutChannelHaltShift),
            /// <summary>
            /// At 1 &lt;&lt; 30 this is the highest flag. Bit 31 is unused, so every member stays a
            /// positive int.
            /// </summary>
            FftInputStreamOverflow = (1 << FftInputStreamOverflowShift),
        }

        /// <summary>
        /// Every event field is one bit wide, so each mask is 0x01 and each shift is the bit
        /// position that the matching enum member and property share.
        /// </summary>
        private const int MeasDoneShift = 0;
        private const int MeasDoneMask = 0x01;
        private const int TriggerOccurredShift = 1;
        private const int TriggerOccurredMask = 0x01;
        /// <summary>
        /// Shift 3, not 2, which leaves bit 2 unused.
        /// </summary>
        private const int SamplesReadyShift = 3;
        private const int SamplesReadyMask = 0x01;
        private const int EnteredIdleStateShift = 4;
        private const int EnteredIdleStateMask = 0x01;
        private const int EnteredArmingStateShift = 5;
        private const int EnteredArmingStateMask = 0x01;
        private const int EnteredTriggerStateShift = 6;
        private const int EnteredTriggerStateMask = 0x01;
        private const int EnteredRunStateShift = 7;
        private const int EnteredRunStateMask = 0x01;
        /// <summary>
        /// The jump from 7 to 10 leaves bits 8 and 9 unused.
        /// </summary>
        private const int AdcOverRangeShift = 10;
        private const int AdcOverRangeMask = 0x01;
        private const int DetectorFrameReadyShift = 11;
        private const int DetectorFrameReadyMask = 0x01;
        private const int DensityFrameReadyShift = 12;
        private const int DensityFrameReadyMask = 0x01;
        private const int DetectorOverflowShift = 13;
        private const int DetectorOverflowMask = 0x01;
        /// <summary>
        /// Shifts 16 to 20 are consecutive. AnyFifoOverrun ORs all five, so a new overrun bit must
        /// be added there too.
        /// </summary>
        private const int FifoOverrun0Shift = 16;
        private const int FifoOverrun0Mask = 0x01;
        private const int FifoOverrun1Shift = 17;
        private const int FifoOverrun1Mask = 0x01;
        private const int FifoOverrun2Shift = 18;
        private const int FifoOverrun2Mask = 0x01;
        private const int FifoOverrun3Shift = 19;
        private const int FifoOverrun3Mask = 0x01;
        private const int FifoOverrun4Shift = 20;
        private const int FifoOverrun4Mask = 0x01;
        private const int AdcDataDelayReadyShift = 21;
        private const int AdcDataDelayReadyMask = 0x01;
        private const int SimulationFifoOverflowShift = 22;
        private const int SimulationFifoOverflowMask = 0x01;
        private const int RtsaOutputFifoOverflowShift = 23;
        private const int RtsaOutputFifoOverflowMask = 0x01;
        private const int FftFrameStartedShift = 24;
        private const int FftFrameStartedMask = 0x01;
        private const int FftTlastUnexpectedShift = 25;
        private const int FftTlastUnexpectedMask = 0x01;
        private const int FftTlastMissingShift = 26;
        private const int FftTlastMissingMask = 0x01;
        private const int FftStatusChannelHaltShift = 27;
        private const int FftStatusChannelHaltMask = 0x01;
        private const int FftDataInChannelHaltShift = 28;
        private const int FftDataInChannelHaltMask = 0x01;
        private const int FftDataOutChannelHaltShift = 29;
        private const int FftDataOutChannelHaltMask = 0x01;
        private const int FftInputStreamOverflowShift = 30;
        private const int FftInputStreamOverflowMask = 0x01;

        /// <summary>
        /// RxFpga builds this class at three addresses. Each instance reads its own word, so a
        /// value read from one says nothing about the other two.
        /// </summary>
        internal EventRegister(IPort ioPort, uint address)
            : base(ioPort, address)
        {
        }

        /// <summary>
        /// Getters only. No event field can be set by name on this class.
        /// </summary>
        public int MeasDone
        {
            get { return GetField(MeasDoneShift, MeasDoneMask); }
        }
        public int TriggerOccurred
        {
            get { return GetField(TriggerOccurredShift, TriggerOccurredMask); }
        }
        /// <summary>
        /// Reads bit 3 through the shared shift and mask constants.
        /// </summary>
        public int SamplesReady
        {
            get { return GetField(SamplesReadyShift, SamplesReadyMask); }
        }
        public int EnteredIdleState
        {
            get { return GetField(EnteredIdleStateShift, EnteredIdleStateMask); }
        }
        public int EnteredArmingState
        {
            get { return GetField(EnteredArmingStateShift, EnteredArmingStateMask); }
        }
        public int EnteredTriggerState
        {
            get { return GetField(EnteredTriggerStateShift, EnteredTriggerStateMask); }
        }
        public int EnteredRunState
        {
            get { return GetField(EnteredRunStateShift, EnteredRunStateMask); }
        }
        public int AdcOverRange
        {
            get { return GetField(AdcOverRangeShift, AdcOverRangeMask); }
        }
        public int DetectorFrameReady
        {
            get { return GetField(DetectorFrameReadyShift, DetectorFrameReadyMask); }
        }
        public int DensityFrameReady
        {
            get { return GetField(DensityFrameReadyShift, DensityFrameReadyMask); }
        }
        public int DetectorOverflow
        {
            get { return GetField(DetectorOverflowShift, DetectorOverflowMask); }
        }
        /// <summary>
        /// The overrun getters run from FifoOverrun0 to FifoOverrun3. Bit 20 is reachable only
        /// through the Bits enum, as FifoOverrun4 or AnyFifoOverrun.
        /// </summary>
        public int FifoOverrun0
        {
            get { return GetField(FifoOverrun0Shift, FifoOverrun0Mask); }
        }
        public int FifoOverrun1
        {
            get { return GetField(FifoOverrun1Shift, FifoOverrun1Mask); }
        }
        public int FifoOverrun2
        {
            get { return GetField(FifoOverrun2Shift, FifoOverrun2Mask); }
        }
        public int FifoOverrun3
        {
            get { return GetField(FifoOverrun3Shift, FifoOverrun3Mask); }
        }
        /// <summary>
        /// Reads bit 21.
        /// </summary>
        public int AdcDataDelayReady
        {
            get { return GetField(AdcDataDelayReadyShift, AdcDataDelayReadyMask); }
        }
    }

    /// <summary>
    /// A block of four consecutive registers starting at the target address. Offsets are register
    /// indices, not byte offsets.
    /// </summary>
    public class MeasRegisters : RegisterSet
    {
        /// <summary>
        /// Passed to the RegisterSet base as the word count. The four offsets below index words 0
        /// to 3 of the block.
        /// </summary>
        private const int MeasRegistersSize = 4;

        /// <summary>
        /// Ctrl holds the continuous flag, both arm requests and the data delay.
        /// </summary>
        private const int CtrlOffset = 0;
        private const int BlockSizeOffset = 1;
        private const int BlocksPerCaptureOffset = 2;
        private const int TrigDelayOffset = 3;

        /// <summary>
        /// Bits 0 to 8 of Ctrl have no named field. Setting Ctrl whole replaces them along with
        /// every named field.
        /// </summary>
        private const int ContinuousShift = 9;
        private const int ContinuousMask = 0x01;
        /// <summary>
        /// ArmReq and TrigArmReq are adjacent single bits at 10 and 11.
        /// </summary>
        private const int ArmReqShift = 10;
        private const int ArmReqMask = 0x01;
        private const int TrigArmReqShift = 11;
        private const int TrigArmReqMask = 0x01;
        /// <summary>
        /// A 10-bit field in bits 12 to 21 of Ctrl, from 0 to 1023. DataDelayMaximum caps callers
        /// at 1022.
        /// </summary>
        private const int DataDelayShift = 12;
        /// <summary>
        /// For example, DataDelay = 5 occupies 5 &lt;&lt; 12 = 0x5000 in Ctrl, and 1023 gives
        /// 0x3FF000.
        /// </summary>
        private const int DataDelayMask = 0x3ff;

        /// <summary>
        /// BlocksPerCapture starts at bit 0 of its own word, offset 2.
        /// </summary>
        private const int BlocksPerCaptureShift = 0;
        /// <summary>
        /// Only the low 16 bits are used, so a count from 0 to 65535. Larger values are masked.
        /// </summary>
        private const int BlocksPerCaptureMask = 0xffff;

        /// <summary>
        /// Public, unlike the other register constructors here. The RegisterSet base receives the
        /// target address and the size of 4.
        /// </summary>
        public MeasRegisters(IPort ioPort, uint target)
            :base(ioPort, target, MeasRegistersSize)
        {
        }

        /// <summary>
        /// Whole-word access to offset 0. The field properties below work on this same word, so
        /// setting Ctrl after a field overwrites that field. Set Ctrl first if both are used.
        /// </summary>
        public int Ctrl
        {
            get { return GetRegister(CtrlOffset); }
            set { SetRegister(value, CtrlOffset); }
        }
        /// <summary>
        /// Bit 9 of Ctrl.
        /// </summary>
        public int Continuous
        {
            get { return GetField(ContinuousShift, ContinuousMask, CtrlOffset); }
            set { SetField(value, ContinuousShift, ContinuousMask, CtrlOffset); }
        }
        public int ArmReq
        {
            get { return GetField(ArmReqShift, ArmReqMask, CtrlOffset); }
            set { SetField(value, ArmReqShift, ArmReqMask, CtrlOffset); }
        }
        public int TrigArmReq
        {
            get { return GetField(TrigArmReqShift, TrigArmReqMask, CtrlOffset); }
            set { SetField(value, TrigArmReqShift, TrigArmReqMask, CtrlOffset); }
        }
        /// <summary>
        /// Ten bits at 12 to 21 of Ctrl. The class-level DataDelayMaximum of 1022 is the limit
        /// callers are expected to keep.
        /// </summary>
        public int DataDelay
        {
            get { return GetField(DataDelayShift, DataDelayMask, CtrlOffset); }
            set { SetField(value, DataDelayShift, DataDelayMask, CtrlOffset); }
        }

        /// <summary>
        /// A whole word at offset 1, with no field masking.
        /// </summary>
        public int BlockSize
        {
            get { return GetRegister(BlockSizeOffset); }
            set { SetRegister(value, BlockSizeOffset); }
        }

        /// <summary>
        /// For example, 70000 (0x11170) does not fit, and its low 16 bits are 0x1170 = 4464.
        /// </summary>
        public int BlocksPerCapture
        {
            get { return GetField(BlocksPerCaptureShift, BlocksPerCaptureMask, BlocksPerCaptureOffset); }
            set { SetField(value, BlocksPerCaptureShift, BlocksPerCaptureMask, BlocksPerCaptureOffset); }
        }

        /// <summary>
        /// A whole word at offset 3.
        /// </summary>
        public int TrigDelay
        {
            get { return GetRegister(TrigDelayOffset); }
            set { SetRegister(value, TrigDelayOffset); }
        }
    }

    /// <summary>
    /// ToMeasMux is a 4-bit selector in bits 0 to 3.
    /// </summary>
    public class MuxRegister : Register
    {
        /// <summary>
        /// ToMeasMux is 1 &lt;&lt; 0 = 1, only the lowest bit of the four-bit selector, not the
        /// whole field.
        /// </summary>
        [Flags]
        public enum Bits
        {
            ToMeasMux = (1 << ToMeasMuxShift),
        }

        private const int ToMeasMuxShift = 0;
        /// <summary>
        /// Four bits, so selector values run from 0 to 15.
        /// </summary>
        private const int ToMeasMuxMask = 0xf;

        internal MuxRegister(IPort ioPort, uint address)
            : base(ioPort, address)
        {
        }

        /// <summary>
        /// Writes and reads only bits 0 to 3 of the mux word.
        /// </summary>
        public int ToMeasMux
        {
            get { return GetField(ToMeasMuxShift, ToMeasMuxMask); }
            set { SetField(value, ToMeasMuxShift, ToMeasMuxMask); }
        }
    }

    /// <summary>
    /// Has no field properties. Its Bits enum gives the two word values. RxFpga neither applies nor
    /// reads it in bulk.
    /// </summary>
    public class SimDataStrobeRegister : Register
    {
        [Flags]
        public enum Bits
        {
            /// <summary>
            /// Because it is zero, this Flags member can't be found with a nonzero AND. Compare the
            /// whole value instead.
            /// </summary>
            NoTrigger = 0,
            Trigger = 1,
        }

        internal SimDataStrobeRegister(IPort ioPort, uint address)
            : base(ioPort, address)
        {
        }

    }

    /// <summary>
    /// The RxFpga field SimAdcData is declared as Register, so these properties can only be reached
    /// after a cast to this type.
    /// </summary>
    public class SimAdcDataRegister : Register
    {
        [Flags]
        public enum Bits
        {
            /// <summary>
            /// Bit 0, value 1.
            /// </summary>
            Trigger = (1 << TriggerShift),
            /// <summary>
            /// 1 &lt;&lt; 18 is 0x40000, the lowest bit of the AdcData field.
            /// </summary>
            AdcData = (1 << AdcDataShift),
        }

        private const int TriggerShift = 0;
        /// <summary>
        /// The trigger is one bit at position 0.
        /// </summary>
        private const int TriggerMask = 0x01;
        /// <summary>
        /// AdcDataMask is 18 bits wide, so an 18-bit shift places the field in bits 18 to 35, past
        /// a 32-bit word.
        /// </summary>
        private const int AdcDataShift = 18;
        private const int AdcDataMask = 0x3ffff;

        internal SimAdcDataRegister(IPort ioPort, uint address)
            : base(ioPort, address)
        {
        }

        /// <summary>
        /// Bit 0 of the simulated ADC word.
        /// </summary>
        public int Trigger
        {
            get { return GetField(TriggerShift, TriggerMask); }
            set { SetField(value, TriggerShift, TriggerMask); }
        }
        /// <summary>
        /// Uses the 18-bit shift and the 18-bit mask together.
        /// </summary>
        public int AdcData
        {
            get { return GetField(AdcDataShift, AdcDataMask); }
            set { SetField(value, AdcDataShift, AdcDataMask); }
        }
    }

    /// <summary>
    /// Five fields in bits 0 to 10 of one word. Bits 11 to 31 have no field.
    /// </summary>
    public class TriggerRegister : Register
    {
        private const int TriggerSourceShift = 0;
        /// <summary>
        /// A four-bit source selector, from 0 to 15, in bits 0 to 3.
        /// </summary>
        private const int TriggerSourceMask = 0x0f;
        /// <summary>
        /// A second four-bit selector, in bits 4 to 7.
        /// </summary>
        private const int ExternalTrigSelectShift = 4;
        private const int ExternalTrigSelectMask = 0x0f;
        /// <summary>
        /// One bit at position 8.
        /// </summary>
        private const int TriggerSlopeShift = 8;
        private const int TriggerSlopeMask = 0x01;
        /// <summary>
        /// Bits 9 and 10 are single flags above the slope bit.
        /// </summary>
        private const int DelayArmingUntilHardwareReadyShift = 9;
        private const int DelayArmingUntilHardwareReadyMask = 0x01;
        private const int EnablePreFftTriggerShift = 10;
        private const int EnablePreFftTriggerMask = 0x01;

        internal TriggerRegister(IPort ioPort, uint address)
            : base(ioPort, address)
        {
        }

        /// <summary>
        /// For example, TriggerSource = 3 with ExternalTrigSelect = 2 gives 0x23 in the low byte.
        /// </summary>
        public int TriggerSource
        {
            get { return GetField(TriggerSourceShift, TriggerSourceMask); }
            set { SetField(value, TriggerSourceShift, TriggerSourceMask); }
        }
        public int ExternalTrigSelect
        {
            get { return GetField(ExternalTrigSelectShift, ExternalTrigSelectMask); }
            set { SetField(value, ExternalTrigSelectShift, ExternalTrigSelectMask); }
        }
        public int TriggerSlope
        {
            get { return GetField(TriggerSlopeShift, TriggerSlopeMask); }
            set { SetField(value, TriggerSlopeShift, TriggerSlopeMask); }
        }
        public int DelayArmingUntilHardwareReady
        {
            get { return GetField(DelayArmingUntilHardwareReadyShift, DelayArmingUntilHardwareReadyMask); }
            set { SetField(value, DelayArmingUntilHardwareReadyShift, DelayArmingUntilHardwareReadyMask); }
        }
        public int EnablePreFftTrigger
        {
            get { return GetField(EnablePreFftTriggerShift, EnablePreFftTriggerMask); }
            set { SetField(value, EnablePreFftTriggerShift, EnablePreFftTriggerMask); }
        }
    }

    /// <summary>
    /// A trigger delay in bits 0 to 14, a data delay in bits 16 to 27 and a flag in bit 31. Bits 15
    /// and 28 to 30 have no field.
    /// </summary>
    public class AdcClkTrigDelaysRegister : Register
    {
        private const int AdcTrigDelayShift = 0;
        /// <summary>
        /// A 15-bit trigger delay, from 0 to 32767.
        /// </summary>
        private const int AdcTrigDelayMask = 0x7fff;
        /// <summary>
        /// Bit 15 is left empty between the two delay fields.
        /// </summary>
        private const int AdcDataDelayShift = 16;
        /// <summary>
        /// A 12-bit data delay in bits 16 to 27.
        /// </summary>
        private const int AdcDataDelayMask = 0xfff;
        /// <summary>
        /// Bit 31 is the sign bit of the int, so reading this field depends on how GetField shifts
        /// a negative value.
        /// </summary>
        private const int DelayDavsUntilFirstTriggerShift = 31;
        /// <summary>
        /// Setting this one-bit field to 1 is 1 &lt;&lt; 31, which as an int is int.MinValue
        /// (0x80000000).
        /// </summary>
        private const int DelayDavsUntilFirstTriggerMask = 0x01;

        internal AdcClkTrigDelaysRegister(IPort ioPort, uint address)
            : base(ioPort, address)
        {
        }

        /// <summary>
        /// A value above 32767 does not fit. For example, 40000 has low 15 bits 40000 &amp; 0x7fff
        /// = 7232.
        /// </summary>
        public int AdcTrigDelay
        {
            get { return GetField(AdcTrigDelayShift, AdcTrigDelayMask); }
            set { SetField(value, AdcTrigDelayShift, AdcTrigDelayMask); }
        }
        /// <summary>
        /// A 12-bit value, from 0 to 4095.
        /// </summary>
        public int AdcDataDelay
        {
            get { return GetField(AdcDataDelayShift, AdcDataDelayMask); }
            set { SetField(value, AdcDataDelayShift, AdcDataDelayMask); }
        }
        public int DelayDavsUntilFirstTrigger
        {
            get { return GetField(DelayDavsUntilFirstTriggerShift, DelayDavsUntilFirstTriggerMask); }
            set { SetField(value, DelayDavsUntilFirstTriggerShift, DelayDavsUntilFirstTriggerMask); }
        }
    }

    /// <summary>
    /// Five independent one-bit switches in bits 0 to 4 of one word.
    /// </summary>
    public class AdcTransformRegister : Register
    {
        /// <summary>
        /// The shifts run 0 to 4 in order, each with mask 0x01.
        /// </summary>
        private const int DerandomizeShift = 0;
        private const int DerandomizeMask = 0x01;
        private const int AlternateBitPolarityShift = 1;
        private const int AlternateBitPolarityMask = 0x01;
        private const int OffsetBinaryShift = 2;
        private const int OffsetBinaryMask = 0x01;
        private const int HilbertTransformShift = 3;
        private const int HilbertTransformMask = 0x01;
        private const int InvertSpectrumShift = 4;
        private const int InvertSpectrumMask = 0x01;

        internal AdcTransformRegister(IPort ioPort, uint address)
            : base(ioPort, address)
        {
        }

        /// <summary>
        /// Bit 0.
        /// </summary>
        public int Derandomize
        {
            get { return GetField(DerandomizeShift, DerandomizeMask); }
            set { SetField(value, DerandomizeShift, DerandomizeMask); }
        }
        public int AlternateBitPolarity
        {
            get { return GetField(AlternateBitPolarityShift, AlternateBitPolarityMask); }
            set { SetField(value, AlternateBitPolarityShift, AlternateBitPolarityMask); }
        }
        public int OffsetBinary
        {
            get { return GetField(OffsetBinaryShift, OffsetBinaryMask); }
            set { SetField(value, OffsetBinaryShift, OffsetBinaryMask); }
        }
        public int HilbertTransform
        {
            get { return GetField(HilbertTransformShift, HilbertTransformMask); }
            set { SetField(value, HilbertTransformShift, HilbertTransformMask); }
        }
        /// <summary>
        /// Bit 4, the highest bit this register names.
        /// </summary>
        public int InvertSpectrum
        {
            get { return GetField(InvertSpectrumShift, InvertSpectrumMask); }
            set { SetField(value, InvertSpectrumShift, InvertSpectrumMask); }
        }
    }

    /// <summary>
    /// An octave count in bits 0 to 4 and a resampler enable in bit 8. Bits 5 to 7 have no field.
    /// </summary>
    public class DecimatorRegister : Register
    {
        private const int OctavesOfDecimationShift = 0;
        /// <summary>
        /// A 5-bit octave count, from 0 to 31.
        /// </summary>
        private const int OctavesOfDecimationMask = 0x1f;
        /// <summary>
        /// Bit 8, three bits above the top of the octave field.
        /// </summary>
        private const int EnableResamplerShift = 8;
        private const int EnableResamplerMask = 0x01;

        internal DecimatorRegister(IPort ioPort, uint address)
            : base(ioPort, address)
        {
        }

        public int OctavesOfDecimation
        {
            get { return GetField(OctavesOfDecimationShift, OctavesOfDecimationMask); }
            set { SetField(value, OctavesOfDecimationShift, OctavesOfDecimationMask); }
        }
        /// <summary>
        /// Bit 8 of the decimator word.
        /// </summary>
        public int EnableResampler
        {
            get { return GetField(EnableResamplerShift, EnableResamplerMask); }
            set { SetField(value, EnableResamplerShift, EnableResamplerMask); }
        }
    }

    /// <summary>
    /// Packs twelve one-bit enables in bits 0 to 11, a detector type in 12 to 14, an overlap factor
    /// in 16 to 25, a pack size in 26 to 27 and a prescale in 28 to 31. Only bit 15 has no field.
    /// </summary>
    public class RtsaDspControlRegister : Register
    {
        private const int EnableOverlapMemoryShift = 0;
        private const int EnableOverlapMemoryMask = 0x01;
        private const int EnableFftWindowShift = 1;
        private const int EnableFftWindowMask = 0x01;
        private const int EnableFftShift = 2;
        private const int EnableFftMask = 0x01;
        private const int EnableComplexMagnitudeShift = 3;
        private const int EnableComplexMagnitudeMask = 0x01;
        /// <summary>
        /// The constant drops the Enable prefix that the matching property EnableScale16BitsTo8Bits
        /// carries.
        /// </summary>
        private const int Scale16BitsTo8BitsShift = 4;
        private const int Scale16BitsTo8BitsMask = 0x01;
        private const int PauseRtsaDspPathShift = 5;
        private const int PauseRtsaDspPathMask = 0x01;
        private const int EnableLoggerShift = 6;
        private const int EnableLoggerMask = 0x01;
        private const int EnablePackerShift = 7;
        private const int EnablePackerMask = 0x01;
        private const int OnlyKeepMiddleFftBinsShift = 8;
        private const int OnlyKeepMiddleFftBinsMask = 0x01;
        private const int EnableDetectorsShift = 9;
        private const int EnableDetectorsMask = 0x01;
        private const int EnableComplexScaleFloatShift = 10;
        private const int EnableComplexScaleFloatMask = 0x01;
        private const int EnableTracesShift = 11;
        private const int EnableTracesMask = 0x01;
        private const int DetectorTypeShift = 12;
        /// <summary>
        /// Three bits, so detector types run from 0 to 7.
        /// </summary>
        private const int DetectorTypeMask = 0x07;
        /// <summary>
        /// 10 bits in positions 16 to 25, so the value ranges from 0 to 1023.
        /// </summary>
        private const int OverlapFactorShift = 16;
        private const int OverlapFactorMask = 0x3ff;
        private const int PackSizeShift = 26;
        /// <summary>
        /// Two bits at 26 and 27, from 0 to 3.
        /// </summary>
        private const int PackSizeMask = 0x03;
        /// <summary>
        /// The top four bits, 28 to 31. Writing 8 or more sets the sign bit of the register value.
        /// </summary>
        private const int FftPrescaleShift = 28;
        private const int FftPrescaleMask = 0x0f;

        internal RtsaDspControlRegister(IPort ioPort, uint address)
            : base(ioPort, address)
        {
        }

        /// <summary>
        /// Bit 0.
        /// </summary>
        public int EnableOverlapMemory
        {
            get { return GetField(EnableOverlapMemoryShift, EnableOverlapMemoryMask); }
            set { SetField(value, EnableOverlapMemoryShift, EnableOverlapMemoryMask); }
        }
        public int EnableFftWindow
        {
            get { return GetField(EnableFftWindowShift, EnableFftWindowMask); }
            set { SetField(value, EnableFftWindowShift, EnableFftWindowMask); }
        }
        public int EnableFft
        {
            get { return GetField(EnableFftShift, EnableFftMask); }
            set { SetField(value, EnableFftShift, EnableFftMask); }
        }
        public int EnableComplexMagnitude
        {
            get { return GetField(EnableComplexMagnitudeShift, EnableComplexMagnitudeMask); }
            set { SetField(value, EnableComplexMagnitudeShift, EnableComplexMagnitudeMask); }
        }
        /// <summary>
        /// Uses the Scale16BitsTo8Bits constants, bit 4.
        /// </summary>
        public int EnableScale16BitsTo8Bits
        {
            get { return GetField(Scale16BitsTo8BitsShift, Scale16BitsTo8BitsMask); }
            set { SetField(value, Scale16BitsTo8BitsShift, Scale16BitsTo8BitsMask); }
        }
        /// <summary>
        /// Bit 5.
        /// </summary>
        public int PauseRtsaDspPath
        {
            get { return GetField(PauseRtsaDspPathShift, PauseRtsaDspPathMask); }
            set { SetField(value, PauseRtsaDspPathShift, PauseRtsaDspPathMask); }
        }
        public int EnableLogger
        {
            get { return GetField(EnableLoggerShift, EnableLoggerMask); }
            set { SetField(value, EnableLoggerShift, EnableLoggerMask); }
        }
        public int EnablePacker
        {
            get { return GetField(EnablePackerShift, EnablePackerMask); }
            set { SetField(value, EnablePackerShift, EnablePackerMask); }
        }
        public int OnlyKeepMiddleFftBins
        {
            get { return GetField(OnlyKeepMiddleFftBinsShift, OnlyKeepMiddleFftBinsMask); }
            set { SetField(value, OnlyKeepMiddleFftBinsShift, OnlyKeepMiddleFftBinsMask); }
        }
        /// <summary>
        /// Bit 9.
        /// </summary>
        public int EnableDetectors
        {
            get { return GetField(EnableDetectorsShift, EnableDetectorsMask); }
            set { SetField(value, EnableDetectorsShift, EnableDetectorsMask); }
        }
        public int EnableComplexScaleFloat
        {
            get { return GetField(EnableComplexScaleFloatShift, EnableComplexScaleFloatMask); }
            set { SetField(value, EnableComplexScaleFloatShift, EnableComplexScaleFloatMask); }
        }
        public int EnableTraces
        {
            get { return GetField(EnableTracesShift, EnableTracesMask); }
            set { SetField(value, EnableTracesShift, EnableTracesMask); }
        }
        /// <summary>
        /// For example, DetectorType = 5 occupies 5 &lt;&lt; 12 = 0x5000.
        /// </summary>
        public int DetectorType
        {
            get { return GetField(DetectorTypeShift, DetectorTypeMask); }
            set { SetField(value, DetectorTypeShift, DetectorTypeMask); }
        }
        /// <summary>
        /// For example, 512 occupies 512 &lt;&lt; 16 = 0x2000000.
        /// </summary>
        public int OverlapFactor
        {
            get { return GetField(OverlapFactorShift, OverlapFactorMask); }
            set { SetField(value, OverlapFactorShift, OverlapFactorMask); }
        }
        /// <summary>
        /// For example, PackSize = 3 occupies 3 &lt;&lt; 26 = 0xC000000.
        /// </summary>
        public int PackSize
        {
            get { return GetField(PackSizeShift, PackSizeMask); }
            set { SetField(value, PackSizeShift, PackSizeMask); }
        }
        /// <summary>
        /// Uses the top nibble of the word, bits 28 to 31.
        /// </summary>
        public int FftPrescale
        {
            get { return GetField(FftPrescaleShift, FftPrescaleMask); }
            set { SetField(value, FftPrescaleShift, FftPrescaleMask); }
        }
    }

    /// <summary>
    /// Sixteen one-bit enables in bits 0 to 15, an eight-bit persistence in 16 to 23 and the buffer
    /// count in 24 and 25. Bits 26 to 31 have no field.
    /// </summary>
    public class RtsaPlotterControlRegister : Register
    {
        /// <summary>
        /// The one-bit shifts run 0 to 15 with no gaps, each with mask 0x01.
        /// </summary>
        private const int EnablePlotterSimulatorShift = 0;
        private const int EnablePlotterSimulatorMask = 0x01;
        private const int EnablePlotterReadAddressGeneratorShift = 1;
        private const int EnablePlotterReadAddressGeneratorMask = 0x01;
        private const int EnableAutoFrameReadyStrobeShift = 2;
        private const int EnableAutoFrameReadyStrobeMask = 0x01;
        private const int EnableBurstMappingShift = 3;
        private const int EnableBurstMappingMask = 0x01;
        private const int EnablePlotterRamToStreamShift = 4;
        private const int EnablePlotterRamToStreamMask = 0x01;
        private const int EnableHistogramStateMachineShift = 5;
        private const int EnableHistogramStateMachineMask = 0x01;
        private const int EnableHistogramColumnShift = 6;
        private const int EnableHistogramColumnMask = 0x01;
        private const int EnableHistogramRatioShift = 7;
        private const int EnableHistogramRatioMask = 0x01;
        private const int EnablePlotterLoggerShift = 8;
        private const int EnablePlotterLoggerMask = 0x01;
        private const int EnablePersistenceMemoryShift = 9;
        private const int EnablePersistenceMemoryMask = 0x01;
        private const int EnableColorMapperShift = 10;
        private const int EnableColorMapperMask = 0x01;
        private const int EnablePlotterPackerShift = 11;
        private const int EnablePlotterPackerMask = 0x01;
        private const int EnablePlotterWriteAddressGeneratorShift = 12;
        private const int EnablePlotterWriteAddressGeneratorMask = 0x01;
        private const int EnablePlotterStreamToRamShift = 13;
        private const int EnablePlotterStreamToRamMask = 0x01;
        private const int ShouldClearVideoMemOnStartShift = 14;
        private const int ShouldClearVideoMemOnStartMask = 0x01;
        private const int EnableScatterGatherShift = 15;
        private const int EnableScatterGatherMask = 0x01;
        private const int PersistenceShift = 16;
        /// <summary>
        /// Eight bits, from 0 to 255.
        /// </summary>
        private const int PersistenceMask = 0xff;
        /// <summary>
        /// A 2-bit count, from 0 to 3, in bits 24 and 25, matching the three video buffer address
        /// registers.
        /// </summary>
        private const int NumVideoBuffersShift = 24;
        private const int NumVideoBuffersMask = 0x03;

        internal RtsaPlotterControlRegister(IPort ioPort, uint address)
            : base(ioPort, address)
        {
        }

        /// <summary>
        /// Bit 0.
        /// </summary>
        public int EnablePlotterSimulator
        {
            get { return GetField(EnablePlotterSimulatorShift, EnablePlotterSimulatorMask); }
            set { SetField(value, EnablePlotterSimulatorShift, EnablePlotterSimulatorMask); }
        }
        public int EnablePlotterReadAddressGenerator
        {
            get { return GetField(EnablePlotterReadAddressGeneratorShift, EnablePlotterReadAddressGeneratorMask); }
            set { SetField(value, EnablePlotterReadAddressGeneratorShift, EnablePlotterReadAddressGeneratorMask); }
        }
        /// <summary>
        /// Bit 2.
        /// </summary>
        public int EnableAutoFrameReadyStrobe
        {
            get { return GetField(EnableAutoFrameReadyStrobeShift, EnableAutoFrameReadyStrobeMask); }
            set { SetField(value, EnableAutoFrameReadyStrobeShift, EnableAutoFrameReadyStrobeMask); }
        }
        public int EnableBurstMapping
        {
            get { return GetField(EnableBurstMappingShift, EnableBurstMappingMask); }
            set { SetField(value, EnableBurstMappingShift, EnableBurstMappingMask); }
        }
        public int EnablePlotterRamToStream
        {
            get { return GetField(EnablePlotterRamToStreamShift, EnablePlotterRamToStreamMask); }
            set { SetField(value, EnablePlotterRamToStreamShift, EnablePlotterRamToStreamMask); }
        }
        public int EnableHistogramStateMachine
        {
            get { return GetField(EnableHistogramStateMachineShift, EnableHistogramStateMachineMask); }
            set { SetField(value, EnableHistogramStateMachineShift, EnableHistogramStateMachineMask); }
        }
        public int EnableHistogramColumn
        {
            get { return GetField(EnableHistogramColumnShift, EnableHistogramColumnMask); }
            set { SetField(value, EnableHistogramColumnShift, EnableHistogramColumnMask); }
        }
        public int EnableHistogramRatio
        {
            get { return GetField(EnableHistogramRatioShift, EnableHistogramRatioMask); }
            set { SetField(value, EnableHistogramRatioShift, EnableHistogramRatioMask); }
        }
        public int EnablePlotterLogger
        {
            get { return GetField(EnablePlotterLoggerShift, EnablePlotterLoggerMask); }
            set { SetField(value, EnablePlotterLoggerShift, EnablePlotterLoggerMask); }
        }
        public int EnablePersistenceMemory
        {
            get { return GetField(EnablePersistenceMemoryShift, EnablePersistenceMemoryMask); }
            set { SetField(value, EnablePersistenceMemoryShift, EnablePersistenceMemoryMask); }
        }
        public int EnableColorMapper
        {
            get { return GetField(EnableColorMapperShift, EnableColorMapperMask); }
            set { SetField(value, EnableColorMapperShift, EnableColorMapperMask); }
        }
        public int EnablePlotterPacker
        {
            get { return GetField(EnablePlotterPackerShift, EnablePlotterPackerMask); }
            set { SetField(value, EnablePlotterPackerShift, EnablePlotterPackerMask); }
        }
        public int EnablePlotterWriteAddressGenerator
        {
            get { return GetField(EnablePlotterWriteAddressGeneratorShift, EnablePlotterWriteAddressGeneratorMask); }
            set { SetField(value, EnablePlotterWriteAddressGeneratorShift, EnablePlotterWriteAddressGeneratorMask); }
        }
        public int EnablePlotterStreamToRam
        {
            get { return GetField(EnablePlotterStreamToRamShift, EnablePlotterStreamToRamMask); }
            set { SetField(value, EnablePlotterStreamToRamShift, EnablePlotterStreamToRamMask); }
        }
        /// <summary>
        /// Bit 14.
        /// </summary>
        public int ShouldClearVideoMemOnStart
        {
            get { return GetField(ShouldClearVideoMemOnStartShift, ShouldClearVideoMemOnStartMask); }
            set { SetField(value, ShouldClearVideoMemOnStartShift, ShouldClearVideoMemOnStartMask); }
        }
        /// <summary>
        /// Bit 15, the last one-bit flag before Persistence.
        /// </summary>
        public int EnableScatterGather
        {
            get { return GetField(EnableScatterGatherShift, EnableScatterGatherMask); }
            set { SetField(value, EnableScatterGatherShift, EnableScatterGatherMask); }
        }
        /// <summary>
        /// For example, Persistence = 200 occupies 200 &lt;&lt; 16 = 0xC80000.
        /// </summary>
        public int Persistence
        {
            get { return GetField(PersistenceShift, PersistenceMask); }
            set { SetField(value, PersistenceShift, PersistenceMask); }
        }
        /// <summary>
        /// Bits 24 and 25.
        /// </summary>
        public int NumVideoBuffers
        {
            get { return GetField(NumVideoBuffersShift, NumVideoBuffersMask); }
            set { SetField(value, NumVideoBuffersShift, NumVideoBuffersMask); }
        }
    }

    /// <summary>
    /// Names bits 1 and 2 only. Bit 0 has no field.
    /// </summary>
    public class SerialPortControlRegister : Register
    {
        [Flags]
        public enum Bits
        {
            /// <summary>
            /// SpiSystemEnable is 2 and Master is 4, so both together are 0x6.
            /// </summary>
            SpiSystemEnable = (1 << SpiSystemEnableShift),
            Master = (1 << MasterShift),
        }

        private const int SpiSystemEnableShift = 1;
        private const int SpiSystemEnableMask = 0x01;
        private const int MasterShift = 2;
        private const int MasterMask = 0x01;

        internal SerialPortControlRegister(IPort ioPort, uint address)
            : base(ioPort, address)
        {
        }

        /// <summary>
        /// Bit 1 of the control word.
        /// </summary>
        public int SpiSystemEnable
        {
            get { return GetField(SpiSystemEnableShift, SpiSystemEnableMask); }
            set { SetField(value, SpiSystemEnableShift, SpiSystemEnableMask); }
        }
        /// <summary>
        /// Bit 2 of the control word.
        /// </summary>
        public int Master
        {
            get { return GetField(MasterShift, MasterMask); }
            set { SetField(value, MasterShift, MasterMask); }
        }
    }

    /// <summary>
    /// ADC select in bit 0 and PLL select in bit 1.
    /// </summary>
    public class SerialPortSlaveSelectRegister : Register
    {
        private const int AdcChipSelectShift = 0;
        private const int AdcChipSelectMask = 0x01;
        private const int PllChipSelectShift = 1;
        private const int PllChipSelectMask = 0x01;

        internal SerialPortSlaveSelectRegister(IPort ioPort, uint address)
            : base(ioPort, address)
        {
        }
        /// <summary>
        /// Writing -1 sets every bit, including bits beyond the two defined chip selects. Because a
        /// set bit means deselected here, this releases every slave.
        /// </summary>
        public void DeselectAllSlaves()
        {
            // -1 is 0xFFFFFFFF as a 32-bit pattern, so both named bits and all 30 others are set
            // in one assignment.
            Value = -1;
        }

        /// <summary>
        /// Bit 0. DeselectAllSlaves sets it along with every other bit.
        /// </summary>
        public int AdcChipSelect
        {
            get { return GetField(AdcChipSelectShift, AdcChipSelectMask); }
            set { SetField(value, AdcChipSelectShift, AdcChipSelectMask); }
        }
        /// <summary>
        /// Bit 1.
        /// </summary>
        public int PllChipSelect
        {
            get { return GetField(PllChipSelectShift, PllChipSelectMask); }
            set { SetField(value, PllChipSelectShift, PllChipSelectMask); }
        }
    }

    /// <summary>
    /// Two overlapping fields. AdcTransmit covers bits 16 to 31 and AdcClockPllTransmit covers bits
    /// 0 to 23.
    /// </summary>
    public class SerialPortTransmitRegister : Register
    {
        private const int AdcTransmitShift = 16;
        private const int AdcTransmitMask = 0xffff;
        private const int AdcClockPllTransmitShift = 0;
        /// <summary>
        /// Twenty-four bits, 0 to 23. Its top byte also overlaps bits 16 to 23 of AdcTransmit.
        /// </summary>
        private const int AdcClockPllTransmitMask = 0xffffff;

        internal SerialPortTransmitRegister(IPort ioPort, uint address)
            : base(ioPort, address)
        {
        }

        /// <summary>
        /// The setter writes the value both to the upper 16 bits and to the low 16 bits of the
        /// register, using the 16-bit mask, while the getter returns only the upper half.
        /// </summary>
        public int AdcTransmit
        {
            // Starting from a zero word, setting 0x1234 gives 0x12341234, and this getter returns
            // 0x1234.
            get { return GetField(AdcTransmitShift, AdcTransmitMask); }
            set
            {
                // The first write puts the value in the upper half at shift 16.
                SetField(value, AdcTransmitShift, AdcTransmitMask);
                // The second write copies it to bits 0 to 15, using the 16-bit AdcTransmitMask
                // rather than the 24-bit mask.
                SetField(value, AdcClockPllTransmitShift, AdcTransmitMask);
            }
        }
        /// <summary>
        /// Shares its low bits with AdcTransmit, so the last setter to run wins for bits 0 to 15.
        /// </summary>
        public int AdcClockPllTransmit
        {
            // In the 0x12341234 example this returns the low 24 bits, 0x341234.
            get { return GetField(AdcClockPllTransmitShift, AdcClockPllTransmitMask); }
            set { SetField(value, AdcClockPllTransmitShift, AdcClockPllTransmitMask); }
        }
    }

    /// <summary>
    /// A single enable bit at position 0.
    /// </summary>
    public class SignalGeneratorConfigRegister : Register
    {
        private const int EnableShift = 0;
        private const int EnableMask = 0x01;

        internal SignalGeneratorConfigRegister(IPort ioPort, uint address)
            : base(ioPort, address)
        {
        }

        public int Enable
        {
            get { return GetField(EnableShift, EnableMask); }
            set { SetField(value, EnableShift, EnableMask); }
        }
    }

    /// <summary>
    /// Enable, flag clear and reset in bits 0 to 2, filter select in 4 and 5, DAV forcing in bit 6
    /// and trigger delay in 8 to 13. Bits 3 and 7 have no field.
    /// </summary>
    public class ProgrammableFilterControlRegister : Register
    {
        private const int EnableShift = 0;
        private const int EnableMask = 0x1;
        private const int ClearDebugFlagsShift = 1;
        private const int ClearDebugFlagsMask = 0x01;
        private const int ResetUnderlyingFiltersShift = 2;
        private const int ResetUnderlyingFiltersMask = 0x01;
        private const int FilterSelectShift = 4;
        /// <summary>
        /// Two bits at 4 and 5, so four filter choices, from 0 to 3.
        /// </summary>
        private const int FilterSelectMask = 0x03;
        private const int ForceDavStrobeToFiltersShift = 6;
        private const int ForceDavStrobeToFiltersMask = 0x01;
        private const int TriggerDelayShift = 8;
        /// <summary>
        /// A 6-bit delay in bits 8 to 13, from 0 to 63.
        /// </summary>
        private const int TriggerDelayMask = 0x3f;

        internal ProgrammableFilterControlRegister(IPort ioPort, uint address)
            : base(ioPort, address)
        {
        }

        public int Enable
        {
            get { return GetField(EnableShift, EnableMask); }
            set { SetField(value, EnableShift, EnableMask); }
        }
        /// <summary>
        /// Bit 1.
        /// </summary>
        public int ClearDebugFlags
        {
            get { return GetField(ClearDebugFlagsShift, ClearDebugFlagsMask); }
            set { SetField(value, ClearDebugFlagsShift, ClearDebugFlagsMask); }
        }
        /// <summary>
        /// Bit 2.
        /// </summary>
        public int ResetUnderlyingFilters
        {
            get { return GetField(ResetUnderlyingFiltersShift, ResetUnderlyingFiltersMask); }
            set { SetField(value, ResetUnderlyingFiltersShift, ResetUnderlyingFiltersMask); }
        }
        public int ForceDavStrobeToFilters
        {
            get { return GetField(ForceDavStrobeToFiltersShift, ForceDavStrobeToFiltersMask); }
            set { SetField(value, ForceDavStrobeToFiltersShift, ForceDavStrobeToFiltersMask); }
        }
        /// <summary>
        /// For example, FilterSelect = 2 occupies 2 &lt;&lt; 4 = 0x20.
        /// </summary>
        public int FilterSelect
        {
            get { return GetField(FilterSelectShift, FilterSelectMask); }
            set { SetField(value, FilterSelectShift, FilterSelectMask); }
        }
        /// <summary>
        /// For example, TriggerDelay = 63 occupies 63 &lt;&lt; 8 = 0x3F00.
        /// </summary>
        public int TriggerDelay
        {
            get { return GetField(TriggerDelayShift, TriggerDelayMask); }
            set { SetField(value, TriggerDelayShift, TriggerDelayMask); }
        }
    }

    /// <summary>
    /// A 17-bit coefficient in bits 0 to 16 and a last-coefficient flag in bit 28. Bits 17 to 27
    /// and 29 to 31 have no field.
    /// </summary>
    public class ProgrammableFilterLoadCoefficientRegister : Register
    {
        private const int CoefficientShift = 0;
        /// <summary>
        /// For example, -5 is 0xFFFFFFFB, and masked to 17 bits it is 0x1FFFB.
        /// </summary>
        private const int CoefficientMask = 0x1ffff;
        /// <summary>
        /// The flag sits well above the 17-bit coefficient, so a signed coefficient must already be
        /// masked to 17 bits before it is set.
        /// </summary>
        private const int IsLastCoefficientShift = 28;
        private const int IsLastCoefficientMask = 0x1;

        internal ProgrammableFilterLoadCoefficientRegister(IPort ioPort, uint address)
            : base(ioPort, address)
        {
        }

        /// <summary>
        /// Holds the raw 17-bit two's-complement pattern. With bit 16 set, as in 0x1FFFB for -5,
        /// the stored coefficient is negative.
        /// </summary>
        public int Coefficient
        {
            get { return GetField(CoefficientShift, CoefficientMask); }
            set { SetField(value, CoefficientShift, CoefficientMask); }
        }
        /// <summary>
        /// Bit 28. It and Coefficient share one word, so one write can carry the final coefficient
        /// and the flag together.
        /// </summary>
        public int IsLastCoefficient
        {
            get { return GetField(IsLastCoefficientShift, IsLastCoefficientMask); }
            set { SetField(value, IsLastCoefficientShift, IsLastCoefficientMask); }
        }
    }

    /// <summary>
    /// Four traces, each with a 4-bit detector nibble and a 4-bit state nibble. Trace n uses bits
    /// 8n to 8n+7, so Trace3State occupies the sign nibble of the word.
    /// </summary>
    public class TraceConfigRegister : Register
    {
        /// <summary>
        /// For example, Trace1Detector = 3 occupies 3 &lt;&lt; 8 = 0x300, and Trace2State = 1
        /// occupies 1 &lt;&lt; 20 = 0x100000.
        /// </summary>
        private const int Trace0DetectorShift = 0;
        private const int Trace0DetectorMask = 0x0f;
        private const int Trace0StateShift = 4;
        private const int Trace0StateMask = 0x0f;
        private const int Trace1DetectorShift = 8;
        private const int Trace1DetectorMask = 0x0f;
        private const int Trace1StateShift = 12;
        private const int Trace1StateMask = 0x0f;
        private const int Trace2DetectorShift = 16;
        private const int Trace2DetectorMask = 0x0f;
        private const int Trace2StateShift = 20;
        private const int Trace2StateMask = 0x0f;
        private const int Trace3DetectorShift = 24;
        private const int Trace3DetectorMask = 0x0f;
        private const int Trace3StateShift = 28;
        private const int Trace3StateMask = 0x0f;

        internal TraceConfigRegister(IPort ioPort, uint address)
            : base(ioPort, address)
        {
        }

        /// <summary>
        /// Bits 0 to 3.
        /// </summary>
        public int Trace0Detector
        {
            get { return GetField(Trace0DetectorShift, Trace0DetectorMask); }
            set { SetField(value, Trace0DetectorShift, Trace0DetectorMask); }
        }
        public int Trace0State
        {
            get { return GetField(Trace0StateShift, Trace0StateMask); }
            set { SetField(value, Trace0StateShift, Trace0StateMask); }
        }
        public int Trace1Detector
        {
            get { return GetField(Trace1DetectorShift, Trace1DetectorMask); }
            set { SetField(value, Trace1DetectorShift, Trace1DetectorMask); }
        }
        public int Trace1State
        {
            get { return GetField(Trace1StateShift, Trace1StateMask); }
            set { SetField(value, Trace1StateShift, Trace1StateMask); }
        }
        public int Trace2Detector
        {
            get { return GetField(Trace2DetectorShift, Trace2DetectorMask); }
            set { SetField(value, Trace2DetectorShift, Trace2DetectorMask); }
        }
        public int Trace2State
        {
            get { return GetField(Trace2StateShift, Trace2StateMask); }
            set { SetField(value, Trace2StateShift, Trace2StateMask); }
        }
        public int Trace3Detector
        {
            get { return GetField(Trace3DetectorShift, Trace3DetectorMask); }
            set { SetField(value, Trace3DetectorShift, Trace3DetectorMask); }
        }
        public int Trace3State
        {
            // Bits 28 to 31. A value of 8 or more makes the whole word negative as an int.
            get { return GetField(Trace3StateShift, Trace3StateMask); }
            set { SetField(value, Trace3StateShift, Trace3StateMask); }
        }
    }


    /// <summary>
    /// One below the DataDelay field's largest value of 0x3ff, which is 1023.
    /// </summary>
    public const int DataDelayMaximum = 1022;  // ADC_DATA_DELAY_MAX, but allow default to be 1023
    /// <summary>
    /// A public count of filter taps. No code here reads it.
    /// </summary>
    public const int ProgrammableFilterNumTaps = 64;
    /// <summary>
    /// Matches the 17-bit mask 0x1ffff used for Coefficient in the load register.
    /// </summary>
    public const int ProgrammableFilterCoefficientWidth = 17;
    /// <summary>
    /// Selects bits 16 to 19 and 24 to 27 of a filter debug word.
    /// </summary>
    public const int ProgrammableFilterDebugFlagsReconfigurationErrorMask = 0x0F0F0000;

    /// <summary>
    /// Read by UpdateFromHardware but left out of Apply, so commands are never replayed by a bulk
    /// apply.
    /// </summary>
    public CommandRegister         Command;

    /// <summary>
    /// InterruptMask, EventClear and Event reuse the EventRegister bit layout at different
    /// addresses.
    /// </summary>
    public EventRegister           InterruptMask;   // 0x18
    /// <summary>
    /// Neither InterruptMask nor EventClear is in Apply, so masks and clears reach the hardware
    /// only outside it.
    /// </summary>
    public EventRegister           EventClear;      // 0x14

    /// <summary>
    /// Resume and Resume-like fields are declared but not assigned by the constructor, so they stay
    /// null.
    /// </summary>
    public EventRegister Resume;
    /// <summary>
    /// Read by UpdateFromHardware and never applied.
    /// </summary>
    public EventRegister Event;

    /// <summary>
    /// Read by UpdateFromHardware but never applied.
    /// </summary>
    public Register                  CaptureMemoryAddr;
    /// <summary>
    /// A four-word block. Unlike the single registers, it is read with a port argument.
    /// </summary>
    public MeasRegisters             Meas;
    /// <summary>
    /// Constructed but neither applied nor read by the bulk methods.
    /// </summary>
    public Register                  TrigAddrOffset;
    public MuxRegister               Mux;
    public Register                  SimIData;
    public Register                  SimQData;
    public SimDataStrobeRegister     SimDataStrobe;
    /// <summary>
    /// Holds a SimAdcDataRegister at runtime.
    /// </summary>
    public Register                  SimAdcData;
    public TriggerRegister           Trigger;
    public Register                  AutoTriggerTime;
    public Register                  TrigGlitchMaskHigh;
    public Register                  TrigGlitchMaskLow;
    public AdcClkTrigDelaysRegister  AdcClkTrigDelays;
    public Register                  VideoTrigLevel;
    public Register                  TrigHoldOff;
    public Register                  PreFftTrigDelay;
    public Register                  DetectorOffset;
    public Register                  FftSizeLog2;

    /// <summary>
    /// SamplesReadyCount and SamplesReadyThreshold are read in UpdateFromHardware but neither is in
    /// Apply.
    /// </summary>
    public Register                  SamplesReadyCount;
    public Register                  SamplesReadyThreshold;

    public AdcTransformRegister      AdcTransform;
    public DecimatorRegister         Decimator;

    public Register                  CoarseTimeStep;
    public Register                  FineTimeStep;
    public Register                  FineTimeModulus;

    /// <summary>
    /// Version feeds VersionString and HardwareId feeds HardwareType. Both getters read the
    /// hardware directly.
    /// </summary>
    public Register                  Version;
    public Register                  HardwareId;

    public SerialPortControlRegister     SerialPortControl;
    public SerialPortSlaveSelectRegister SerialPortSlaveSelect;
    public SerialPortTransmitRegister    SerialPortTransmit;

    /// <summary>
    /// Applied but not read back by UpdateFromHardware.
    /// </summary>
    public Register                  AdcDataDelayTaps;

    public SignalGeneratorConfigRegister   SignalGeneratorConfig;
    public Register                        SignalGeneratorFrequency;
    public Register                        SignalGeneratorAmplitude;

    public RtsaDspControlRegister    RtsaDspControl;
    public RtsaPlotterControlRegister RtsaPlotterControl;
    public Register                  RtsaFftsPerFrame;
    public Register                  RtsaRowStepSize;
    /// <summary>
    /// The capture address, row step, FIFO count and video buffer registers are read in
    /// UpdateFromHardware but not written by Apply.
    /// </summary>
    public Register                  RtsaCaptureMemPhysAddrStart;
    public Register                  RtsaSimulationFifoFreeCount;
    public Register                  RtsaLoggerOffset;
    public Register                  RtsaLoggerScale;
    public Register                  RtsaVideoMemBuffer0;   
    public Register                  RtsaVideoMemBuffer1;
    public Register                  RtsaVideoMemBuffer2;
    public Register                  RtsaLastVideoMemBufferWritten;

    /// <summary>
    /// Only the control register takes part in Apply. The coefficient register is used on its own.
    /// </summary>
    public ProgrammableFilterControlRegister ProgrammableFilterControl;
    public ProgrammableFilterLoadCoefficientRegister ProgrammableFilterLoadCoefficient;

    public Register                      PeriodicTrigCoarseTimeStep;
    public Register                      PeriodicTrigCoarseModulus;
    public Register                      PeriodicTrigFineTimeStep;
    public Register                      PeriodicTrigFineModulus;
    public Register                      PeriodicTrigCoarseTimeBump;
    public Register                      PeriodicTrigFineTimeBump;

    public Register                  ScaleFactorI;
    public Register                  ScaleFactorQ;

    /// <summary>
    /// Applied and read together with TraceAverageCount at the end of both bulk methods.
    /// </summary>
    public TraceConfigRegister       TraceConfig;
    public Register                  TraceAverageCount;

    /// <summary>
    /// Packs the version word as letter.byte.byte.byte. For example, 0x01020304 gives "B.02.03.04",
    /// where the top byte is an offset from 'A' and the rest are two-digit decimal values.
    /// </summary>
    public string VersionString
    {
        // Reads the hardware on every access. Nothing is cached.
        get
        {
            // For example, 0x000A0B0C gives "A.10.11.12", because the top byte 0 maps to 'A'.
            int ver = Version.Read();
            // Each field is masked with 0xff after the shift, so a negative word, with bit 31 set,
            // still gives a top byte from 0 to 255.
            return string.Format("{0}.{1:d2}.{2:d2}.{3:d2}", (char)('A' + ((ver >> 24) & 0xff)), (ver >> 16) & 0xff, (ver >> 8) & 0xff, ver & 0xff);
        }
    }

    /// <summary>
    /// Reads the id register only while the cached type is Unknown. An unrecognised id leaves the
    /// cache at Unknown, so every later access rereads the hardware.
    /// </summary>
    public HardwareTypes HardwareType
    {
        // With a recognised id, only the first access reads the hardware. Later accesses return
        // the cached value.
        get
        {
            // Get the hardware Id from the internal register.
            if (m_HardwareType == HardwareTypes.Unknown)
            {
                // Only the two exact ids below are recognised. Any other value, including 0,
                // leaves the cache at Unknown.
                int hardwareId = HardwareId.Read();
                switch (hardwareId)
                {
                    case 0x00000100:
                        m_HardwareType = HardwareTypes.ZC702;
                        break;
                    case 0x00000200:
                        m_HardwareType = HardwareTypes.ZSOM;
                        break;
                    default:
                        break;
                }
            }
            return m_HardwareType;
        }
    }
    /// <summary>
    /// Starts as Unknown. Only the HardwareType getter assigns it.
    /// </summary>
    private HardwareTypes m_HardwareType = HardwareTypes.Unknown;

    /// <summary>
    /// All register objects share the one port. Addresses are byte offsets and most are
    /// word-aligned. The SPI block sits at 0x10060 and above, and the identity registers sit at
    /// 0xfff0 and 0xfff4.
    /// </summary>
    public RxFpga(IPort ioPort)
    {
        // Kept for Apply(bool), Initialize, ApplyColorMap and ApplyFftWindow, which don't take a
        // port.
        m_Port = ioPort;

        // Every register below gets the same ioPort and its address from RxAddr.
        Command = new CommandRegister(ioPort, RxAddr.Command);
        InterruptMask = new EventRegister(ioPort, RxAddr.InterruptMask);
        EventClear = new EventRegister(ioPort, RxAddr.EventClear);
        // Built as a RegisterSet, so it spans four words starting at the measurement control
        // address.
        Meas = new MeasRegisters(ioPort, RxAddr.MeasControl);
        Event = new EventRegister(ioPort, RxAddr.Event);
        // Read back by UpdateFromHardware but never applied.
        CaptureMemoryAddr = new Register(ioPort, RxAddr.CaptureMem);

        TrigAddrOffset = new Register(ioPort, RxAddr.TrigAddrOffset);

        Mux = new MuxRegister(ioPort, RxAddr.Mux);
        SimIData = new Register(ioPort, RxAddr.SimIData);
        SimQData = new Register(ioPort, RxAddr.SimQData);

        SimDataStrobe = new SimDataStrobeRegister(ioPort, RxAddr.SimDataStrobe);
        // SimAdcData sits at 0x68, out of sequence with the other simulation registers at 0x38 to
        // 0x40.
        SimAdcData = new SimAdcDataRegister(ioPort, RxAddr.SimAdcData);

        Trigger = new TriggerRegister(ioPort, RxAddr.Trigger);
        AutoTriggerTime = new Register(ioPort, RxAddr.AutoTriggerTime);
        TrigGlitchMaskHigh = new Register(ioPort, RxAddr.TrigGlitchMaskHigh);
        TrigGlitchMaskLow = new Register(ioPort, RxAddr.TrigGlitchMaskLow);

        VideoTrigLevel = new Register(ioPort, RxAddr.VideoTrigLevel);
        TrigHoldOff = new Register(ioPort, RxAddr.TrigHoldOff);

        SamplesReadyCount = new Register(ioPort, RxAddr.SamplesReadyCount);
        SamplesReadyThreshold = new Register(ioPort, RxAddr.SamplesReadyThreshold);
        PreFftTrigDelay = new Register(ioPort, RxAddr.PreFftTrigDelay);
        DetectorOffset = new Register(ioPort, RxAddr.DetectorOffset);
        FftSizeLog2 = new Register(ioPort, RxAddr.FftSizeLog2);

        AdcTransform = new AdcTransformRegister(ioPort, RxAddr.AdcTransform);
        Decimator = new DecimatorRegister(ioPort, RxAddr.Decimator);

        CoarseTimeStep = new Register(ioPort, RxAddr.CoarseTimeStep);
        FineTimeStep = new Register(ioPort, RxAddr.FineTimeStep);
        FineTimeModulus = new Register(ioPort, RxAddr.FineTimeModulus);
        
        // Created after the time-step registers, but Apply writes it right after the glitch masks.
        AdcClkTrigDelays = new AdcClkTrigDelaysRegister(ioPort, RxAddr.AdcClkTrigDelays);

        // Version and HardwareId are only read, never applied.
        Version = new Register(ioPort, RxAddr.Version);
        HardwareId = new Register(ioPort, RxAddr.HardwareId);

        // The three SPI registers are always created. Only Apply makes their use depend on
        // capability.
        SerialPortControl = new SerialPortControlRegister(ioPort, RxAddr.SerialPortControl);
        SerialPortSlaveSelect = new SerialPortSlaveSelectRegister(ioPort, RxAddr.SerialPortSlaveSelect);
        SerialPortTransmit = new SerialPortTransmitRegister(ioPort, RxAddr.SerialPortTransmit);

        AdcDataDelayTaps = new Register(ioPort, RxAddr.AdcDataDelayTaps);

        SignalGeneratorConfig = new SignalGeneratorConfigRegister(ioPort, RxAddr.SignalGeneratorConfig);
        SignalGeneratorFrequency = new Register(ioPort, RxAddr.SignalGeneratorFrequency);
        SignalGeneratorAmplitude = new Register(ioPort, RxAddr.SignalGeneratorAmplitude);

        RtsaDspControl = new RtsaDspControlRegister(ioPort, RxAddr.RtsaDspControl);
        RtsaPlotterControl = new RtsaPlotterControlRegister(ioPort, RxAddr.RtsaPlotterControl);
        RtsaFftsPerFrame = new Register(ioPort, RxAddr.RtsaFftsPerFrame);

        // These registers are read-only in practice here: UpdateFromHardware reads them and Apply
        // skips them.
        RtsaCaptureMemPhysAddrStart = new Register(ioPort, RxAddr.RtsaCaptureMemPhysAddStart);
        RtsaRowStepSize = new Register(ioPort, RxAddr.RtsaRowStepSize);
        RtsaSimulationFifoFreeCount = new Register(ioPort, RxAddr.RtsaSimulationFifoCount);
        RtsaLoggerOffset = new Register(ioPort, RxAddr.RtsaLoggerOffset);
        RtsaLoggerScale = new Register(ioPort, RxAddr.RtsaLoggerScale);
        RtsaVideoMemBuffer0 = new Register(ioPort, RxAddr.RtsaVideoMemBuffer0);
        RtsaVideoMemBuffer1 = new Register(ioPort, RxAddr.RtsaVideoMemBuffer1);
        RtsaVideoMemBuffer2 = new Register(ioPort, RxAddr.RtsaVideoMemBuffer2);
        RtsaLastVideoMemBufferWritten = new Register(ioPort, RxAddr.RtsaLastVideoMemBufferWritten);

        ProgrammableFilterControl = new ProgrammableFilterControlRegister(ioPort, RxAddr.ProgrammableFilterControlAddr);
        ProgrammableFilterLoadCoefficient = new ProgrammableFilterLoadCoefficientRegister(ioPort, RxAddr.ProgrammableFilterLoadCoefficientAddr);

        PeriodicTrigCoarseTimeStep = new Register(ioPort, RxAddr.PeriodicTrigCoarseTimeStep);
        PeriodicTrigCoarseModulus = new Register(ioPort, RxAddr.PeriodicTrigCoarseModulus);
        PeriodicTrigFineTimeStep = new Register(ioPort, RxAddr.PeriodicTrigFineTimeStep);
        PeriodicTrigFineModulus = new Register(ioPort, RxAddr.PeriodicTrigFineModulus);
        PeriodicTrigCoarseTimeBump = new Register(ioPort, RxAddr.PeriodicTrigCoarseTimeBump);
        PeriodicTrigFineTimeBump = new Register(ioPort, RxAddr.PeriodicTrigFineTimeBump);

        ScaleFactorI = new Register(ioPort, RxAddr.ScaleFactorI);
        ScaleFactorQ = new Register(ioPort, RxAddr.ScaleFactorQ);

        TraceConfig = new TraceConfigRegister(ioPort, RxAddr.TraceConfig);
        TraceAverageCount = new Register(ioPort, RxAddr.TraceAverageCount);

        // Makes the first Apply run SetCapability, which may read the hardware id at that point.
        m_HasSetCapability = false;
    }

    /// <summary>
    /// Applies through the port given at construction. Pass force to write registers whose shadow
    /// value has not changed.
    /// </summary>
    public void Apply(bool force)
    {
        // Delegates to the two-argument overload with the stored port.
        Apply(m_Port, force);
    }

    /// <summary>
    /// Writes every shadowed setting through the given port. Capability is resolved lazily on the
    /// first call, so the SPI registers are included or skipped depending on the hardware id read
    /// at that moment. Command, event, status and read-only registers are never written here.
    /// </summary>
    public void Apply(IPort port, bool force)
    {
        // Runs only until SetCapability has succeeded once. Calling Initialize before Apply
        // settles capability first.
        if (!m_HasSetCapability)
        {
            SetCapability();
        }

        // On hardware without its own SPI controller in this FPGA, the three serial-port registers
        // are left untouched so another owner of the bus is not disturbed.
        if (m_FpgaHasSpiController)
        {
            // Control is applied before slave select and transmit, so the controller is configured
            // before a slave is chosen and data is loaded.
            SerialPortControl.Apply(port, force);
            // Slave select follows control and comes before transmit within the SPI group.
            SerialPortSlaveSelect.Apply(port, force);
            SerialPortTransmit.Apply(port, force);
        }

        // Meas is applied before the trigger, ADC and DSP registers, and its Ctrl word carries the
        // arm request bits as well as the data delay.
        Meas.Apply(port, force);
        // The register writes from here on do not depend on capability.
        Mux.Apply(port, force);
        SimIData.Apply(port, force);
        SimQData.Apply(port, force);
        Trigger.Apply(port, force);
        AutoTriggerTime.Apply(port, force);
        TrigGlitchMaskHigh.Apply(port, force);
        TrigGlitchMaskLow.Apply(port, force);
        AdcClkTrigDelays.Apply(port, force);
        VideoTrigLevel.Apply(port, force);
        TrigHoldOff.Apply(port, force);
        PreFftTrigDelay.Apply(port, force);
        DetectorOffset.Apply(port, force);
        FftSizeLog2.Apply(port, force);
        // The ADC transform is written after every trigger and delay register above it.
        AdcTransform.Apply(port, force);

        // Decimation follows the ADC transform, matching the order of the signal path.
        Decimator.Apply(port, force);

        CoarseTimeStep.Apply(port, force);
        FineTimeStep.Apply(port, force);
        FineTimeModulus.Apply(port, force);
        
        // Applied on its own, after the three time-step registers.
        AdcDataDelayTaps.Apply(port, force);

        // The signal generator config comes before its frequency and amplitude words.
        SignalGeneratorConfig.Apply(port, force);
        SignalGeneratorFrequency.Apply(port, force);
        SignalGeneratorAmplitude.Apply(port, force);

        // DSP control is written before plotter control, and both come before the frame and logger
        // values.
        RtsaDspControl.Apply(port, force);
        RtsaPlotterControl.Apply(port, force);
        RtsaFftsPerFrame.Apply(port, force);
        RtsaLoggerOffset.Apply(port, force);
        RtsaLoggerScale.Apply(port, force);

        // Only the filter control is applied. Coefficients go through
        // ProgrammableFilterLoadCoefficient, which is never part of a bulk apply, so reapplying
        // settings does not reload taps.
        ProgrammableFilterControl.Apply(port, force);

        // The four periodic-trigger step and modulus words are written in coarse-then-fine order.
        PeriodicTrigCoarseTimeStep.Apply(port, force);
        PeriodicTrigCoarseModulus.Apply(port, force);
        PeriodicTrigFineTimeStep.Apply(port, force);
        PeriodicTrigFineModulus.Apply(port, force);

        // The bump registers are written after the step and modulus registers they adjust.
        PeriodicTrigCoarseTimeBump.Apply(port, force);
        PeriodicTrigFineTimeBump.Apply(port, force);

        ScaleFactorI.Apply(port, force);
        ScaleFactorQ.Apply(port, force);

        // Trace configuration is the last group written.
        TraceConfig.Apply(port, force);
        TraceAverageCount.Apply(port, force);
    }

    /// <summary>
    /// Refreshes the shadow copy of every register from the hardware. Reading Event and EventClear
    /// here may have side effects on latched status, and the SPI registers are read even when
    /// capability says the controller is absent.
    /// </summary>
    public void UpdateFromHardware()
    {
        // Plain single registers are read without arguments. Only Meas takes a port parameter.
        Command.Read();

        InterruptMask.Read();
        EventClear.Read();

        // Meas is a register set, and null is passed as its port argument.
        Meas.Read(null);
        // Read here even though Apply never writes it.
        CaptureMemoryAddr.Read();

        Mux.Read();
        SimIData.Read();
        SimQData.Read();

        Trigger.Read();
        AutoTriggerTime.Read();
        TrigGlitchMaskHigh.Read();
        TrigGlitchMaskLow.Read();
        AdcClkTrigDelays.Read();
        VideoTrigLevel.Read();
        TrigHoldOff.Read();
        PreFftTrigDelay.Read();
        DetectorOffset.Read();
        FftSizeLog2.Read();
        // SamplesReadyCount is read alongside the FFT registers.
        SamplesReadyCount.Read();
        SamplesReadyThreshold.Read();

        AdcTransform.Read();
        Decimator.Read();

        CoarseTimeStep.Read();
        FineTimeStep.Read();
        FineTimeModulus.Read();

        // Both identity registers are read here, but the cached HardwareType is not updated from
        // this read.
        Version.Read();
        HardwareId.Read();
        // Event is read after Version and HardwareId, so it reflects status at the end of this
        // batch of reads, not the start.
        Event.Read();

        RtsaDspControl.Read();
        RtsaPlotterControl.Read();
        RtsaFftsPerFrame.Read();
        // The capture address and video buffer registers appear only in this method, never in
        // Apply.
        RtsaCaptureMemPhysAddrStart.Read();
        RtsaRowStepSize.Read();
        RtsaSimulationFifoFreeCount.Read();
        RtsaLoggerOffset.Read();
        RtsaLoggerScale.Read();
        RtsaVideoMemBuffer0.Read();
        RtsaVideoMemBuffer1.Read();
        RtsaVideoMemBuffer2.Read();
        RtsaLastVideoMemBufferWritten.Read();

        // The same six periodic-trigger registers as in Apply, read in the same order.
        PeriodicTrigCoarseTimeStep.Read();
        PeriodicTrigCoarseModulus.Read();
        PeriodicTrigFineTimeStep.Read();
        PeriodicTrigFineModulus.Read();
        PeriodicTrigCoarseTimeBump.Read();
        PeriodicTrigFineTimeBump.Read();

        ScaleFactorI.Read();
        ScaleFactorQ.Read();

        TraceConfig.Read();
        TraceAverageCount.Read();

        // Only control and slave select are read back. SerialPortTransmit is not read here.
        SerialPortControl.Read();
        SerialPortSlaveSelect.Read();
    }

    /// <summary>
    /// Runs the static initializer, then recomputes capability unconditionally, rereading
    /// HardwareType if it is still Unknown.
    /// </summary>
    public void Initialize()
    {
        // Calls the static overload, whose body is empty.
        Initialize(m_Port);
        // Unlike Apply, this always recomputes capability, even if it was set before.
        SetCapability();
    }

    /// <summary>
    /// Has an empty body, so calling it has no effect on the hardware.
    /// </summary>
    public static void Initialize(IPort ioPort)
    {
    }

    /// <summary>
    /// Chooses whether Apply touches the SPI registers. Unknown or unrecognised ids are treated
    /// like ZC702, with the controller present.
    /// </summary>
    public void SetCapability()
    {
        // Reading HardwareType may trigger a hardware id read if the cache is still Unknown.
        switch (HardwareType)
        {
            case HardwareTypes.ZSOM:
                // The ZSOM only has one SPI controller but two slaves.
                // Currently it is programmed to be the RF PLL.
                m_FpgaHasSpiController = false;
                // Makes Apply skip all three serial-port registers.
                break;

            case HardwareTypes.ZC702:
                // ZC702 and unrecognised hardware both set the flag to true.
                m_FpgaHasSpiController = true;
                break;

            default:
                // Covers Unknown, so hardware whose id could not be matched keeps SPI writes in
                // Apply.
                m_FpgaHasSpiController = true;
                break;
        }

        // Set last so Apply does not repeat the work. It is also cleared in the constructor.
        m_HasSetCapability = true;
    }

    /// <summary>
    /// Writes 256 entries, one word apart, starting at 0x1000. The last entry lands at 0x1000 +
    /// 4*255 = 0x13FC. The array must hold at least 256 elements, or indexing throws partway
    /// through, after the earlier entries have already been written.
    /// </summary>
    public void ApplyColorMap(ushort[] colorMap)
    {
        // The count is fixed at 256, whatever the array length.
        for (uint i = 0; i < 256; i++)
        {
            // For example, i = 10 writes to 0x1000 + 40 = 0x1028.
            uint colorMapAddr = RxAddr.ColorMapRamAddr + 4 * i;
            // If colorMap is null, the first access throws before any write reaches the port.
            m_Port.WriteRegister(colorMapAddr, colorMap[i]);
        }
    }

    /// <summary>
    /// Always writes 1024 taps, from 0x2000 to 0x2FFC. A shorter window is zero-padded, so a short
    /// array leaves no stale taps. Elements beyond 1024 are ignored.
    /// </summary>
    public void ApplyFftWindow(int[] fftWindow)
    {
        // The count is fixed at 1024, so every call rewrites the whole window RAM.
        for (uint sample = 0; sample < 1024; sample++)
        {
            // For example, sample 100 writes to 0x2000 + 400 = 0x2190.
            uint windowAddress = RxAddr.FftWindowRamAddr + 4 * sample;
            int tap;
            // If fftWindow is null, reading Length throws on the first pass, before any write.
            if (sample < fftWindow.Length)
                tap = fftWindow[sample];
            else
                tap = 0;
            // A window of 512 taps writes 512 values and then 512 zeros.
            m_Port.WriteRegister(windowAddress, tap);
        }
    }

    /// <summary>
    /// Set once in the constructor. Every register object holds its own reference to the same port.
    /// </summary>
    private IPort m_Port;
    /// <summary>
    /// False until SetCapability runs. Apply checks it to decide whether to call SetCapability.
    /// </summary>
    private bool m_HasSetCapability;
    /// <summary>
    /// Read only by Apply, and only after SetCapability has set it.
    /// </summary>
    private bool m_FpgaHasSpiController;
}

}
