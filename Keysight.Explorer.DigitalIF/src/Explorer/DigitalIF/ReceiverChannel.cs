/*
 * Holds one receiver channel's capture, spectrum-display and trigger settings and records which
 * parts of the hardware setup must be redone. Each property setter checks its range, stores the
 * value only if it differs, and ORs Receiver.ApplyMasks bits into m_NeedApply to record what needs
 * applying and whether the configuration needs validating again. Writes to trace array elements
 * set flags through callbacks given by the owner. Reset sets defaults and ApplyAll; Clone makes a
 * full copy with trace arrays of its own; Copy moves most settings and the flags onto an existing
 * channel. The constructor must build the trace arrays and set m_DefaultAdcSampleRate before
 * calling Reset, which uses both.
 */
using System;

namespace Keysight.Explorer.DigitalIF
{
    /// <summary>
    /// An encapsulation of all channel specific parameters in the Receiver
    /// </summary>
    public class ReceiverChannel : ICloneable
    {
        //**********************************************************************
        //  Public members
        //**********************************************************************

        //
        // Readback
        //

        internal double m_InputAdcSampleRate;
        /// <summary>
        /// Internal, so code in the same assembly can write it directly; such a write skips the
        /// InputDataSource setter and sets no apply flags.
        /// </summary>
        internal InputDataSources m_InputDataSource;
        /// <summary>
        /// Reset and Copy both leave this field alone, so it keeps its value; it starts as false
        /// from default field initialization.
        /// </summary>
        internal bool m_InvertSpectrum;

        //
        // Capture setup
        //
        public int BlockSize
        {
            get { return m_BlockSize; }
            set
            {
                // Only values below 1 can fail here; an int can never exceed 2^31-1.
                if (value < 1 || value > (1L << 31) - 1)
                    throw new ArgumentOutOfRangeException(
                      "BlockSize must be between 1 and 2^31-1");
                // Equal values skip only the flag; the store below runs either way.
                if (value != m_BlockSize)
                {
                    // BlockSize alone does not set NotValidated, unlike BlocksPerCapture.
                    m_NeedApply |= Receiver.ApplyMasks.ApplyFpga;
                }
                // Assigned even when unchanged; the dirty flag is set only when the value differs.
                m_BlockSize = value;
            }
        }

        /// <summary>
        /// Together with BlockSize this gives CaptureSize, the number of samples in one capture.
        /// </summary>
        public int BlocksPerCapture
        {
            get { return m_BlocksPerCapture; }
            set
            {
                // The register field is 16 bits, so 65535 is the largest value.
                if (value < 1 || value >= (1 << 16))  // 16 bits in Data Capture Control Register
                    throw new ArgumentOutOfRangeException(
                      "BlocksPerCapture must be between 1 and 2^16-1");
                // Both the store and the flags sit inside the check, so writing the current value
                // has no effect.
                if (value != m_BlocksPerCapture)
                {
                    m_BlocksPerCapture = value;
                    m_NeedApply |= Receiver.ApplyMasks.NotValidated | Receiver.ApplyMasks.ApplyFpga;
                }
            }
        }

        public bool ContinuousMode
        {   // Capture multiple blocks before signaling analysis chain
            get
            {
                return m_ContinuousMode;
            }
            set
            {
                if (value != m_ContinuousMode)
                {
                    m_ContinuousMode = value;
                    m_NeedApply |= Receiver.ApplyMasks.NotValidated | Receiver.ApplyMasks.ApplyFpga;
                }
            }
        }

        /// <summary>
        /// Neither Reset nor Copy touches m_EnableProgrammableFilter, so it starts false and keeps
        /// any value set here until it is changed again.
        /// </summary>
        public bool EnableProgrammableFilter
        {
            get { return m_EnableProgrammableFilter; }
            set
            {
                if (value != m_EnableProgrammableFilter)
                {
                    m_EnableProgrammableFilter = value;
                    m_NeedApply |= Receiver.ApplyMasks.NotValidated | Receiver.ApplyMasks.ApplyFpga;
                }
            }
        }

