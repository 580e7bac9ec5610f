/*
 * Declares the option sets used across the physics interfaces as plain enums, in several blocks of
 * one namespace. Some enums give every member an explicit value and others number implicitly from
 * zero, so both the names and the numbers are visible to any code that casts or prints them.
 */
using System.Resources;

namespace Agilent.Physics
{	
    /// <summary>
    /// AutoManual Enumeration
    /// </summary>
    public enum AutoManual
    {
        /// <summary>
        /// Implicit values make Manual 0 and Auto 1, the reverse of GateRecoveryMode and
        /// GateHoldOffMode, so a numeric cast between these enums swaps the meaning.
        /// </summary>
        Manual,
        Auto
    }

    public enum GateRecoveryMode
    {
        Auto = 0, Manual = 1
    }

    public enum AutoSweepTimeRule
    {
        Normal, Off
    }

    public enum CaptureType
    {
        /// <summary>
        /// The name IQPairs also appears as a literal acquisition request string in the hardware
        /// capability request.
        /// </summary>
        IQPairs,
        PowerAccumulation,
        PhaseMagnitude
    }

    public enum ChannelFilterTapMode
    {
        Real,
        Complex
    }

    public enum AccumulationModeEnum
    {
        Off,
        VectorAverage,
        Histogram,
        VectorHistogram
    }

    public enum CaptureBitPackingEnum
    {
        None,
        Pack32Bits,
        Pack64Bits,
        /// <summary>
        /// Auto is 3, after the two packing sizes. The capability request lists Pack32Bits,
        /// Pack64Bits and Auto as supported, but not None.
        /// </summary>
        Auto
    }

    public enum ADCAutoRangeMode
    {
        None = 0,
        Fixed = 1,
        Auto = 2,
        AutoPeak = 3,
        AutoPeakLock = 4
    }

    public enum GateHoldOffMode
    {
        Auto = 0,
        Manual = 1
    }

    public enum GateCompensationMode
    {
        Off = 0,
        Settling = 1,
        GDelay = 2
    }

    public enum GateMethod
    {
        None = 0,
        LO = 1,
        Video = 2
    }

    public enum AutoRangingMode
    {
        InternalMpaDynamicRange,
        DirectDynamicRange,
        InternalMpaWcdmaAclr
    };

    public enum IFTypes
    {
        /// <summary>
        /// DifCapabilitiesSpecifier turns AutoIF into NarrowBandIF and compares members through
        /// ToString(), so renaming a member changes which containers match.
        /// </summary>
        AutoIF = 0,
        NarrowBandIF = 1,
        WideBandIF = 2,
        MediumBandIF = 3,
        DIF10MHz = 4,
        DIF25MHz = 5
    }

    public enum DetectorMode
    {
        /// <summary>
        /// Twelve members are numbered 0 to 11. EMIDetector numbers the names they share
        /// differently (Peak is 1 here and 3 there), so a numeric cast between the two changes the
        /// detector.
        /// </summary>
        Average = 0,
        Peak = 1,
        Pit = 2,
        Sample = 3,
        RosenFell = 4,
        MaxMin = 5,
        QuasiPeak = 6,
        RmsAvg = 7,
        EmiAvg = 8,
        CcEmiPeak = 9,
        CcEmiPit = 10,
        CcEmiAverage = 11
    }

    public enum EMIDetector
    {
        QPD = 0,
        EMIAvg = 1,
        RMSAvg = 2,
        Peak = 3,
        Pit = 4,
        Sample = 5,
        VoltAvg = 6,
        PwrAvg = 7
    }

    public enum EmiBand
    {
        EMI_BAND_A = 0,
        EMI_BAND_B = 1,
        EMI_BAND_C = 2,
        EMI_BAND_D = 3,
        EMI_BAND_E = 4
    }

    public enum FrequencyReferenceType
    {
        InternalFrequencyReference,
        ExternalFrequencyReference,
        AutoExternalFrequencyReference,
        ExternalPulseFrequencyReference
    }

    /// <summary>
    /// There are only two members: NBAND is 0 and WBAND is 1, whereas in IFTypes NarrowBandIF is 1
    /// and WideBandIF is 2.
    /// </summary>
    public enum DigIFType
    {
        NBAND = 0,
        WBAND = 1
    }

    public enum ADCDitherMode
    {
        Off = 0,
        On = 1,
        Auto = 2,
        High = 3
    }

