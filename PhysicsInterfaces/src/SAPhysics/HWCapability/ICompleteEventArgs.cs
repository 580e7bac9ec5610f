/*
 * Defines the hardware capability report handed to Complete event subscribers: each capability is
 * a read-only property, and through these interfaces a value can only be written with its matching
 * Set method. Versions ICompleteEventArgs2 through ICompleteEventArgs9 each inherit the one before
 * and add members, so an object implementing a later version can be passed wherever an earlier one
 * is expected. Because the handler receives the report as object, a subscriber casts it to the
 * newest version it needs and has to cope with objects that implement only an older one.
 */
using System.Collections;

// ReSharper disable once CheckNamespace
namespace Agilent.Physics
{
    /// <summary>
    /// The outputs argument is typed object, so a subscriber tests and casts it, e.g. "if (outputs
    /// is ICompleteEventArgs5 a5)" before reading a5.TOIData.
    /// </summary>
    public delegate void CompleteEventHandler(object sender, object outputs);

    public interface ICompleteEventArgs
    {
        /// <summary>
        /// A Hashtable holds untyped keys and values; readers must know the key names and cast each
        /// value they take out.
        /// </summary>
        Hashtable Query { get; }

        string SWRevision { get; }
        string ModelNumber { get; }

        /// <summary>
        /// Nothing in this interface requires MinFreq to be at most MaxFreq; the same holds for
        /// every Min/Max pair below.
        /// </summary>
        double MinFreq { get; }
        double MaxFreq { get; }
        
        double FreqStep { get; }
        double MinExtRefFreq { get; }
        double MaxExtRefFreq { get; }
        bool ExtRefAutoSense { get; }
        Agilent.Physics.FrequencyReferenceType[] RefFreqSource { get; }
        
        double MinMechAtten { get; }
        double MaxMechAtten { get; }
        double MechAttenStep { get; }
        double MaxRFInputLevel { get; }
        double MaxRFPreampLevel { get; }
        double MinElecAtten { get; }
        double MaxElecAtten { get; }
        double ElecAttenStep { get; }
        bool RFPreampPresent { get; }
        double MinRFPreampGain { get; }
        double MaxRFPreampGain { get; }
        double RFPreampGainStep { get; }
        bool UWPreampPresent { get; }
        double MinUWPreampGain { get; }
        double MaxUWPreampGain { get; }
        double UWPreampGainStep { get; }
        bool PreSelectorBypass { get; }
        
        double MinRbw { get; }
        double MaxRbw { get; }
        double MinIFBWGaussian { get; }
        double MinIFBWFlat { get; }
        double MaxIFBWGaussian { get; }
        double MaxIFBWFlat { get; }
        
        double MinVbw { get; }
        double MaxVbw { get; }
        
        double MinIFGain { get; }
        double MaxIFGain { get; }
        double IFGainStep { get; }
        
        bool AcqPlayback { get; }
        
        /// <summary>
        /// These counts are int, unlike most limits here, so they are whole numbers capped at
        /// int.MaxValue (2,147,483,647).
        /// </summary>
        int MaxIQPoints { get; }
        double MaxSampleRate { get; }
        bool SampleRateEnabled { get; }
        int MaxCaptureSamples { get; }
        
        string[] Options { get; }
        
        Agilent.Physics.SignalInput[] SignalInputList { get; }
        double[] RFInputImpedance { get; }
        bool RFInputCoupling { get; }
        Agilent.Physics.DetectorMode[] DetectorModeList { get; }
        Agilent.Physics.VBWAverageType[] VBWAverageTypeList { get; }
        Agilent.Physics.TriggerSource[] TriggerSourceList { get; }
        /// <summary>
        /// TriggerProperties and RBWNoiseBW are untyped Hashtables, unlike the typed arrays around
        /// them, so their contents are only known by key convention.
        /// </summary>
        Hashtable TriggerProperties { get; }
        
        bool TGPresent { get; }
        
        Hashtable RBWNoiseBW { get; }