        /// <summary>
        /// Sets only ApplyResampler and not NotValidated, so changing the centre frequency does not
        /// mark the configuration for validation.
        /// </summary>
        public double CenterFrequency
        {
            get { return m_CenterFrequency; }
            set
            {
                if (value != m_CenterFrequency)
                {
                    m_NeedApply |= Receiver.ApplyMasks.ApplyResampler;
                    m_CenterFrequency = value;
                }
            }
        }

        /// <summary>
        /// Sets ApplyFpga alone; spectrum inversion does not mark the configuration for validation.
        /// </summary>
        public bool InvertSpectrum
        {
            get { return m_InvertSpectrum; }
            set
            {
                if (value != m_InvertSpectrum)
                {
                    m_InvertSpectrum = value;
                    m_NeedApply |= Receiver.ApplyMasks.ApplyFpga;
                }
            }
        }

        /// <summary>
        /// The ADC delay sweep sets this to AdcData through this setter, so it raises the flags
        /// only when the channel held another source.
        /// </summary>
        public InputDataSources InputDataSource
        {
            get { return m_InputDataSource; }
            set
            {
                if (value != m_InputDataSource)
                {
                    m_InputDataSource = value;
                    // The input source affects the channel filter, FPGA and input selection, so
                    // all three are marked for reapply.
                    m_NeedApply |= Receiver.ApplyMasks.NotValidated | Receiver.ApplyMasks.ApplyChanFilter | Receiver.ApplyMasks.ApplyFpga | Receiver.ApplyMasks.ApplyInputDataSelect;
                }
            }
        }

        /// <summary>
        /// The Obsolete attribute makes callers get a compiler warning; the property still works
        /// and shares its storage with InputAdcSampleRate.
        /// </summary>
        [Obsolete("InputSampleRate is deprecated, please use InputAdcSampleRate instead, which takes twice the frequency value")]
        public double InputSampleRate
        {
            // The deprecated rate is half the ADC rate. Setting 22.5e6 here stores 45e6.
            get { return m_InputAdcSampleRate / 2; }
            set
            {
                // Compares against half the stored ADC rate so an unchanged value does not mark
                // anything dirty.
                if (value != m_InputAdcSampleRate / 2)
                {
                    // Both this setter and InputAdcSampleRate write m_InputAdcSampleRate, so the
                    // two properties always agree, one being half the other.
                    m_InputAdcSampleRate = value * 2;
                    m_NeedApply |= Receiver.ApplyMasks.NotValidated | Receiver.ApplyMasks.ApplySampleRate;
                }
            }
        }

        // This is the ADC sample rate, which is twice the IQ sample rate (InputSampleRate)
        public double InputAdcSampleRate
        {
            // Starts at m_DefaultAdcSampleRate after Reset, 45e6 unless Copy brought in another
            // default.
            get { return m_InputAdcSampleRate; }
            set
            {
                if (value != m_InputAdcSampleRate)
                {
                    m_InputAdcSampleRate = value;
                    m_NeedApply |= Receiver.ApplyMasks.NotValidated | Receiver.ApplyMasks.ApplySampleRate;
                }
            }
        }

        /// <summary>
        /// m_SampleRate is stored apart from m_InputAdcSampleRate; setting one never changes the
        /// other, and only Reset sets them to the 2:1 ratio.
        /// </summary>
        public double SampleRate
        {
            get { return m_SampleRate; }
            set
            {
                if (value != m_SampleRate)
                {
                    m_NeedApply |= Receiver.ApplyMasks.NotValidated | Receiver.ApplyMasks.ApplySampleRate;
                    m_SampleRate = value;
                }
            }
        }

        //
        // Data export control
        //

        public CaptureDataTypes CaptureDataType
        {
            // The ADC delay sweep switches this to RawAdc and then calls Apply; the ApplyRTSA flag
            // below is what makes that change reach the hardware.
            get { return m_CaptureDataType; }
            set
            {
                if (value != m_CaptureDataType)
                {
                    m_NeedApply |= Receiver.ApplyMasks.NotValidated | Receiver.ApplyMasks.ApplyRTSA;
                    m_CaptureDataType = value;
                }
            }
        }