    public enum ExternalReferenceLockBWType
    {
        Narrow,
        Wide,
        XWide
    }

    public enum AnalogOutType
    {
        Off = 0,
        SVideo = 1,
        LinVideo = 2,
        LogVideo = 3,
        ADemod = 4
    }

    public enum AnalogOutZeroSpanState
    {
        Off = 0,
        ClearThenOn = 1,
        On = 2
    }

	public enum GateType
	{
		Edge = 0,
		Level = 1
	}

    public enum GateSource
    {
        /// <summary>
        /// Fourteen sources, numbered 0 to 13 without gaps.
        /// </summary>
        None = 0,
        Line = 1,
        Video = 2,
        ExtFront = 3,
        ExtRear = 4,
        RFBurst = 5,
        Period = 6,
        TV = 7,
        CPU = 8,
        WBBurst = 9,
        CRFSource = 10,
        ProtocolChanDetection = 11,
        ProtocolFrameDataAligned = 12,
        ProtocolEvent = 13
    }

    public enum GateSlope
    {
        Positive = 0,
        Negative = 1
    }

    public enum ExtTrigOutGate
    {
        None = 0,
        GateArm = 1,
        GateTrig = 2
    }

	public enum AuxIFOutType
	{
		Off = 0,
		IFOut = 1,
		LogVideoOut = 2,
		ArbIFOut = 3
	}

    public enum IFMuxInput
    {
        InternalSaFe = 0,
        ExternalMixerIF = 1,
        IFMuxInOff = 2
    }

    public enum IMLONullingMode
    {
        Off = 0,
        Auto = 1,
        IM = 2,
        LO = 3
    }

    public enum IFMuxOutput
    {
        NarrowBandOut = 0,
        WideBandOut = 1,
        IFMuxOutOff = 2
    }

    public enum IFMuxRFBurstTrigOut
    {
        Off = 0,
        Trig1 = 1,
        Trig2 = 2,
        Reserved = 3
    }

    public enum LOMode
    {
        SLN = 0,
        SLW = 1,
        DLN = 2,
        DLW = 3,
        SLM = 4,
        LNPLL = 5,
        FLL = 6,
        WBPLLN = 7
    }

    public enum FrequencyReferenceLockStatus
    {
        /// <summary>
        /// Locked and unlocked states come in pairs, each locked state even and its unlocked
        /// partner the next odd value. The trailing comma adds no member.
        /// </summary>
        FreqRefLocked = 0,
        FreqRefUnLocked = 1,
        RefOsc100MHzLocked = 2,
        RefOsc100MHzUnlocked = 3,
        SecondLO4800MHzLocked = 4,
        SecondLO4800MHzUnlocked = 5,
    }
};

namespace Agilent.Physics
{
    public enum LISNUserPortDirection
    {
        Input = 0,
        Output = 1
    }

    public enum LISNPEarth
    {
        GRO = 0,
        FLO = 1
    }

    public enum LISNType
    {
        /// <summary>
        /// OFF is 0, so the default value of this enum is OFF.
        /// </summary>
        OFF = 0,
        TWOP = 1,
        FOURP = 2,
        ESH3Z5 = 3,
        ESH2Z5 = 4,
        ENV4200 = 5,
        ENV216 = 6
    }

    public enum LISNTransceiverMode
    {
        Normal = 0,
        High_Z = 1
    }
}

namespace Agilent.Physics
{
    public enum ExternalSwitchBoxPreampLevel
    {
        /// <summary>
        /// Values are sparse (0, 25, 50, 99), so casting an integer such as 1 gives a value that
        /// matches no named member.
        /// </summary>
        Off = 0,
        Mid = 25,
        Full = 50,
        Max = 99
    }

    public enum ExternalSwitchBoxTddMode
    {
        Fdd = 0,
        Tdd = 1,
        TddTx = 2,
        TddRx = 3
    }
}

namespace Agilent.Physics
{
    public enum ExternalSignalInput
    {
        /// <summary>
        /// Off is -1, which leaves the numbered inputs at values equal to their suffix, 0 to 7.
        /// </summary>
        RFInputOutputOff = -1,
        RFInputOutput0 = 0, RFInputOutput1 = 1, RFInputOutput2 = 2,
        RFInputOutput3 = 3, RFInputOutput4 = 4, RFInputOutput5 = 5,
        RFInputOutput6 = 6, RFInputOutput7 = 7
    }
};