        string[] RFPreselFilterFreqRange { get; }

        /// <summary>
        /// Each getter in this interface and in every derived version has one Set method of the
        /// same name and type.
        /// </summary>
        void SetSWRevision(string arg);
        void SetModelNumber(string arg);
        void SetQuery(Hashtable arg);
        
        void SetMinFreq(double arg);
        void SetMaxFreq(double arg);
        void SetFreqStep(double arg);
        void SetMinExtRefFreq(double arg);
        void SetMaxExtRefFreq(double arg);
        void SetExtRefAutoSense(bool arg);
        void SetRefFreqSource(Agilent.Physics.FrequencyReferenceType[] arg);
        
        void SetMinMechAtten(double arg);
        void SetMaxMechAtten(double arg);
        void SetMechAttenStep(double arg);
        void SetMaxRFInputLevel(double arg);
        void SetMaxRFPreampLevel(double arg);
        void SetMinElecAtten(double arg);
        void SetMaxElecAtten(double arg);
        void SetElecAttenStep(double arg);
        void SetRFPreampPresent(bool arg);
        void SetMinRFPreampGain(double arg);
        void SetMaxRFPreampGain(double arg);
        void SetRFPreampGainStep(double arg);
        void SetUWPreampPresent(bool arg);
        void SetMinUWPreampGain(double arg);
        void SetMaxUWPreampGain(double arg);
        void SetUWPreampGainStep(double arg);
        void SetPreSelectorBypass(bool arg);
  
        void SetMinRbw(double arg);
        void SetMaxRbw(double arg);
        void SetMinIFBWGaussian(double arg);
        void SetMinIFBWFlat(double arg);
        void SetMaxIFBWGaussian(double arg);
        void SetMaxIFBWFlat(double arg);
        
        void SetMinVbw(double arg);
        void SetMaxVbw(double arg);
  
        void SetMinIFGain(double arg);
        void SetMaxIFGain(double arg);
        void SetIFGainStep(double arg);
        
        void SetSignalInputList(Agilent.Physics.SignalInput[] arg);
        void SetRFInputImpedance(double[] arg);
        void SetRFInputCoupling(bool arg);
        void SetDetectorModeList(Agilent.Physics.DetectorMode[] arg);
        void SetVBWAverageTypeList(Agilent.Physics.VBWAverageType[] arg);
        void SetTriggerSourceList(Agilent.Physics.TriggerSource[] arg);
        void SetTriggerProperties(Hashtable arg);
        
        void SetTGPresent(bool arg);
        
        void SetRBWNoiseBW(Hashtable arg);
        /// <summary>
        /// The setters are not in the same order as the getters, e.g. SetAcqPlayback follows
        /// SetRFPreselFilterFreqRange here; match them by name, not by position.
        /// </summary>
        void SetRFPreselFilterFreqRange(string[] arg);   
        void SetAcqPlayback(bool arg);

        void SetMaxIQPoints(int arg);
        void SetMaxSampleRate(double arg);
        void SetSampleRateEnabled(bool arg);
        void SetMaxCaptureSamples(int arg);
        
        void SetOptions(string[] options);


    }

    /// <summary>
    /// Adds frequency limits for the preamps and electronic attenuator plus a presence flag; an
    /// implementer must also implement every ICompleteEventArgs member.
    /// </summary>
    public interface ICompleteEventArgs2 : ICompleteEventArgs
    {        
        double MaxRFPreampFreq { get;}
        double MaxUWPreampFreq { get;}
        bool ElecAttenPresent { get;}
        double MaxElecAttenFreq { get;}        
        void SetMaxRFPreampFreq(double arg);        
        void SetMaxUWPreampFreq(double arg);
        void SetElecAttenPresent(bool arg);
        void SetMaxElecAttenFreq(double arg);
    }

    /// <summary>
    /// Adds BBIQQuery, a second untyped Hashtable kept apart from Query.
    /// </summary>
    public interface ICompleteEventArgs3 : ICompleteEventArgs2
    {
        Hashtable BBIQQuery { get; }
        void SetBBIQQuery(Hashtable arg);
    }