        public int FftOverlapFactor
        {
            get { return m_FftOverlapFactor; }
            set
            {
                // The range 0 to 1023 fits in 10 bits; the Reset default of 1023 is the upper
                // bound.
                if (value < 0 || value > 1023)
                    throw new ArgumentOutOfRangeException(
                      "FftOverlapFactor must be between 0 and 1023");
                if (value != m_FftOverlapFactor)
                {
                    m_NeedApply |= Receiver.ApplyMasks.NotValidated | Receiver.ApplyMasks.ApplyRTSA;
                    m_FftOverlapFactor = value;
                }
            }
        }

        /// <summary>
        /// The FFT length is 2 raised to this value, so 3 gives 8 points and 10 gives 1024.
        /// </summary>
        public int FftSizeLog2
        {
            get { return m_FftSizeLog2; }
            set
            {
                // The FFT size runs from 8 to 1024 points.
                if (value < 3 || value > 10)
                    throw new ArgumentOutOfRangeException(
                      "FftSizeLog2 must be between 3 and 10");
                if (value != m_FftSizeLog2)
                {
                    m_NeedApply |= Receiver.ApplyMasks.NotValidated | Receiver.ApplyMasks.ApplyRTSA;
                    m_FftSizeLog2 = value;
                }
            }
        }

        /// <summary>
        /// The upper check is value &gt;= 65536, so 65535 is the largest value accepted.
        /// </summary>
        public int NumFftsPerFrame
        {
            get { return m_NumFftsPerFrame; }
            set
            {
                // The RTSA field is 16 bits.
                if (value < 1 || value >= (1 << 16))      // 16 bits in RTSA
                    throw new ArgumentOutOfRangeException(
                      "NumFftsPerFrame must be between 1 and 2^16-1");
                if (value != m_NumFftsPerFrame)
                {
                    m_NeedApply |= Receiver.ApplyMasks.NotValidated | Receiver.ApplyMasks.ApplyRTSA;
                    m_NumFftsPerFrame = value;
                }
            }
        }

        /// <summary>
        /// Any double is accepted. Because NaN never equals itself, assigning NaN sets the flags on
        /// every write.
        /// </summary>
        public double ReferenceLevelOffset_dB
        {
            get { return m_ReferenceLevelOffset_dB; }
            set
            {
                if (value != m_ReferenceLevelOffset_dB)
                {
                    m_NeedApply |= Receiver.ApplyMasks.NotValidated | Receiver.ApplyMasks.ApplyRTSA;
                    m_ReferenceLevelOffset_dB = value;
                }
            }
        }

        /// <summary>
        /// Reset sets 2, the lowest value this check accepts.
        /// </summary>
        public double ResolutionBandwidth_bins
        {
            get { return m_ResolutionBandwidth_bins; }
            set
            {
                if (value < 2)
                    throw new ArgumentOutOfRangeException(
                      "ResolutionBandwidth_bins must be >= 2.0");
                if (value != m_ResolutionBandwidth_bins)
                {
                    m_NeedApply |= Receiver.ApplyMasks.NotValidated | Receiver.ApplyMasks.ApplyRTSA;
                    m_ResolutionBandwidth_bins = value;
                }
            }
        }

        /// <summary>
        /// Zero and negative values throw; Reset sets 10.
        /// </summary>
        public double ScalePerDiv_dB
        {
            get { return m_ScalePerDiv_dB; }
            set
            {
                if (value <= 0)
                    throw new ArgumentOutOfRangeException(
                      "ScalePerDiv_dB must be > 0.0");
                if (value != m_ScalePerDiv_dB)
                {
                    m_NeedApply |= Receiver.ApplyMasks.NotValidated | Receiver.ApplyMasks.ApplyRTSA;
                    m_ScalePerDiv_dB = value;
                }
            }
        }

        /// <summary>
        /// The checks run in order, so an in-range value equal to the current one reaches no branch
        /// and nothing changes. For example, 0x10000 is 65536 and throws.
        /// </summary>
        public int TraceAverageCount
        {
            get { return m_TraceAverageCount; }
            set
            {
                if (value < 1)
                {
                    throw new ArgumentOutOfRangeException("TraceAverageCount must be >= 1");
                }
                else if (value > 0xFFFF)
                {
                    throw new ArgumentOutOfRangeException("TraceAverageCount must be <= 0xffff");
                }
                else if (value != m_TraceAverageCount)
                {
                    m_NeedApply |= Receiver.ApplyMasks.NotValidated | Receiver.ApplyMasks.ApplyRTSA;
                    m_TraceAverageCount = value;
                }
            }
        }