namespace Agilent.Physics
{
    /// <summary>
    /// Enumerations
    /// </summary>
    public enum CRFSourceArbFileAction { Write, Delete, DeleteAll, Diagnostics };
    public enum CRFSourceCarrierSignalRouting { SetLo, SetHi, SetFromBBG };
    public enum CRFSourceALCLoopBandwidth {TBD}; // to be determined
    public enum CRFSourceRequestType { ConfigureArbMemory, SetupTimeStepsandGlobalControl, SendServiceCommand, SWTrigger, AbortPlayback }

	public enum CRFSourceServiceCommand
	{
		/// <summary>
		/// Values start at 4 and run without gaps to 35, so casting 0 to 3 yields no named command.
		/// </summary>
		GetCalFileMap           = 4,
		GetCalArraySize         = 5,
		ReadABUSRaw             = 6,
		ReadABUSScaled          = 7,
		SetIdataInput           = 8,
		SetQdataInput           = 9,
		SetFeldsparIGain        = 10,
		SetFeldsparQGain        = 11,
		SetIdacGain             = 12,
		SetQdacGain             = 13,
		SetIOffset              = 14,
		SetQOffset              = 15,
		SetVirtualGain          = 16,
		SetTargetRmsAtSpitfire  = 17,				// RMS power at min function amplitude level
		SetFrequencyOffset      = 18, 			// in cycles/Sample
		SetImbalance            = 19,

		ClearCalOverrides       = 20,
		GetIdataInput           = 21,
		GetQdataInput           = 22,
		GetFeldsparIGain        = 23,
		GetFeldsparQGain        = 24,
		GetIdacGain             = 25,
		GetQdacGain             = 26,
		GetIOffset              = 27,
		GetQOffset              = 28,
		GetTargetRmsAtSpitfire  = 29,
		GetImbalance            = 30,
		WriteDataToSrcEeprom    = 31,
		ReadDataFromSrcEeprom   = 32,
		ReloadSourceCalibrationDatafromDatabase = 33, 
        ClearCacheCalData       = 34,
		SetExternalSwitchboxTempCorOn = 35,
	};

	/// <summary>
	/// OFF is 0 and ON is 1, by declaration order.
	/// </summary>
	public enum CRFSourceCommonState { OFF, ON };
	public enum CRFSourceInputMode { Arb, NoiseFeldspar, None, ProcessorIn1, Shared };
    /// <summary>
    /// Unspecified is -1, so the members after it take None = 0 and M1 to M4 = 1 to 4.
    /// </summary>
    public enum CRFSourceMarkerRouting { Unspecified = -1,  None, M1, M2, M3, M4};
	public enum CRFSourceOutputMode { Dac, Off, ProcessorOut, Sum };
	public enum CRFSourceCompletionCriteria { Setup, Armed, PlaybackComplete };
	/// <summary>
	/// Implicit values run 0 to 8 in declaration order, so inserting a member shifts every later
	/// value.
	/// </summary>
	public enum CRFSourceTriggerType { None, SingleNoRetrigger, SingleBufferedTrigger, SingleRestart, ContinuousFreeRun, ContinuousTriggerAndRun, 
        ContinuousResetAndRun, SegmentSingle, SegmentContinuouse };
	
    /// <summary>
    /// The trailing comma adds no member; the nine request types are numbered 0 to 8.
    /// </summary>
    public enum DirectSourceControlRequestType { SetupCW,SetupStepSweep,SetupListSweep,Step,Retrace,RfOuptutOn,RfOutputOff,Preset,TestConnection,};

    public enum CompatibleSourcesRequestType
    {
        CompatibleSourcesList,
        ScanInterfaces,
        ValidateVisaAddress,
        ScanInternal,
        ScanUSBDevices,
        ScanGpibDevices,
        ScanLanDevices,
        ReleaseAll
    }
};

namespace Agilent.Physics
{
    public enum ChannelFilterShapeEnum
    {
        /// <summary>
        /// The capability request advertises every member from None to Custom as a channel filter
        /// shape, but not Shared.
        /// </summary>
        None = 0,
        RaisedCosine = 1,
        RootCosine = 2,
        ShortNyquist = 3,
        RootShortNyquist = 4,
        Gaussian = 5,
        Custom = 6,
        Shared = 7
    }
}