    /// <summary>
    /// Each array element is its own Hashtable, so a reader walks the array and reads keys from
    /// each entry separately.
    /// </summary>
    public interface ICompleteEventArgs4 : ICompleteEventArgs3
    {
        // Defines SpecAn's DIF capability  as a list of formats in the hash tables
        Hashtable[] DIFCapability { get; } 
        void SetDIFCapability(Hashtable[] arg);
    }

    /// <summary>
    /// Adds TOIData as a plain double array with its own setter.
    /// </summary>
    public interface ICompleteEventArgs5 : ICompleteEventArgs4
    {
        // Defines SpecAn's TOI data
        double[] TOIData { get;}
        void SetTOIData(double[] arg);
    }
    /// <summary>
    /// Adds two bypass flags, each with its setter.
    /// </summary>
    public interface ICompleteEventArgs6 : ICompleteEventArgs5
    {
        bool LowBandSwitchBypass { get; }
        bool MechanicalAttenuatorBypass { get; }
        void SetLowBandSwitchBypass(bool arg);
        void SetMechanicalAttenuatorBypass(bool arg);
    }
    /// <summary>
    /// Adds internal TG limits; attenuation and DAC limits are int while level, frequency and
    /// sweep-time limits are double, so their setters take different types.
    /// </summary>
    public interface ICompleteEventArgs7 : ICompleteEventArgs6
    {
        bool InternalTGState { get; }
        bool InternalTGRFOn { get; }
        double MinInternalTGOutputLevel { get; }
        double MaxInternalTGOutputLevel { get; }
        int MinInternalTGAtten { get; }
        int MaxInternalTGAtten { get; }
        double MinInternalTGFreq { get; }
        double MaxInternalTGFreq { get; }
        double MinInternalTGSweepTime { get; }
        double MaxInternalTGSweepTime { get; }
        int MinInternalTGDACValue { get; }
        int MaxInternalTGDACValue { get; }
        bool RFPreselectorHWPresent { get; }
        double TGCutOffPoint { get; }
        double LOOverSweptLimitFreq { get; }

        void SetInternalTGState(bool arg);
        void SetInternalTGRFOn(bool arg);
        void SetMinInternalTGOutputLevel(double arg);
        void SetMaxInternalTGOutputLevel(double arg);
        void SetMinInternalTGAtten(int arg);
        void SetMaxInternalTGAtten(int arg);
        void SetMinInternalTGFreq(double arg);
        void SetMaxInternalTGFreq(double arg);
        void SetMinInternalTGSweepTime(double arg);
        void SetMaxInternalTGSweepTime(double arg);
        void SetMinInternalTGDACValue(int arg);
        void SetMaxInternalTGDACValue(int arg);
        void SetRFPreselectorHWPresent(bool arg);
        void SetTGCutOffPoint( double arg );
        void SetLOOverSweptLimitFreq( double arg );
    }
    /// <summary>
    /// Adds USBDevicesInfo, an array holding one Hashtable per entry.
    /// </summary>
    public interface ICompleteEventArgs8 : ICompleteEventArgs7
    {
        /// <summary>
        /// Device status array
        /// </summary>
        Hashtable[] USBDevicesInfo { get; }
        void SetUSBDevicesInfo(Hashtable[] arg);
    }

    /// <summary>
    /// Newest version; a handler needing FrequencyRefCapability casts to ICompleteEventArgs9, which
    /// also exposes every member of the earlier versions.
    /// </summary>
    public interface ICompleteEventArgs9 : ICompleteEventArgs8
    {
        Hashtable FrequencyRefCapability { get; }
        void SetFrequencyRefCapability(Hashtable arg);
    }

	/// <summary>
	/// Complete uses CompleteEventHandler, whose outputs argument carries the capability report as
	/// object.
	/// </summary>
	public interface IHWCapabilityEvents
	{
		event CompleteEventHandler Complete;
	}
}