        /// <summary>
        /// Only a getter exists, so callers cannot replace the array; writing an element through
        /// its indexer still sets NotValidated and ApplyRTSA through the callback.
        /// </summary>
        public TracePropertyArray<DetectorTypes> TraceDetectors
        {
            get { return m_TraceDetectors; }
        }

        public TracePropertyArray<TraceStateTypes> TraceStates
        {
            get { return m_TraceStates; }
        }

        /// <summary>
        /// Reset sets 0, the lowest value this check accepts.
        /// </summary>
        public int DensityPersistence
        {
            get { return m_DensityPersistence; }
            set
            {
                // Zero is accepted even though the message says the lower bound is 1.
                if (value < 0 || value > 255)
                    throw new ArgumentOutOfRangeException(
                      "DensityPersistence must be between 1 and 255");
                if (value != m_DensityPersistence)
                {
                    m_NeedApply |= Receiver.ApplyMasks.NotValidated | Receiver.ApplyMasks.ApplyRTSA;
                    m_DensityPersistence = value;
                }
            }
        }

        public bool ShowDensity
        {
            get { return m_ShowDensity; }
            set
            {
                if (value != m_ShowDensity)
                {
                    m_NeedApply |= Receiver.ApplyMasks.NotValidated | Receiver.ApplyMasks.ApplyRTSA;
                    m_ShowDensity = value;
                }
            }
        }

        //
        // Trigger
        //
        public bool ArmRequired
        {
            // A different flag from TriggerArmRequired: this one sets ApplyRTSA, the other
            // ApplyTrigger, and neither sets NotValidated.
            get { return m_ArmRequired; }
            set
            {
                if (value != m_ArmRequired)
                {
                    m_ArmRequired = value;
                    m_NeedApply |= Receiver.ApplyMasks.ApplyRTSA;
                }
            }
        }

        public bool TriggerArmRequired
        {
            get { return m_TriggerArmRequired; }
            set
            {
                if (value != m_TriggerArmRequired)
                {
                    m_TriggerArmRequired = value;
                    m_NeedApply |= Receiver.ApplyMasks.ApplyTrigger;
                }
            }
        }

        /// <summary>
        /// No range check, so negative delays are accepted.
        /// </summary>
        public double TriggerDelay
        {
            get { return m_TrigDelay; }
            set
            {
                if (value != m_TrigDelay)
                {
                    m_TrigDelay = value;
                    m_NeedApply |= Receiver.ApplyMasks.NotValidated | Receiver.ApplyMasks.ApplyTrigger;
                }
            }
        }

        /// <summary>
        /// Zero is allowed and is the Reset default.
        /// </summary>
        public double TriggerHoldOff
        {
            get { return m_TrigHoldOff; }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException(
                      "TriggerHoldOff must be >= 0.0");
                if (value != m_TrigHoldOff)
                {
                    m_TrigHoldOff = value;
                    m_NeedApply |= Receiver.ApplyMasks.NotValidated | Receiver.ApplyMasks.ApplyTrigger;
                }
            }
        }

        /// <summary>
        /// Reset marks this value as milliseconds; zero is allowed and is the default.
        /// </summary>
        public int AutoTriggerTime
        {
            get { return m_AutoTriggerTime; }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException("AutoTriggerTime must be >= 0.0");
                if (value != m_AutoTriggerTime)
                {
                    m_AutoTriggerTime = value;
                    m_NeedApply |= Receiver.ApplyMasks.NotValidated | Receiver.ApplyMasks.ApplyTrigger;
                }
            }
        }

        /// <summary>
        /// For example, Reset's 0.05 is inside the range; 1.01 throws. This setter alone also sets
        /// ApplyMagTrigLevel.
        /// </summary>
        public double TriggerLevel
        {
            get { return m_TrigLevel; }
            set
            {
                // The level is a fraction from 0 to 1. A change also marks the magnitude trigger
                // level for reapply.
                if (value < 0 || value > 1)
                    throw new ArgumentOutOfRangeException(
                      "TriggerLevel must be between 0.0 and 1.0");
                if (value != m_TrigLevel)
                {
                    m_TrigLevel = value;
                    m_NeedApply |= Receiver.ApplyMasks.ApplyTrigger | Receiver.ApplyMasks.ApplyMagTrigLevel;
                }
            }
        }
        public TriggerSlopes TriggerSlope
        {
            get { return m_TrigSlope; }
            set
            {
                if (value != m_TrigSlope)
                {
                    m_TrigSlope = value;
                    m_NeedApply |= Receiver.ApplyMasks.ApplyTrigger;
                }
            }
        }

        /// <summary>
        /// Reset selects FreeRun; a change sets ApplyTrigger only, without NotValidated.
        /// </summary>
        public TriggerSources TriggerSource
        {
            get { return m_TrigSource; }
            set
            {
                if (value != m_TrigSource)
                {
                    m_NeedApply |= Receiver.ApplyMasks.ApplyTrigger;
                    m_TrigSource = value;
                }
            }
        }

        public ExternalTriggerSelections ExternalTriggerSelect
        {
            get { return m_ExternalTrigSelect; }
            set
            {
                if (value != m_ExternalTrigSelect)
                {
                    m_NeedApply |= Receiver.ApplyMasks.ApplyTrigger;
                    m_ExternalTrigSelect = value;
                }
            }
        }

        /// <summary>
        /// Zero and negative periods throw; the Reset default 1e-3 is one millisecond.
        /// </summary>
        public double PeriodicTriggerPeriod_s
        {
            get { return m_PeriodicTriggerPeriod_s; }
            set
            {
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException(
                      "PeriodicTriggerPeriod_s must be > 0.0");
                }
                else if (value != m_PeriodicTriggerPeriod_s)
                {
                    m_NeedApply |= Receiver.ApplyMasks.NotValidated | Receiver.ApplyMasks.ApplyTrigger;
                    m_PeriodicTriggerPeriod_s = value;
                }
            }
        }

        /// <summary>
        /// No range check; any value, including negative, is accepted and sets NotValidated.
        /// </summary>
        public double PeriodicTriggerTimeBump_s
        {
            get { return m_PeriodicTriggerTimeBump_s; }
            set
            {
                if (value != m_PeriodicTriggerTimeBump_s)
                {
                    m_NeedApply |= Receiver.ApplyMasks.NotValidated | Receiver.ApplyMasks.ApplyTrigger;
                    m_PeriodicTriggerTimeBump_s = value;
                }
            }
        }

        /// <summary>
        /// Sets ApplyTrigger only; the configuration is not marked for validation.
        /// </summary>
        public bool DelayArmingUntilHardwareIsReady
        {
            get { return m_DelayArmingUntilHardwareReady; }
            set
            {
                if (value != m_DelayArmingUntilHardwareReady)
                {
                    m_DelayArmingUntilHardwareReady = value;
                    m_NeedApply |= Receiver.ApplyMasks.ApplyTrigger;
                }
            }
        }

        /// <summary>
        /// Sets ApplyRTSA only, with no range check; Reset sets 1.0.
        /// </summary>
        public double ScaleFactor
        {
            get { return m_ScaleFactor; }
            set
            {
                if (value != m_ScaleFactor)
                {
                    m_ScaleFactor = value;
                    m_NeedApply |= Receiver.ApplyMasks.ApplyRTSA;
                }
            }
        }

        /// <summary>
        /// With Reset's defaults this is 1024 * 1 = 1024. The ADC delay sweep's 100-sample block
        /// with one block gives 100.
        /// </summary>
        internal int CaptureSize
        {
            // For large values this product can overflow an int.
            get { return BlockSize * BlocksPerCapture; }
        }
        //************************************************************************
        //  Public functions
        //************************************************************************
        public object Clone()
        {
            // The clone gets TracePropertyArray objects of its own, whose callbacks mark the
            // clone's m_NeedApply; the element writes leave it as the original's.
            ReceiverChannel clone =
              (ReceiverChannel)this.MemberwiseClone();
            // Each lambda captures the clone, so later element writes through the clone mark the
            // clone and never the original.
            clone.m_TraceDetectors = new TracePropertyArray<DetectorTypes>(() => { clone.m_NeedApply |= Receiver.ApplyMasks.NotValidated | Receiver.ApplyMasks.ApplyRTSA; });
            clone.m_TraceStates = new TracePropertyArray<TraceStateTypes>(() => { clone.m_NeedApply |= Receiver.ApplyMasks.NotValidated | Receiver.ApplyMasks.ApplyRTSA; });
            // MemberwiseClone has already copied the scalar fields; only the trace values must be
            // moved into the new arrays, and each write fires the clone's callback.
            for (int t = 0; t < MaxNumTraces; t++)
            {
                clone.m_TraceDetectors[t] = m_TraceDetectors[t];
                clone.m_TraceStates[t] = m_TraceStates[t];
            }
            // Overwrites the flags the element copies just set, so the clone's pending work equals
            // the original's.
            clone.m_NeedApply = m_NeedApply;
            // Unlike Copy, the memberwise copy also carries m_InputDataSource, m_InvertSpectrum
            // and m_EnableProgrammableFilter.
            return clone;
        }

        /// <summary>
        /// Copies the settings and the pending-apply flags from src to dst. m_InputDataSource,
        /// m_InvertSpectrum and m_EnableProgrammableFilter are not copied, so dst keeps its own
        /// values.
        /// </summary>
        public static void Copy(ReceiverChannel src, ReceiverChannel dst)
        {
            // Make sure we apply everything eventually.
            dst.m_NeedApply = src.m_NeedApply;

            //  Capture setup
            dst.m_BlockSize = src.m_BlockSize;
            // Fields are written directly, so no setter checks run; values already inside src's
            // ranges stay in range in dst.
            dst.m_BlocksPerCapture = src.m_BlocksPerCapture;
            dst.m_ContinuousMode = src.m_ContinuousMode;
            dst.m_CenterFrequency = src.m_CenterFrequency;
            dst.m_SampleRate = src.m_SampleRate;

            //  Data export control
            dst.m_CaptureDataType = src.m_CaptureDataType;
            dst.m_FftOverlapFactor = src.m_FftOverlapFactor;
            dst.m_FftSizeLog2 = src.m_FftSizeLog2;
            dst.m_NumFftsPerFrame = src.m_NumFftsPerFrame;

            dst.m_ReferenceLevelOffset_dB = src.m_ReferenceLevelOffset_dB;
            dst.m_ResolutionBandwidth_bins = src.m_ResolutionBandwidth_bins;
            dst.m_ScalePerDiv_dB = src.m_ScalePerDiv_dB;
            dst.m_TraceAverageCount = src.m_TraceAverageCount;
            // Element-wise copying also fires dst's NotValidated and ApplyRTSA callback after
            // m_NeedApply was set above.
            for (int t = 0; t < MaxNumTraces; t++)
            {
                // dst keeps its own TracePropertyArray objects; only the element values move
                // across.
                dst.m_TraceDetectors[t] = src.m_TraceDetectors[t];
                dst.m_TraceStates[t] = src.m_TraceStates[t];
            }
            dst.m_DensityPersistence = src.m_DensityPersistence;
            dst.m_ShowDensity = src.m_ShowDensity;

            // Trigger setup
            dst.m_ArmRequired = src.m_ArmRequired;
            dst.m_TriggerArmRequired = src.m_TriggerArmRequired;
            dst.m_TrigDelay = src.m_TrigDelay;
            dst.m_TrigHoldOff = src.m_TrigHoldOff;
            // Reads through the property rather than the field; both return the same value.
            dst.m_AutoTriggerTime = src.AutoTriggerTime;
            // m_TriggerLevelStable and m_TrigHysteresis have no public property here; this copy
            // and Reset are the only places shown that set them.
            dst.m_TriggerLevelStable = src.m_TriggerLevelStable;
            dst.m_TrigLevel = src.m_TrigLevel;
            dst.m_TrigHysteresis = src.m_TrigHysteresis;
            dst.m_TrigSlope = src.m_TrigSlope;
            dst.m_TrigSource = src.m_TrigSource;
            dst.m_ExternalTrigSelect = src.m_ExternalTrigSelect;
            dst.m_PeriodicTriggerPeriod_s = src.m_PeriodicTriggerPeriod_s;
            dst.m_PeriodicTriggerTimeBump_s = src.m_PeriodicTriggerTimeBump_s;
            dst.m_DelayArmingUntilHardwareReady = src.m_DelayArmingUntilHardwareReady;

            dst.m_ScaleFactor = src.m_ScaleFactor;

            // Port specific variables
            dst.m_InputAdcSampleRate = src.m_InputAdcSampleRate;
            // Copying the default means a later Reset on dst derives its centre frequency and
            // rates from src's default.
            dst.m_DefaultAdcSampleRate = src.m_DefaultAdcSampleRate;
        }

        //************************************************************************
        //  Internal classes, types, constants and methods
        //************************************************************************
        internal ReceiverChannel()
        {

            //Setup TracePropertyArrays
            m_TraceDetectors = new TracePropertyArray<DetectorTypes>(() => { m_NeedApply |= Receiver.ApplyMasks.NotValidated | Receiver.ApplyMasks.ApplyRTSA; });
            // Writes to trace elements set the dirty flags through these callbacks, because the
            // arrays expose no setter of their own.
            m_TraceStates = new TracePropertyArray<TraceStateTypes>(() => { m_NeedApply |= Receiver.ApplyMasks.NotValidated | Receiver.ApplyMasks.ApplyRTSA; });

            //Setup default attribute values
            m_DefaultAdcSampleRate = 45e6; // 45 MHz
            // Must run after both arrays exist, because Reset writes every trace element and would
            // otherwise dereference null.
            Reset();
        }

        /// <summary>
        /// A fixed four-element array whose indexer calls the owner's callback on every write, even
        /// when the value is unchanged. An index outside 0-3 throws.
        /// </summary>
        public class TracePropertyArray<T>
        {
            /// <summary>
            /// Reads go straight to the array; an index outside 0 to 3 throws
            /// IndexOutOfRangeException.
            /// </summary>
            public T this[int index]
            {
                get { return m_Array[index]; }
                set
                {
                    m_Array[index] = value;
                    // The callback runs after the store, so a callback that throws still leaves
                    // the new value in place.
                    m_NeedApplyAction();
                }
            }

            /// <summary>
            /// Always MaxNumTraces, which is 4, because the array is created with that size and
            /// never replaced.
            /// </summary>
            public int Length
            {
                get { return m_Array.Length; }
            }

            /// <summary>
            /// The callback given to the constructor is invoked unchecked, so a null action makes
            /// every element write throw NullReferenceException after the value is stored.
            /// </summary>
            private Action m_NeedApplyAction;
            /// <summary>
            /// The nested class can read the outer class's private constant, so both share one
            /// trace count.
            /// </summary>
            private T[] m_Array = new T[MaxNumTraces];

            public TracePropertyArray(Action needApplyAction)
            {
                m_NeedApplyAction = needApplyAction;
            }
        }

        /// <summary>
        /// Restores defaults and marks everything for reapply. m_DefaultAdcSampleRate,
        /// m_InvertSpectrum and m_EnableProgrammableFilter are left unchanged.
        /// </summary>
        public void Reset()
        {
            // Capture setup
            m_BlockSize = 1024;
            // Reset writes fields directly, so none of the setters' range checks or flag updates
            // run here.
            m_BlocksPerCapture = 1;
            // 0.75 of 45e6 gives a default centre of 33.75 MHz.
            m_CenterFrequency = .75 * m_DefaultAdcSampleRate;
            m_ContinuousMode = false;

            // The direct write sets no flags here; the ApplyAll assignment at the end of Reset
            // covers the change.
            m_InputDataSource = InputDataSources.AdcData;
            // m_InputAdcSampleRate and m_SampleRate both derive from the same default so that they
            // start in a 2:1 ratio.
            m_InputAdcSampleRate = m_DefaultAdcSampleRate;
            // Half the ADC rate, which is 22.5e6 by default.
            m_SampleRate = m_DefaultAdcSampleRate / 2;

            // Data export control
            m_CaptureDataType = CaptureDataTypes.ComplexIq;
            // The defaults sit at the top of the allowed ranges: overlap 1023 and a 1024-point
            // FFT.
            m_FftOverlapFactor = 1023;
            m_FftSizeLog2 = 10;
            m_NumFftsPerFrame = 1;

            m_ReferenceLevelOffset_dB = 0;
            // Equal to the lowest value the ResolutionBandwidth_bins setter accepts.
            m_ResolutionBandwidth_bins = 2;
            m_ScalePerDiv_dB = 10;
            m_TraceAverageCount = 10;
            for (int t = 0; t < MaxNumTraces; t++)
            {
                // Each write fires the NotValidated and ApplyRTSA callback, so all four traces
                // start as positive peak in clear-write.
                m_TraceDetectors[t] = DetectorTypes.PositivePeak;
                m_TraceStates[t] = TraceStateTypes.ClearWrite;
            }
            // Zero is accepted by the DensityPersistence setter even though its message states a
            // lower bound of 1.
            m_DensityPersistence = 0;
            m_ShowDensity = false;

            // Trigger setup
            m_ArmRequired = true;
            // ArmRequired defaults to true while TriggerArmRequired defaults to false.
            m_TriggerArmRequired = false;
            m_TrigDelay = 0;
            m_TrigHoldOff = 0;
            m_AutoTriggerTime = 0; //ms
            // 0.05 is a fraction in the 0 to 1 range the TriggerLevel setter accepts.
            m_TrigLevel = .05;
            m_TrigHysteresis = 0;
            m_TrigSlope = TriggerSlopes.Positive;
            m_TrigSource = TriggerSources.FreeRun;
            m_ExternalTrigSelect = ExternalTriggerSelections.External;
            m_PeriodicTriggerPeriod_s = 1e-3;
            m_PeriodicTriggerTimeBump_s = 0;
            m_DelayArmingUntilHardwareReady = false;

            // 1.0 leaves values unscaled.
            m_ScaleFactor = 1.0;

            // Set last because the trace writes above also set flags, and ApplyAll covers them.
            m_NeedApply = Receiver.ApplyMasks.ApplyAll;
        }

        /// <summary>
        /// Sizes both trace arrays and bounds every loop that copies or resets trace values.
        /// </summary>
        private const int MaxNumTraces = 4;
        /// <summary>
        /// A bit set of Receiver.ApplyMasks; setters only OR bits in, and this class clears nothing
        /// except by assigning it whole in Reset, Clone and Copy.
        /// </summary>
        internal Receiver.ApplyMasks m_NeedApply;
        private int m_BlockSize;
        private int m_BlocksPerCapture;
        private bool m_ContinuousMode;
        private double m_CenterFrequency;
        private double m_SampleRate;
        private CaptureDataTypes m_CaptureDataType;
        private int m_FftOverlapFactor;
        private int m_FftSizeLog2;
        private int m_NumFftsPerFrame;
        private double m_ReferenceLevelOffset_dB;
        private double m_ResolutionBandwidth_bins;
        private double m_ScalePerDiv_dB;
        private int m_TraceAverageCount;
        private TracePropertyArray<DetectorTypes> m_TraceDetectors;
        private TracePropertyArray<TraceStateTypes> m_TraceStates;
        private int m_DensityPersistence;
        private bool m_ShowDensity;
        private bool m_ArmRequired;
        private bool m_TriggerArmRequired;
        private double m_TrigDelay;
        private double m_TrigHoldOff;
        private int m_AutoTriggerTime;
        /// <summary>
        /// An int, unlike the double trigger fields beside it; only Copy assigns it here, so a new
        /// channel leaves it at 0.
        /// </summary>
        private int m_TriggerLevelStable;
        private double m_TrigLevel;
        private double m_TrigHysteresis;
        private TriggerSlopes m_TrigSlope;
        private TriggerSources m_TrigSource;
        private ExternalTriggerSelections m_ExternalTrigSelect;
        private double m_PeriodicTriggerPeriod_s;
        private double m_PeriodicTriggerTimeBump_s;
        private bool m_DelayArmingUntilHardwareReady;
        private double m_ScaleFactor;
        private bool m_EnableProgrammableFilter;
        /// <summary>
        /// Set to 45e6 in the constructor and changed afterward only by Copy; Reset reads it but
        /// never writes it.
        /// </summary>
        private double m_DefaultAdcSampleRate;
    }
}
